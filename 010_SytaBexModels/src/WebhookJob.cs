/*
 * Records one delivery job for a webhook event: the payload and target URL, status, creation time,
 * first and last attempt times, attempt count, and the last HTTP status, response body and
 * exception text.
 */
using SytaBex.Models.Exceptions;
using System;

namespace SytaBex.Models
{
    public class WebhookJob
    {
        public int idWebhookJob { get; set; }
        public int fidWebhook { get; set; }
        public string Event { get; set; }
        public string Payload { get; set; }
        public WebhookJobStatus Status { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? FirstAttempt { get; set; }
        public DateTime? LastAttempt { get; set; }
        public int NumberOfAttempts { get; set; }
        public int LastHttpStatus { get; set; }
        public string LastHttpResponse { get; set; }
        public string URL { get; set; }
        public string Exception { get; set; }
    }
}
