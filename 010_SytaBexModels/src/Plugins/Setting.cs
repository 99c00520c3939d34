/*
 * Holds one named plugin setting value, with a nullable UserID.
 */
namespace SytaBex.Models.Plugins
{
    public class Setting
    {
        public int idPluginSetting { get; set; }
        public string Name { get; set; }
        public int? UserID { get; set; }
        public string Value { get; set; }
    }
}
