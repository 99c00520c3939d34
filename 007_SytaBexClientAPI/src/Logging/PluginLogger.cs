/*
 * ILogger implementation that turns log calls into LogItem entries and appends them to a
 * PluginLoggingBuffer. Every Log overload applies the same two gates: the minimum level from
 * PluginLoggerSettings and the category exclusion filters. Each then maps the level to a LogItem
 * type and tags the entry with the logger's category. Scopes are accepted but ignored.
 */
using SytaBex.ClientAPI.Utility;
using SytaBex.Models.Plugins;
using Microsoft.Extensions.Logging;

namespace SytaBex.ClientAPI.Logging
{
    /// <summary>
    /// Logger that batches logs and sends them to the API
    /// </summary>
    public class PluginLogger : ILogger
    {
        /// <summary>
        /// Owned elsewhere; this class only appends to it and never flushes or disposes it.
        /// </summary>
        private readonly PluginLoggingBuffer _pluginLoggingBuffer;
        /// <summary>
        /// Category written on each entry; CreateLoggerFor fills it with the type's FullName.
        /// </summary>
        private readonly string _categoryName;
        /// <summary>
        /// Must be non-null, since every Log call reads its level and filters.
        /// </summary>
        private readonly PluginLoggerSettings _pluginLoggerSettings;

        public static PluginLogger CreateLoggerFor<T>(PluginLoggingBuffer pluginLoggingBuffer, PluginLoggerSettings pluginLoggerSettings)
        {
            return new PluginLogger(pluginLoggingBuffer, typeof(T).FullName, pluginLoggerSettings);
        }

        public PluginLogger(PluginLoggingBuffer pluginLoggingBuffer, string categoryName, PluginLoggerSettings pluginLoggerSettings)
        {
            _pluginLoggingBuffer = pluginLoggingBuffer;
            _categoryName = categoryName;
            _pluginLoggerSettings = pluginLoggerSettings;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scope state is dropped, so entries carry no scope information.
            return new NoOpDisposable();
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Compares LogLevel's numeric order, from Trace 0 up to Critical 5 and None 6. With
            // the default Information setting, Information, Warning, Error and Critical pass,
            // while Trace and Debug are dropped.
            return logLevel >= _pluginLoggerSettings.LogLevel;
        }

        public void Log(LogLevel logLevel, LogItem item)
        {
            if (!IsEnabled(logLevel)) return;
            // Filters run against this logger's category, not the item's own Category, so a
            // filtered logger drops even items that name another category.
            if(_pluginLoggerSettings.ExclusionFilters != null && _pluginLoggerSettings.FilterOut(_categoryName)) return;

            // Changes the caller's LogItem: LogType is always overwritten, while a Category the
            // caller already set is kept.
            item.LogType = GetPluginLogType(logLevel);
            item.Category = item.Category ?? _categoryName;
            _pluginLoggingBuffer.Append(item);
        }

        public void Log(LogLevel logLevel, string message, string detail = null)
        { 
            if (!IsEnabled(logLevel)) return;
            if (_pluginLoggerSettings.ExclusionFilters != null && _pluginLoggerSettings.FilterOut(_categoryName)) return;

            _pluginLoggingBuffer.Append(new LogItem
            {
                Category = _categoryName,
                LogType = GetPluginLogType(logLevel),
                Message = message,
                Detail = detail
            });
        }

        /// <summary>
        /// Detail holds the exception when one is given; otherwise the formatter is called twice,
        /// once for Message and once for Detail, so both hold the same text and any side effects
        /// happen twice.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel)) return;
            if (_pluginLoggerSettings.ExclusionFilters != null && _pluginLoggerSettings.FilterOut(_categoryName)) return;

            _pluginLoggingBuffer.Append(new LogItem
            {
                Category = _categoryName,
                LogType = GetPluginLogType(logLevel),
                Message = formatter(state, exception),
                Detail = exception?.ToString() ?? formatter(state, exception) ?? ""
            });
        }

        private LogItem.LogTypeEnum GetPluginLogType(LogLevel logLevel)
        {
            // None and unknown levels map to Trace, and Critical is sent as Error, because LogItem
            // has no separate values for them.
            return logLevel switch
            {
                LogLevel.Trace => LogItem.LogTypeEnum.Trace,
                LogLevel.Debug => LogItem.LogTypeEnum.Debug,
                LogLevel.Information => LogItem.LogTypeEnum.Info,
                LogLevel.Warning => LogItem.LogTypeEnum.Warning,
                LogLevel.Error => LogItem.LogTypeEnum.Error,
                LogLevel.Critical => LogItem.LogTypeEnum.Error,
                LogLevel.None => LogItem.LogTypeEnum.Trace,
                _ => LogItem.LogTypeEnum.Trace,
            };
        }

        /// <summary>
        /// Empty disposable returned by BeginScope, so using blocks around a scope still work.
        /// </summary>
        private class NoOpDisposable : IDisposable
        {
            public void Dispose()
            { }
        }
    }
}
