/*
 * Approval states; NotRequired has a Description attribute of a lone dash.
 */
using System.ComponentModel;

namespace SytaBex.Models;

public enum ApprovalStatus
{
    [Description("-")]
    NotRequired = 0,
    Required = 1,
    Pending = 2,
    Approved = 3,
    Rejected = 4
}
