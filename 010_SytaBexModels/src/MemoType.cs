/*
 * Kinds of memo, numbered from Note (0) through Other (9).
 */
namespace SytaBex.Models;

public enum MemoType
{
    Note = 0,
    Meeting = 1,
    Call = 2,
    CheckIn = 3,
    Reminder = 4,
    Image = 5,
    Document = 6,
    Email = 7,
    CheckOut = 8,
    Other = 9
}
