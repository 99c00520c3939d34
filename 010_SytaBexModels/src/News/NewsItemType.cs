/*
 * Kinds of news items, each named value with a Description attribute giving a spaced label, e.g.
 * QuoteSave reads "Quote Save"; Unknown (17) has none.
 */
using System.ComponentModel;

namespace SytaBex.Models.News;

public enum NewsItemType
{
    [Description("Quote Save")]
    QuoteSave = 0,
    [Description("Quote Acceptance")]
    QuoteAcceptance = 1,
    [Description("Quote Rejection")]
    QuoteRejection = 2,
    [Description("Comment")]
    Comment = 3,
    [Description("Client Acceptance")]
    ClientAcceptance = 4,
    [Description("Client Rejection")]
    ClientRejection = 5,
    [Description("Announcement")]
    Announcement = 6,
    [Description("New User")]
    NewUser = 7,
    [Description("Like")]
    Like = 8,
    [Description("Profile Photo Update")]
    ProfilePhotoUpdate = 9,
    [Description("Target")]
    Target = 10,
    [Description("Team Target")]
    TeamTarget = 11,
    [Description("Lead")]
    Lead = 12,
    [Description("Subscription Update")]
    SubscriptionUpdate = 13,
    [Description("Join Team")]
    JoinTeam = 14,
    [Description("Quote Approved")]
    QuoteApprovalApproved = 15,
    /// <summary>
    /// The label reads "Quote Reverted", so text taken from the Description differs from the member
    /// name QuoteApprovalDenied.
    /// </summary>
    [Description("Quote Reverted")]
    QuoteApprovalDenied = 16,

    /// <summary>
    /// This is the only member without a Description attribute.
    /// </summary>
    Unknown = 17
}
