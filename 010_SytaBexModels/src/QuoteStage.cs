/*
 * Records one period a quote spent in a stage, with entry and exit dates, the users who entered
 * and exited it, and a computed duration.
 */
using SytaBex.Models.Exceptions;
using System;

namespace SytaBex.Models
{
    public class QuoteStage
    {
        public int idQuoteStage { get; set; }
        public int fidQuote { get; set; }
        public Stage Stage { get; set; }
        public DateTime? DateEntered { get; set; }
        public DateTime? DateExited { get; set; }

        /// <summary>
        /// Once DateExited is set, the duration is exit minus entry; before that, it is the time
        /// from entry until UtcNow. DateTime.MinValue counts as unset. If DateExited is set but
        /// DateEntered is null, the lifted subtraction gives null. Example: entered 10:00 and
        /// exited 12:30 gives 2h30m.
        /// </summary>
        public TimeSpan? Duration
        {
            get
            {
                if (DateExited != null) return DateExited - DateEntered;
                if (DateEntered != null && DateEntered != DateTime.MinValue) return DateTime.UtcNow - DateEntered;
                return null;
            }
        }

        
        public int? fidUserEntered { get; set; }
        public int? fidUserExited { get; set; }
    }
}
