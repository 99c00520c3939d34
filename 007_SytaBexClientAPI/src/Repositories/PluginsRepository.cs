/*
 * Wraps a plugins REST resource for client code. Each method builds a relative URI from
 * BaseResourcePath and hands the HTTP call to the injected IWebService, which returns the
 * deserialized result. The methods cover plugin lookup and activation, settings, data items, timer
 * events, logs and state. Most are one-call pass-throughs. GetInactivePlugins filters the base
 * class's full list locally, GetLogsPaged fetches logs page by page as the caller enumerates, and
 * GetLogLevel maps the server's log type to a Microsoft.Extensions.Logging level and falls back to
 * a default on any failure.
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using SytaBex.Models.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace SytaBex.ClientAPI.Repositories
{
    /// <summary>
    /// Uses the base repository's BaseResourcePath, WebService and GetAsync. Plugin identifiers are
    /// inserted into paths as given, while timer names are escaped first.
    /// </summary>
    public class PluginsRepository : RepositoryBase<Plugin>
    {
        /// <summary>
        /// Passes the resource name "plugins" and the web service to the base constructor. Every
        /// URI below is built from the BaseResourcePath and WebService members inherited from the
        /// base.
        /// </summary>
        public PluginsRepository(IWebService webService) : base(webService, "plugins")
        {
        }

        /// <summary>
        /// Formats the numeric id as a path segment, so id 5 requests BaseResourcePath/5. The
        /// string overload below returns the same PluginWithEvents shape for a text identifier.
        /// </summary>
        public virtual async Task<PluginWithEvents> Get(int id)
        {
            return await WebService.Get<PluginWithEvents>($"{BaseResourcePath}/{id}");
        }

        public virtual async Task<PluginWithEvents> Get(string pluginIdentifier)
        {
            return await WebService.Get<PluginWithEvents>(BaseResourcePath + "/" + pluginIdentifier);
        }

        /// <summary>
        /// The server does the filtering here through the /active path, unlike GetInactivePlugins,
        /// which filters on the client.
        /// </summary>
        public virtual async Task<IEnumerable<Plugin>> GetActivePlugins()
        {
            return await WebService.Get<IEnumerable<Plugin>>(BaseResourcePath + "/active");
        }
            
        public virtual async Task<IEnumerable<Plugin>> GetInactivePlugins()
        {
            // Fetches every plugin through the base GetAsync and keeps those whose Active is
            // false. The Where is deferred, so the filter runs when the caller enumerates the
            // result.
            return (await GetAsync()).Where(p => p.Active == false);
        }

        public virtual async Task<Plugin> ActivatePlugin(string pluginIdentifier)
        {
            // Activation and deactivation use the same endpoint and differ only in the setActive
            // query flag. Both post a null body and return the plugin the server sends back.
            return await WebService.Post<Plugin, object>(BaseResourcePath + "/" + pluginIdentifier + "/activate?setActive=true", null);
        }

        public virtual async Task<Plugin> DeactivatePlugin(string pluginIdentifier)
        {
            return await WebService.Post<Plugin, object>(BaseResourcePath + "/" + pluginIdentifier + "/activate?setActive=false", null);
        }

        public virtual async Task<IEnumerable<Setting>> SavePluginSettings(string pluginIdentifier, IEnumerable<Setting> settings)
        {
            // Sends the whole settings collection in one POST and returns whatever collection the
            // server responds with.
            return await WebService.Post<IEnumerable<Setting>, IEnumerable<Setting>>(BaseResourcePath + "/" + pluginIdentifier + "/settings", settings);
        }

        public virtual async Task<Setting> GetSetting(string pluginIdentifier, string settingName, int? userId = null)
        {
            // Fetches the full settings list, scoped to a user when one is given, and then picks
            // one setting from it locally by name.
            var uri = BaseResourcePath + "/" + pluginIdentifier + "/settings"; 
            
            // The query string is added only when a userId is supplied: userId 7 gives
            // .../settings?userId=7, and null leaves the URI without a query.
            if (userId.HasValue)
                uri += $"?userId={userId}";

            var settings = await WebService.Get<IEnumerable<Setting>>(uri);
            // Uses the ordinal, case-sensitive string ==. Returns the first match in server order,
            // or null when no setting has that name.
            return settings.FirstOrDefault(s => s.Name == settingName);
        }

        public virtual async Task<IEnumerable<Setting>> GetSettings(string pluginIdentifier, int? userId = null)
        {
            var uri = BaseResourcePath + "/" + pluginIdentifier + "/settings";

            if (userId.HasValue)
                uri += $"?userId={userId}";

            return await WebService.Get<IEnumerable<Setting>>(uri);
        }

        public virtual async Task DeleteSettings(string pluginIdentifier, IEnumerable<int> settingIds)
        {
            // Issues a DELETE that carries the setting ids in the request body instead of in the
            // URI.
            await WebService.Delete<IEnumerable<int>>(BaseResourcePath + "/" + pluginIdentifier + "/settings", settingIds);
        }

        public virtual async Task<IEnumerable<DataItem>> GetPluginData(string pluginIdentifier, DataQueryOptions queryOptions)
        {
            // The query options are POSTed to /data/query, with Gzip passed as the compression
            // option for the call.
            return await WebService.Post<IEnumerable<DataItem>, DataQueryOptions>(BaseResourcePath + "/" + pluginIdentifier + "/data/query", queryOptions, CompressionOptions.Gzip);
        }
        
        public virtual async Task<IEnumerable<DataItem>> SavePluginData(string pluginIdentifier, IEnumerable<DataItem> dataItems)
        {
            return await WebService.Post<IEnumerable<DataItem>, IEnumerable<DataItem>>(BaseResourcePath + "/" + pluginIdentifier + "/data", dataItems);
        }

        public virtual async Task DeletePluginData(string pluginIdentifier, IEnumerable<int> dataIds)
        {
            // Deleting by id targets /data/id, while deleting by query below sends a DELETE with
            // the options as its body to /data/query.
            await WebService.Delete<IEnumerable<int>>(BaseResourcePath + "/" + pluginIdentifier + "/data/id", dataIds);
        }

        public virtual async Task DeletePluginDataMatchingQueryOptions(string pluginIdentifier, DataQueryOptions queryOptions)
        {
            await WebService.Delete<DataQueryOptions>(BaseResourcePath + "/" + pluginIdentifier + "/data/query", queryOptions);
        }

        public virtual async Task<PluginWithEvents> RegisterPlugin(PluginWithEvents plugin)
        {
            // Posts to the collection root, or to an empty relative path when BaseResourcePath is
            // null, and returns the registered plugin from the response.
            return await WebService.Post<PluginWithEvents, PluginWithEvents>(BaseResourcePath ?? "", plugin);
        }

        public virtual async Task RegisterTimerEvent(string pluginIdentifier, RecurringTimerEvent timerEvent)
        {
            await WebService.Post(BaseResourcePath + "/" + pluginIdentifier + "/timer/register", timerEvent);
        }

        public virtual async Task RemoveTimerEvent(string pluginIdentifier, string timerName)
        {
            // Escaping keeps a timer name as a single path segment, so "daily sync" becomes
            // "daily%20sync" and a slash in a name does not add a segment.
            var escapedName = Uri.EscapeDataString(timerName);
            await WebService.Delete($"{BaseResourcePath}/{pluginIdentifier}/timer/{escapedName}");
        }

        public virtual async Task RemoveAllTimerEvents(string pluginIdentifier)
        {
            // Targets the timer collection path without a name, so it covers every timer of the
            // plugin.
            await WebService.Delete(BaseResourcePath + "/" + pluginIdentifier + "/timer");
        }

        public virtual async Task TriggerTimerEvent(string pluginIdentifier, string timerName)
        {
            var escapedName = Uri.EscapeDataString(timerName);
            // Posts a null body. The escaped name is placed before /trigger, the same way
            // RemoveTimerEvent places it.
            await WebService.Post<object>($"{BaseResourcePath}/{pluginIdentifier}/timer/{escapedName}/trigger", null);
        }

        public virtual async Task AddLogs(string pluginIdentifier, IEnumerable<LogItem> logs)
        {
            await WebService.Post(BaseResourcePath + "/" + pluginIdentifier + "/logs", logs);
        }

        /// <summary>
        /// Fetches recent logs in descending order, using pagination to prevent long query times on large datasets.
        /// </summary>
        /// <param name="pluginIdentifier">The plugin identifier, or null for all logs </param>
        /// <param name="dtFrom">Start date of logs range</param>
        /// <param name="dtTo">End date of logs range</param>
        /// <param name="pageSize">Records to request per single API call</param>
        /// <returns>Async enumerable of logs</returns>
        public virtual async IAsyncEnumerable<LogItem?> GetLogsPaged(string? pluginIdentifier, DateTime dtFrom, DateTime dtTo, int pageSize = 200)
        {
            // The loop has no condition and ends only through the yield break below. Each page is
            // requested only when the caller enumerates past the previous one.
            for (int page = 0; ; page++)
            {
                int count = 0;
                // The offset is page times pageSize, so with pageSize 200 the third page (page 2)
                // sends $skip=400. Dates use the sortable "s" pattern yyyy-MM-ddTHH:mm:ss, and a
                // null pluginIdentifier yields a path ending in //logs.
                var res = $"{BaseResourcePath}/{pluginIdentifier}/logs" + $"?from={dtFrom.ToString("s")}&to={dtTo.ToString("s")}&$top={pageSize}&$skip={page * pageSize}";
                res = res.Replace(" ", "%20"); // Replace spaces with %20
                res = res.Replace(":", "%3A"); // Replace colons with %3A

                // Sorting by idLog happens within each page only, so ordering across pages relies
                // on the server returning pages in order.
                foreach (var l in (await WebService.Get<IEnumerable<LogItem>>(res, CompressionOptions.Gzip)).OrderByDescending(i => i.idLog))
                {
                    yield return l;
                    count++;
                }

                // A short page means no more data. With 450 logs and pageSize 200, the pages hold
                // 200, 200 and 50 items and enumeration stops after the third request. An exact
                // multiple of pageSize costs one extra request that returns an empty page.
                if (count != pageSize)
                    yield break;
            }
        }

        /// <summary>
        /// Returns log level currently set for specified plugin
        /// </summary>
        /// <param name="pluginIdentifier">Plugin ID</param>
        /// <param name="defaultLevel">Default level to return - used when log level not set or request failed</param>
        /// <param name="cancellationToken">Optional cancellation token</param>
        /// <returns></returns>
        public virtual async Task<LogLevel> GetLogLevel(string pluginIdentifier, LogLevel defaultLevel = LogLevel.Information, CancellationToken? cancellationToken = null)
        {
            try
            {
                // Takes the raw response so the status code can be checked before the body is
                // deserialized.
                var r = await WebService.GetResponse($"{BaseResourcePath}/{pluginIdentifier}/loglevel", cancellationToken ?? CancellationToken.None);
                if (r.IsSuccessStatusCode)
                {
                    var res = await WebService.GetResponseContentAs<LogItem.LogTypeEnum>(r);
                    // Any unmapped value returns defaultLevel.
                    return res switch
                    {
                        LogItem.LogTypeEnum.Trace => LogLevel.Trace,
                        LogItem.LogTypeEnum.Debug => LogLevel.Debug,
                        LogItem.LogTypeEnum.Warning => LogLevel.Warning,
                        LogItem.LogTypeEnum.Error => LogLevel.Error,
                        LogItem.LogTypeEnum.Info => LogLevel.Information,
                        _ => defaultLevel,
                    }
                    ;
                }
            }
            catch (Exception) { }
            // Reached on a non-success status and on any exception, cancellation included, because
            // the catch swallows everything. A 404, for example, returns the default Information
            // level.
            return defaultLevel;
        }

        /// <summary>
        /// Returns recent error logs from specified plugin
        /// </summary>
        /// <param name="pluginIdentifier">Plugin identifier, or null for all</param>
        /// <param name="dateFrom">Optional start date when specifying a range</param>
        /// <param name="dateTo">Optional end date when specifying a range</param>
        /// <returns></returns>
        public virtual async IAsyncEnumerable<LogItem?> GetRecentErrors(string? pluginIdentifier, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // Retrieve error logs
            var url = BaseResourcePath + "/" + pluginIdentifier + "/logs/errors";
            // A query string is added only when at least one date is given, and & appears only
            // when both are given. Passing just dateTo yields ?to=....
            if (dateFrom.HasValue || dateTo.HasValue)
            {
                url += "?";

                if (dateFrom.HasValue)
                    url += "from=" + dateFrom.Value.ToString("s"); // ISO format
                if (dateTo.HasValue)
                {
                    if (dateFrom.HasValue)
                        url += "&";
                    url += "to=" + dateTo.Value.ToString("s"); // ISO format
                }

                // Percent-encoding runs only inside this branch, so a URI without dates goes out
                // unchanged.
                url = url.Replace(" ", "%20"); // Replace spaces with %20
                url = url.Replace(":", "%3A"); // Replace colons with %3A
            }

            // Makes a single request with no paging and yields the items in the order the server
            // returned them.
            foreach (var l in (await WebService.Get<IEnumerable<LogItem>>(url, CompressionOptions.Gzip)))
                yield return l;
        }

        /// <summary>
        /// Returns plugin state
        /// </summary>
        /// <param name="pluginIdentifier">Plugin identifier, or null for all</param>
        /// <returns cref="PluginState">Plugin state</returns>
        public virtual async Task<PluginState> GetPluginState(string pluginIdentifier)
        {
            return await WebService.Get<PluginState>(BaseResourcePath + "/" + pluginIdentifier + "/state");
        }
        
        
        /// <summary>
        /// Returns states of all plugins
        /// </summary>
        /// <param name="errorOnly">If true, returns only plugins with error state</param>
        /// <returns>Plugin state</returns>
        public virtual async Task<IEnumerable<PluginState>> GetAllPluginStates(bool errorOnly = false)
        {
            // The bool is formatted with its default ToString, so errorOnly true sends
            // state?errorOnly=True.
            return await WebService.Get<IEnumerable<PluginState>>($"{BaseResourcePath}/state?" + nameof(errorOnly) + "=" + errorOnly);
        }

        /// <summary>
        /// Sets log level for the plugin
        /// </summary>
        /// <param name="pluginIdentifier">Plugin identifier</param>
        public virtual async Task SetLogLevel(string pluginIdentifier,LogItem.LogTypeEnum logLevel )
        {
            // Posts the enum value itself as the request body. How it is serialized is left to the
            // web service.
            await WebService.Post(BaseResourcePath + "/" + pluginIdentifier + "/loglevel", logLevel);
        }
    }
}
