/*
 * Entity types for realtime events: Lead (0) or Quote (1).
 */
namespace SytaBex.Models;

public enum RealtimeEntityType
{
    Lead = 0,
    Quote = 1
}
