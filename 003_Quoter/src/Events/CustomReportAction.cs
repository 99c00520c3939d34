/*
 * Prism event that uses itself as its payload, carrying what kind of change was made to a custom
 * report and which report was changed.
 */
using Prism.Events;
using Quoter.Report;


namespace Quoter.Events
{

    public class CustomReportAction : PubSubEvent<CustomReportAction>
    {
        public enum ActionType
        {
            Added = 0,
            Updated,
            Removed            
        }
        public ActionType Type;
        public ReportBase Report;

        /// <summary>
        /// Leaves Type as Added, its value 0, and Report as null.
        /// </summary>
        public CustomReportAction()
        {

        }
        
        public CustomReportAction(ActionType t, ReportBase r)
        {
            Type = t;
            Report = r;
        }

    }
}
