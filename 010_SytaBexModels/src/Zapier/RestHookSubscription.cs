/*
 * Holds an event name and target URL; the @ prefix lets the property be named event, which is a C#
 * keyword.
 */
namespace SytaBex.Models.Zapier
{
    public class RestHookSubscription
    {
        public string @event { get; set; }
        public string target_url { get; set; }
    }
}
