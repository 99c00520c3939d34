/*
 * Holds one AI usage record per session and checks it: ThrowIfInvalid gathers every failure into a
 * ModelValidationException, today only a blank or whitespace SessionID, and throws only when at
 * least one was found.
 */
using SytaBex.Models.Exceptions;

namespace SytaBex.Models.AI;

public class Usage
{
    public int idAIUsage { get; set; }

    public int fidUser { get; set; }
    public string SessionID { get; set; }
    public int? TokensIn { get; set; }
    public int? TokensOut { get; set; }
    public int? TotalTokens { get; set; }
    /// <summary>
    /// Set to the current UTC time when the object is created.
    /// </summary>
    public DateTime? Started { get; set; } = DateTime.UtcNow;
    public DateTime? Ended { get; set; }
    public string Context { get; set; }
    public int MessageCount { get; set; }

    public void ThrowIfInvalid() {
        ModelValidationException exception = null;

        if (string.IsNullOrWhiteSpace(SessionID))
            exception = exception.AppendArgumentException("SessionID is required.", nameof(SessionID));

        if (exception is not null)
            throw exception;
    }
}
