/*
 * Kinds of change recorded against a quote, from Saved (0) to TagsChanged (15), covering
 * lifecycle, assignment, attached users and metadata.
 */
namespace SytaBex.Models;

public enum QuoteChangeEventType
{
    Saved = 0,
    StatusChanged = 1,
    StageChanged = 2,
    ApprovalRequested = 3,
    Approved = 4,
    Rejected = 5,
    Deleted = 6,
    RestoredFromDelete = 7,
    Archived = 8,
    RestoredFromArchive = 9,
    Assigned = 10,
    UserAttached = 11,
    UserDetached = 12,

    ClosureChanged = 13,
    ReferenceChanged = 14,
    TagsChanged = 15
}
