/*
 * Converts between server URLs and short codes using a server list downloaded as JSON from a fixed
 * address. Both public lookups fill a static dictionary keyed by short code when it is missing or
 * empty, then search it. Lookup by short code uses the key; lookup by URL scans the values. A
 * failed download leaves the cache empty, so the lookup returns null and the next call tries
 * again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;


namespace Quoter.UtilityClasses
{
    class ServerShortCodeMapping
    {
        private const string ServerListURL = "https://servers.example/servers/servers.json";
        /// <summary>
        /// Static, so every instance shares one cache; it is created on demand by the helper
        /// methods.
        /// </summary>
        private static ConcurrentDictionary<string, ServerShortCodeEntry>? serverCache;

        private ServerShortCodeEntry GetServerByShortCode(string shortCode)
        {
            serverCache ??= new ConcurrentDictionary<string, ServerShortCodeEntry>();

            if (serverCache.TryGetValue(shortCode, out var entry))
            {
                return entry;
            }

            return null;
        }

        private ServerShortCodeEntry GetServerByURL(string serverUrl)
        {
            serverCache ??= new ConcurrentDictionary<string, ServerShortCodeEntry>();

            foreach (var entry in serverCache.Values)
            {
                // Exact string comparison; if several entries share a URL, the first one in
                // enumeration order wins.
                if (entry.ServerURL == serverUrl)
                {
                    return entry;
                }
            }

            return null;
        }

        private ServerShortCodeEntry AddServerToCache(ServerShortCodeEntry entry)
        {
            serverCache ??= new ConcurrentDictionary<string, ServerShortCodeEntry>();

            // GetOrAdd keeps any entry already stored under the same short code and returns that
            // kept entry.
            return serverCache.GetOrAdd(entry.ShortCode, entry);
        }

        internal async Task<Dictionary<string, ServerShortCodeEntry>?> GetServerListAsync()
        {
            logger.Trace("Getting server list", ServerListURL);
            try
            {
                using var client = new HttpClient();
                // A request that takes longer than five seconds fails and is caught below like any
                // other error.
                client.Timeout = TimeSpan.FromSeconds(5);
                var jsonServers = await client.GetStringAsync(ServerListURL).ConfigureAwait(false);
                var servers = JsonConvert.DeserializeObject<List<ServerShortCodeEntry>>(jsonServers);
                // ToDictionary throws on duplicate short codes, a null short code or a null list,
                // for example JSON that is literally null; the catch turns these into a null
                // result.
                return servers.ToDictionary(server => server.ShortCode, server => server);
            }
            catch (Exception ex)
            {
                // Network, timeout, parse and duplicate-key failures all end here, logged and
                // returned as null.
                logger.Error(ex, "Error getting server list, returning null");
                return null;
            }
        }

        private async Task PopulateCache()
        {
            var serverList = await GetServerListAsync().ConfigureAwait(false);
            if (serverList == null) return;

            foreach (var server in serverList)
            {
                AddServerToCache(server.Value);
            }
        }

        internal async Task<string> GetMatchingShortCode(string serverUrl)
        {
            // Concurrent callers can both populate the cache; because GetOrAdd keeps existing
            // entries, repeated adds do no harm.
            if (serverCache == null || serverCache.IsEmpty)
            {
                await PopulateCache().ConfigureAwait(false);
            }

            var cachedEntry = GetServerByURL(serverUrl);
            return cachedEntry?.ShortCode;
        }

        internal async Task<string?> GetMatchingServerURL(string shortCode)
        {
            if (serverCache == null || serverCache.IsEmpty)
            {
                await PopulateCache().ConfigureAwait(false);
            }

            var cachedEntry = GetServerByShortCode(shortCode);
            return cachedEntry?.ServerURL;
        }

        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    }
        /// <summary>
        /// Filled by Json.NET from the downloaded list by matching property names.
        /// </summary>
        public class ServerShortCodeEntry
        {
            public string ServerURL { get; set; }
            public string ShortCode { get; set; }
            public string Name { get; set; }
        }     
} 
