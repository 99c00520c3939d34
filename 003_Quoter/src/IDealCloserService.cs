namespace Quoter
{
    /// <summary>
    /// The server call that marks a quote's entry in the deal closer log as won (closed true) or
    /// lost.
    /// </summary>
    public interface IDealCloserService
    {
        void SetDealCloserStatus(int dealcloserLogID, bool closed);
    }
}
