/*
 * Describes a stage with a sort order, an optional closure percentage, optional expected and
 * maximum durations, a colour, a main status, help text and a deleted flag.
 */
namespace SytaBex.Models
{
    public class Stage
    {
        public int idStage { get; set; }
        public string Name { get; set; }
        public int Sort { get; set; }
        public double? ClosurePercent { get; set; }
        public string Color { get; set; }
        public string MainStatus { get; set; }
        public bool Deleted { get; set; }
        public int? ExpectedDuration { get; set; }
        public int? MaxDuration { get; set; }
        public string HelpText { get; set; }
    }
}
