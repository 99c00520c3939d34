/*
 * States of a webhook job, from Pending (0) to Failed (4).
 */
namespace SytaBex.Models;

public enum WebhookJobStatus
{
    Pending = 0,
    Running = 1,
    Retrying = 2,
    Successful = 3,
    Failed = 4
}
