/*
 * Names a target schedule with a pattern string and a transfer id; its basis is written to JSON as
 * the enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models.Targets
{
    public class TargetSchedule
    {
        public int idTargetSchedule;
        public string Name;
        public string Pattern;
        [JsonConverter(typeof(StringEnumConverter))]
        public TargetBasedOn BasedOn; 
        public string TransferId;
    }
}
