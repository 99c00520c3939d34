/*
 * Describes one realtime event about an entity: a unique event id, the event and entity types, the
 * entity id, the acting user and a UTC time.
 */
using System;

namespace SytaBex.Models
{
    public class UserRealtimeNotification
    {
        public Guid EventId { get; set; }
        public UserRealtimeEventType EventType { get; set; }
        public RealtimeEntityType EntityType { get; set; }
        public int EntityId { get; set; }
        public int ActingUserId { get; set; }
        public DateTime TimestampUtc { get; set; }
    }
}
