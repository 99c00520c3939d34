/*
 * Holds user and report details and renders some of them as labelled text lines.
 */
using System;
using System.Text;

namespace CloudiaModels
{
    public class Context
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ReportName { get; set; }
        public string ReportDescription { get; set; }
        public string BaseCurrency { get; set; }
        public string Fields { get; set; }
        public string LocalTime { get; set; }
        /// <summary>
        /// Fixed at construction, formatted as year-month-day with 24-hour time and no zone.
        /// </summary>
        public string UTCTime { get; set; } = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        public DateTime? ReportFrom { get; set; }
        public DateTime? ReportTo { get; set; }

        /// <summary>
        /// Writes six lines such as "BaseCurrency: EUR"; a null value leaves just the label, and
        /// LocalTime, UTCTime and the report range are left out.
        /// </summary>
        public override string ToString() 
        {
            var sb = new StringBuilder();
            sb.AppendLine("FirstName: " + FirstName);
            sb.AppendLine("LastName: " + LastName);
            sb.AppendLine("ReportName: " + ReportName);
            sb.AppendLine("ReportDescription: " + ReportDescription);
            sb.AppendLine("BaseCurrency: " + BaseCurrency);
            sb.AppendLine("Fields: " + Fields);
            return sb.ToString();
        }
    }

}
