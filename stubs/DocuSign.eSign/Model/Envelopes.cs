// Stand-in for the envelope models of DocuSign.eSign.Model (DocuSign eSign SDK): the request and
// reply shapes of the eSignature REST API v2.1 with the members 009_DocuSign sets or reads. They
// travel as camelCase JSON (see DocuSignClient.JsonSettings).
using System.Collections.Generic;

namespace DocuSign.eSign.Model
{
    /// <summary>
    /// These models hold only the members listed here, as plain auto-properties. The SDK's model
    /// classes carry many more fields, plus ToJson, ToString and Equals, which this stub lacks.
    /// </summary>
    public class EnvelopeDefinition
    {
        public string EmailSubject { get; set; }
        public string EmailBlurb { get; set; }
        public string Status { get; set; }
        public List<Document> Documents { get; set; }
        public Recipients Recipients { get; set; }
    }

    public class Document
    {
        public string DocumentBase64 { get; set; }
        public string Name { get; set; }
        public string FileExtension { get; set; }
        public string DocumentId { get; set; }
        public string TransformPdfFields { get; set; }
    }

    public class EnvelopeSummary
    {
        public string EnvelopeId { get; set; }
        public string Status { get; set; }
        public string Uri { get; set; }
    }

    public class Envelope
    {
        public string EnvelopeId { get; set; }
        public string Status { get; set; }
        public string EmailSubject { get; set; }
        public string CreatedDateTime { get; set; }
        public string SentDateTime { get; set; }
        public string CompletedDateTime { get; set; }
        public string StatusChangedDateTime { get; set; }
        public UserInfo Sender { get; set; }
        public List<EnvelopeDocument> EnvelopeDocuments { get; set; }
    }

    public class EnvelopeDocument
    {
        public string DocumentId { get; set; }
        public string Name { get; set; }
    }

    public class UserInfo
    {
        public string UserName { get; set; }
    }

    public class EnvelopeAuditEventResponse
    {
        public List<EnvelopeAuditEvent> AuditEvents { get; set; }
    }

    public class EnvelopeAuditEvent
    {
        public List<NameValue> EventFields { get; set; }
    }

    public class NameValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class UserInformationList
    {
        public List<UserInformation> Users { get; set; }
    }

    public class UserInformation
    {
        public string UserId { get; set; }
        public string Email { get; set; }
    }
}
