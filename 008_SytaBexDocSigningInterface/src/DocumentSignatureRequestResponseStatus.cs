/*
 * Lists the outcomes a signature response or status query can report, with None as the default
 * value.
 */
namespace SytaBex.DocSigningInterface
{
    public enum DocumentSignatureRequestResponseStatus
    {
        None, Success, Error, NotRegistered, DoesntMatchFilter, AwaitingSignature, Signed, Abandoned, Unknown, Created, NoValidRegisteredServiceMessage
    }
}
