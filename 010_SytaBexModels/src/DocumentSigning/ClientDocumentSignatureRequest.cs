/*
 * Describes a request to sign a named document: participants, request type, custom data, a message
 * and an integration id.
 */
using System.Collections.Generic;

namespace SytaBex.Models.DocumentSigning
{
    public class ClientDocumentSignatureRequest
    {
        public string DocumentName { get; set; }
        public List<SignatureParticipant> Participants { get; set; }
        public SignatureRequestType RequestType { get; set; }
        public string CustomData { get; set; }
        public string Message { get; set; }
        public string IntegrationId { get; set; }
    }
}
