/*
 * Holds one entry of ExistingDocument.participants. Because actionDate is nullable, a missing or
 * null date deserializes to null.
 */
using System;

namespace Signiflow.SigniflowModels
{
    public class ExistingParticipant
    {
        public int id { get; set; }
        public string email { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string actionTaken { get; set; }
        public string actionRequired { get; set; }
        public DateTime? actionDate { get; set; }
        public string viewUrl { get; set; }
    }
}
