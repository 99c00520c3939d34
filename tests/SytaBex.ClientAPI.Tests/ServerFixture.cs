/*
 * Starts one in-process server with a seeded user for a whole test collection and hands out API
 * clients pointed at it. InitializeAsync must run before NewClient or LoggedIn, because ServerUrl
 * is only set once the app has bound its port. Each client gets its own service provider, so
 * sessions and tokens are not shared between clients. The store stays alive across all tests in
 * the collection.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Extensions;
using SytaBex.Models;
using SytaBexServer;

namespace SytaBex.ClientAPI.Tests;

/// <summary>The stand-in server on a free loopback port, with one user, and clients wired as 003 wires them.</summary>
public sealed class ServerFixture : IAsyncLifetime
{
    public const string Email = "ann@example.com", Password = "pw-1";
    public SytaBexStore Store { get; } = new();
    public string ServerUrl { get; private set; }
    private WebApplication app;

    public async Task InitializeAsync()
    {
        Store.AddUser(Email, Password, "Ann", "Lee");
        // Port 0 lets the operating system pick a free port, so parallel runs do not clash.
        app = SytaBexServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" }, Store);
        await app.StartAsync();
        // Urls holds the real bound address only after StartAsync has returned.
        ServerUrl = app.Urls.First();
    }

    public async Task DisposeAsync() => await app.DisposeAsync();

    public (Client, IServiceProvider) NewClient()
    {
        // A scope is created so that scoped services can be resolved. A fresh collection per call
        // keeps each client's state separate.
        var provider = new ServiceCollection().AddLogging().AddSytaBexAPIClient().BuildServiceProvider().CreateScope().ServiceProvider;
        // The cast to the concrete Client exposes WebService, Session and the service groups the
        // tests use.
        var client = (Client)provider.GetRequiredService<IClient>();
        client.WebService.SetBasePath(ServerUrl + "/quoterweb/api");
        return (client, provider);
    }

    public async Task<Client> LoggedIn()
    {
        var (client, _) = NewClient();
        await client.LoginService.Login(new UserLogin { UserName = Email, Password = Password });
        return client;
    }
}

/// <summary>
/// Every test class marked [Collection("server")] shares one fixture, so data added by one test is
/// visible to the others.
/// </summary>
[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture> { }
