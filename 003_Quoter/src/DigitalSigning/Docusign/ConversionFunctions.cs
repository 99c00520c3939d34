using SytaBex.DocSigningInterface;

namespace Quoter.DigitalSigning.Docusign
{
    /// <summary>
    /// Maps the signing service's envelope status text and action text onto the tool's own signing
    /// statuses and events.
    /// </summary>
    internal static class ConversionFunctions
    {
        /// <summary>
        /// Matching ignores case. A null or unrecognised status yields Unknown, which
        /// EventTypeFromResponseStatus turns into an Error event.
        /// </summary>
        internal static DocumentSignatureRequestResponseStatus StatusFromDocuSignStatusText(string statusText)
        {
            DocumentSignatureRequestResponseStatus sigRequestStatus;

            switch (statusText?.ToLower())
            {
                // Both a voided and a declined envelope count as Canceled, so the status alone
                // cannot tell them apart.
                case "voided":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.Canceled;
                    break;
                case "declined":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.Canceled;
                    break;
                case "completed":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.Completed;
                    break;
                // Created, sent and delivered envelopes are all still awaiting signatures and
                // share one in-progress status.
                case "sent":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.DeliveryInProgress;
                    break;
                case "delivered":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.DeliveryInProgress;
                    break;
                case "created":
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.DeliveryInProgress;
                    break;
                default:
                    sigRequestStatus = DocumentSignatureRequestResponseStatus.Unknown;
                    break;
            }

            return sigRequestStatus;
        }

        /// <summary>
        /// Any status value not listed falls through to NoActivity.
        /// </summary>
        internal static DocumentSigningEventType EventTypeFromResponseStatus(DocumentSignatureRequestResponseStatus status)
        {
            return status switch
            {
                DocumentSignatureRequestResponseStatus.Completed => DocumentSigningEventType.Complete,
                DocumentSignatureRequestResponseStatus.DeliveryInProgress => DocumentSigningEventType.InProgress,
                DocumentSignatureRequestResponseStatus.Unknown => DocumentSigningEventType.Error,
                DocumentSignatureRequestResponseStatus.Canceled => DocumentSigningEventType.Canceled,
                _ => DocumentSigningEventType.NoActivity,
            };
        }

        /// <summary>
        /// The action text is lowered without a null check, so a null action throws here. Any text
        /// not listed is treated as NoActivity.
        /// </summary>
        internal static DocumentSigningEventType EventTypeFromAction(string docusignAction)
        {
            switch (docusignAction.ToLower())
            {
                // Registered, opened and correction-initiated actions are treated as no reportable
                // activity.
                case "registered":
                    return DocumentSigningEventType.NoActivity;
                case "sent invitations":
                    return DocumentSigningEventType.Delivered;
                case "opened":
                    return DocumentSigningEventType.NoActivity;
                case "viewed":
                    return DocumentSigningEventType.DocViewed;
                case "signed":
                    return DocumentSigningEventType.Signed;
                case "printable copy attached to email":
                    return DocumentSigningEventType.Delivered;
                case "printable copy delivered":
                    return DocumentSigningEventType.Delivered;
                case "declined":
                    return DocumentSigningEventType.Declined;
                case "resent":
                    return DocumentSigningEventType.Delivered;
                case "voided":
                    return DocumentSigningEventType.Canceled;
                case "correction initiated":
                    return DocumentSigningEventType.NoActivity;
                case "corrected":
                    return DocumentSigningEventType.Corrected;
                case "correction completed":
                    return DocumentSigningEventType.Corrected;
            }

            return DocumentSigningEventType.NoActivity;
        }
    }
}
