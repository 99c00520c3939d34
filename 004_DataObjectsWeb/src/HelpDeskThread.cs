/*
 * Public-field record keyed by ThreadId and IncidentId, with JSON and XML conversion from
 * DataObjectBase.
 */
using System;

namespace DataObjects.Web
{
    public class HelpDeskThread : DataObjectBase
    {
        public string Detail; // 1000
        public int ThreadId; 
        public int IncidentId; 
        public DateTime Created; 
        public int UserID; 
        public string UserName; 
    }
}
