/*
 * Checks that quote changes and lead assignments reach a client over the realtime connection. The
 * test logs in through the API, then seeds a quote straight into the server's store and creates a
 * lead. It subscribes completion sources to the two notification events and connects after
 * swapping in a token that login did not return. It then triggers a status change and an
 * assignment through the API and waits for both pushes. Last, it disconnects.
 */
using Microsoft.Extensions.DependencyInjection;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Tests;

[Collection("server")]
public class RealtimeTests(ServerFixture server)
{
    [Fact]
    public async Task QuoteChangeAndLeadAssignment_ArePushed_AfterRefreshingARejectedToken()
    {
        var (api, services) = server.NewClient();
        await api.LoginService.Login(new UserLogin { UserName = ServerFixture.Email, Password = ServerFixture.Password });
        // The quote goes into the store directly, not through the API, and is owned by the
        // logged-in user so that user's connection hears of it.
        var quote = server.Store.AddQuote(new Quote { QuoteNumber = "Q-900", fidUser = api.Session.User.UserID });
        var lead = await api.Leads.Create(new Lead { ClientName = "Pushed" });

        var realtime = services.GetRequiredService<RealtimeNotificationService>();
        var quoteChanged = new TaskCompletionSource<QuoteChangeNotification>();
        var notified = new TaskCompletionSource<UserRealtimeNotification>();
        // The filter on idQuote ignores changes to other quotes in the shared store, and
        // TrySetResult keeps a repeat event from throwing.
        realtime.QuoteChangeReceived += n => { if (n.idQuote == quote.idQuote) quoteChanged.TrySetResult(n); };
        realtime.UserNotificationReceived += n => notified.TrySetResult(n);

        // The connection must still come up below, so the test passes only if StartAsync copes
        // with a token the server did not issue.
        api.WebService.SetToken("expired");
        await realtime.StartAsync(server.ServerUrl + "/quoterweb");
        Assert.True(realtime.IsConnected);

        await api.Quotes.SetStatus(quote.idQuote, new StatusChange { Status = QuoteStatusEnum.Active });
        await api.Leads.AssignTo(lead.idLead, api.Session.User.UserID);
        // WaitAsync throws TimeoutException after ten seconds if no matching push arrives.
        var change = await quoteChanged.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var notification = await notified.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal((QuoteChangeEventType.StatusChanged, "Q-900"), (change.EventType, change.QuoteNumber));
        Assert.Equal((UserRealtimeEventType.LeadAssigned, lead.idLead), (notification.EventType, notification.EntityId));

        await realtime.StopAsync();
        Assert.False(realtime.IsConnected);
    }
}
