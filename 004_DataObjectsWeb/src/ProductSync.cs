/*
 * SavedProductIDs forms an id-only tree through Children, and SyncSaveResult is a flat record.
 */
using System.Collections.Generic;

namespace DataObjects.Web
{
    public class SavedProductIDs : DataObjectBase
    {
        public SavedProductIDs()
        {
            // Children starts empty rather than null, so callers can add to it directly and a leaf
            // serializes as [].
            this.Children = new List<SavedProductIDs>();
        }
        public int idProduct { get; set; }
        public int ParentID { get; set; }
        public List<SavedProductIDs> Children { get; set; }
    }

    public class SyncSaveResult : DataObjectBase
    {
        public int ID { get; set; }
        public string Hash { get; set; }
        public string TransportID { get; set; }
    }
}
