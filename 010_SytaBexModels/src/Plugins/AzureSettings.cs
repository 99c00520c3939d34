/*
 * Holds a connection string, namespace, queue key and queue name as plain settable strings.
 */
namespace SytaBex.Models.Plugins
{
    public class AzureSettings
    {
        public string ConnectionString { get; set; }
        public string Namespace { get; set; }
        public string QueueKey { get; set; }
        public string QueueName { get; set; }
    }
}
