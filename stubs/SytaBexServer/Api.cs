// Stands in for the SytaBex server: the REST endpoints the 007 API client calls, relative to
// /quoterweb/api, over the in-memory store. Bodies are JSON through Newtonsoft, as the client
// writes them.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SytaBex.Models;
using SytaBex.Models.AI;
using SytaBex.Models.DocumentSigning;
using SytaBex.Models.Integration.Payloads;
using SytaBex.Models.News;
using SytaBex.Models.Plugins;
using SytaBex.Models.Reports;
using SytaBex.Models.Targets;
using SytaBex.Models.Zapier;

namespace SytaBexServer;

/// <summary>
/// Handlers taking only HttpContext also take the request's CancellationToken, so that an async
/// one is not bound as a plain RequestDelegate (which would drop the result it returns).
/// </summary>
public static class Api
{
    internal static IResult J(object value, int status = 200) =>
        Results.Content(JsonConvert.SerializeObject(value), "application/json", null, status);

    internal static IResult Error(int status, string message) => J(new { Message = message }, status);

    internal static async Task<T> Body<T>(HttpContext context)
    {
        using var reader = new StreamReader(context.Request.Body);
        var text = await reader.ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text);
    }

    private static User Me(HttpContext context) => (User)context.Items["user"];

    private static UserBasic Basic(User u) =>
        u == null ? null : new UserBasic { UserID = u.idUser, Email = u.Email, FirstName = u.FirstName, Surname = u.Surname };

    private static bool Flag(HttpContext c, string name) =>
        string.Equals(c.Request.Query[name], "true", StringComparison.OrdinalIgnoreCase);

    /// <summary>$top/$skip paging as the client sends it.</summary>
    private static IEnumerable<T> Page<T>(HttpContext c, IEnumerable<T> rows)
    {
        if (int.TryParse(c.Request.Query["$skip"], out var skip)) rows = rows.Skip(skip);
        if (int.TryParse(c.Request.Query["$top"], out var top)) rows = rows.Take(top);
        return rows;
    }

    /// <summary>"?$count" asks for the number of rows instead of the rows.</summary>
    private static IResult ListOrCount<T>(HttpContext c, IEnumerable<T> rows) =>
        c.Request.Query.ContainsKey("$count") ? J(rows.Count()) : J(Page(c, rows).ToList());

    public static void Map(RouteGroupBuilder api, SytaBexStore store)
    {
        MapSession(api, store);
        MapQuotes(api, store);
        MapClients(api, store);
        MapLeadsMemosAttachments(api, store);
        MapTagsStagesTeams(api, store);
        MapPriceLists(api, store);
        MapProducts(api, store);
        MapPlugins(api, store);
        MapDocumentsReportsNews(api, store);
        MapSmallResources(api, store);
    }

    private static void MapSession(RouteGroupBuilder api, SytaBexStore store)
    {
        api.MapPost("login", async (HttpContext c, CancellationToken _) =>
        {
            var login = await Body<UserLogin>(c);
            var account = store.FindUser(login?.UserName ?? "");
            if (account == null || account.Password != login.Password)
                return Error(401, "The user name or password is incorrect.");
            return J(store.IssueTokens(account.User.idUser));
        });
        api.MapPost("login/refresh", async (HttpContext c, CancellationToken _) =>
        {
            var tokens = await Body<AuthTokens>(c);
            if (tokens?.RefreshToken == null || !store.RefreshTokens.TryRemove(tokens.RefreshToken, out var userId))
                return Error(401, "The refresh token is not valid.");
            return J(store.IssueTokens(userId));
        });
        api.MapPost("logout", (HttpContext c) =>
        {
            var token = c.Request.Headers.Authorization.ToString().Substring(7);
            store.AccessTokens.TryRemove(token, out _);
            if (store.RefreshTokenOf.TryRemove(token, out var refresh)) store.RefreshTokens.TryRemove(refresh, out _);
            return Results.Ok();
        });
        api.MapPost("account/password/change", async (HttpContext c, CancellationToken _) =>
        {
            var change = await Body<PasswordChange>(c);
            var account = store.Users.Get(Me(c).idUser);
            if (account.Password != change.OldPassword)
                return Error(400, "The old password is incorrect.");
            account.Password = change.NewPassword;
            return Results.Ok();
        });

        api.MapGet("server/azurekeys", (HttpContext c) => J(Assistant.Keys(c, store)));

        api.MapGet("company", () => J(store.Company));
        api.MapGet("company/all", () => J(new[] { store.Company }));
        api.MapGet("company/{uniqueId:guid}", (Guid uniqueId) =>
            store.Company.UniqueID == uniqueId ? J(store.Company) : Error(404, "Company not found"));

        api.MapGet("users/self", (HttpContext c) => J(Me(c)));
        api.MapGet("users", () => J(store.Users.All.Select(u => Basic(u.User))));
        api.MapGet("users/{id:int}", (int id) => store.Users.Get(id) is { } u ? J(u.User) : Error(404, "User not found"));
        api.MapGet("users/{email}", (string email) => store.FindUser(email) is { } u ? J(u.User) : Error(404, "User not found"));
        api.MapGet("users/{id:int}/images/profile", (int id) => J(store.Users.Get(id)?.ProfileImage));
        api.MapGet("users/profileimages", (string userIds) => J(userIds.Split(',').Select(int.Parse)
            .Where(id => store.Users.Get(id)?.ProfileImage != null).ToDictionary(id => id, id => store.Users.Get(id).ProfileImage)));
    }

    private static Quote QuoteByNumber(SytaBexStore store, string quoteNumber) =>
        store.Quotes.All.Where(q => q.QuoteNumber == quoteNumber).OrderByDescending(q => q.Version).FirstOrDefault();

    private static QuoteHeaderWithTags WithTags(SytaBexStore store, Quote q)
    {
        var header = JsonConvert.DeserializeObject<QuoteHeaderWithTags>(JsonConvert.SerializeObject(q));
        header.Tags = TagsFor(store, "quote", q.idQuote);
        return header;
    }

    private static List<Tag> TagsFor(SytaBexStore store, string kind, int id) =>
        store.TagLinks.Keys.Where(k => k.Item2 == kind && k.Item3 == id).Select(k => store.Tags.Get(k.Item1)).Where(t => t != null).ToList();

    /// <summary>
    /// The OData clauses the client writes: "idQuote eq N" joined by "or", and date bounds on
    /// Modified/Created (gt, ge, le) joined by "and".
    /// </summary>
    private static IEnumerable<Quote> ODataFilter(HttpContext c, IEnumerable<Quote> quotes)
    {
        string filter = c.Request.Query["$filter"];
        if (string.IsNullOrEmpty(filter)) return quotes;

        var ids = Regex.Matches(filter, @"idQuote eq (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToHashSet();
        if (ids.Count > 0) quotes = quotes.Where(q => ids.Contains(q.idQuote));

        foreach (Match m in Regex.Matches(filter, @"(Modified|Created) (gt|ge|le) datetime'([^']+)'"))
        {
            var bound = DateTime.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            Func<Quote, DateTime?> field = m.Groups[1].Value == "Modified" ? q => q.Modified : q => q.Created;
            quotes = m.Groups[2].Value switch
            {
                "gt" => quotes.Where(q => field(q) > bound),
                "ge" => quotes.Where(q => field(q) >= bound),
                _ => quotes.Where(q => field(q) <= bound)
            };
        }
        return quotes;
    }

    private static IResult QuoteList(HttpContext c, SytaBexStore store, IEnumerable<Quote> quotes)
    {
        quotes = quotes.Where(q => Flag(c, "deleted") == store.DeletedQuotes.ContainsKey(q.idQuote));
        if (c.Request.Query.ContainsKey("archived")) quotes = quotes.Where(q => q.Archived == Flag(c, "archived"));
        if (int.TryParse(c.Request.Query["userId"], out var userId)) quotes = quotes.Where(q => q.fidUser == userId);
        if (int.TryParse(c.Request.Query["teamId"], out var teamId))
            quotes = quotes.Where(q => store.Teams.Get(teamId)?.Members?.Any(m => m.fidUser == q.fidUser) == true);
        quotes = ODataFilter(c, quotes);
        return Flag(c, "includeTags") ? J(quotes.Select(q => WithTags(store, q)).ToList()) : J(quotes.ToList());
    }

    /// <summary>Applies a change, stamps Modified and tells the hub.</summary>
    private static IResult ChangeQuote(HttpContext c, SytaBexStore store, Quote quote, QuoteChangeEventType type, Action<Quote> change, Func<Quote, object> reply = null)
    {
        if (quote == null) return Error(404, "Quote not found");
        change(quote);
        quote.Modified = DateTime.UtcNow;
        store.RaiseQuoteChanged(quote, type, Me(c).idUser);
        return J(reply == null ? quote : reply(quote));
    }

    private static void MapQuotes(RouteGroupBuilder api, SytaBexStore store)
    {
        api.MapGet("quotes", (HttpContext c) => QuoteList(c, store, store.Quotes.All.Where(q => q.fidUser == Me(c).idUser)));
        api.MapGet("quotes/all", (HttpContext c) => QuoteList(c, store, store.Quotes.All));
        api.MapGet("quotes/{id:int}", (int id) => store.Quotes.Get(id) is { } q ? J(q) : Error(404, "Quote not found"));
        api.MapGet("quotes/{quoteNumber}", (string quoteNumber) => J(store.Quotes.All.Where(q => q.QuoteNumber == quoteNumber)));
        api.MapGet("quotes/{quoteNumber}/latest", (string quoteNumber) => QuoteByNumber(store, quoteNumber) is { } q ? J(q) : Error(404, "Quote not found"));
        api.MapGet("quotes/client/{clientId:int}", (int clientId) => J(store.Quotes.All.Where(q => q.Client?.idClient == clientId)));
        api.MapGet("quotes/{quoteNumber}/tags", (string quoteNumber) => J(TagsFor(store, "quote", QuoteByNumber(store, quoteNumber)?.idQuote ?? 0)));
        api.MapGet("quotes/{quoteNumber}/stages", (string quoteNumber) =>
            J(store.QuoteStages.TryGetValue(QuoteByNumber(store, quoteNumber)?.idQuote ?? 0, out var stages) ? stages : new List<QuoteStage>()));
        api.MapGet("quotes/{id:int}/xml", (int id) => store.Quotes.Get(id) is { } q ? Results.Bytes(QuoteXml(q), "application/xml") : Error(404, "Quote not found"));
        api.MapGet("quotes/{quoteNumber}/history", (string quoteNumber) => J(store.Quotes.All.Where(q => q.QuoteNumber == quoteNumber)
            .SelectMany(q => store.QuoteHistory.TryGetValue(q.idQuote, out var events) ? events : new List<Event>()).OrderBy(e => e.Timestamp).ToList()));
        api.MapGet("quotes/{id:int}/canbeopenedby/{userId:int}", (int id, int userId) =>
            J(store.Quotes.Get(id) is { } q && (q.fidUser == userId || q.AttachedUsers?.Any(u => u.UserID == userId) == true)));

        api.MapPost("quotes/{quoteNumber}/stage/{stageId:int}", (HttpContext c, string quoteNumber, int stageId) =>
        {
            var stage = store.Stages.Get(stageId);
            if (stage == null) return Error(404, "Stage not found");
            QuoteStage entered = null;
            return ChangeQuote(c, store, QuoteByNumber(store, quoteNumber), QuoteChangeEventType.StageChanged, q =>
            {
                var history = store.QuoteStages.GetOrAdd(q.idQuote, _ => new List<QuoteStage>());
                lock (history)
                {
                    var now = DateTime.UtcNow;
                    if (q.Stage != null) { q.Stage.DateExited = now; q.Stage.fidUserExited = Me(c).idUser; }
                    entered = new QuoteStage { idQuoteStage = store.NextKey(), fidQuote = q.idQuote, Stage = stage, DateEntered = now, fidUserEntered = Me(c).idUser };
                    history.Add(entered);
                    q.Stage = entered;
                }
            }, _ => entered);
        });
        api.MapPost("quotes/{id:int}/setstatus", async (HttpContext c, int id) =>
        {
            var change = await Body<StatusChange>(c);
            return ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.StatusChanged, q =>
            {
                q.Status = change.Status.ToString();
                q.StatusMessage = change.StatusMessage;
                q.Rejected = change.Status == QuoteStatusEnum.Rejected;
                if (change.Status == QuoteStatusEnum.Accepted) q.DateAccepted = DateTime.UtcNow;
            });
        });
        api.MapPost("quotes/{id:int}/archive", (HttpContext c, int id) =>
            ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.Archived, q => q.Archived = true));
        api.MapPost("quotes/{id:int}/restore/archive", (HttpContext c, int id) =>
            ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.RestoredFromArchive, q => q.Archived = false));
        api.MapDelete("quotes/{id:int}", (HttpContext c, int id) =>
            ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.Deleted, q => store.DeletedQuotes[q.idQuote] = true));
        api.MapPost("quotes/{id:int}/restore/delete", (HttpContext c, int id) =>
            ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.RestoredFromDelete, q => store.DeletedQuotes.TryRemove(q.idQuote, out _)));
        api.MapPost("quotes/{id:int}/reference", (HttpContext c, int id, string reference) =>
            ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.Saved, q => q.Reference = reference));
        api.MapPost("quotes/{id:int}/closuredate", (HttpContext c, int id, DateTime closureDate) =>
            ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.Saved, q => q.ExpectedClosureDate = closureDate));
        api.MapPost("quotes/{id:int}/closurepercent", (HttpContext c, int id, int closurePercent) =>
            ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.Saved, q => q.ClosurePercentage = closurePercent));
        api.MapGet("quotes/pipeline/{from:datetime}/to/{to:datetime}", (HttpContext c, DateTime from, DateTime to) => J(store.Quotes.All
            .Where(q => q.fidUser == Me(c).idUser && !q.Archived && !store.DeletedQuotes.ContainsKey(q.idQuote)
                && q.Status != nameof(QuoteStatusEnum.Accepted) && q.Status != nameof(QuoteStatusEnum.Rejected)
                && q.Modified?.Date >= from.Date && q.Modified?.Date <= to.Date)
            .Select(q => Pipeline(store, q)).ToList()));
        api.MapGet("quotes/approvals", (HttpContext c, CancellationToken _) => J(store.Quotes.All
            .Where(q => q.ApprovalStatus == ApprovalStatus.Pending && Approvers(store, q.fidUser).Contains(Me(c).idUser))));
        api.MapPost("quotes/{id:int}/requestapproval", async (HttpContext c, int id) =>
        {
            var request = await Body<QuoteApprovalRequest>(c);
            var result = ChangeQuote(c, store, store.Quotes.Get(id), QuoteChangeEventType.ApprovalRequested, q =>
            {
                q.ApprovalRequested = DateTime.UtcNow;
                q.ApprovalRequiredReason = request?.RequiredReason;
                q.Approved = false;
                q.Rejected = null;
            });
            foreach (var approver in Approvers(store, store.Quotes.Get(id)?.fidUser ?? 0))
                store.RaiseUserNotification(approver, UserRealtimeEventType.QuoteApprovalRequired, RealtimeEntityType.Quote, id, Me(c).idUser);
            return result;
        });
        foreach (var (action, approved) in new[] { ("approve", true), ("reject", false) })
        {
            api.MapPost("quotes/{id:int}/" + action, (HttpContext c, int id) =>
            {
                var quote = store.Quotes.Get(id);
                if (quote != null && !Approvers(store, quote.fidUser).Contains(Me(c).idUser))
                    return Error(403, "You may not authorise this quote.");
                var result = ChangeQuote(c, store, quote, approved ? QuoteChangeEventType.Approved : QuoteChangeEventType.Rejected, q =>
                {
                    q.Approved = approved;
                    q.Rejected = !approved;
                    q.ApprovalResponse = DateTime.UtcNow;
                });
                if (quote != null)
                    store.RaiseUserNotification(quote.fidUser, approved ? UserRealtimeEventType.QuoteApproved : UserRealtimeEventType.QuoteRejected, RealtimeEntityType.Quote, id, Me(c).idUser);
                return result;
            });
        }
        api.MapPost("quotes/{id:int}/requestsignature", async (HttpContext c, int id) =>
        {
            var request = await Body<ClientDocumentSignatureRequest>(c);
            if (store.Quotes.Get(id) is not { } quote) return Error(404, "Quote not found");
            var plugin = store.Plugins.All.FirstOrDefault(p => p.Active && p.Events?.Any(e => e.EventType == PluginEventType.DocumentSignatureRequest) == true
                && (string.IsNullOrEmpty(request.IntegrationId) || p.Identifier == request.IntegrationId));
            var response = new DocumentSignatureRequestResponse { IntegrationId = plugin?.Identifier, DocumentName = request.DocumentName, RequestType = request.RequestType };
            if (plugin == null)
                return J(Set(response, r => { r.ResponseStatus = DocumentSignatureRequestResponseStatus.NotRegistered; r.Message = "No signing service is registered for signature requests."; }));

            // Handed on to the plugin as the signature request event it subscribed to.
            var handedOn = JObject.FromObject(request).ToObject<DocumentSignatureRequest>();
            handedOn.QuoteDocument = new QuoteDocumentGenerated { Quote = quote, DocumentName = request.DocumentName };
            var requests = store.SignatureRequests.GetOrAdd(plugin.Identifier, _ => new List<DocumentSignatureRequest>());
            lock (requests) requests.Add(handedOn);
            return J(Set(response, r => { r.Success = true; r.ResponseStatus = DocumentSignatureRequestResponseStatus.Success; r.Status = "Sent"; r.Message = $"Sent to {plugin.Name}."; }));
        });
        api.MapPost("quotes/{quoteNumber}/assign/{userId:int}", (HttpContext c, string quoteNumber, int userId) =>
        {
            var user = store.Users.Get(userId)?.User;
            if (user == null) return Error(404, "User not found");
            return ChangeQuote(c, store, QuoteByNumber(store, quoteNumber), QuoteChangeEventType.Assigned, q =>
            {
                q.fidUser = userId;
                q.UserEmail = user.Email;
                q.UserName = $"{user.FirstName} {user.Surname}".Trim();
            });
        });
        api.MapPost("quotes/{quoteNumber}/user/{userId:int}/{action}", (HttpContext c, string quoteNumber, int userId, string action) =>
        {
            var user = Basic(store.Users.Get(userId)?.User);
            if (user == null) return Error(404, "User not found");
            return ChangeQuote(c, store, QuoteByNumber(store, quoteNumber), QuoteChangeEventType.Saved, q =>
            {
                q.AttachedUsers ??= new List<UserBasic>();
                q.AttachedUsers.RemoveAll(u => u.UserID == userId);
                if (action == "attach") q.AttachedUsers.Add(user);
            }, q => WithTags(store, q));
        });
    }

    /// <summary>The quote record written as XML (its own element names, lists as nested elements).</summary>
    private static byte[] QuoteXml(Quote quote)
    {
        using var buffer = new MemoryStream();
        using (var writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            new XmlSerializer(typeof(Quote)).Serialize(writer, quote);
        return buffer.ToArray();
    }

    /// <summary>A quote as the pipeline lists it: its client's name and its contact's details.</summary>
    private static PipelineQuote Pipeline(SytaBexStore store, Quote q)
    {
        var row = JObject.FromObject(q);
        row.Remove("Client");
        var pipeline = row.ToObject<PipelineQuote>();
        pipeline.Client = q.ClientName;
        pipeline.OptionCount = q.Options?.Count ?? 0;
        if (store.Contacts.Get(q.fidClientContact ?? 0) is { } contact)
        {
            pipeline.ContactName = $"{contact.ContactFirstName} {contact.ContactLastName}".Trim();
            pipeline.ContactNumber = contact.Phone;
            pipeline.Salutation = contact.Salutation;
            pipeline.ContactPosition = contact.ContactPosition;
            pipeline.Email = contact.Email;
        }
        return pipeline;
    }

    /// <summary>Leaders of the owner's teams who may authorise quotes.</summary>
    private static HashSet<int> Approvers(SytaBexStore store, int ownerId) =>
        store.Teams.All.Where(t => t.Members?.Any(m => m.fidUser == ownerId) == true)
            .SelectMany(t => t.Members).Where(m => m.IsLeader && (m.AuthoriseQuotes || m.AuthoriseCompanyQuotes)).Select(m => m.fidUser).ToHashSet();

    private static void MapClients(RouteGroupBuilder api, SytaBexStore store)
    {
        api.MapPost("clients", async (HttpContext c, CancellationToken _) => J(store.Clients.Save(await Body<Client>(c)).idClient));
        api.MapPost("clients/{id:int}", async (HttpContext c, int id) =>
        {
            var client = await Body<Client>(c);
            client.idClient = id;
            return J(store.Clients.Save(client).idClient);
        });
        api.MapPost("clients/bulk", async (HttpContext c, CancellationToken _) => J((await Body<Client[]>(c)).Select(cl => store.Clients.Save(cl).idClient)));
        api.MapGet("clients/{id:int}", (int id) => store.Clients.Get(id) is { } cl ? J(cl) : Error(404, "Client not found"));
        api.MapGet("clients", (HttpContext c, ClientListMode listMode) =>
        {
            var clients = store.Clients.All.Where(cl => listMode switch
            {
                ClientListMode.Archived => cl.Archived,
                ClientListMode.Deleted => cl.Deleted,
                ClientListMode.All => true,
                _ => !cl.Archived && !cl.Deleted
            });
            return J(Page(c, clients).ToList());
        });
        api.MapDelete("clients/{id:int}", (int id) => Flip(store.Clients.Get(id), cl => cl.Deleted = true));
        api.MapPost("clients/{id:int}/archive", (int id) => Flip(store.Clients.Get(id), cl => cl.Archived = true));
        api.MapPost("clients/{id:int}/restore", (int id) => Flip(store.Clients.Get(id), cl => { cl.Archived = false; cl.Deleted = false; }));
        api.MapGet("clients/{id:int}/tags", (int id) => J(TagsFor(store, "client", id)));
        api.MapGet("clients/logos", (string clientIds) => J(clientIds.Split(',').Select(int.Parse)
            .Where(id => store.Clients.Get(id)?.Logo != null).ToDictionary(id => id, id => store.Clients.Get(id).Logo)));
        api.MapGet("clients/{id:int}/history", (int id) => J(
            store.Quotes.All.Where(q => q.Client?.idClient == id).Select(q => new Event
            {
                EventType = EventTypeEnum.CreateQuote, QuoteID = q.idQuote, QuoteNumber = q.QuoteNumber, Version = q.Version,
                Timestamp = q.Created ?? DateTime.UtcNow, UserID = q.fidUser, UserName = q.UserName
            }).Concat(store.Memos.All.Where(m => m.fidClient == id).Select(m => new Event
            {
                EventType = EventTypeEnum.Memo, Memo = m, Title = m.Title, Notes = m.Notes,
                Timestamp = m.Created ?? DateTime.UtcNow, UserID = m.fidCreatedBy ?? 0
            })).OrderBy(e => e.Timestamp).ToList()));
        api.MapPost("clients/{id:int}/merge", async (HttpContext c, int id) =>
        {
            var merge = await Body<ClientMerge>(c);
            if (store.Clients.Get(id) is not { } master) return Error(404, "Client not found");
            var result = new MergeClientResultSet { MasterClientId = id, AllClientsMerged = true };
            foreach (var mergedId in merge?.MergeClientIds ?? Array.Empty<int>())
            {
                if (mergedId == id || store.Clients.Get(mergedId) is not { } merged)
                {
                    result.AddError(mergedId, "Client not found");
                    continue;
                }
                foreach (var q in store.Quotes.All.Where(q => q.Client?.idClient == mergedId)) { q.Client = master; q.ClientName = master.ClientName; }
                foreach (var ct in store.Contacts.All.Where(ct => ct.fidClient == mergedId)) { ct.fidClient = id; ct.IsPrimary = false; ct.IsAlternate = false; }
                foreach (var m in store.Memos.All.Where(m => m.fidClient == mergedId)) m.fidClient = id;
                foreach (var child in store.Clients.All.Where(cl => cl.ParentClientId == mergedId)) child.ParentClientId = id;
                merged.Deleted = true;
                result.AddSuccess(mergedId);
            }
            return J(result);
        });

        api.MapGet("clients/{id:int}/children", (int id) => J(store.Clients.All.Where(cl => cl.ParentClientId == id && !cl.Deleted)));
        api.MapPost("clients/{id:int}/parent/{parentId:int}", (int id, int parentId) =>
        {
            if (store.Clients.Get(parentId) is not { } parent) return Error(404, "Parent client not found");
            if (parentId == id) return Error(400, "A client cannot be its own parent.");
            return Flip(store.Clients.Get(id), cl => { cl.ParentClientId = parentId; cl.ParentClientName = parent.ClientName; });
        });
        api.MapDelete("clients/{id:int}/parent", (int id) => Flip(store.Clients.Get(id), cl => { cl.ParentClientId = null; cl.ParentClientName = null; }));

        api.MapGet("clients/{id:int}/contacts", (int id, bool includeInactive) =>
            J(store.Contacts.All.Where(ct => ct.fidClient == id && (includeInactive || ct.IsActive))));
        api.MapGet("clients/{id:int}/contacts/{contactId:int}", (int id, int contactId) =>
            store.Contacts.Get(contactId) is { } ct && ct.fidClient == id ? J(ct) : Error(404, "Contact not found"));
        api.MapPost("clients/{id:int}/contacts/{contactId:int?}", async (HttpContext c, int id, int? contactId) =>
        {
            var contact = await Body<ClientContact>(c);
            contact.fidClient = id;
            contact.idClientContact = contactId ?? 0;
            contact.Created ??= DateTime.UtcNow;
            contact.Modified = DateTime.UtcNow;
            return J(store.Contacts.Save(contact));
        });
        api.MapDelete("clients/{id:int}/contacts/{contactId:int}", (int id, int contactId) =>
            store.Contacts.Remove(contactId) ? Results.Ok() : Error(404, "Contact not found"));
        api.MapPost("clients/{id:int}/contacts/{contactId:int}/{role}", (int id, int contactId, string role) =>
        {
            if (store.Contacts.Get(contactId)?.fidClient != id) return Error(404, "Contact not found");
            foreach (var ct in store.Contacts.All.Where(ct => ct.fidClient == id))
            {
                if (role == "primary") ct.IsPrimary = ct.idClientContact == contactId;
                else ct.IsAlternate = ct.idClientContact == contactId;
            }
            return Results.Ok();
        });
    }

    private static IResult Flip<T>(T item, Action<T> change)
    {
        if (item == null) return Error(404, "Not found");
        change(item);
        return Results.Ok();
    }

    private static void MapLeadsMemosAttachments(RouteGroupBuilder api, SytaBexStore store)
    {
        IEnumerable<Lead> live() => store.Leads.All.Where(l => l.Deleted == null);
        api.MapPost("leads", async (HttpContext c, CancellationToken _) =>
        {
            var lead = await Body<Lead>(c);
            lead.CreatedByUser = Basic(Me(c));
            return J(store.Leads.Save(lead).idLead);
        });
        api.MapPost("leads/{id:int}", async (HttpContext c, int id) =>
        {
            var lead = await Body<Lead>(c);
            if (store.Leads.Get(id) is not { } existing) return Error(404, "Lead not found");
            // Who created, assigned or deleted the lead is set by the server's own routes.
            lead.idLead = id;
            lead.CreatedByUser = existing.CreatedByUser;
            lead.AssignedToUser = existing.AssignedToUser;
            lead.AssignedByUser = existing.AssignedByUser;
            lead.Assigned = existing.Assigned;
            lead.Deleted = existing.Deleted;
            lead.DeletedByUser = existing.DeletedByUser;
            return J(store.Leads.Save(lead).idLead);
        });
        api.MapGet("leads/{id:int}", (int id) => store.Leads.Get(id) is { } l ? J(l) : Error(404, "Lead not found"));
        api.MapGet("leads", (HttpContext c) => ListOrCount(c, live().Where(l => l.AssignedToUser?.UserID == Me(c).idUser)));
        api.MapGet("leads/all", (HttpContext c) =>
            ListOrCount(c, live().Where(l => !(c.Request.Query["$filter"] == "Converted eq false" && l.Converted))));
        api.MapGet("leads/unassigned", (HttpContext c) => ListOrCount(c, live().Where(l => l.AssignedToUser == null)));
        api.MapGet("leads/user/{userId:int}", (HttpContext c, int userId) => ListOrCount(c, live().Where(l => l.AssignedToUser?.UserID == userId)));
        api.MapDelete("leads/{id:int}", async (HttpContext c, int id) =>
        {
            var rejection = await Body<LeadRejection>(c);
            return Flip(store.Leads.Get(id), l =>
            {
                l.Deleted = DateTime.UtcNow;
                l.DeletedByUser = Basic(Me(c));
                l.RejectionReason = rejection?.RejectionReason;
                l.RejectionComments = rejection?.RejectionComments;
            });
        });
        api.MapPost("leads/{id:int}/assign/{userId:int?}", (HttpContext c, int id, int? userId) =>
        {
            var lead = store.Leads.Get(id);
            if (lead == null) return Error(404, "Lead not found");
            var previous = lead.AssignedToUser?.UserID;
            lead.AssignedToUser = userId.HasValue ? Basic(store.Users.Get(userId.Value)?.User) : null;
            lead.AssignedByUser = Basic(Me(c));
            lead.Assigned = lead.AssignedToUser == null ? null : DateTime.UtcNow;
            if (previous.HasValue && previous != userId)
                store.RaiseUserNotification(previous.Value, UserRealtimeEventType.LeadAssignmentRemoved, RealtimeEntityType.Lead, id, Me(c).idUser);
            if (userId.HasValue && previous != userId)
                store.RaiseUserNotification(userId.Value, UserRealtimeEventType.LeadAssigned, RealtimeEntityType.Lead, id, Me(c).idUser);
            return J(lead);
        });

        api.MapPost("memos", async (HttpContext c, CancellationToken _) =>
        {
            var memo = await Body<Memo>(c);
            memo.fidCreatedBy = Me(c).idUser;
            memo.RecordCreated = DateTime.UtcNow;
            return J(store.Memos.Save(memo).idMemo);
        });
        api.MapPost("memos/{id:int}", async (HttpContext c, int id) =>
        {
            var memo = await Body<Memo>(c);
            if (store.Memos.Get(id) is not { } existing) return Error(404, "Memo not found");
            memo.idMemo = id;
            memo.fidCreatedBy = existing.fidCreatedBy;
            memo.RecordCreated = existing.RecordCreated;
            return J(store.Memos.Save(memo).idMemo);
        });
        api.MapGet("memos/{id:int}", (int id) => store.Memos.Get(id) is { } m ? J(m) : Error(404, "Memo not found"));
        api.MapDelete("memos/{id:int}", (int id) => store.Memos.Remove(id) ? Results.Ok() : Error(404, "Memo not found"));
        api.MapGet("memos/client/{id:int}", (int id) => J(store.Memos.All.Where(m => m.fidClient == id)));
        api.MapGet("memos/lead/{id:int}", (int id) => J(store.Memos.All.Where(m => m.fidLead == id)));
        api.MapGet("memos/user/{id:int}", (int id) => J(store.Memos.All.Where(m => m.fidUser == id)));
        api.MapGet("memos/user/reminders", (HttpContext c) =>
            J(store.Memos.All.Where(m => m.MemoType == MemoType.Reminder && m.ReminderDone == null && m.fidUser == Me(c).idUser)));
        api.MapGet("memos/user/reminders/all", (HttpContext c) =>
            J(store.Memos.All.Where(m => m.MemoType == MemoType.Reminder && m.fidUser == Me(c).idUser)));
        api.MapGet("memos/quote/{quoteNumber}", (string quoteNumber) =>
            J(store.Memos.All.Where(m => m.QuoteNumber == quoteNumber || (m.fidQuote.HasValue && store.Quotes.Get(m.fidQuote.Value)?.QuoteNumber == quoteNumber))));

        api.MapPost("attachments", async (HttpContext c, CancellationToken _) => J(store.Attachments.Save(await Body<Attachment>(c))));
        api.MapPost("attachments/{id:int}", async (HttpContext c, int id) =>
        {
            var attachment = await Body<Attachment>(c);
            if (store.Attachments.Get(id) is not { } existing) return Error(404, "Attachment not found");
            attachment.idAttachment = id;
            attachment.Length = existing.Length;
            attachment.Hash = existing.Hash;
            return J(store.Attachments.Save(attachment));
        });
        api.MapGet("attachments/{id:int}", (int id) => store.Attachments.Get(id) is { } a ? J(a) : Error(404, "Attachment not found"));
        api.MapDelete("attachments/{id:int}", (int id) =>
        {
            store.AttachmentFiles.TryRemove(id, out _);
            return store.Attachments.Remove(id) ? Results.Ok() : Error(404, "Attachment not found");
        });
        api.MapPost("attachments/{id:int}/upload", async (HttpContext c, int id) =>
        {
            if (store.Attachments.Get(id) is not { } attachment) return Error(404, "Attachment not found");
            using var buffer = new MemoryStream();
            await c.Request.Body.CopyToAsync(buffer);
            var bytes = buffer.ToArray();
            store.AttachmentFiles[id] = bytes;
            attachment.Length = bytes.Length;
            attachment.Hash = Convert.ToHexString(SHA256.HashData(bytes));
            return J(attachment);
        });
        api.MapGet("attachments/{id:int}/download", (int id) =>
            store.AttachmentFiles.TryGetValue(id, out var bytes) ? Results.Bytes(bytes, "application/octet-stream") : Error(404, "Attachment file not found"));
        api.MapGet("attachments/config/{idQuoteProduct:int}", (int idQuoteProduct) =>
            store.Attachments.All.FirstOrDefault(a => a.fidConfigForQuoteProduct == idQuoteProduct) is { } a ? J(a) : Error(404, "No configuration workbook"));
    }

    private static void MapTagsStagesTeams(RouteGroupBuilder api, SytaBexStore store)
    {
        api.MapPost("tags", async (HttpContext c, CancellationToken _) => J(store.Tags.Save(await Body<Tag>(c))));
        api.MapPost("tags/bulk", async (HttpContext c, CancellationToken _) => J((await Body<Tag[]>(c)).Select(store.Tags.Save).ToArray()));
        api.MapGet("tags", () => J(store.Tags.All));
        api.MapGet("tags/{id:int}", (int id) => store.Tags.Get(id) is { } t ? J(t) : Error(404, "Tag not found"));
        api.MapDelete("tags/{id:int}", (int id) =>
        {
            foreach (var link in store.TagLinks.Keys.Where(k => k.Item1 == id)) store.TagLinks.TryRemove(link, out _);
            return store.Tags.Remove(id) ? Results.Ok() : Error(404, "Tag not found");
        });
        api.MapPost("tags/tag/{id:int}/{kind}/{recordId:int}", (int id, string kind, int recordId) =>
        {
            if (store.Tags.Get(id) == null) return Error(404, "Tag not found");
            store.TagLinks[(id, kind, recordId)] = true;
            return Results.Ok();
        });
        api.MapDelete("tags/tag/{id:int}/{kind}/{recordId:int}", (int id, string kind, int recordId) =>
            store.TagLinks.TryRemove((id, kind, recordId), out _) ? Results.Ok() : Error(404, "Tag link not found"));

        api.MapPost("stages", async (HttpContext c, CancellationToken _) => J(store.Stages.Save(await Body<Stage>(c))));
        api.MapPost("stages/bulk", async (HttpContext c, CancellationToken _) => J((await Body<Stage[]>(c)).Select(store.Stages.Save).ToArray()));
        api.MapGet("stages", () => J(store.Stages.All.Where(s => !s.Deleted).OrderBy(s => s.Sort)));
        api.MapGet("stages/{id:int}", (int id) => store.Stages.Get(id) is { } s ? J(s) : Error(404, "Stage not found"));
        api.MapDelete("stages/{id:int}", (int id) => Flip(store.Stages.Get(id), s => s.Deleted = true));

        api.MapPost("teams/{id:int?}", async (HttpContext c, int? id) =>
        {
            var team = await Body<Team>(c);
            team.idTeam = id ?? team.idTeam;
            store.Teams.Save(team);
            foreach (var member in team.Members ?? new List<TeamMember>()) member.fidTeam = team.idTeam;
            return J(team);
        });
        api.MapGet("teams", () => J(store.Teams.All));
        api.MapGet("teams/{id:int}", (int id) => store.Teams.Get(id) is { } t ? J(t) : Error(404, "Team not found"));
        api.MapGet("teams/self", (HttpContext c) => J(store.Teams.All.FirstOrDefault(t => t.Members?.Any(m => m.fidUser == Me(c).idUser) == true)));
        api.MapGet("teams/user/{userId:int}", (int userId) =>
            J(store.Teams.All.SelectMany(t => t.Members ?? new List<TeamMember>()).FirstOrDefault(m => m.fidUser == userId)));
    }

    private static void MapPriceLists(RouteGroupBuilder api, SytaBexStore store)
    {
        api.MapGet("pricelists", () => J(store.PriceLists.All));
        api.MapGet("pricelists/{id:int}", (int id) => store.PriceLists.Get(id) is { } p ? J(p) : Error(404, "Price list not found"));
        api.MapGet("pricelists/current", () => J(store.PriceLists.All.FirstOrDefault(p => p.Current)));
        api.MapPost("pricelists/{id:int?}", async (HttpContext c, int? id, int? copyOf) =>
        {
            var list = await Body<PriceList>(c);
            list.idPriceList = id ?? 0;
            store.PriceLists.Save(list);
            if (copyOf.HasValue)
            {
                foreach (var price in store.Prices.All.Where(p => p.fidPriceList == copyOf.Value).ToList())
                {
                    var copy = JsonConvert.DeserializeObject<PriceListPrice>(JsonConvert.SerializeObject(price));
                    copy.idPriceListPrice = 0;
                    copy.fidPriceList = list.idPriceList;
                    store.Prices.Save(copy);
                }
            }
            return J(list);
        });
        api.MapGet("pricelists/{id:int}/prices", (int id) => J(store.Prices.All.Where(p => p.fidPriceList == id)));
        api.MapGet("pricelists/{id:int}/prices/{productIds}", (int id, string productIds) =>
        {
            var ids = productIds.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToHashSet();
            return J(store.Prices.All.Where(p => p.fidPriceList == id && ids.Contains(p.fidProduct)));
        });
        api.MapPost("pricelists/{id:int}/prices/get/bulk", async (HttpContext c, int id) =>
        {
            var ids = (await Body<int[]>(c)).ToHashSet();
            return J(store.Prices.All.Where(p => p.fidPriceList == id && ids.Contains(p.fidProduct)));
        });
        api.MapPost("pricelists/{id:int}/prices/update", async (HttpContext c, int id) =>
        {
            foreach (var price in await Body<PriceListPrice[]>(c))
            {
                var existing = store.Prices.All.FirstOrDefault(p => p.fidPriceList == id && p.fidProduct == price.fidProduct);
                price.idPriceListPrice = existing?.idPriceListPrice ?? 0;
                price.fidPriceList = id;
                store.Prices.Save(price);
            }
            return Results.Ok();
        });
        api.MapPost("pricelists/{id:int}/prices/update/parts", async (HttpContext c, int id) =>
        {
            if (store.PriceLists.Get(id) == null) return Error(404, "Price list not found");
            var updates = (await Body<PriceListUpdateItem[]>(c)).Select(u => (u, products: store.Products.All.Where(p =>
                (!string.IsNullOrEmpty(u.PartNumber) && p.PartNumber == u.PartNumber) || (!string.IsNullOrEmpty(u.ItemCode) && p.ItemCode == u.ItemCode)).ToList())).ToList();
            if (updates.FirstOrDefault(x => x.products.Count == 0).u is { } unknown)
                return Error(400, $"No product has part number \"{unknown.PartNumber}\" or item code \"{unknown.ItemCode}\".");
            // Only the values an item gives change the price; BasePrice is the product's cost price.
            foreach (var (u, products) in updates)
            {
                foreach (var product in products)
                {
                    var price = store.Prices.All.FirstOrDefault(p => p.fidPriceList == id && p.fidProduct == product.idProduct)
                        ?? new PriceListPrice { fidPriceList = id, fidProduct = product.idProduct };
                    price.CostPrice = (decimal?)u.BasePrice ?? price.CostPrice;
                    price.Monthly = (decimal?)u.Monthly ?? price.Monthly;
                    price.OnceOff = (decimal?)u.OnceOff ?? price.OnceOff;
                    price.SourceCost = (decimal?)u.SourceCost ?? price.SourceCost;
                    price.RetailPrice = (decimal?)u.RetailPrice ?? price.RetailPrice;
                    price.MonthlyCost = (decimal?)u.MonthlyCost ?? price.MonthlyCost;
                    price.OnceOffCost = (decimal?)u.OnceOffCost ?? price.OnceOffCost;
                    price.MonthlyRetail = (decimal?)u.MonthlyRetail ?? price.MonthlyRetail;
                    price.OnceOffRetail = (decimal?)u.OnceOffRetail ?? price.OnceOffRetail;
                    store.Prices.Save(price);
                }
            }
            return Results.Ok();
        });
        api.MapGet("pricelists/{id:int}/assignments", (int id) =>
            J(store.PriceListUsers.TryGetValue(id, out var users) ? users : new List<PriceListUser>()));
        api.MapPost("pricelists/{id:int}/assign", async (HttpContext c, int id) =>
        {
            var users = (await Body<List<PriceListUser>>(c)) ?? new List<PriceListUser>();
            users.ForEach(u => u.fidPriceList = id);
            store.PriceListUsers[id] = users;
            return Results.Ok();
        });
        IEnumerable<PriceList> forUser(int userId)
        {
            var teamIds = store.Teams.All.Where(t => t.Members?.Any(m => m.fidUser == userId) == true).Select(t => t.idTeam).ToHashSet();
            return store.PriceLists.All.Where(p => store.PriceListUsers.TryGetValue(p.idPriceList, out var users)
                && users.Any(u => u.fidUser == userId || (u.fidTeam.HasValue && teamIds.Contains(u.fidTeam.Value))));
        }
        api.MapGet("pricelists/foruser/{userId:int}", (int userId) => J(forUser(userId)));
        api.MapGet("pricelists/foruser/{userId:int}/ids", (int userId) => J(forUser(userId).Select(p => p.idPriceList)));
    }

    /// <summary>
    /// Products from the store's rows: the lists hold main products (no ParentID), "expand" and a
    /// single product add each one's child tree, "flat" lists every row; $top/$skip page the lists.
    /// </summary>
    private static void MapProducts(RouteGroupBuilder api, SytaBexStore store)
    {
        T shape<T>(ProductRow row) => JObject.FromObject(row).ToObject<T>();
        IEnumerable<ProductRow> children(int id) => store.Products.All.Where(p => p.ParentID == id);
        ProductChild child(ProductRow row) => Set(shape<ProductChild>(row), c => c.Children = children(row.idProduct).Select(child).ToList());
        T expanded<T>(ProductRow row) where T : ProductMain => Set(shape<T>(row), m => m.Children = children(row.idProduct).Select(child).ToList());
        IEnumerable<ProductRow> mains() => store.Products.All.Where(p => p.ParentID == null);

        api.MapGet("products", (HttpContext c) => J(Page(c, mains().Select(shape<ProductMain>).Select(m => Set(m, x => { x.Children = null; x.Properties = null; x.Images = null; }))).ToList()));
        api.MapGet("products/expand", (HttpContext c) => J(Page(c, mains().Select(expanded<ProductMain>)).ToList()));
        api.MapGet("products/flat", (HttpContext c) => J(Page(c, store.Products.All.Select(shape<Product>)).ToList()));
        api.MapGet("products/{id:int}", (int id) => store.Products.Get(id) is { } p ? J(expanded<ProductFull>(p)) : Error(404, "Product not found"));
    }

    private static void MapPlugins(RouteGroupBuilder api, SytaBexStore store)
    {
        PluginWithEvents plugin(string identifier) => store.Plugins.All.FirstOrDefault(p => p.Identifier == identifier);

        api.MapGet("plugins", () => J(store.Plugins.All));
        api.MapGet("plugins/active", () => J(store.Plugins.All.Where(p => p.Active)));
        api.MapGet("plugins/{id:int}", (int id) => store.Plugins.Get(id) is { } p ? J(p) : Error(404, "Plugin not found"));
        api.MapGet("plugins/{identifier}", (string identifier) => plugin(identifier) is { } p ? J(p) : Error(404, "Plugin not found"));
        api.MapPost("plugins", async (HttpContext c, CancellationToken _) =>
        {
            var registered = await Body<PluginWithEvents>(c);
            registered.idPlugin = plugin(registered.Identifier)?.idPlugin ?? 0;
            return J(store.Plugins.Save(registered));
        });
        api.MapPost("plugins/{identifier}/activate", (string identifier, bool setActive) =>
            plugin(identifier) is { } p ? J(Set(p, x => x.Active = setActive)) : Error(404, "Plugin not found"));

        api.MapGet("plugins/{identifier}/settings", (string identifier, int? userId) =>
            J(store.Settings.All.Where(s => store.SettingPlugin[s.idPluginSetting] == identifier && s.UserID == userId)));
        api.MapPost("plugins/{identifier}/settings", async (HttpContext c, string identifier) =>
        {
            var saved = new List<Setting>();
            foreach (var setting in await Body<List<Setting>>(c))
            {
                var existing = store.Settings.All.FirstOrDefault(s => store.SettingPlugin[s.idPluginSetting] == identifier && s.Name == setting.Name && s.UserID == setting.UserID);
                setting.idPluginSetting = existing?.idPluginSetting ?? 0;
                store.Settings.Save(setting);
                store.SettingPlugin[setting.idPluginSetting] = identifier;
                saved.Add(setting);
            }
            return J(saved);
        });
        api.MapDelete("plugins/{identifier}/settings", async (HttpContext c, string identifier) =>
        {
            foreach (var id in await Body<int[]>(c))
                if (store.SettingPlugin.TryGetValue(id, out var owner) && owner == identifier)
                    store.Settings.Remove(id);
            return Results.Ok();
        });

        IEnumerable<DataItem> query(string identifier, DataQueryOptions o)
        {
            var fid = plugin(identifier)?.idPlugin ?? -1;
            return store.PluginData.All.Where(d => d.fidPlugin == fid
                && (o.DataType == null || d.DataType == o.DataType) && (o.QuoteNumber == null || d.QuoteNumber == o.QuoteNumber)
                && (o.fidQuote == null || d.fidQuote == o.fidQuote) && (o.fidUser == null || d.fidUser == o.fidUser)
                && (o.fidLead == null || d.fidLead == o.fidLead) && (o.fidClient == null || d.fidClient == o.fidClient)
                && (o.fidProduct == null || d.fidProduct == o.fidProduct) && (o.fidTeam == null || d.fidTeam == o.fidTeam)
                && (o.fidMemo == null || d.fidMemo == o.fidMemo) && (o.KeyEquals == null || d.Key == o.KeyEquals)
                && (o.KeyLike == null || (d.Key ?? "").Contains(o.KeyLike.Trim('%'))));
        }
        api.MapPost("plugins/{identifier}/data", async (HttpContext c, string identifier) =>
        {
            if (plugin(identifier) is not { } p) return Error(404, "Plugin not found");
            var items = await Body<List<DataItem>>(c);
            foreach (var item in items)
            {
                item.fidPlugin = p.idPlugin;
                item.Modified = DateTime.UtcNow;
                store.PluginData.Save(item);
            }
            return J(items);
        });
        api.MapPost("plugins/{identifier}/data/query", async (HttpContext c, string identifier) => J(query(identifier, await Body<DataQueryOptions>(c)).ToList()));
        api.MapDelete("plugins/{identifier}/data/query", async (HttpContext c, string identifier) =>
        {
            foreach (var item in query(identifier, await Body<DataQueryOptions>(c)).ToList()) store.PluginData.Remove(item.idPluginData);
            return Results.Ok();
        });
        api.MapDelete("plugins/{identifier}/data/id", async (HttpContext c, string identifier) =>
        {
            var fid = plugin(identifier)?.idPlugin ?? -1;
            foreach (var id in await Body<int[]>(c))
                if (store.PluginData.Get(id)?.fidPlugin == fid) store.PluginData.Remove(id);
            return Results.Ok();
        });

        api.MapPost("plugins/{identifier}/logs", async (HttpContext c, string identifier) =>
        {
            foreach (var log in await Body<List<LogItem>>(c))
            {
                log.idLog = 0;
                store.Logs.Save(log);
                store.LogPlugin[log.idLog] = identifier;
            }
            return Results.Ok();
        });
        IEnumerable<LogItem> logs(string identifier, DateTime? from, DateTime? to) => store.Logs.All.Where(l =>
            (string.IsNullOrEmpty(identifier) || store.LogPlugin[l.idLog] == identifier)
            && (from == null || l.CreatedUTC >= from) && (to == null || l.CreatedUTC <= to));
        api.MapGet("plugins/{identifier}/logs", (HttpContext c, string identifier, DateTime? from, DateTime? to) =>
            J(Page(c, logs(identifier, from, to).OrderByDescending(l => l.idLog)).ToList()));
        api.MapGet("plugins/{identifier}/logs/errors", (string identifier, DateTime? from, DateTime? to) =>
            J(logs(identifier, from, to).Where(l => l.LogType == LogItem.LogTypeEnum.Error)));
        api.MapGet("plugins/{identifier}/loglevel", (string identifier) =>
            plugin(identifier) is { } p ? J(p.LogLevel.ToString()) : Error(404, "Plugin not found"));
        api.MapPost("plugins/{identifier}/loglevel", async (HttpContext c, string identifier) =>
        {
            var level = await Body<LogItem.LogTypeEnum>(c);
            return plugin(identifier) is { } p ? J(Set(p, x => x.LogLevel = level)) : Error(404, "Plugin not found");
        });
        api.MapGet("plugins/{identifier}/state", (string identifier) => plugin(identifier) is { } p ? J(State(p, logs(identifier, null, null))) : Error(404, "Plugin not found"));
        api.MapGet("plugins/state", (bool errorOnly) =>
            J(store.Plugins.All.Select(p => State(p, logs(p.Identifier, null, null))).Where(s => !errorOnly || s.ErrorState)));

        api.MapPost("plugins/{identifier}/timer/register", async (HttpContext c, string identifier) =>
        {
            var timer = await Body<RecurringTimerEvent>(c);
            store.Timers[(identifier, timer.Name)] = timer;
            return Results.Ok();
        });
        api.MapDelete("plugins/{identifier}/timer/{name}", (string identifier, string name) =>
            store.Timers.TryRemove((identifier, name), out _) ? Results.Ok() : Error(404, "Timer not found"));
        api.MapDelete("plugins/{identifier}/timer", (string identifier) =>
        {
            foreach (var key in store.Timers.Keys.Where(k => k.Item1 == identifier)) store.Timers.TryRemove(key, out _);
            return Results.Ok();
        });
        api.MapPost("plugins/{identifier}/timer/{name}/trigger", (string identifier, string name) =>
        {
            if (!store.Timers.ContainsKey((identifier, name))) return Error(404, "Timer not found");
            store.TimerTriggers.AddOrUpdate((identifier, name), 1, (_, n) => n + 1);
            return Results.Ok();
        });
    }

    private static T Set<T>(T item, Action<T> change)
    {
        change(item);
        return item;
    }

    private static PluginState State(Plugin p, IEnumerable<LogItem> logs)
    {
        var recent = logs.OrderByDescending(l => l.idLog).Take(10).ToList();
        return new PluginState
        {
            idPlugin = p.idPlugin, Identifier = p.Identifier, Name = p.Name, Active = p.Active,
            ErrorState = recent.FirstOrDefault()?.LogType == LogItem.LogTypeEnum.Error, RecentLogs = recent
        };
    }

    private static void MapDocumentsReportsNews(RouteGroupBuilder api, SytaBexStore store)
    {
        api.MapGet("documents/templates", () => J(store.Templates.Keys.OrderBy(k => k)));
        api.MapGet("documents/requiresupload", () => J(!store.Templates.IsEmpty));
        api.MapGet("documents/{templateName}/{quoteId:int}", (string templateName, int quoteId, int signingParticipantCount) =>
        {
            if (!store.Templates.TryGetValue(templateName, out var template)) return Error(404, "Template not found");
            if (store.Quotes.Get(quoteId) is not { } quote) return Error(404, "Quote not found");
            var text = template.Replace("{QuoteNumber}", quote.QuoteNumber).Replace("{ClientName}", quote.ClientName)
                .Replace("{SigningParticipants}", signingParticipantCount.ToString());
            return Results.Bytes(Encoding.UTF8.GetBytes(text), "application/octet-stream");
        });
        api.MapPost("documents/notify/{quoteId:int}/{templateName}/generated", (int quoteId, string templateName) =>
        {
            var generated = store.GeneratedDocuments.GetOrAdd(quoteId, _ => new List<string>());
            lock (generated) { generated.Add(templateName); return J(generated.Count); }
        });

        ReportDefinition definition(ReportEditDefinition r) => new ReportDefinition
        {
            Id = r.Id, Name = r.Name, Description = r.Description, IsBuiltIn = false,
            Parameters = Regex.Matches(r.Query ?? "", @"@(\w+)").Select(m => new ReportParameterDefinition { Name = m.Groups[1].Value, Required = true }).ToList()
        };
        api.MapGet("reports", () => J(store.Reports.All.Select(definition).Append(ServerEventLog)));
        api.MapPost("reports", async (HttpContext c, CancellationToken _) =>
        {
            var request = await Body<ReportCreateRequest>(c);
            return J(definition(store.Reports.Save(new ReportEditDefinition { Name = request.Name, Description = request.Description, Query = request.Query })));
        });
        api.MapPost("reports/{id:int}", async (HttpContext c, int id) =>
        {
            var request = await Body<ReportUpdateRequest>(c);
            if (store.Reports.Get(id) == null) return Error(404, "Report not found");
            return J(definition(store.Reports.Save(new ReportEditDefinition { Id = id, Name = request.Name, Description = request.Description, Query = request.Query })));
        });
        api.MapGet("reports/{id:int}", (int id) => store.Reports.Get(id) is { } r ? J(r) : Error(404, "Report not found"));
        api.MapDelete("reports/{id:int}", (int id) => store.Reports.Remove(id) ? Results.Ok() : Error(404, "Report not found"));
        api.MapPost("reports/run", async (HttpContext c, CancellationToken _) =>
        {
            var request = await Body<ReportExecutionRequest>(c);
            var report = store.Reports.All.FirstOrDefault(r => r.Name == request.Name);
            if (report != null) return RunReport(store, report, request.Parameters ?? new Dictionary<string, string>());
            if (string.Equals(request.Name?.Trim(), ServerEventLog.Name, StringComparison.OrdinalIgnoreCase))
                return RunServerEventLog(store, request.Parameters ?? new Dictionary<string, string>());
            return Error(404, "Report not found");
        });

        api.MapGet("news/types", () => J(Enum.GetValues<NewsItemType>().Select(t => new NewsFeedTypeDefinition { id = (int)t, name = t.ToString(), type = t })));
        api.MapGet("news", (HttpContext c, DateTime? dateTimeFrom, DateTime? dateTimeTo, DateTime? updatedAfter, int limit, int? beforeId, int? afterId, bool includeComments) =>
        {
            var me = Me(c).idUser;
            var items = store.News.All.Where(n => !n.hidden || n.userid == me)
                .Where(n => (dateTimeFrom == null || n.time >= dateTimeFrom) && (dateTimeTo == null || n.time <= dateTimeTo)
                    && (updatedAfter == null || n.updated > updatedAfter) && (beforeId == null || n.id < beforeId) && (afterId == null || n.id > afterId))
                .OrderByDescending(n => n.id).Take(limit).ToList();
            return J(items.Select(n =>
            {
                var copy = JsonConvert.DeserializeObject<NewsFeedItem>(JsonConvert.SerializeObject(n));
                copy.liked_by_user = store.NewsLikes.ContainsKey((n.id, me));
                if (!includeComments) copy.comments = new List<Comment>();
                return copy;
            }));
        });
        api.MapPost("news/shout", async (HttpContext c, CancellationToken _) =>
        {
            var shout = await Body<Announcement>(c);
            var user = store.Users.Get(shout.idUser)?.User ?? Me(c);
            var now = DateTime.UtcNow;
            var item = store.News.Save(new NewsFeedItem
            {
                userid = user.idUser, original_user_id = user.idUser, type = NewsItemType.Announcement, type_id = (int)NewsItemType.Announcement,
                time = now, updated = now, content = shout.Content, user_name = $"{user.FirstName} {user.Surname}".Trim(), email = user.Email,
                comments = new List<Comment>()
            });
            return J((long)item.id);
        });
        api.MapPost("news/{id:int}/like/{like:bool}", (HttpContext c, int id, bool like) => Flip(store.News.Get(id), n =>
        {
            if (like) store.NewsLikes[(id, Me(c).idUser)] = true; else store.NewsLikes.TryRemove((id, Me(c).idUser), out _);
            n.likes = store.NewsLikes.Keys.Count(k => k.Item1 == id);
            n.updated = DateTime.UtcNow;
        }));
        api.MapGet("news/{id:int}/likedby", (int id) =>
            J(string.Join(",", store.NewsLikes.Keys.Where(k => k.Item1 == id).Select(k => store.Users.Get(k.Item2)?.User).Select(u => $"{u.FirstName} {u.Surname}".Trim()))));
        api.MapPost("news/{id:int}/hide/{hide:bool}", (int id, bool hide) => Flip(store.News.Get(id), n => { n.hidden = hide; n.updated = DateTime.UtcNow; }));
        api.MapPost("news/{id:int}/comment", async (HttpContext c, int id) =>
        {
            if (store.News.Get(id) is not { } item) return Error(404, "News item not found");
            using var reader = new StreamReader(c.Request.Body);
            var me = Me(c);
            var comment = new Comment { id = store.NextKey(), itemid = id, uid = me.idUser, time = DateTime.UtcNow, comment = await reader.ReadToEndAsync(), uname = $"{me.FirstName} {me.Surname}".Trim(), email = me.Email };
            lock (item) { item.comments ??= new List<Comment>(); item.comments.Add(comment); item.comment_count = item.comments.Count; item.updated = DateTime.UtcNow; }
            return J(comment);
        });
        api.MapDelete("news/{id:int}/comment/{commentId:int}", (int id, int commentId) => Flip(store.News.Get(id), n =>
        {
            lock (n) { n.comments?.RemoveAll(x => x.id == commentId); n.comment_count = n.comments?.Count ?? 0; n.updated = DateTime.UtcNow; }
        }));
    }

    /// <summary>The built-in report the server holds besides the stored ones; a stored report of the same name runs instead.</summary>
    private static readonly ReportDefinition ServerEventLog = new()
    {
        Name = "Server Event Log", Description = "The audit entries recorded from DateFrom to DateTo.", IsBuiltIn = true,
        Parameters = new[] { new ReportParameterDefinition { Name = "DateFrom", Required = true }, new ReportParameterDefinition { Name = "DateTo", Required = true } }
    };

    /// <summary>The store's audit entries stamped from DateFrom to DateTo, oldest first, a row each.</summary>
    private static IResult RunServerEventLog(SytaBexStore store, IDictionary<string, string> parameters)
    {
        var bounds = new List<DateTime>();
        foreach (var name in new[] { "DateFrom", "DateTo" })
        {
            if (!parameters.TryGetValue(name, out var value)) return Error(400, $"Parameter {name} is required.");
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var bound)) return Error(400, $"Parameter {name} is not a date.");
            bounds.Add(bound);
        }
        return J(store.Audit.All.Where(a => a.Timestamp >= bounds[0] && a.Timestamp <= bounds[1]).OrderBy(a => a.Timestamp).Select(a => new Dictionary<string, object>
        {
            ["idAudit"] = a.idAudit, ["Timestamp"] = a.Timestamp, ["ActionType"] = a.ActionType.ToString(), ["Description"] = a.Description,
            ["DataKey"] = a.DataKey, ["User"] = store.Users.Get(a.fidUser ?? 0)?.User is { } u ? $"{u.FirstName} {u.Surname}".Trim() : null
        }).ToList());
    }

    /// <summary>
    /// A report's Query names one of the store's record sets ("quotes", "clients", "leads");
    /// "@Name" words in it are parameters, each filtering rows whose Name field equals the value.
    /// </summary>
    private static IResult RunReport(SytaBexStore store, ReportEditDefinition report, IDictionary<string, string> parameters)
    {
        var source = Regex.Match(report.Query ?? "", @"^\s*(\w+)").Groups[1].Value.ToLowerInvariant();
        IEnumerable<object> rows = source switch
        {
            "quotes" => store.Quotes.All.Where(q => !store.DeletedQuotes.ContainsKey(q.idQuote)),
            "clients" => store.Clients.All,
            "leads" => store.Leads.All,
            _ => null
        };
        if (rows == null) return Error(400, $"Unknown report source \"{source}\".");

        var result = rows.Select(r => JObject.FromObject(r)).ToList();
        foreach (Match m in Regex.Matches(report.Query, @"@(\w+)"))
        {
            var name = m.Groups[1].Value;
            if (!parameters.TryGetValue(name, out var value)) return Error(400, $"Parameter {name} is required.");
            result = result.Where(o => o[name]?.ToString() == value).ToList();
        }
        return J(result.Select(o => o.Properties().Where(p => p.Value.Type != JTokenType.Object && p.Value.Type != JTokenType.Array)
            .ToDictionary(p => p.Name, p => ((JValue)p.Value).Value)));
    }

    private static void MapSmallResources(RouteGroupBuilder api, SytaBexStore store)
    {
        api.MapPost("currencies", async (HttpContext c, CancellationToken _) =>
        {
            var currency = await Body<Currency>(c);
            if (currency.IsBase) foreach (var other in store.Currencies.All) other.IsBase = false;
            return J(store.Currencies.Save(currency));
        });
        api.MapGet("currencies", () => J(store.Currencies.All));
        api.MapGet("currencies/{id:int}", (int id) => store.Currencies.Get(id) is { } x ? J(x) : Error(404, "Currency not found"));
        api.MapGet("currencies/{code}", (string code) => store.Currencies.All.FirstOrDefault(x => x.Code == code) is { } x ? J(x) : Error(404, "Currency not found"));
        api.MapDelete("currencies/{id:int}", (int id) => store.Currencies.Remove(id) ? Results.Ok() : Error(404, "Currency not found"));

        api.MapPost("customfields", async (HttpContext c, CancellationToken _) => J(store.CustomFields.Save(await Body<CustomField>(c))));
        api.MapGet("customfields", () => J(store.CustomFields.All));
        api.MapGet("customfields/{id:int}", (int id) => store.CustomFields.Get(id) is { } x ? J(x) : Error(404, "Custom field not found"));
        api.MapDelete("customfields/{id:int}", (int id) => store.CustomFields.Remove(id) ? Results.Ok() : Error(404, "Custom field not found"));
        api.MapPost("customfields/{id:int}/default", async (HttpContext c, int id) =>
        {
            var value = await Body<string>(c);
            return store.CustomFields.Get(id) is { } x ? J(Set(x, f => f.Default = value)) : Error(404, "Custom field not found");
        });

        api.MapPost("targets/schedules", async (HttpContext c, CancellationToken _) => J(store.TargetSchedules.Save(await Body<TargetSchedule>(c)).idTargetSchedule));
        api.MapGet("targets/schedules", () => J(store.TargetSchedules.All));
        api.MapDelete("targets/schedules/{id:int}", (int id) => store.TargetSchedules.Remove(id) ? Results.Ok() : Error(404, "Schedule not found"));
        api.MapPost("targets/schedules/bulkcreate", async (HttpContext c, CancellationToken _) =>
        {
            var bulk = await Body<BulkCreate>(c);
            foreach (var schedule in bulk.Schedules ?? new List<TargetSchedule>()) store.TargetSchedules.Save(schedule);
            lock (store.Targets)
            {
                foreach (var target in (bulk.UserTargets ?? new List<Target>()).Concat(bulk.TeamTargets ?? new List<Target>()))
                {
                    target.idTargetUser = store.NextKey();
                    store.Targets.Add(target);
                }
            }
            return J(bulk);
        });

        api.MapGet("areas", () => { lock (store.Areas) return J(store.Areas.ToList()); });

        // Nothing the client calls takes a catalogue lock, so every catalogue reads as unlocked.
        api.MapGet("subscriptions/catalogs/{identifier}/lock", (string identifier) => J(new DesignerCatalogLockInfo { IsLocked = false }));

        api.MapPost("webhooks", async (HttpContext c, CancellationToken _) => J(store.Webhooks.Save(await Body<Webhook>(c))));
        api.MapGet("webhooks", () => J(store.Webhooks.All));
        api.MapGet("webhooks/{id:int}", (int id) => store.Webhooks.Get(id) is { } x ? J(x) : Error(404, "Webhook not found"));
        api.MapDelete("webhooks/{id:int}", (int id) => store.Webhooks.Remove(id) ? Results.Ok() : Error(404, "Webhook not found"));
        api.MapPost("webhooks/subscribe", async (HttpContext c, CancellationToken _) =>
        {
            var subscription = await Body<RestHookSubscription>(c);
            return J(store.Webhooks.Save(new Webhook { URL = subscription.target_url, Name = subscription.target_url, Active = true, Events = Array.Empty<string>() }));
        });
        api.MapPost("webhooks/unsubscribe", async (HttpContext c, CancellationToken _) =>
        {
            var subscription = await Body<RestHookSubscription>(c);
            foreach (var hook in store.Webhooks.All.Where(w => w.URL == subscription.target_url)) store.Webhooks.Remove(hook.idWebhook);
            return Results.Ok();
        });

        api.MapPost("audit", async (HttpContext c, CancellationToken _) =>
        {
            var entry = await Body<AuditLog>(c);
            entry.idAudit = 0;
            entry.fidUser ??= Me(c).idUser;
            return J(store.Audit.Save(entry).idAudit);
        });

        api.MapPost("assistant/usage", async (HttpContext c, CancellationToken _) =>
        {
            var usage = await Body<Usage>(c);
            usage.idAIUsage = store.AssistantUsage.All.FirstOrDefault(u => u.SessionID == usage.SessionID)?.idAIUsage ?? 0;
            return J(store.AssistantUsage.Save(usage).idAIUsage);
        });
    }
}
