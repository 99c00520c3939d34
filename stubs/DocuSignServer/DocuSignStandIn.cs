// Stand-in for the DocuSign eSignature REST API v2.1 server, under /restapi/v2.1/accounts/{accountId}:
// envelopes create (POST envelopes), get (GET envelopes/{id}), documents (GET envelopes/{id}/documents/{documentId|combined}),
// audit events (GET envelopes/{id}/audit_events), users (GET/POST users); and the OAuth userinfo call (GET /oauth/userinfo).
// Loopback, in-memory: it keeps the envelopes and users it is sent and answers from them; the audit trail records
// what happened to each envelope here. Requests need a bearer token (when started with --AccessToken, that one).
// Sign-in itself (token issue) is not rebuilt: the token stands for the user the server was started with
// (--AccountId, --UserName, --UserEmail), who is a user of that account and whom userinfo answers with.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UglyToad.PdfPig.Writer;

namespace DocuSignServer;

public sealed class StoredEnvelope
{
    public string AccountId { get; init; }
    public string EnvelopeId { get; init; }
    /// <summary>The envelope definition as it was posted.</summary>
    public JsonObject Definition { get; init; }
    public List<(string DocumentId, string Name, byte[] Bytes)> Documents { get; init; }
    public string Status { get; set; }
    public DateTime Created { get; init; }
    public DateTime? Sent { get; set; }
    public DateTime StatusChanged { get; set; }
    public List<(DateTime Time, string UserName, string Action, string Message)> Audit { get; } = new();
}

public sealed class DocuSignStore
{
    /// <summary>
    /// Everything is kept in memory only. Every envelope and user is lost when the process stops,
    /// unlike the real service.
    /// </summary>
    public ConcurrentDictionary<string, StoredEnvelope> Envelopes { get; } = new();
    public ConcurrentDictionary<string, List<JsonObject>> Users { get; } = new();
    /// <summary>Accounts in the order they were first used.</summary>
    public ConcurrentQueue<string> Accounts { get; } = new();

    internal void Touch(string accountId)
    {
        if (!Accounts.Contains(accountId)) Accounts.Enqueue(accountId);
    }
}

public static class DocuSignStandIn
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSingleton<DocuSignStore>();
        var app = builder.Build();
        var store = app.Services.GetRequiredService<DocuSignStore>();
        var requiredToken = app.Configuration["AccessToken"];
        var startAccountId = app.Configuration["AccountId"];
        // userId is a fresh GUID on each start, so the signed-in user's id changes on every
        // restart, unlike a real user's id.
        var startUser = new JsonObject { ["userId"] = Guid.NewGuid().ToString(), ["userName"] = app.Configuration["UserName"], ["email"] = app.Configuration["UserEmail"] };
        if (!string.IsNullOrEmpty(startAccountId))
        {
            store.Touch(startAccountId);
            if (!string.IsNullOrWhiteSpace((string)startUser["email"])) store.Users[startAccountId] = new List<JsonObject> { startUser };
        }

        // Without --AccessToken, any non-empty bearer token passes. The real service checks each
        // token, so a token that works here proves nothing there.
        app.Use(async (context, next) =>
        {
            var auth = context.Request.Headers.Authorization.ToString();
            var token = auth.StartsWith("Bearer ") ? auth[7..].Trim() : "";
            if (token.Length == 0 || (!string.IsNullOrEmpty(requiredToken) && token != requiredToken))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await context.Response.WriteAsJsonAsync(new { errorCode = "USER_AUTHENTICATION_FAILED", message = "Missing or invalid bearer token." });
                return;
            }
            await next();
        });

        var api = app.MapGroup("/restapi/v2.1/accounts/{accountId}");

        api.MapPost("/envelopes", async (string accountId, HttpRequest request) =>
        {
            var definition = await JsonNode.ParseAsync(request.Body) as JsonObject;
            var documents = new List<(string, string, byte[])>();
            foreach (var d in definition?["documents"] as JsonArray ?? new JsonArray())
            {
                try { documents.Add(((string)d["documentId"], (string)d["name"], Convert.FromBase64String((string)d["documentBase64"] ?? ""))); }
                catch (FormatException) { return Error("INVALID_REQUEST_BODY", "documentBase64 is not base64."); }
            }
            if (documents.Count == 0 || documents.Any(d => d.Item3.Length == 0))
                return Error("ENVELOPE_IS_INCOMPLETE", "The envelope has no documents.");

            var now = DateTime.UtcNow;
            var envelope = new StoredEnvelope
            {
                AccountId = accountId,
                EnvelopeId = Guid.NewGuid().ToString(),
                Definition = definition,
                Documents = documents,
                Status = "created",
                Created = now,
                StatusChanged = now
            };
            envelope.Audit.Add((now, "", "Registered", "The envelope was created"));
            // Here a status of sent only sets fields and writes audit lines. No invitation email
            // goes out, and no endpoint here moves the envelope on to delivered or completed, as
            // real signing would.
            if (string.Equals((string)definition["status"], "sent", StringComparison.OrdinalIgnoreCase))
            {
                envelope.Status = "sent";
                envelope.Sent = now;
                foreach (var signer in definition["recipients"]?["signers"] as JsonArray ?? new JsonArray())
                    envelope.Audit.Add((now, (string)signer["name"], "Sent Invitations", $"Sent an invitation to {signer["name"]} ({signer["email"]})"));
            }
            store.Touch(accountId);
            store.Envelopes[envelope.EnvelopeId] = envelope;
            return Results.Created($"/envelopes/{envelope.EnvelopeId}",
                new { envelopeId = envelope.EnvelopeId, status = envelope.Status, statusDateTime = now.ToString("o"), uri = $"/envelopes/{envelope.EnvelopeId}" });
        });

        api.MapGet("/envelopes/{envelopeId}", (string accountId, string envelopeId) =>
            Find(store, accountId, envelopeId) is not { } e
                ? NotFound(envelopeId)
                : Results.Ok(new
                {
                    envelopeId = e.EnvelopeId,
                    status = e.Status,
                    emailSubject = (string)e.Definition["emailSubject"],
                    emailBlurb = (string)e.Definition["emailBlurb"],
                    createdDateTime = e.Created.ToString("o"),
                    sentDateTime = e.Sent?.ToString("o"),
                    statusChangedDateTime = e.StatusChanged.ToString("o"),
                    envelopeDocuments = e.Documents.Select((d, i) => new
                    {
                        documentId = d.DocumentId,
                        name = d.Name,
                        type = "content",
                        order = i + 1,
                        uri = $"/envelopes/{e.EnvelopeId}/documents/{d.DocumentId}"
                    })
                }));

        api.MapGet("/envelopes/{envelopeId}/documents/{documentId}", (string accountId, string envelopeId, string documentId) =>
        {
            if (Find(store, accountId, envelopeId) is not { } e) return NotFound(envelopeId);
            if (documentId == "combined")
            {
                // Documents are returned exactly as posted and labelled application/pdf, whatever
                // their file extension. The real service converts non-PDF documents to PDF.
                var bytes = e.Documents.Count == 1 ? e.Documents[0].Bytes : PdfMerger.Merge(e.Documents.Select(d => d.Bytes).ToArray());
                return Results.File(bytes, "application/pdf");
            }
            var doc = e.Documents.FirstOrDefault(d => d.DocumentId == documentId);
            return doc.Bytes == null ? NotFound(documentId) : Results.File(doc.Bytes, "application/pdf");
        });

        api.MapGet("/envelopes/{envelopeId}/audit_events", (string accountId, string envelopeId) =>
            Find(store, accountId, envelopeId) is not { } e
                ? NotFound(envelopeId)
                : Results.Ok(new
                {
                    auditEvents = e.Audit.Select(a => new
                    {
                        eventFields = new[]
                        {
                            new { name = "logTime", value = a.Time.ToString("o") },
                            new { name = "Source", value = "API" },
                            new { name = "UserName", value = a.UserName },
                            new { name = "Action", value = a.Action },
                            new { name = "Message", value = a.Message },
                            new { name = "EnvelopeStatus", value = e.Status }
                        }
                    })
                }));

        api.MapPost("/users", async (string accountId, HttpRequest request) =>
        {
            var body = await JsonNode.ParseAsync(request.Body);
            var added = new List<JsonObject>();
            foreach (var u in body?["newUsers"] as JsonArray ?? new JsonArray())
            {
                if (string.IsNullOrWhiteSpace((string)u["email"])) return Error("INVALID_EMAIL_ADDRESS_FOR_USER", "A user needs an email.");
                added.Add(new JsonObject { ["userId"] = Guid.NewGuid().ToString(), ["userName"] = (string)u["userName"], ["email"] = (string)u["email"] });
            }
            store.Touch(accountId);
            var users = store.Users.GetOrAdd(accountId, _ => new List<JsonObject>());
            lock (users) users.AddRange(added);
            return Results.Created("/users", new { newUsers = added.Select(a => a.DeepClone()) });
        });

        api.MapGet("/users", (string accountId) =>
        {
            var users = store.Users.TryGetValue(accountId, out var list) ? list : new List<JsonObject>();
            lock (users) return Results.Ok(new { users = users.Select(u => u.DeepClone()).ToList(), resultSetSize = users.Count.ToString() });
        });

        // The signed-in user and the accounts this server was started with or has been sent anything for; the first
        // one is the default.
        app.MapGet("/oauth/userinfo", (HttpRequest request) => Results.Ok(new
        {
            sub = (string)startUser["userId"],
            name = (string)startUser["userName"],
            email = (string)startUser["email"],
            accounts = store.Accounts.Select((a, i) => new
            {
                account_id = a,
                is_default = i == 0 ? "true" : "false",
                base_uri = $"{request.Scheme}://{request.Host}"
            })
        }));

        return app;
    }

    private static StoredEnvelope Find(DocuSignStore store, string accountId, string envelopeId) =>
        store.Envelopes.TryGetValue(envelopeId, out var e) && e.AccountId == accountId ? e : null;

    private static IResult Error(string code, string message) =>
        Results.BadRequest(new { errorCode = code, message });

    private static IResult NotFound(string id) =>
        Results.NotFound(new { errorCode = "NOT_FOUND", message = $"'{id}' was not found." });
}
