using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Http;
using Microsoft.AspNet.SignalR.Client.Transports;
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Logging;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Services
{
    /// <summary>
    /// Maintains the client's realtime WebSocket connection to the SytaBex notification hub
    /// (<c>QuoteNotificationHub</c>) and raises <see cref="QuoteChangeReceived"/> and
    /// <see cref="UserNotificationReceived"/> for the messages it receives.
    ///
    /// Reliability: the connection keeps retrying forever in the background with exponential
    /// backoff (5s, 10s, 30s, 60s, capped at 5 min) plus jitter, so intermittent connectivity is
    /// always repaired.
    /// </summary>
    public class RealtimeNotificationService : IDisposable
    {
        private const string HubName = "QuoteNotificationHub";

        private static readonly TimeSpan[] BackoffDelays = new[]
        {
            TimeSpan.FromSeconds(5),
            TimeSpan.FromSeconds(10),
            TimeSpan.FromSeconds(30),
            TimeSpan.FromSeconds(60),
            TimeSpan.FromMinutes(5)
        };

        private const double JitterFraction = 0.2;

        private readonly ILogger logger = LogProvider.For<RealtimeNotificationService>();
        private readonly object syncLock = new object();
        private readonly Random random = new Random();
        private readonly IWebService webService;

        private HubConnection connection;
        private string hubUrl;
        private bool shouldRun;
        private int failedAttempts;
        private Timer reconnectTimer;
        private bool connectFailureLogged;

        // Accepts certificates without policy errors, and otherwise defers to the process-wide
        // ServicePointManager validation callback, if one is set.
        private class RelaxedCertificateHttpClient : DefaultHttpClient
        {
            protected override HttpMessageHandler CreateHandler()
            {
                var handler = base.CreateHandler();
                if (handler is HttpClientHandler httpClientHandler)
                {
                    try
                    {
                        httpClientHandler.ServerCertificateCustomValidationCallback = (message, certificate, chain, sslPolicyErrors) =>
                        {
                            // Certificates that pass normal validation are accepted without
                            // consulting any callback.
                            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
                            {
                                return true;
                            }

                            // With no process-wide callback set, a certificate with policy errors
                            // is rejected.
                            var callback = System.Net.ServicePointManager.ServerCertificateValidationCallback;
                            return callback != null && callback(message, certificate, chain, sslPolicyErrors);
                        };
                    }
                    catch (NotSupportedException)
                    {
                        // Custom certificate validation is unsupported on this platform; keep the default.
                    }
                }

                return handler;
            }
        }

        /// <summary>Raised when a quote was modified and the calling user should re-fetch it.</summary>
        public event Action<QuoteChangeNotification> QuoteChangeReceived;

        /// <summary>Raised when a quote notification was added for the calling user.</summary>
        public event Action<UserRealtimeNotification> UserNotificationReceived;

        /// <summary>Raised each time the WebSocket connection is (re-)established.</summary>
        public event Action Connected;

        /// <summary>Raised each time the WebSocket connection is lost and a reconnect is scheduled.</summary>
        public event Action Disconnected;

        public bool IsConnected
        {
            get
            {
                // Reads the field once because another thread may replace or clear it between the
                // null check and the State read.
                var c = connection;
                return c != null && c.State == ConnectionState.Connected;
            }
        }

        public RealtimeNotificationService(IWebService webService)
        {
            this.webService = webService;
        }

        /// <summary>
        /// Starts the connection and keeps it alive (reconnecting forever with backoff) until
        /// <see cref="StopAsync"/> is called. The initial connect attempt is awaited, but a failed
        /// initial connect does not throw - the reconnect loop simply keeps trying in the background.
        /// </summary>
        public async Task StartAsync(string hubBaseUrl)
        {
            if (string.IsNullOrWhiteSpace(hubBaseUrl))
            {
                throw new ArgumentNullException(nameof(hubBaseUrl));
            }

            lock (syncLock)
            {
                shouldRun = true;
                // A restart begins a fresh backoff schedule and re-enables the one-time failure
                // log.
                failedAttempts = 0;
                connectFailureLogged = false;
                hubUrl = hubBaseUrl.TrimEnd('/') + "/signalr";
            }

            // Failures are handled inside TryConnectAsync, so only the argument check can make
            // StartAsync throw.
            await TryConnectAsync(true);
        }

        /// <summary>Stops the connection and cancels any pending reconnect.</summary>
        public async Task StopAsync()
        {
            HubConnection toStop;
            lock (syncLock)
            {
                shouldRun = false;
                // Cancels a pending reconnect so none starts after the service is stopped.
                reconnectTimer?.Dispose();
                reconnectTimer = null;
                // The connection is detached under the lock so its Closed event sees a mismatch
                // and does not schedule a reconnect.
                toStop = connection;
                connection = null;
            }

            if (toStop == null)
            {
                return;
            }

            try
            {
                // Dispose of the hub connection can block, so it runs on the thread pool.
                await Task.Run(() => toStop.Dispose());
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Error stopping realtime connection");
            }
        }

        public void Dispose()
        {
            try
            {
                // Blocks on the async stop because IDisposable is synchronous.
                Task.Run(() => StopAsync()).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                // Dispose must not throw.
            }
        }

        private async Task TryConnectAsync(bool allowTokenRefresh)
        {
            HubConnection conn;
            lock (syncLock)
            {
                // A timer that fires after StopAsync must not create a new connection.
                if (!shouldRun)
                {
                    return;
                }

                conn = new HubConnection(hubUrl, useDefaultUrl: false);

                // Authenticate with the current access token.
                conn.Headers["Authorization"] = "Bearer " + webService.CurrentAccessToken;

                var proxy = conn.CreateHubProxy(HubName);
                proxy.On<QuoteChangeNotification>("quoteChanged",
                    notification => QuoteChangeReceived?.Invoke(notification));
                proxy.On<UserRealtimeNotification>("userNotification",
                    notification => UserNotificationReceived?.Invoke(notification));

                // Reconnected fires after SignalR restores a prior connection - it
                // is the only signal that tells us a lost-then-restored connection is back.
                conn.Reconnected += () => Connected?.Invoke();
                // The closure captures this specific connection so the handler can tell whether it
                // is still current.
                conn.Closed += () => OnConnectionClosed(conn);

                // The new connection becomes current before its Start, so the Closed handler of
                // the replaced one sees itself superseded and does nothing.
                var superseded = connection;
                connection = conn;
                DisposeQuietly(superseded);
            }

            try
            {
                // Request the WebSocket transport explicitly, over a client with the relaxed certificate check.
                await conn.Start(new WebSocketTransport(new RelaxedCertificateHttpClient()));
                // A successful connect restarts the backoff schedule at its first entry.
                lock (syncLock)
                {
                    failedAttempts = 0;
                    connectFailureLogged = false;
                }
                logger.Info("Realtime WebSocket connection established");
                Connected?.Invoke();
            }
            catch (Exception ex)
            {
                // Only 401/403 responses trigger a refresh; network or server errors go straight
                // to backoff.
                if (allowTokenRefresh && IsAuthFailure(ex))
                {
                    // The access token was rejected. Refresh it once and retry;
                    // the retry sets allowTokenRefresh to false so it cannot loop.
                    try
                    {
                        logger.Debug("Realtime connect rejected, refreshing access token");
                        await webService.RefreshAccessToken();
                        // The retry passes false, so a second auth rejection falls through to the
                        // backoff path instead of refreshing again. The return skips
                        // ScheduleReconnect because the retry schedules its own if it fails.
                        await TryConnectAsync(false);
                        return;
                    }
                    catch (Exception refreshEx)
                    {
                        logger.Debug(refreshEx, "Token refresh for realtime connection failed");
                    }
                }

                lock (syncLock)
                {
                    // Logs the failure at Information only once per outage; the flag is reset by a
                    // successful connect or a new StartAsync.
                    if (!connectFailureLogged)
                    {
                        logger.LogInformation(ex, "Realtime connection unavailable, will keep retrying in the background");
                        connectFailureLogged = true;
                    }
                }

                ScheduleReconnect();
            }
        }

        private void OnConnectionClosed(HubConnection conn)
        {
            lock (syncLock)
            {
                // Closed also fires for connections that were replaced or stopped; only the
                // current connection of a running service may trigger a reconnect, otherwise old
                // connections would start duplicate loops.
                if (connection != conn || !shouldRun)
                {
                    // The service was stopped, or this connection was superseded by a newer one.
                    return;
                }
            }

            try
            {
                Disconnected?.Invoke();
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Error in Disconnected handler");
            }

            ScheduleReconnect();
        }

        private void ScheduleReconnect()
        {
            TimeSpan delay;
            lock (syncLock)
            {
                if (!shouldRun)
                {
                    return;
                }

                // The delay uses the count before incrementing, so the first failure waits about
                // 5s, the second about 10s, and so on.
                delay = GetBackoffDelay(failedAttempts, random);
                failedAttempts++;
                reconnectTimer?.Dispose();
                // One-shot timer (infinite period); the returned task is discarded, so
                // TryConnectAsync must handle its own failures. Disposing the previous timer first
                // means at most one reconnect is ever pending.
                reconnectTimer = new Timer(_ => _ = TryConnectAsync(true), null, delay, Timeout.InfiniteTimeSpan);
            }

            logger.Debug("Realtime reconnect scheduled in {0:n1}s", delay.TotalSeconds);
        }

        /// <summary>
        /// Returns the reconnect delay for the Nth consecutive failed attempt: the backoff schedule
        /// (5s, 10s, 30s, 60s, 300s) with roughly +/-20% jitter.
        /// </summary>
        public static TimeSpan GetBackoffDelay(int failedAttempts, Random random)
        {
            // Negative counts are clamped so the array index stays valid.
            if (failedAttempts < 0)
            {
                failedAttempts = 0;
            }

            // Attempts past the end of the schedule reuse its last entry, so attempt 4 and beyond
            // all wait about 5 minutes.
            var baseDelay = BackoffDelays[Math.Min(failedAttempts, BackoffDelays.Length - 1)];
            // Multiplier in [0.8, 1.2). For example, NextDouble 0.75 gives 1 + 0.5 * 0.2 = 1.1, so
            // a 30s base becomes 33s. Spreading retries keeps many clients from reconnecting in
            // lockstep.
            var jitter = 1 + (random.NextDouble() * 2 - 1) * JitterFraction;
            return TimeSpan.FromMilliseconds(baseDelay.TotalMilliseconds * jitter);
        }

        /// <summary>
        /// Whether an exception represents an HTTP 401/403 from the SignalR negotiate/handshake -
        /// an expired or tampered access token - as opposed to a network/server fault.
        /// </summary>
        public static bool IsAuthFailure(Exception ex)
        {
            // Walks the InnerException chain and recurses into every AggregateException branch,
            // since a task-based Start may wrap the HTTP error at any depth.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e is AggregateException aggregate)
                {
                    foreach (var inner in aggregate.InnerExceptions)
                    {
                        if (IsAuthFailure(inner))
                        {
                            return true;
                        }
                    }
                }

                if (e is HttpClientException httpEx)
                {
                    // A missing Response yields a null status, which matches neither code.
                    var status = httpEx.Response?.StatusCode;
                    if (status == System.Net.HttpStatusCode.Unauthorized || status == System.Net.HttpStatusCode.Forbidden)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void DisposeQuietly(HubConnection conn)
        {
            if (conn == null)
            {
                return;
            }

            try
            {
                // Fire-and-forget disposal keeps the lock in TryConnectAsync from being held while
                // the old connection shuts down.
                Task.Run(() => conn.Dispose());
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Error disposing superseded realtime connection");
            }
        }
    }
}
