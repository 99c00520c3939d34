/*
 * Names a recurring timer with a cron expression string and free-form metadata.
 */
namespace SytaBex.Models
{
    public class RecurringTimerEvent
    {
        public string Name { get; set; }
        public string Cron { get; set; }
        public string Metadata { get; set; }
    }
}
