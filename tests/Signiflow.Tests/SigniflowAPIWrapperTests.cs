/*
 * Runs an in-process web server configured with one API key and an owner user, and drives
 * SigniflowAPIWrapper against it over HTTP. Each test gets its own server, started in
 * InitializeAsync and disposed afterwards. Quote builds a document with two signers, and its PDF
 * bytes travel as Base64.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging.Abstractions;
using Signiflow;
using Signiflow.SigniflowModels;
using SigniflowServer;

public class SigniflowAPIWrapperTests : IAsyncLifetime
{
    private WebApplication server;
    private string baseUrl;

    public async Task InitializeAsync()
    {
        // Port 0 lets the system pick a free port. Reading Urls after StartAsync gives the address
        // that was actually bound.
        server = SigniflowStandIn.Build(["--urls", "http://127.0.0.1:0", "--ApiKey", "key-1", "--UserEmail", "owner@example.com", "--UserFirstName", "Olive", "--UserLastName", "Owen"]);
        await server.StartAsync();
        baseUrl = server.Urls.First();
    }

    public async Task DisposeAsync() => await server.DisposeAsync();

    private static NewDocument Quote(byte[] pdf) => new()
    {
        documentName = "Q100-v1",
        documentOwnerEmail = "owner@example.com",
        document = Convert.ToBase64String(pdf),
        participants =
        [
            new NewParticipant { email = "ann@example.com", firstName = "Ann", lastName = "Lee", action = NewParticipantActionOption.Sign },
            new NewParticipant { email = "bob@example.com", firstName = "Bob", lastName = "Ray", action = NewParticipantActionOption.Sign }
        ]
    };

    [Fact]
    public async Task CreateDocument_ThenStatusOwnerAndDownload()
    {
        var api = new SigniflowAPIWrapper(baseUrl, "key-1", NullLogger.Instance);
        var pdf = "%PDF-1.4 quote"u8.ToArray();

        var created = await api.CreateNewDocument(Quote(pdf));
        Assert.True(created.success);

        // The document is looked up by the id that CreateNewDocument returned, and its
        // participants must come back in the order they were sent.
        var doc = await api.GetExistingDocumentAsync(created.documentId);
        Assert.Equal("In Progress", doc.status);
        Assert.Equal(["ann@example.com", "bob@example.com"], doc.participants.Select(p => p.email));
        var owner = await api.GetUser(doc.ownerId);
        Assert.Equal(("owner@example.com", "Olive Owen"), (owner.email, owner.userFullName));

        using var stream = await api.DownloadPDF(created.documentId);
        using var copy = new MemoryStream();
        await stream.CopyToAsync(copy);
        // The download must yield exactly the bytes that were sent as Base64 in the new document.
        Assert.Equal(pdf, copy.ToArray());
    }

    [Fact]
    public async Task WrongKeyIsRefused_AndUnknownDocumentIsNull()
    {
        var wrong = new SigniflowAPIWrapper(baseUrl, "other", NullLogger.Instance);
        // A wrong key is reported as success false, with the server's message, rather than thrown.
        // An unknown document id gives null rather than an error.
        var refused = await wrong.CreateNewDocument(Quote([1, 2]));
        Assert.False(refused.success);
        Assert.Equal("Unauthorized", refused.message);

        var api = new SigniflowAPIWrapper(baseUrl, "key-1", NullLogger.Instance);
        Assert.Null(await api.GetExistingDocumentAsync(999));
    }
}
