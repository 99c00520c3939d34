/*
 * Events a plugin can receive, explicitly numbered 0 to 49 and grouped by area: quotes, users,
 * teams, targets, plugins, catalog, memos, tags, leads, clients, document signing and sync.
 */
namespace SytaBex.Models.Plugins;

public enum PluginEventType
{
    /// <summary>
    /// Undefined is 0, the value a default PluginEventType holds.
    /// </summary>
    Undefined = 0,
    QuoteSaved = 1,
    QuoteStatusChange = 2,
    UserLogin = 3,
    UserUpdated = 4,
    QuoteStageChange = 5,
    DocumentCreated = 6,
    ClientCreated = 7,
    ClientUpdated = 8,
    QuoteApprovalRequested = 9,
    QuoteRejected = 10,
    QuoteApproved = 11,
    QuoteDeleted = 12,
    QuoteArchived = 13,
    QuoteRestored = 14,
    TeamCreated = 15,
    TeamUpdated = 16,
    UserJoinedTeam = 17,
    UserLeftTeam = 18,
    TargetCreated = 19,
    TargetUpdated = 20,
    UserReachedTarget = 21,
    PluginSettingsChanged = 22,
    PluginActivated = 23,
    PluginDeactivated = 24,
    ProductSaved = 25,
    PriceListUpdated = 26,
    CatalogSubscriptionProcessed = 27,
    CatalogSubscriptionUpdated = 28,

    /// <summary>
    /// Each member has an explicit number, so changing one alters the meaning of any integer
    /// already stored or sent.
    /// </summary>
    TimerEvent = 29,    
    MemoCreated = 30,
    MemoUpdated = 31,
    MemoDeleted = 32,

    QuoteTagged = 33,
    QuoteTagRemoved = 34,

    ClientTagged = 35,
    ClientTagRemoved = 36,

    UserAttachedToQuote = 37,
    UserRemovedFromQuote = 38,

    LeadCreated = 39,
    LeadAssigned = 40,
    LeadConverted = 41,
    LeadDeleted = 42,

    ClientMerged = 43,

    DocumentSignatureRequest = 44,

    ClientContactCreated = 45,
    ClientContactUpdated = 46,

    SingleUser = 47,

    PricingBook_Sync_After = 48,
    Opportunity_Create_After = 49
}
