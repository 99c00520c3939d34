/*
 * Holds one activity memo tied optionally to a quote, client, user or lead, with its type, text,
 * location, reminder times and attachments. Both enums are serialized by name, and the two string
 * properties give a text view of them that JSON ignores. Story builds a short phrase from the
 * type, title and Persons, and Event.BuildStory puts "attached " in front of it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class Memo
    {
        public int idMemo { get; set; }                
        public int? fidQuote { get; set; }        
        public int? fidClient { get; set; }        
        public int? fidUser { get; set; }        
        public int? fidLead { get; set; }        
        public int? fidCreatedBy { get; set; }       

        [JsonConverter(typeof(StringEnumConverter))]
        public MemoType MemoType { get; set; }        
        public string Title { get; set; }        
        public string Notes { get; set; }        
        public string Persons { get; set; }   
        /// <summary>
        /// Single-precision floats, which keep only about seven significant digits.
        /// </summary>
        public float? Longitude { get; set; }
        public float? Latitude { get; set; }
        public DateTime? ReminderDate { get; set; }       
        public DateTime? ReminderDone { get; set; }       
        public DateTime? ReminderNotificationDate { get; set; }        

        [JsonConverter(typeof(StringEnumConverter))]
        public ReminderType ReminderType { get; set; }       
        public List<Attachment> Attachments { get; set; }
        /// <summary>
        /// Both default to local time at construction, unlike AuditLog.Timestamp, which uses UTC;
        /// incoming JSON values replace them.
        /// </summary>
        public DateTime? Created { get; set; } = DateTime.Now;
        public DateTime? RecordCreated { get; set; } = DateTime.Now;

        //from other tables
        public string UserName { get; set; }
        public string QuoteNumber { get; set; }
        public string ClientName { get; set; }

        //calculated Props
        public string Story { get { return BuildStory();  } }
        /// <summary>
        /// Ignored by JSON, so only MemoType appears there. The setter uses case-sensitive
        /// Enum.TryParse: null, empty or unknown names leave MemoType unchanged, while a number
        /// string such as "2" parses even if no member has that value.
        /// </summary>
        [JsonIgnore]
        public string MemoTypeString 
        { 
            get
            {
                return MemoType.ToString();
            }
            set
            {
                MemoType m;
                if (Enum.TryParse(value, out m))
                {
                    MemoType = m;
                }
            }
        }
        /// <summary>
        /// This attribute applies to ReminderTypeString despite the blank line; its setter behaves
        /// like MemoTypeString's.
        /// </summary>
        [JsonIgnore]

        public string ReminderTypeString
        {
            get
            {
                return ReminderType.ToString();
            }
            set
            {
                ReminderType m;
                if (Enum.TryParse(value, out m))
                {
                    ReminderType = m;
                }
            }
        }
        public string SubType { get; set; }

        private string BuildStory()
        {
            // Types without a case give an empty string; Title and Persons are concatenated as
            // they are, so nulls become empty text.
            switch (MemoType)
            {
                case MemoType.Meeting:
                    return "a Meeting titled '" + Title + "' with " + Persons;
                case MemoType.Call:
                    return "a Call titled '" + Title + "' with " + Persons;
                case MemoType.Email:
                    return "an Email titled '" + Title + "' to " + Persons;
                case MemoType.CheckIn:
                    return "a Check-in";
                case MemoType.Note:
                    return "a Note";
                case MemoType.Reminder:
                    // Inserts the ReminderType member name, then Persons, after a space.
                    return "a Reminder to " + this.ReminderTypeString + " " + Persons ;
                case MemoType.Image:
                    return "an Image/s";
                case MemoType.Document:
                    return "a Document/s";
                default:
                    return "";
            }
        }


    }
}
