/*
 * Defines a news item type by id, name and format string; type is written by enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models.News
{
    public class NewsFeedTypeDefinition
    {
        public int id;
        public string name;
        public string format;
        [JsonConverter(typeof(StringEnumConverter))]
        public NewsItemType type;
    }
}
