/*
 * Records one plugin log entry with message, detail, category, an optional data link and a UTC
 * creation time. LogType and LinkType are written by name in JSON. Their ...String twins are
 * hidden from JSON and convert the enums to and from text.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models.Plugins
{
    public class LogItem
    {
        public int idLog { get; set; }

        public int? fidDataLink { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public LogTypeEnum LogType { get; set; }
        [JsonIgnore]
        public string LogTypeString { get { return LogType.ToString(); } set { LogType = (LogTypeEnum)Enum.Parse(typeof(LogTypeEnum), value); } }
        public string Message { get; set; }
        public string Detail { get; set; }
        public string Category { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public LinkTypeEnum LinkType { get; set; }
        [JsonIgnore]
        public string LinkTypeString { get { return LinkType.ToString(); } set { LinkType = (LinkTypeEnum)Enum.Parse(typeof(LinkTypeEnum), value); } }
        public DateTime CreatedUTC { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Values follow declaration order from 0, so inserting or moving a member renumbers every
        /// later one wherever numbers are stored; JSON uses names and is unaffected.
        /// </summary>
        public enum LinkTypeEnum
        {
            None,
            Quote,
            User,
            Team,
            Lead,
            Client,
            Memo
        }

        /// <summary>
        /// Same numbering rule as LinkTypeEnum; Plugin.LogLevel also uses this enum.
        /// </summary>
        public enum LogTypeEnum
        {
            Trace,
            Debug,
            Warning,
            Error,
            Info,
            Inbound,
            Outbound,
            Unknown
        }
    }
}
