/*
 * Webhook event kinds, numbered 0 to 17, covering quotes, leads, users, clients, memos and quote
 * approval; their numbers differ from PluginEventType's.
 */
namespace SytaBex.Models;

public enum WebhookEvent
{
    QuoteSaved = 0,
    QuoteStatusChanged = 1,
    QuoteDocumentCreated = 2,
    LeadCreated = 3,
    LeadAssigned = 4,
    LeadConverted = 5,
    LeadDeleted = 6,
    UserCreated = 7,
    UserUpdated = 8,
    ClientCreated = 9,
    ClientUpdated = 10,
    MemoCreated = 11,
    MemoUpdated = 12,
    MemoDeleted = 13,
    QuoteStageChange = 14,
    QuoteApprovalRequest = 15,
    QuoteApprovalApproved = 16,
    QuoteApprovalRejected = 17
}
