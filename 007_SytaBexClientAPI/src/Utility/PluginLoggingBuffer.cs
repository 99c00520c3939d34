using Microsoft.Extensions.Logging;
using SytaBex.ClientAPI.Repositories;
using SytaBex.Models.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Logging;

namespace SytaBex.ClientAPI.Utility
{
    /// <summary>
    /// A log item queue that sends logging data to the SytaBex server,
    /// designed to be used by plugins. 
    /// </summary>
    public class PluginLoggingBuffer : IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// Append starts a background flush once the queue holds this many items.
        /// </summary>
        private const uint DefaultLogQueueSize = 20;
        /// <summary>
        /// This is the total number of attempts, 3 seconds apart. The wait also runs after the last
        /// failure, so at worst there are 5 attempts with 15 seconds of delay.
        /// </summary>
        private const int RetryCount = 5;
        private const int RetryDelaySeconds = 3; 
        /// <summary>
        /// This value is also the timeout for reading the log level in GetLogLevelAsync.
        /// </summary>
        private const int DisposalWaitTimeoutSeconds = 5;
        /// <summary>
        /// Disposal polls every 20 ms for up to 5000 ms, which is at most 250 checks.
        /// </summary>
        private const int DisposalWaitTimeoutIntervalMS = 20;

        private PluginsRepository _pluginsRepository;
        private string _pluginIdentifier;
        /// <summary>
        /// Number of flushes that are pending or running. Append starts a background flush only
        /// when this is zero, and disposal waits until it returns to zero.
        /// </summary>
        private int _activeFlushes = 0;

        private readonly ILogger _logger;

        /// <summary>
        /// Items in the queue that still have not been flushed.
        /// </summary>
        public int ItemsInQueue => logItems.Count;

        /// <summary>
        /// The number of items allowed in the log queue before flushing occurs.
        /// </summary>
        public uint MaxLogQueueSize { get; set; } = DefaultLogQueueSize;

        /// <summary>
        /// The list is also the lock object for adding, copying and clearing.
        /// </summary>
        private readonly List<LogItem> logItems = new List<LogItem>();        

        /// <summary>
        /// Creates a new log queue and initializes it.
        /// </summary>
        /// <param name="pluginIdentifier">Plugin identifier</param>
        /// <param name="pluginsRepository">The plugin repository instance</param>
        /// <param name="loggerFactory">Optional logger factory for logging internal operations</param>
        public PluginLoggingBuffer(string pluginIdentifier, PluginsRepository pluginsRepository, ILoggerFactory? loggerFactory = null)
        {
            _pluginsRepository = pluginsRepository;
            _pluginIdentifier = pluginIdentifier;
            _logger = loggerFactory?.CreateLogger<PluginLoggingBuffer>();
        }                

        /// <summary>
        /// maxRetryCount counts all attempts. A value of 0 or less makes no attempt. Items already
        /// taken off the queue are not sent and are not put back, and the same happens after every
        /// attempt fails.
        /// </summary>
        public async Task FlushAsync(int maxRetryCount = RetryCount, int retryDelaySeconds = RetryDelaySeconds, CancellationToken? cancellationToken = default)
        {
            try
            {
                Interlocked.Increment(ref _activeFlushes);

                if (logItems.Count > 0)
                {
                    List<LogItem> itemsToFlush = new();

                    lock (logItems)
                    {
                        // Create a copy of the current log items to save and start working on,
                        // so that new additions to the 'logItems' list can occur while processing happens
                        // (within the thread lock above.)
                        itemsToFlush.AddRange(logItems);

                        // Clear all pending log items from queue, task is to send current ones to the server
                        logItems.Clear();
                    }

                    // Another flush may have emptied the queue between the count check and the
                    // lock. In that case nothing is sent.
                    if (itemsToFlush.Count == 0)
                        return;

                    _logger?.LogDebug("Flushing {count} logging items", itemsToFlush.Count);

                    int tryCount = 1;

                    while (tryCount <= maxRetryCount)
                    {
                        try
                        {
                            _logger?.LogTrace("Calling pluginRespository.AddLogs");

                            await _pluginsRepository.AddLogs(_pluginIdentifier, itemsToFlush);

                            _logger?.LogTrace("pluginRespository.AddLogs successful");
                            break;
                        }
                        catch (Exception ex)
                        {
                            _logger?.LogDebug(ex, "pluginRespository.AddLogs threw an exception");

                            // A cancelled or failed wait stops further attempts, and the batch is
                            // not sent.
                            if (!await WaitToRetry(retryDelaySeconds, cancellationToken))
                            {
                                _logger?.LogDebug("Not retrying any more, retry count = {retryCount} of {max}", tryCount, maxRetryCount);
                                break;
                            }
                            else
                                _logger?.LogDebug("Retrying log items flush, retry {retry} of {max}", tryCount, maxRetryCount);
                        }

                        tryCount++;
                    }

                    // This is reached only when every attempt failed and every wait completed. A
                    // cancelled wait breaks out with tryCount no greater than the maximum.
                    if (tryCount > maxRetryCount)
                        _logger?.LogWarning("Not retrying to flush log entries any more, retry count reached");
                }
            }
            catch (Exception ex)
            {                
                // Any other exception ends the flush quietly. The finally block still releases
                // the flush count.
                return;
            }
            finally
            {
              
                Interlocked.Decrement(ref _activeFlushes);
            }
        }

        /// <summary>
        /// Waits the specified number of seconds while awaiting, returning true if it waited the
        /// full period of time successfully, false if the wait was cancelled with an exception
        /// </summary>
        private async Task<bool> WaitToRetry(int retryDelaySeconds, CancellationToken? cancellationToken = default)
        {
            try
            {
                _logger?.LogTrace("Waiting {waitSeconds} seconds before retrying", retryDelaySeconds);
                // A null token gives a wait that cannot be cancelled.
                await Task.Delay(TimeSpan.FromSeconds(retryDelaySeconds), cancellationToken ?? CancellationToken.None);

                return true;
            }
            catch (TaskCanceledException tce)
            {
                return false;
            }
            catch (Exception ex)
            { 
                return false;
            }
        }

        /// <summary>
        /// Adds a new logging item and checks the queue size, flushing it if necessary
        /// </summary>
        public void Append(LogItem logItem)
        {            
            lock (logItems)
            {
                logItems.Add(logItem);                
            }

            // With MaxLogQueueSize at 0 every append qualifies, so each append starts a flush
            // unless one is already running.
            if (logItems.Count >= MaxLogQueueSize && Interlocked.CompareExchange(ref _activeFlushes, 1, 0) == 0)
            {
                _logger?.Trace("Log buffer full ({count} items), flushing in background task", logItems.Count);

                // This uses the default retry settings. Append returns without waiting for the
                // send.
                Task.Run(async () =>
                {
                    try
                    {
                        await FlushAsync();
                    }
                    finally
                    {
                        Interlocked.Decrement(ref _activeFlushes);
                    }
                });
            }
        }

        public void Clear()
        {
            lock (logItems)
            {
                logItems.Clear();
            }
        }

        public async ValueTask DisposeAsync()
        {
            try
            {
                _logger?.Trace("DisposeAsync called, log queue size is {count}", logItems?.Count);

                // The awaited flush sends the remaining items. The loop below then waits for a
                // background flush started by Append.
                if (logItems?.Count > 0)
                {                    
                    await FlushAsync();
                }

                // Wait until flushing is done, but apply a timeout just in case
                int timeout = DisposalWaitTimeoutSeconds* 1000;
                while (Volatile.Read(ref _activeFlushes) > 0 && timeout > 0)
                { 
                    await Task.Delay(DisposalWaitTimeoutIntervalMS);
                    timeout-=DisposalWaitTimeoutIntervalMS;
                }
            }
            catch (Exception ex)
            { 
                // task cancelled exceptions and so on

                // We want this method to complete and not hang, so we don't throw or wait
                // possibly indefinitely beyond the log flushing process above

                return;
            }
        }

        public void Dispose()
        {
            if (logItems?.Count > 0)
            {
                // This is not awaited, so Dispose returns before the send completes. DisposeAsync
                // waits for it.
                FlushAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets the appropriate LogLevel for a plugin in a central location from SytaBex,
        /// falling back to the default level if it cannot be retrieved in time.
        /// </summary>
        public async Task<LogLevel> GetLogLevelAsync(LogLevel defaultLevel= LogLevel.Information)
        {
            try
            {
                // If the read times out after 5 seconds or fails, defaultLevel is returned.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(DisposalWaitTimeoutSeconds));

                var logLevel = await _pluginsRepository.GetLogLevel(_pluginIdentifier, defaultLevel, cts.Token);

                return logLevel;
            }
            catch (Exception ex) 
            { 
                return defaultLevel;
            }
            
        }
    }
}
