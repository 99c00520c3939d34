/*
 * Realtime user event kinds covering lead assignment and quote approval.
 */
namespace SytaBex.Models;

public enum UserRealtimeEventType
{
    LeadAssigned = 0,
    LeadAssignmentRemoved = 1,
    QuoteApprovalRequired = 2,
    QuoteApprovalQueueChanged = 3,
    QuoteApproved = 4,
    QuoteRejected = 5
}
