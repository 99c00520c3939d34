/*
 * Area record whose AreaType is written to JSON by name and whose ParentArea is optional.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models;

public class Area
{
    public string AreaName { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public AreaType AreaType { get; set; }

    public int? ParentArea { get; set; }
}
