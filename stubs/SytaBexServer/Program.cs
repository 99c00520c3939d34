// Stands in for the SytaBex server: host setup. Start with
//   dotnet run --project stubs/SytaBexServer -- --urls http://127.0.0.1:5080 --user me@example.com --password secret
// The API answers under /quoterweb/api, the SignalR 2 hub under /quoterweb/signalr, the Cloudia
// assistant stand-in under /assistant.
using Microsoft.AspNetCore.ResponseCompression;

namespace SytaBexServer;

public static class SytaBexServerApp
{
    /// <summary>
    /// Builds the stand-in over the given store (a new one when null); "--user"/"--password"
    /// create a login.
    /// </summary>
    public static WebApplication Create(string[] args, SytaBexStore store = null)
    {
        store ??= new SytaBexStore();
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton(store);
        builder.Services.AddRequestDecompression();
        builder.Services.AddResponseCompression(o => o.Providers.Add<GzipCompressionProvider>());

        var user = builder.Configuration["user"];
        if (!string.IsNullOrEmpty(user))
            store.AddUser(user, builder.Configuration["password"] ?? "");

        var app = builder.Build();
        app.UseWebSockets();
        app.UseRequestDecompression();
        app.UseResponseCompression();
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            if (path.StartsWith("/quoterweb/", StringComparison.OrdinalIgnoreCase)
                && !path.StartsWith("/quoterweb/api/login", StringComparison.OrdinalIgnoreCase))
            {
                var auth = context.Request.Headers.Authorization.ToString();
                if (!auth.StartsWith("Bearer ") || !store.AccessTokens.TryGetValue(auth.Substring(7), out var userId))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    context.Response.ContentType = "application/json";
                    await context.Response.WriteAsync("{\"Message\":\"Authorization has been denied for this request.\"}");
                    return;
                }
                context.Items["user"] = store.Users.Get(userId).User;
            }
            await next();
        });

        Api.Map(app.MapGroup("/quoterweb/api"), store);
        NotificationHub.Map(app, store);
        Assistant.Map(app, store);
        return app;
    }

    public static void Main(string[] args) => Create(args).Run();
}
