/*
 * Which clients a list covers: live, archived, deleted, or all.
 */
namespace SytaBex.Models;

public enum ClientListMode
{
    Live = 0,
    Archived = 1,
    Deleted = 2,
    All = 3
}
