/*
 * Defines one target with four tier thresholds, optional user and team ids, a schedule id and
 * name, and a transfer id. Its basis is written to JSON as the enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models.Targets
{
    public class Target
    {
        public int idTargetUser;
        public int? fidUser;
        public int? fidTeam;
        public double Bronze;
        public double Silver;
        public double Gold;
        public double Platinum;
        public int fidTargetSchedule;

        public string ScheduleName;

        [JsonConverter(typeof(StringEnumConverter))]
        public TargetBasedOn BasedOn;

        public string TransferId;
    }
}
