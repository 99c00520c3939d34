using System;

namespace DataObjects.Web
{
    public class HelpdeskIncident : DataObjectBase
    {
        public int IncidentID;
        public DateTime? Created;
        public int UserID;
        public int CompanyID;
        /// <summary>
        /// The 250 in the comment is a length limit this class does not enforce.
        /// </summary>
        public string Header; // 250, Client Name from first quote    
        public DateTime? LastThreadAdded;
        /// <summary>
        /// Nullable, so a missing status stays distinct from 0.
        /// </summary>
        public short? Status; // 0 Created 1 Waiting on user 2 Analysing 3 Working 4 Closed
    }
}
