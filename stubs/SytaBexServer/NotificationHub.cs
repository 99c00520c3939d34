// Stands in for the SytaBex server: the SignalR 2 hub QuoteNotificationHub under
// /quoterweb/signalr, as far as a WebSockets client of the old SignalR protocol needs it
// (negotiate, connect, start, keep-alive, abort) plus server-to-client invocations of
// quoteChanged and userNotification. The caller must send the bearer token of a logged-in user.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using Newtonsoft.Json;

namespace SytaBexServer;

public static class NotificationHub
{
    private const string HubName = "QuoteNotificationHub";
    private static readonly TimeSpan KeepAliveTimeout = TimeSpan.FromSeconds(20);

    private class HubClient
    {
        public int UserId;
        public WebSocket Socket;
        public readonly SemaphoreSlim SendLock = new(1, 1);
    }

    public static void Map(WebApplication app, SytaBexStore store)
    {
        var tokens = new ConcurrentDictionary<string, int>();
        var clients = new ConcurrentDictionary<string, HubClient>();

        store.QuoteChanged += n => Broadcast(clients.Values, "quoteChanged", n);
        store.UserNotified += (userId, n) => Broadcast(clients.Values.Where(c => c.UserId == userId), "userNotification", n);

        var hub = app.MapGroup("/quoterweb/signalr");
        hub.MapGet("negotiate", (HttpContext c, string clientProtocol) =>
        {
            var connectionId = Guid.NewGuid().ToString();
            // The connection token is sent as plain text: the connection id, a colon and a random
            // part. SignalR 2 instead protects the token with its data protection, and it carries
            // the connection id and the user name.
            var token = connectionId + ":" + Guid.NewGuid().ToString("N");
            tokens[token] = ((SytaBex.Models.User)c.Items["user"]).idUser;
            return Results.Content(JsonConvert.SerializeObject(new
            {
                Url = "/quoterweb/signalr",
                ConnectionToken = token,
                ConnectionId = connectionId,
                KeepAliveTimeout = KeepAliveTimeout.TotalSeconds,
                DisconnectTimeout = 30.0,
                ConnectionTimeout = 110.0,
                TryWebSockets = true,
                ProtocolVersion = clientProtocol,
                TransportConnectTimeout = 5.0,
                LongPollDelay = 0.0
            }), "application/json");
        });

        async Task Connect(HttpContext c, string connectionToken)
        {
            if (!c.WebSockets.IsWebSocketRequest || connectionToken == null || !tokens.TryGetValue(connectionToken, out var userId))
            {
                c.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }

            var client = new HubClient { UserId = userId, Socket = await c.WebSockets.AcceptWebSocketAsync() };
            clients[connectionToken] = client;
            using var stop = CancellationTokenSource.CreateLinkedTokenSource(c.RequestAborted);
            try
            {
                // The init message tells the client its transport is connected.
                await Send(client, "{\"S\":1,\"M\":[]}");
                _ = KeepAlive(client, stop.Token);

                // Nothing is invoked on this hub by the client; frames are read only to see the close.
                var buffer = new byte[4096];
                while (client.Socket.State == WebSocketState.Open)
                {
                    var received = await client.Socket.ReceiveAsync(buffer, stop.Token);
                    if (received.MessageType == WebSocketMessageType.Close)
                        await client.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                }
            }
            catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
            {
            }
            finally
            {
                stop.Cancel();
                clients.TryRemove(connectionToken, out _);
            }
        }

        hub.Map("connect", Connect);
        hub.Map("reconnect", Connect);
        // Start answers "started" to any request, without looking at the connection token. SignalR
        // 2 checks the token on every request except negotiate, and refuses a token it cannot
        // read.
        hub.MapGet("start", () => Results.Content("{\"Response\":\"started\"}", "application/json"));
        hub.Map("abort", (string connectionToken) =>
        {
            tokens.TryRemove(connectionToken ?? "", out _);
            if (clients.TryRemove(connectionToken ?? "", out var client))
                client.Socket.Abort();
            return Results.Ok();
        });
    }

    /// <summary>An empty object every third of the keep-alive timeout keeps the client's link alive.</summary>
    private static async Task KeepAlive(HubClient client, CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(KeepAliveTimeout / 3, token);
                await Send(client, "{}");
            }
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException or ObjectDisposedException)
        {
        }
    }

    private static void Broadcast(IEnumerable<HubClient> targets, string method, object argument)
    {
        var message = JsonConvert.SerializeObject(new
        {
            C = Guid.NewGuid().ToString("N"),
            M = new[] { new { H = HubName, M = method, A = new[] { argument } } }
        });
        foreach (var client in targets.ToList())
            _ = Send(client, message);
    }

    private static async Task Send(HubClient client, string text)
    {
        await client.SendLock.WaitAsync();
        try
        {
            if (client.Socket.State == WebSocketState.Open)
                await client.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (Exception ex) when (ex is WebSocketException or ObjectDisposedException)
        {
        }
        finally
        {
            client.SendLock.Release();
        }
    }
}
