/*
 * Logger provider, marked obsolete, that hands out PluginLogger instances cached in a static
 * dictionary keyed by integration token and category. The file also holds ILoggerFactory
 * extensions that register it, and the settings class with the minimum level and category
 * exclusion filters. The buffer is supplied either as an instance or by a factory that is called
 * when a new key is first cached.
 */
using SytaBex.ClientAPI.Utility;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace SytaBex.ClientAPI.Logging
{
    [Obsolete("No longer used, use PluginLogger directly")]
    public class PluginLoggerProvider : ILoggerProvider
    {
        /// <summary>
        /// Static, so every provider instance shares this cache. Two providers with the same token
        /// that ask for category "Api" both get whichever logger was created first, with that
        /// logger's buffer and settings.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ILogger> _loggers = new();
        private readonly PluginLoggingBuffer _pluginLoggingBuffer;
        private readonly Func<PluginLoggingBuffer> pluginLoggingBufferCreation;
        private string _pluginToken;
        /// <summary>
        /// Defaults to a fresh PluginLoggerSettings, so the level is Information and no filters
        /// apply when none is passed.
        /// </summary>
        PluginLoggerSettings _pluginLoggerSettings { get; set; }

        public PluginLoggerProvider(PluginLoggingBuffer pluginLoggingBuffer, string integrationAccessToken, PluginLoggerSettings settings = null)
        { 
            _pluginToken = integrationAccessToken;
            _pluginLoggingBuffer = pluginLoggingBuffer;
            _pluginLoggerSettings = settings ?? new PluginLoggerSettings();
        }

        public PluginLoggerProvider(Func<PluginLoggingBuffer> pluginLoggingBufferCreation, string integrationAccessToken, PluginLoggerSettings settings = null)
        { 
            _pluginToken = integrationAccessToken;
            this.pluginLoggingBufferCreation = pluginLoggingBufferCreation;
            _pluginLoggerSettings = settings ?? new PluginLoggerSettings();
        }

        public ILogger CreateLogger(string categoryName)
        {
            var key = $"{_pluginToken}:{categoryName}";

            // When several threads first ask for the same key at once, ConcurrentDictionary may
            // run the factory more than once but keeps a single result.
            return _loggers.GetOrAdd(key, c =>
            {
                var pluginLoggingBuffer = _pluginLoggingBuffer ?? pluginLoggingBufferCreation();
                // A factory that returns null caches NullLogger for that key, so later calls with
                // the same key log nothing.
                if (pluginLoggingBuffer == null) return NullLogger.Instance;

                return new PluginLogger(pluginLoggingBuffer, categoryName, _pluginLoggerSettings);
            });
        }

        public void Dispose()
        {
            if(_loggers != null)
            {
                var keys = _loggers.Keys.ToArray(); 
                foreach(var key in keys)
                {
                    // Removes entries whose key starts with this provider's token, for example
                    // "abc:Api" for token "abc".
                    if (key.StartsWith(_pluginToken))
                    {
                        _loggers.TryRemove(key, out _);
                    }
                }
            }
            
            // This then empties the shared dictionary entirely, so loggers cached under other
            // providers' tokens are dropped as well.
            _loggers.Clear();
        }
    }

    public static class PluginLoggerProviderExtensions
    {
        public static ILoggerFactory AddPluginLogger(this ILoggerFactory factory,
            PluginLoggingBuffer pluginLoggingBuffer, string integrationToken, PluginLoggerSettings settings = null)
        {
            // Registers a new provider with the factory and returns the factory for chaining.
            factory.AddProvider(new PluginLoggerProvider(pluginLoggingBuffer, integrationToken, settings));
            return factory;
        }

        public static ILoggerFactory AddPluginLogger(this ILoggerFactory factory,
            Func<PluginLoggingBuffer> pluginLoggingBufferCreation, string integrationToken, PluginLoggerSettings settings = null)
        {
            factory.AddProvider(new PluginLoggerProvider(pluginLoggingBufferCreation, integrationToken, settings));
            return factory;
        }
    }

    /// <summary>
    /// Class for configuring logging levels and filters.
    /// </summary>
    public class PluginLoggerSettings
    {
        public LogLevel LogLevel { get; set; } = LogLevel.Information;

        public PluginLoggerSettings() { }
        
        /// <summary>
        /// The cast routes the call to the IEnumerable overload; passing the array directly would
        /// resolve back to this params constructor.
        /// </summary>
        public PluginLoggerSettings(params Func<string, bool>[] exclusionFilters) : this(exclusionFilters as IEnumerable<Func<string, bool>>)
        { }

        public PluginLoggerSettings(IEnumerable<Func<string, bool>> exclusionFilters)
        {
            // Copies the sequence, so later changes to the caller's array or list do not affect
            // these settings.
            ExclusionFilters = new List<Func<string, bool>>(exclusionFilters);
        }

        /// <summary>
        /// Null after the parameterless constructor, which FilterOut treats as no filters.
        /// </summary>
        public List<Func<string, bool>> ExclusionFilters { get; set; }

        public bool FilterOut(string category)
        {
            if (ExclusionFilters == null)
                return false;

            // Stops at the first filter that returns true. With c => c.StartsWith("System"),
            // category "System.Net.Http" is filtered out, and an empty list filters nothing.
            foreach (var filter in ExclusionFilters)
            {
                if (filter(category))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
