/*
 * Maps DocuSign status and action text onto the signing interface's own enums.
 * StatusFromDocuSignStatusText turns an envelope status string into a request status, and
 * EventTypeFromResponseStatus turns that status into an event type. EventTypeFromAction maps an
 * audit action string straight to an event type. Both text mappings lower the input before
 * matching, so case does not matter, and unlisted text falls to a catch-all value.
 */
using SytaBex.DocSigningInterface;

namespace Quoter.DigitalSigning.Docusign
{
    internal static class ConversionFunctions
    {
        internal static DocumentSignatureRequestResponseStatus StatusFromDocuSignStatusText(string statusText)
        {
            DocumentSignatureRequestResponseStatus sigRequestStatus;

            // With the null-conditional call, a null statusText becomes a null switch value that
            // matches no case and ends in Unknown.
            switch (statusText?.ToLower())
            {
                // Both a voided and a declined envelope count as Abandoned, so the status alone
                // cannot tell them apart.
                case "voided":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.Abandoned;
                    break;
                case "declined":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.Abandoned;
                    break;
                case "completed":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.Signed;
                    break;
                // Sent, delivered and created all give AwaitingSignature.
                case "sent":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.AwaitingSignature;
                    break;
                case "delivered":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.AwaitingSignature;
                    break;
                case "created":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.AwaitingSignature;
                    break;
                // For example, "COMPLETED" lowers to "completed" and gives Signed, while an empty
                // or unlisted string gives Unknown.
                default:
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.Unknown;
                    break;
            }

            return sigRequestStatus;
        }

        /// <summary>
        /// Any status value not listed falls through to Info.
        /// </summary>
        internal static DocumentSigningEventType EventTypeFromResponseStatus(DocumentSignatureRequestResponseStatus status)
        {
            // Chained after StatusFromDocuSignStatusText, unlisted status text becomes Unknown and
            // then an Error event, while voided or declined text becomes an Abandoned event.
            return status switch
            {
                DocumentSignatureRequestResponseStatus.Signed => DocumentSigningEventType.Completed,
                DocumentSignatureRequestResponseStatus.AwaitingSignature => DocumentSigningEventType.Pending,
                DocumentSignatureRequestResponseStatus.Unknown => DocumentSigningEventType.Error,
                DocumentSignatureRequestResponseStatus.Abandoned => DocumentSigningEventType.Abandoned,
                _ => DocumentSigningEventType.Info,
            };
        }

        /// <summary>
        /// The action text is lowered without a null check, so a null action throws here. Any text
        /// not listed is treated as Info.
        /// </summary>
        internal static DocumentSigningEventType EventTypeFromAction(string docusignAction)
        {
            // Several actions share an event type: "sent invitations", "resent" and both
            // printable-copy texts give Sent; "registered", "opened" and "correction initiated"
            // give Info; "corrected" and "correction completed" give Updated.
            switch (docusignAction.ToLower())
            {
                case "registered":
                    return DocumentSigningEventType.Info;
                case "sent invitations":
                    return DocumentSigningEventType.Sent;
                case "opened":
                    return DocumentSigningEventType.Info;
                case "viewed":
                    return DocumentSigningEventType.Viewed;
                case "signed":
                    return DocumentSigningEventType.Signed;
                case "printable copy attached to email":
                    return DocumentSigningEventType.Sent;
                case "printable copy delivered":
                    return DocumentSigningEventType.Sent;
                // Here a declined action has its own Declined type, while
                // StatusFromDocuSignStatusText folds declined and voided into Abandoned.
                case "declined":
                    return DocumentSigningEventType.Declined;
                case "resent":
                    return DocumentSigningEventType.Sent;
                case "voided":
                    return DocumentSigningEventType.Abandoned;
                case "correction initiated":
                    return DocumentSigningEventType.Info;
                case "corrected":
                    return DocumentSigningEventType.Updated;
                case "correction completed":
                    return DocumentSigningEventType.Updated;
            }

            // Reached for any text without a case, including the empty string.
            return DocumentSigningEventType.Info;
        }
    }
}
