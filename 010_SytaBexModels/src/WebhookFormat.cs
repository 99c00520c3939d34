/*
 * Payload format for a webhook: JSON (0, the default) or XML.
 */
namespace SytaBex.Models;

public enum WebhookFormat
{
    JSON = 0,
    XML = 1
}
