/*
 * Provides Json.NET helpers for writing and reading models, and an ordering for tags.
 */
using APIModels.Base;
using SytaBex.Models.Payloads;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace SytaBex.Models.Extensions
{
    public static class ModelsExtensions
    {
        /// <summary>
        /// Uses default settings, so null properties are written out, unlike
        /// IntegrationMessage.AsJson.
        /// </summary>
        public static string ToJson(this object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        public static T JsonAs<T>(this string jsonString)
        {
            // Unknown JSON members are skipped instead of failing, and JSON nulls leave the target
            // property at its default value.
            return JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new JsonSerializableContractResolver()
            });
        }

        public static IOrderedEnumerable<Tag> InDisplayOrder(this IEnumerable<Tag> tags)
        {
            // A null sequence gives null rather than an empty ordering.
            if (tags == null) return null;
            // Tags with no fidUser sort before tags with one, then by Sort within each group; a
            // fidUser tag with Sort 1 still follows a tag without fidUser at Sort 5.
            return tags.OrderBy(t => t.fidUser.HasValue ? 1 : 0).ThenBy(t => t.Sort);
        }
    }
}
