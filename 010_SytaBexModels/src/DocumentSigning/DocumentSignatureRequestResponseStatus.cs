/*
 * Outcome states for a document signature request response, from None (0) through Abandoned (7).
 */
namespace SytaBex.Models.DocumentSigning;

public enum DocumentSignatureRequestResponseStatus
{
    None = 0,
    Success = 1,
    Error = 2,
    NotRegistered = 3,
    DoesntMatchFilter = 4,
    AwaitingSignature = 5,
    Signed = 6,
    Abandoned = 7
}
