/*
 * Summarizes a plugin's identity, active and error flags, and recent log items, a list that starts
 * empty.
 */
using System.Collections.Generic;

namespace SytaBex.Models.Plugins
{
    public class PluginState
    {
        public int idPlugin { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public bool ErrorState { get; set; }
        public List<LogItem> RecentLogs { get; set; } = new List<LogItem>();
    }
}
