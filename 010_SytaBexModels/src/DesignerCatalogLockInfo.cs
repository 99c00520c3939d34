namespace SytaBex.Models
{
    /// <summary>
    /// Lock state of a published catalogue in the catalogue designer; IsMyLock is true when the
    /// asking user holds the lock.
    /// </summary>
    public class DesignerCatalogLockInfo
    {
        public bool IsLocked { get; set; }
        public bool IsMyLock { get; set; }
        public string LockMessage { get; set; }
    }
}
