/*
 * Shapes the data behind a dashboard: targets paired with their current values for the user and
 * for teams, plus pipeline quotes, leads and news items.
 */
using SytaBex.Models.Targets;
using System.Collections.Generic;

namespace SytaBex.Models.Dashboard
{

    public class TargetView
    {
        public Target Target { get; set; }
        public CurrentTargetValues CurrentValues { get; set; }
    }

    public class View
    {
        public List<TargetView> UserTargets { get; set; }
        public List<TargetView> TeamTargets { get; set; } 
        public List<PipelineQuote> Pipeline { get; set; }
        public List<Lead> Leads { get; set; }
        public List<News.NewsFeedItem> NewsItems { get; set; }
    }
}
