/*
 * News item kinds: default (0) or target reached (1).
 */
namespace Quoter.NewsFeed
{
    public enum NewsItemType
    {
        Default = 0, TargetReached = 1
    }
}
