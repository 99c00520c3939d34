/*
 * Caches subscription identifier-to-name pairs. Reload fetches all subscriptions on a worker
 * thread and rebuilds the map under a lock, while Lookup returns the cached name.
 */
using DataObjects.Web;

namespace Quoter.Subscriptions
{
    /// <summary>
    /// Static instance that caches the subscription names.
    /// </summary>
    public static class SubscriptionNamesCache
    {
        private static readonly Dictionary<string, string> _names = new Dictionary<string, string>();

        public static string Lookup(string key)
        {
            string name;

            // An unknown key comes back unchanged; for example, Lookup("abc") returns "abc" before
            // any Reload.
            return _names.TryGetValue(key, out name) ? name : key;
        }

        public static IEnumerable<string> Names => _names.Values;

        public static async Task Reload()
        {
            await Task.Run(async () =>
            {
                try
                {
                    IEnumerable<Subscription> subscriptions = await Global.Session.GetSubscriptions();

                    lock(_names)
                    {
                        // Clearing before refilling drops identifiers that no longer exist.
                        _names.Clear();
                        foreach (Subscription sub in subscriptions)
                        {
                            // The indexer is used, so a repeated identifier keeps its last name
                            // instead of throwing.
                            _names[sub.Identifier] = sub.Name;
                        }
                    }
                }
                catch (Exception)
                {

                }
            });

        }
    }
}
