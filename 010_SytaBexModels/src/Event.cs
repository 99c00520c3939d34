/*
 * Describes one quote event by user, quote, version and time, and turns it into a short sentence
 * through Story. EventType is written to JSON by name. Story is a getter-only property rebuilt
 * from the current values on every read, so it is also emitted when the object is serialized.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace SytaBex.Models
{
    public class Event
    {
        public int UserID { get; set; }
        public int QuoteID { get; set; }
        public string UserName { get; set; }
        public string QuoteNumber { get; set; }
        public int Version { get; set; }
        public DateTime Timestamp { get; set; }        
        public string Title { get; set; }        
        public string Notes { get; set; }        
        [JsonConverter(typeof(StringEnumConverter))]
        public EventTypeEnum EventType { get; set; }
        public Memo Memo { get; set; }

        public string Story { get { return BuildStory(); } }
        private string BuildStory()
        {
            // Unknown and any type without a case give an empty string; several cases embed Notes,
            // which holds the approval text or, for email, the recipient text.
            switch (EventType)
            {
                case EventTypeEnum.Unknown:
                    return "";
                case EventTypeEnum.CreateQuote:
                    return "created quote " + this.QuoteNumber;
                case EventTypeEnum.ConvertLead:
                    return "converted a lead into quote " + this.QuoteNumber;
                case EventTypeEnum.AuthorisationRequest:
                    // Example: QuoteNumber Q-10, Version 2 and Notes please check give: requested
                    // approval for Q-10.2 : "please check". A null Notes interpolates as empty
                    // text.
                    return $"requested approval for {QuoteNumber}.{Version} : \"{Notes}\"";
                case EventTypeEnum.AuthorisationApprove:
                    return $"approved the approval request for {QuoteNumber}.{Version} : \"{Notes}\"";
                case EventTypeEnum.AuthorisationDeny:
                    return $"denied the approval request for {QuoteNumber}.{Version} : \"{Notes}\"";
                case EventTypeEnum.SaveVersion:
                    return $"saved version {Version} of {QuoteNumber}";
                case EventTypeEnum.SavePDF:
                    return "saved a PDF of quote " + this.QuoteNumber;
                case EventTypeEnum.PrintQuote:
                    return "printed quote " + this.QuoteNumber;
                case EventTypeEnum.EmailQuote:
                    return $"emailed quote {QuoteNumber}.{Version} to {Notes}";
                case EventTypeEnum.Memo:
                    // If Memo is null, the null-conditional yields null and the concatenation
                    // gives just "attached ".
                    return "attached " + this.Memo?.Story;
                case EventTypeEnum.StatusChange:
                    return "changed the quote status of " + this.QuoteNumber;
                default:
                    return "";
            }
        }
    }
}
