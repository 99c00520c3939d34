/*
 * Compression choice, none or gzip, taken by IWebService request methods.
 */
namespace SytaBex.ClientAPI.Services
{
    public enum CompressionOptions
    {
        None,
        Gzip
    }
}
