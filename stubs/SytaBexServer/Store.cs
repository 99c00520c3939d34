// Stands in for the SytaBex server: its in-memory data store (users, tokens and every record the
// API client sends).
using System.Collections.Concurrent;
using SytaBex.Models;
using SytaBex.Models.AI;
using SytaBex.Models.DocumentSigning;
using SytaBex.Models.News;
using SytaBex.Models.Plugins;
using SytaBex.Models.Reports;
using SytaBex.Models.Targets;

namespace SytaBexServer;

/// <summary>
/// Records keyed by id; a record posted with id 0 gets the next id.
/// </summary>
public class Table<T>
{
    private readonly Func<T, int> getId;
    private readonly Action<T, int> setId;
    private int nextId;
    public readonly ConcurrentDictionary<int, T> Rows = new();

    public Table(Func<T, int> getId, Action<T, int> setId)
    {
        this.getId = getId;
        this.setId = setId;
    }

    public T Save(T item)
    {
        lock (Rows)
        {
            if (getId(item) == 0)
                setId(item, ++nextId);
            else
                nextId = Math.Max(nextId, getId(item));
            Rows[getId(item)] = item;
            return item;
        }
    }

    public T Get(int id) => Rows.TryGetValue(id, out var item) ? item : default;
    public bool Remove(int id) => Rows.TryRemove(id, out _);
    public IEnumerable<T> All => Rows.OrderBy(r => r.Key).Select(r => r.Value).ToList();
}

public class UserAccount
{
    public User User { get; set; }
    public string Password { get; set; }
    public byte[] ProfileImage { get; set; }
}

/// <summary>
/// A product row, main or child (a child's ParentID names its parent), with the flags a child
/// product carries.
/// </summary>
public class ProductRow : ProductFull
{
    public sbyte? Mandatory { get; set; }
    public sbyte? NoModifyUnits { get; set; }
    public sbyte? ShowOnQuote { get; set; }
}

public class SytaBexStore
{
    private int nextKey;
    public int NextKey() => Interlocked.Increment(ref nextKey);

    public Company Company { get; set; } = new Company { CompanyID = 1, UniqueID = Guid.NewGuid(), CompanyName = "Stand-in company" };
    public Table<UserAccount> Users { get; } = new(u => u.User.idUser, (u, id) => u.User.idUser = id);
    public ConcurrentDictionary<string, int> AccessTokens { get; } = new();
    public ConcurrentDictionary<string, int> RefreshTokens { get; } = new();
    /// <summary>The refresh token issued with each access token, so logout ends both.</summary>
    public ConcurrentDictionary<string, string> RefreshTokenOf { get; } = new();

    public Table<Quote> Quotes { get; } = new(q => q.idQuote, (q, id) => q.idQuote = id);
    public ConcurrentDictionary<int, bool> DeletedQuotes { get; } = new();
    public ConcurrentDictionary<int, List<QuoteStage>> QuoteStages { get; } = new();
    public ConcurrentDictionary<int, List<Event>> QuoteHistory { get; } = new();
    public Table<Client> Clients { get; } = new(c => c.idClient, (c, id) => c.idClient = id);
    public Table<ClientContact> Contacts { get; } = new(c => c.idClientContact, (c, id) => c.idClientContact = id);
    public Table<Lead> Leads { get; } = new(l => l.idLead, (l, id) => l.idLead = id);
    public Table<Memo> Memos { get; } = new(m => m.idMemo, (m, id) => m.idMemo = id);
    public Table<Attachment> Attachments { get; } = new(a => a.idAttachment, (a, id) => a.idAttachment = id);
    public ConcurrentDictionary<int, byte[]> AttachmentFiles { get; } = new();
    public Table<Tag> Tags { get; } = new(t => t.idTag, (t, id) => t.idTag = id);
    /// <summary>(tag id, "quote"/"client"/"lead", record id)</summary>
    public ConcurrentDictionary<(int, string, int), bool> TagLinks { get; } = new();
    public Table<Stage> Stages { get; } = new(s => s.idStage, (s, id) => s.idStage = id);
    public Table<Team> Teams { get; } = new(t => t.idTeam, (t, id) => t.idTeam = id);
    /// <summary>
    /// Products and areas, which no API call writes (the desktop program sends its package through
    /// its SOAP service, which has no stand-in); the tests add them here.
    /// </summary>
    public Table<ProductRow> Products { get; } = new(p => p.idProduct, (p, id) => p.idProduct = id);
    public List<Area> Areas { get; } = new();
    public Table<PriceList> PriceLists { get; } = new(p => p.idPriceList, (p, id) => p.idPriceList = id);
    public Table<PriceListPrice> Prices { get; } = new(p => p.idPriceListPrice, (p, id) => p.idPriceListPrice = id);
    public ConcurrentDictionary<int, List<PriceListUser>> PriceListUsers { get; } = new();
    public Table<PluginWithEvents> Plugins { get; } = new(p => p.idPlugin, (p, id) => p.idPlugin = id);
    public Table<Setting> Settings { get; } = new(s => s.idPluginSetting, (s, id) => s.idPluginSetting = id);
    public ConcurrentDictionary<int, string> SettingPlugin { get; } = new();
    public Table<DataItem> PluginData { get; } = new(d => d.idPluginData, (d, id) => d.idPluginData = id);
    public Table<LogItem> Logs { get; } = new(l => l.idLog, (l, id) => l.idLog = id);
    public ConcurrentDictionary<int, string> LogPlugin { get; } = new();
    public ConcurrentDictionary<(string, string), RecurringTimerEvent> Timers { get; } = new();
    public ConcurrentDictionary<(string, string), int> TimerTriggers { get; } = new();
    /// <summary>Document templates by name; the text "{QuoteNumber}" is filled in per quote.</summary>
    public ConcurrentDictionary<string, string> Templates { get; } = new();
    public ConcurrentDictionary<int, List<string>> GeneratedDocuments { get; } = new();
    public Table<ReportEditDefinition> Reports { get; } = new(r => r.Id, (r, id) => r.Id = id);
    public Table<NewsFeedItem> News { get; } = new(n => n.id, (n, id) => n.id = id);
    public ConcurrentDictionary<(int, int), bool> NewsLikes { get; } = new();
    public Table<Currency> Currencies { get; } = new(c => c.idCurrency, (c, id) => c.idCurrency = id);
    public Table<CustomField> CustomFields { get; } = new(c => c.idCustomField, (c, id) => c.idCustomField = id);
    public Table<TargetSchedule> TargetSchedules { get; } = new(t => t.idTargetSchedule, (t, id) => t.idTargetSchedule = id);
    public List<Target> Targets { get; } = new();
    public Table<Webhook> Webhooks { get; } = new(w => w.idWebhook, (w, id) => w.idWebhook = id);
    /// <summary>The signature requests handed on to each signing plugin, by its identifier.</summary>
    public ConcurrentDictionary<string, List<DocumentSignatureRequest>> SignatureRequests { get; } = new();
    public Table<AuditLog> Audit { get; } = new(a => a.idAudit, (a, id) => a.idAudit = id);
    public Table<Usage> AssistantUsage { get; } = new(u => u.idAIUsage, (u, id) => u.idAIUsage = id);
    /// <summary>The assistant stand-in's key for each function (its address is the server's own) and its threads.</summary>
    public AssistantKeys AssistantKeys { get; } = new()
    {
        OpenSession = NewKey(), SendChatMessage = NewKey(), SendFileMessage = NewKey(), GetMessages = NewKey(),
        ClearThread = NewKey(), CancelRun = NewKey(), SubmitToolResult = NewKey()
    };
    public ConcurrentDictionary<string, AssistantThread> AssistantThreads { get; } = new();
    private static string NewKey() => Guid.NewGuid().ToString("N");

    /// <summary>Raised for every quote change the REST endpoints make; the hub pushes it.</summary>
    public event Action<QuoteChangeNotification> QuoteChanged;
    /// <summary>Raised with the user to notify; the hub pushes it to that user's connections.</summary>
    public event Action<int, UserRealtimeNotification> UserNotified;

    public void RaiseQuoteChanged(Quote quote, QuoteChangeEventType type, int actingUserId) =>
        QuoteChanged?.Invoke(new QuoteChangeNotification
        {
            EventType = type,
            idQuote = quote.idQuote,
            QuoteNumber = quote.QuoteNumber,
            ActingUserId = actingUserId,
            StageId = quote.Stage?.Stage?.idStage,
            AssignedToUserId = quote.fidUser,
            TimestampUtc = DateTime.UtcNow
        });

    public void RaiseUserNotification(int userId, UserRealtimeEventType type, RealtimeEntityType entity, int entityId, int actingUserId) =>
        UserNotified?.Invoke(userId, new UserRealtimeNotification
        {
            EventId = Guid.NewGuid(),
            EventType = type,
            EntityType = entity,
            EntityId = entityId,
            ActingUserId = actingUserId,
            TimestampUtc = DateTime.UtcNow
        });

    /// <summary>Adds a login; the start command and the tests create users through this.</summary>
    public User AddUser(string email, string password, string firstName = null, string surname = null)
    {
        var account = Users.Save(new UserAccount
        {
            User = new User { Email = email, FirstName = firstName ?? email.Split('@')[0], Surname = surname ?? "" },
            Password = password
        });
        return account.User;
    }

    public UserAccount FindUser(string email) =>
        Users.All.FirstOrDefault(u => string.Equals(u.User.Email, email, StringComparison.OrdinalIgnoreCase));

    public AuthTokens IssueTokens(int userId)
    {
        var tokens = new AuthTokens { UserToken = Guid.NewGuid().ToString("N"), RefreshToken = Guid.NewGuid().ToString("N"), Isa = false };
        AccessTokens[tokens.UserToken] = userId;
        RefreshTokens[tokens.RefreshToken] = userId;
        RefreshTokenOf[tokens.UserToken] = tokens.RefreshToken;
        return tokens;
    }

    /// <summary>
    /// A quote record as the desktop program saves it (through its SOAP service, which has no
    /// stand-in); the tests add quotes here.
    /// </summary>
    public Quote AddQuote(Quote quote)
    {
        quote.Created ??= DateTime.UtcNow;
        quote.Modified ??= quote.Created;
        return Quotes.Save(quote);
    }
}
