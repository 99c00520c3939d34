// Stand-in for the Signiflow REST API server: Document create (POST /Document), get
// (GET /Document/{id}), download (GET /Document/Download/{id}) and User get (GET /User/{id}).
// Loopback, in-memory: it keeps the documents it is sent and answers from them. Every request
// must carry the X-API-Key it was started with (setting "ApiKey"); others get 401. The key's user, with
// the names it holds, is started with it (--UserEmail, --UserFirstName, --UserLastName); any other owner
// email becomes a user with no names.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace SigniflowServer;

public static class SigniflowStandIn
{
    public sealed class StoredUser
    {
        public long Id { get; init; }
        public string Email { get; init; }
        public string FirstName { get; init; }
        public string LastName { get; init; }
    }

    public sealed class StoredDocument
    {
        public long Id { get; init; }
        public string Name { get; init; }
        public long OwnerId { get; init; }
        public string Status { get; set; }
        public byte[] Pdf { get; init; }
        public JsonArray Participants { get; init; }
        public DateTime Created { get; init; }
        public DateTime LastModified { get; set; }
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        var apiKey = app.Configuration["ApiKey"];
        if (string.IsNullOrEmpty(apiKey))
            throw new InvalidOperationException("Start the Signiflow stand-in with --ApiKey <key>.");

        var documents = new ConcurrentDictionary<long, StoredDocument>();
        var users = new ConcurrentDictionary<string, StoredUser>(StringComparer.OrdinalIgnoreCase);
        long nextDocumentId = 0, nextUserId = 0, nextParticipantId = 0;
        var userEmail = app.Configuration["UserEmail"];
        if (!string.IsNullOrWhiteSpace(userEmail))
            users[userEmail] = new StoredUser { Id = ++nextUserId, Email = userEmail, FirstName = app.Configuration["UserFirstName"], LastName = app.Configuration["UserLastName"] };

        app.Use(async (context, next) =>
        {
            if (context.Request.Headers["X-API-Key"] != apiKey)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await context.Response.WriteAsJsonAsync(new { title = "Unauthorized", message = "Missing or invalid X-API-Key" });
                return;
            }
            await next();
        });

        app.MapPost("/Document", async (HttpRequest request) =>
        {
            var body = await JsonNode.ParseAsync(request.Body) as JsonObject;
            var name = (string)body?["documentName"];
            var content = (string)body?["document"];
            var participants = body?["participants"] as JsonArray;
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(content) || participants == null || participants.Count == 0)
                return Results.BadRequest(new { title = "Invalid document", errors = "documentName, document and participants are required" });
            byte[] pdf;
            try { pdf = Convert.FromBase64String(content); }
            catch (FormatException) { return Results.BadRequest(new { title = "Invalid document", errors = "document is not base64" }); }

            var ownerEmail = (string)body["documentOwnerEmail"] ?? "";
            var owner = users.GetOrAdd(ownerEmail, e => new StoredUser { Id = Interlocked.Increment(ref nextUserId), Email = e });
            var now = DateTime.UtcNow;
            var stored = new StoredDocument
            {
                Id = Interlocked.Increment(ref nextDocumentId),
                Name = name,
                OwnerId = owner.Id,
                // A document sent without e-mails waits to be released by its owner.
                Status = (bool?)body["sendEmail"] == false ? "Pending Release" : "In Progress",
                Pdf = pdf,
                Created = now,
                LastModified = now,
                Participants = new JsonArray(participants.Select(p => (JsonNode)new JsonObject
                {
                    ["id"] = Interlocked.Increment(ref nextParticipantId),
                    ["email"] = (string)p["email"],
                    ["firstName"] = (string)p["firstName"],
                    ["lastName"] = (string)p["lastName"],
                    ["actionRequired"] = ((int?)p["action"] ?? 0) == 4 ? "Approve" : "Sign Document",
                    ["actionTaken"] = null,
                    ["actionDate"] = null
                }).ToArray())
            };
            documents[stored.Id] = stored;
            return Results.Ok(new { documentId = stored.Id, message = "Document created", success = true });
        });

        app.MapGet("/Document/{id:long}", (long id) =>
            documents.TryGetValue(id, out var d)
                ? Results.Ok(new
                {
                    id = d.Id,
                    name = d.Name,
                    ownerId = d.OwnerId,
                    status = d.Status,
                    currentStep = "1",
                    totalSteps = d.Participants.Count.ToString(),
                    createdDate = d.Created,
                    lastModifiedDate = d.LastModified,
                    participants = d.Participants
                })
                : Results.NotFound(new { title = "Not found", message = $"Document {id} does not exist" }));

        app.MapGet("/Document/Download/{id:long}", (long id) =>
            documents.TryGetValue(id, out var d)
                ? Results.File(d.Pdf, "application/pdf", d.Name + ".pdf")
                : Results.NotFound(new { title = "Not found", message = $"Document {id} does not exist" }));

        app.MapGet("/User/{id:long}", (long id) =>
            users.Values.FirstOrDefault(u => u.Id == id) is { } u
                ? Results.Ok(new
                {
                    id = u.Id,
                    email = u.Email,
                    userFirstName = u.FirstName,
                    userLastName = u.LastName,
                    userFullName = $"{u.FirstName} {u.LastName}".Trim()
                })
                : Results.NotFound(new { title = "Not found", message = $"User {id} does not exist" }));

        return app;
    }
}
