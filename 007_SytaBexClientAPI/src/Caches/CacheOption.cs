/*
 * Two-value enum, None or Cached, naming whether a cache is used.
 */
namespace SytaBex.ClientAPI.Caches
{
    public enum CacheOption
    {
        None,
        Cached
    }
}
