namespace SytaBex.Models
{
    /// <summary>
    /// A one-off timer event carrying metadata.
    /// </summary>
    public class TimerEvent
    {
        public string Name { get; set; }
        public string TimerMetadata { get; set; }
    }
}
