/*
 * Tests a DocuSign SDK wrapper end to end against a local HTTP server built by DocuSignStandIn,
 * which xUnit starts before each test and disposes after it. Each test drives the wrapper through
 * its public async calls, then checks the result either from the wrapper's return values or by
 * reading the envelope JSON the server stored in its DocuSignStore service. The token field is
 * shared by most calls, and tests that list users first point the wrapper's OAuthBasePath at a
 * server.
 */
using System.Net.Http.Json;
using DocuSign;
using DocuSign.Models;
using DocuSignServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using static DocuSign.AnchorTabProcessor;

public class DocuSignSDKWrapperTests : IAsyncLifetime
{
    /// <summary>
    /// Both fields stay null until InitializeAsync runs. xUnit builds a new class instance for each
    /// test, so each test gets its own server.
    /// </summary>
    private WebApplication server;
    private string serverUrl;
    /// <summary>
    /// Expires one hour ahead, so it counts as usable. The near-expiry test uses one minute ahead
    /// instead.
    /// </summary>
    private readonly DocuSignTokenSet token = new() { AccessToken = "token-1", ExpiresAtUtc = DateTimeOffset.UtcNow.AddHours(1).ToString("o") };
    private readonly DocuSignSDKWrapper sdk = new(NullLoggerFactory.Instance);

    public async Task InitializeAsync()
    {
        // Port 0 lets the OS choose a free port. The address is read only after StartAsync so it
        // holds the port that was actually bound.
        server = DocuSignStandIn.Build(["--urls", "http://127.0.0.1:0", "--AccessToken", "token-1"]);
        await server.StartAsync();
        serverUrl = server.Urls.First();
    }

    public async Task DisposeAsync() => await server.DisposeAsync();

    private static byte[] MakePdf(string text)
    {
        var builder = new PdfDocumentBuilder();
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        // Writes the text in size 10 Helvetica at (40, 700) on one A4 page, so the anchor strings
        // can be found in the PDF text.
        builder.AddPage(PageSize.A4).AddText(text, 10, new(40, 700), font);
        return builder.Build();
    }

    [Fact]
    public async Task CreateEnvelope_TabsArrive_ThenEnvelopeHistoryAndCombinedDocument()
    {
        // The number after '#' picks the signer: the assertions below expect /s#1/ as a sign-here
        // tab for the first signer and /ds#2/ as a date-signed tab for the second.
        var pdf = MakePdf("Sign: /s#1/  Date: /ds#2/");
        var request = new DocuSignEnvelopeCreateRequest
        {
            EmailSubject = "Q100-v1",
            DocumentName = "Quote.pdf-Q100-v1",
            DocumentBase64 = Convert.ToBase64String(pdf),
            Signers = [new() { Email = "ann@example.com", Name = "Ann Lee", SignOrder = 1 }, new() { Email = "bob@example.com", Name = "Bob Ray", SignOrder = 2 }],
            FormFields =
            [
                new("esignCompany_1") { FormFieldInfo = new AnchorTabInfo { FieldName = "esignCompany_1", AnchorText = "cb-1", SignerNumber = 1, DocuSignFieldType = DocuSignFieldType.Check, Selected = true } },
                new("esignSsn_2") { FormFieldInfo = new AnchorTabInfo { FieldName = "esignSsn_2", AnchorText = "ssn-2", SignerNumber = 2, DocuSignFieldType = DocuSignFieldType.Text } },
                new("esignZip5_1") { FormFieldInfo = new AnchorTabInfo { FieldName = "esignZip5_1", AnchorText = "zip-1", SignerNumber = 1, DocuSignFieldType = DocuSignFieldType.Text } },
                new("esignZip5Dash4_1") { FormFieldInfo = new AnchorTabInfo { FieldName = "esignZip5Dash4_1", AnchorText = "zip4-1", SignerNumber = 1, DocuSignFieldType = DocuSignFieldType.Text } }
            ]
        };

        var summary = await sdk.CreateEnvelopeAsync(serverUrl + "/restapi", "acc-1", token, request, CancellationToken.None);

        // Reads the stored definition straight from the server, which bypasses the wrapper's own
        // read path. Signer index 0 and 1 follow the order of the request's Signers list.
        var signers = server.Services.GetRequiredService<DocuSignStore>().Envelopes[summary.EnvelopeId].Definition["recipients"]["signers"];
        var ann = signers[0]["tabs"];
        var bob = signers[1]["tabs"];
        Assert.Equal("/s#1/", (string)ann["signHereTabs"][0]["anchorString"]);
        Assert.Equal("esignCompany_1", (string)ann["companyTabs"][0]["tabLabel"]);
        // Both zip fields of signer 1 must land in one zipTabs array, in the same order they were
        // given in the request.
        Assert.Equal(["esignZip5_1", "esignZip5Dash4_1"], ann["zipTabs"].AsArray().Select(t => (string)t["tabLabel"]));
        // Selected = true is expected to arrive as the string "true", not as a JSON boolean.
        Assert.Equal("true", (string)ann["checkboxTabs"][0]["selected"]);
        Assert.Equal("/ds#2/", (string)bob["dateSignedTabs"][0]["anchorString"]);
        Assert.Equal("esignSsn_2", (string)bob["ssnTabs"][0]["tabLabel"]);
        // One Text field for signer 2 is expected twice: as an ssnTabs entry labelled with its
        // field name and as a textTabs entry anchored on its AnchorText.
        Assert.Equal("ssn-2", (string)bob["textTabs"][0]["anchorString"]);

        var info = await sdk.GetEnvelopeAsync(serverUrl + "/restapi", "acc-1", token, summary.EnvelopeId, CancellationToken.None);
        Assert.Equal(("sent", "Quote.pdf-Q100-v1"), (info.Status, info.DocName));
        Assert.NotNull(info.SentDateTime);

        var history = await sdk.GetEnvelopeHistoryAsync(serverUrl + "/restapi", "acc-1", token, summary.EnvelopeId, CancellationToken.None);
        // With two signers, the expected history has one Registered entry followed by two Sent
        // Invitations entries.
        Assert.Equal(["Registered", "Sent Invitations", "Sent Invitations"], history.Select(h => h.Action));
        Assert.All(history, h => Assert.NotNull(h.EventTimestamp));

        using var combined = await sdk.DownloadCombinedAsync(serverUrl + "/restapi", "acc-1", token, summary.EnvelopeId, CancellationToken.None);
        // The cast assumes the wrapper returns a MemoryStream. The combined bytes must equal the
        // uploaded PDF exactly.
        Assert.Equal(pdf, ((MemoryStream)combined).ToArray());
    }

    [Fact]
    public async Task CreateEnvelope_SignersSharingASignOrderGetTheirOwnRecipientIds()
    {
        var request = new DocuSignEnvelopeCreateRequest
        {
            EmailSubject = "Q101-v1",
            DocumentName = "Quote.pdf-Q101-v1",
            DocumentBase64 = Convert.ToBase64String(MakePdf("Sign: /s#1/  /s#2/")),
            Signers = [new() { Email = "ann@example.com", Name = "Ann Lee", SignOrder = 1 }, new() { Email = "bob@example.com", Name = "Bob Ray", SignOrder = 1 }]
        };

        var summary = await sdk.CreateEnvelopeAsync(serverUrl + "/restapi", "acc-1", token, request, CancellationToken.None);

        var signers = server.Services.GetRequiredService<DocuSignStore>().Envelopes[summary.EnvelopeId].Definition["recipients"]["signers"];
        // Both signers share SignOrder 1, yet each must still get a distinct recipientId.
        Assert.NotEqual((string)signers[0]["recipientId"], (string)signers[1]["recipientId"]);
    }

    [Fact]
    public async Task GetUsers_ListsTheDefaultAccountsUsers()
    {
        using var http = new HttpClient { BaseAddress = new Uri(serverUrl) };
        http.DefaultRequestHeaders.Authorization = new("Bearer", "token-1");
        // Adds a user to account acc-7 over the REST API before listing users through the wrapper.
        await http.PostAsJsonAsync("/restapi/v2.1/accounts/acc-7/users", new { newUsers = new[] { new { userName = "Ann Lee", email = "ann@example.com" } } });
        // This sets the path on the wrapper instance that belongs to this test only.
        sdk.OAuthBasePath = serverUrl;

        var users = await sdk.GetUsersAsync(token, CancellationToken.None);

        // Assert.Single fails unless exactly one user comes back, and it returns that user for the
        // email check.
        Assert.Equal("ann@example.com", Assert.Single(users).Email);
    }

    [Fact]
    public async Task GetUsers_OnAFreshServer_ListsTheAccountAndUserItWasStartedWith()
    {
        // A second server started with its own account and user options. await using disposes it
        // when the test ends.
        await using var fresh = DocuSignStandIn.Build(["--urls", "http://127.0.0.1:0", "--AccessToken", "token-1", "--AccountId", "acc-2", "--UserName", "Ann Lee", "--UserEmail", "ann@example.com"]);
        await fresh.StartAsync();
        sdk.OAuthBasePath = fresh.Urls.First();

        var users = await sdk.GetUsersAsync(token, CancellationToken.None);

        Assert.Equal("ann@example.com", Assert.Single(users).Email);
    }

    [Fact]
    public async Task TokenNearExpiryNeedsSignIn_AndUnknownEnvelopeThrows()
    {
        var nearExpiry = new DocuSignTokenSet { AccessToken = "token-1", ExpiresAtUtc = DateTimeOffset.UtcNow.AddMinutes(1).ToString("o") };
        Assert.False(sdk.IsTokenUsable(nearExpiry));
        // An unusable token makes EnsureUserTokenAsync throw rather than sign in.
        await Assert.ThrowsAsync<InvalidOperationException>(() => sdk.EnsureUserTokenAsync(nearExpiry, CancellationToken.None));

        // An envelope id the server does not know is expected to surface as an
        // HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => sdk.GetEnvelopeAsync(serverUrl + "/restapi", "acc-1", token, "missing", CancellationToken.None));
    }
}
