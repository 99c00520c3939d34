/*
 * A process-wide, time-limited store of objects by string key. Every method works on one static
 * MemoryCache, so instances of the class hold no state of their own.
 */
using System.Runtime.Caching;

namespace SytaBex.ClientAPI.Caches
{
    public class WebServiceCache
    {
        const int cacheDuration = 5;

        static MemoryCache keyValuePairs = new MemoryCache("CQWebServiceCache");
        public WebServiceCache(){}

        public static void Add(string key, object value, int cacheMinutes = cacheDuration)
        {
            // Entries expire at a fixed time, now plus cacheMinutes (default 5). MemoryCache.Add
            // leaves an existing entry with the same key in place rather than replacing it.
            keyValuePairs.Add(key, value, DateTimeOffset.Now.AddMinutes(cacheMinutes));
        }

        public static object Get(string key)
        {
            return keyValuePairs.Get(key);
        }

        public static void Remove(string key)
        {
            keyValuePairs.Remove(key);
        }

        public static void Clear()
        {
            // Disposing and replacing the cache drops every entry at once; later calls use the new
            // instance.
            keyValuePairs.Dispose();
            keyValuePairs = new MemoryCache("CQWebServiceCache");
        }

        public static bool Contains(string key)
        {
            return keyValuePairs.Contains(key);
        }
    }
}
