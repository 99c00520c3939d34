using System.Collections.Generic;

namespace SytaBex.Models.Targets
{
    /// <summary>
    /// Used for bulk creation and update of targets, with the use of a template to specify monthly target values.
    /// </summary>
    public class BulkCreate
    {
        /// <summary>
        /// User targets and team targets go in separate lists; Schedules supplies the monthly
        /// patterns.
        /// </summary>
        public List<Target> UserTargets { get; set; }
        public List<Target> TeamTargets { get; set; }
        public List<TargetSchedule> Schedules { get; set; }
    }
}
