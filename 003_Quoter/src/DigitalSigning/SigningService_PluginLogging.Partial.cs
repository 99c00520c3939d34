/*
 * Builds the plugin logging pipeline on first use. The first PrepareLogging call creates a buffer
 * for the integration, fetches the minimum level from the backend (defaulting to Information) and
 * creates a category logger for T. Later calls return that same logger until Dispose clears the
 * flag.
 */
using SytaBex.ClientAPI.Logging;
using SytaBex.ClientAPI.Utility;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using QuoteTemplateGenerator.PDFForms;
using System;
using System.Threading.Tasks;

namespace Quoter.DigitalSigning
{
    public abstract partial class SigningService
        : SytaBex.DocSigningInterface.ISigningService
    {
        // Shared, central “writer”
        protected PluginLoggingBuffer _pluginLoggingBuffer;

        // Per-plugin category logger
        protected PluginLogger _pluginLogger;

        /// <summary>
        /// Set by PrepareLogging and cleared by Dispose and DisposeAsync.
        /// </summary>
        private bool _loggingPrepared = false;

        internal virtual async Task<PluginLogger> PrepareLogging<T>(string integrationId)
        {
            if (!_loggingPrepared)
            {


                // One central writer
                _pluginLoggingBuffer = new PluginLoggingBuffer(
                    integrationId,
                    Global.APIClient.Plugins!,
                    new NLogLoggerFactory()
                );

                // Global minimum severity comes from backend
                var level = await Global.APIClient.Plugins!.GetLogLevel(integrationId, Microsoft.Extensions.Logging.LogLevel.Information);
                // The backend level applies to the per-plugin logger created next.
                var loggerSettings = new PluginLoggerSettings() { LogLevel = level };

                // Category logger for *this* plugin
                _pluginLogger = PluginLogger.CreateLoggerFor<T>(_pluginLoggingBuffer, loggerSettings);
                // Set only after every step succeeds, so if fetching the level throws, the next
                // call starts over.
                _loggingPrepared = true;
            }

            // Once prepared, later calls ignore their integrationId and T and return the first
            // logger.
            return _pluginLogger;
        }
    }
}
