/*
 * Quote statuses; Draft is 0 and thus the default value.
 */
namespace SytaBex.Models;

public enum QuoteStatusEnum
{
    Draft = 0,
    Active = 1,
    Accepted = 2,
    Rejected = 3
}
