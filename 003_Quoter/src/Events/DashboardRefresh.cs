/*
 * Prism event whose payload names the dashboard area to refresh, chosen from the nested
 * RefreshItem enum.
 */
using Prism.Events;
namespace Quoter.Events
{
    public class DashboardRefresh : PubSubEvent<DashboardRefresh.RefreshItem>
    {
        public enum RefreshItem
        {
            /// <summary>
            /// All is the first member, so it is the enum's default value 0.
            /// </summary>
            All,
            Pipeline,
            Leads,
            Approvals,
            OwnTargets,
            TeamTargets,
            NewsFeed,
            Reminders,
            StageBoard
        };
    }
}
