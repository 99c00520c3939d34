/*
 * Progress callback signature with three byte counts, typed long so large transfers fit.
 */
namespace SytaBex.ClientAPI.Utility
{
    public delegate void ProgressDelegate(long bytes, long totalBytes, long totalBytesExpected);
}
