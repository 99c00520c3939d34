/*
 * Declares the data for a signature request and the kinds of operation it can ask for.
 */
using System.Collections.Generic;

namespace SytaBex.DocSigningInterface
{
    public enum SignatureRequestType
    {
        /// <summary>
        /// None is the first member, so it is the default value of an unset SignatureRequestType.
        /// </summary>
        None, Create, Send, Cancel, Reminder, Update, Status
    }

    public interface IDocumentSignatureRequest
    {
        string DocumentName { get; set; }
        List<ISignatureParticipant> Participants { get; set; }
        SignatureRequestType RequestType { get; set; }
        string CustomData { get; set; }
        string Message { get; set; }
        string IntegrationId { get; set; }
    }
}
