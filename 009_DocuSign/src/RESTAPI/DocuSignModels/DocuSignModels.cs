/*
 * Data-transfer types whose lowercase and snake_case property names serve directly as JSON field
 * names. RestSharp and Newtonsoft map them by those names, so renaming a property changes the wire
 * format. The request side nests EnvelopeRequest, then Document and Recipients, then Signer, then
 * Tabs. The reply side uses Envelope, RecipientStatus and EnvelopeResponse, and OAuthToken,
 * UserInfo and Account mirror token and user-info replies.
 */
using System;
using System.Collections.Generic;

namespace DocuSign.RESTAPI.DocuSignModels;

// Envelope response model
public class Envelope
{
    public string? envelopeId { get; set; }
    public string? status { get; set; }
    public string? emailSubject { get; set; }
    public string? emailBlurb { get; set; }
    /// <summary>
    /// Nullable so that timestamps missing from a reply stay null instead of becoming
    /// DateTime.MinValue.
    /// </summary>
    public DateTime? createdDateTime { get; set; }
    public DateTime? sentDateTime { get; set; }
    public DateTime? deliveredDateTime { get; set; }
    public DateTime? completedDateTime { get; set; }
    public DateTime? statusChangedDateTime { get; set; }
    public List<EnvelopeDocument>? envelopeDocuments { get; set; }
    public Recipients? recipients { get; set; }
    public Sender? sender { get; set; }
}

// Envelope document model
public class EnvelopeDocument
{
    public string? documentId { get; set; }
    public string? name { get; set; }
    public string? type { get; set; }
    public string? uri { get; set; }
    /// <summary>
    /// Plain ints, so a reply that omits them reads as 0.
    /// </summary>
    public int order { get; set; }
    public int pages { get; set; }
}

// Sender information
public class Sender
{
    public string? userName { get; set; }
    public string? userId { get; set; }
    public string? accountId { get; set; }
    public string? email { get; set; }
}

// Recipient status
public class RecipientStatus
{
    public string? recipientId { get; set; }
    public string? userId { get; set; }
    public string? email { get; set; }
    public string? userName { get; set; }
    public string? recipientType { get; set; }
    public string? status { get; set; }
    public DateTime? sentDateTime { get; set; }
    public DateTime? deliveredDateTime { get; set; }
    public DateTime? signedDateTime { get; set; }
    public DateTime? declinedDateTime { get; set; }
    public string? declinedReason { get; set; }
    /// <summary>
    /// Not nullable: an omitted routing order reads as 0.
    /// </summary>
    public int routingOrder { get; set; }
}

// Envelope request objects
public class EnvelopeRequest
{
    public string? emailSubject { get; set; }
    public string? emailBlurb { get; set; }
    public string? status { get; set; }
    public List<Document>? documents { get; set; }
    public Recipients? recipients { get; set; }
    /// <summary>
    /// Notification holds its own Expirations type, while EnvelopeRequest also has a top-level
    /// Expiration. The two classes have identical members but are distinct types and cannot be
    /// assigned to each other.
    /// </summary>
    public Notification? notification { get; set; }
    public Expiration? expiration { get; set; }
}

// Document model
public class Document
{
    public string? documentBase64 { get; set; }
    public string? name { get; set; }
    public string? fileExtension { get; set; }
    public string? documentId { get; set; }
}

// Recipients model
public class Recipients
{
    public List<Signer>? signers { get; set; }
    public List<CarbonCopy>? carbonCopies { get; set; }
    public List<CertifiedDelivery>? certifiedDeliveries { get; set; }
}

// Signer model
public class Signer
{
    public string? email { get; set; }
    public string? name { get; set; }
    /// <summary>
    /// A string that tabs point back to through their own recipientId field.
    /// </summary>
    public string? recipientId { get; set; }
    public int routingOrder { get; set; }
    public string? clientUserId { get; set; }
    public Tabs? tabs { get; set; }
}

// Carbon copy model
public class CarbonCopy
{
    public string? email { get; set; }
    public string? name { get; set; }
    public string? recipientId { get; set; }
    public int routingOrder { get; set; }
}

// Certified delivery model
public class CertifiedDelivery
{
    public string? email { get; set; }
    public string? name { get; set; }
    public string? recipientId { get; set; }
    public int routingOrder { get; set; }
}

// Tabs model for form fields
public class Tabs
{
    public List<SignHereTab>? signHereTabs { get; set; }
    public List<DateSignedTab>? dateSignedTabs { get; set; }
    public List<TextTab>? textTabs { get; set; }
    public List<InitialHereTab>? initialHereTabs { get; set; }
}

// Sign here tab
public class SignHereTab
{
    /// <summary>
    /// All anchor and placement values are strings, including offsets and page numbers, and are
    /// sent exactly as given. The offsets are measured in whatever anchorUnits names.
    /// </summary>
    public string? anchorString { get; set; }
    public string? anchorUnits { get; set; }
    public string? anchorXOffset { get; set; }
    public string? anchorYOffset { get; set; }
    public string? documentId { get; set; }
    public string? pageNumber { get; set; }
    public string? recipientId { get; set; }
}

// Date signed tab
public class DateSignedTab
{
    public string? anchorString { get; set; }
    public string? anchorUnits { get; set; }
    public string? anchorXOffset { get; set; }
    public string? anchorYOffset { get; set; }
    public string? documentId { get; set; }
    public string? pageNumber { get; set; }
    public string? recipientId { get; set; }
}

// Text tab
public class TextTab
{
    public string? anchorString { get; set; }
    public string? anchorUnits { get; set; }
    public string? anchorXOffset { get; set; }
    public string? anchorYOffset { get; set; }
    public string? documentId { get; set; }
    public string? pageNumber { get; set; }
    public string? recipientId { get; set; }
    /// <summary>
    /// value appears only on text tabs; no other tab type carries one.
    /// </summary>
    public string? value { get; set; }
}

// Initial here tab
public class InitialHereTab
{
    public string? anchorString { get; set; }
    public string? anchorUnits { get; set; }
    public string? anchorXOffset { get; set; }
    public string? anchorYOffset { get; set; }
    public string? documentId { get; set; }
    public string? pageNumber { get; set; }
    public string? recipientId { get; set; }
}

// Notification model
public class Notification
{
    public bool useAccountDefaults { get; set; }
    public Reminders? reminders { get; set; }
    public Expirations? expirations { get; set; }
}

// Reminders model
public class Reminders
{
    public bool reminderEnabled { get; set; }
    /// <summary>
    /// Ints and a bool that default to 0 and false when left unset.
    /// </summary>
    public int reminderDelay { get; set; }
    public int reminderFrequency { get; set; }
}

// Expirations model
public class Expirations
{
    public bool expireEnabled { get; set; }
    public int expireAfter { get; set; }
    /// <summary>
    /// expireWarn is a string here even though expireAfter is an int.
    /// </summary>
    public string? expireWarn { get; set; }
}

// Expiration model
public class Expiration
{
    public bool expireEnabled { get; set; }
    public int expireAfter { get; set; }
    public string? expireWarn { get; set; }
}

// Envelope response
public class EnvelopeResponse
{
    public string? envelopeId { get; set; }
    public string? uri { get; set; }
    public string? statusDateTime { get; set; }
    public string? status { get; set; }
    /// <summary>
    /// The wrapper fills success, and on failure also message, errorCode and errorMessage, after
    /// the call returns. On a successful create only success is set there.
    /// </summary>
    public bool success { get; set; }
    public string? message { get; set; }
    public string? errorCode { get; set; }
    public string? errorMessage { get; set; }
}

// OAuth Token Response
public class OAuthToken
{
    /// <summary>
    /// Names follow the OAuth token reply; expires_in is a lifetime in seconds, not an absolute
    /// time.
    /// </summary>
    public string? access_token { get; set; }
    public string? token_type { get; set; }
    public string? refresh_token { get; set; }
    public int expires_in { get; set; }
    public string? scope { get; set; }
}

// User Info Response
public class UserInfo
{
    /// <summary>
    /// sub is the OpenID Connect subject identifier of the user.
    /// </summary>
    public string? sub { get; set; }
    public string? name { get; set; }
    public string? given_name { get; set; }
    public string? family_name { get; set; }
    public string? email { get; set; }
    /// <summary>
    /// One user can hold several accounts; is_default marks one of them, and each has its own
    /// base_uri.
    /// </summary>
    public List<Account>? accounts { get; set; }
}

// Account model
public class Account
{
    public string? account_id { get; set; }
    public bool is_default { get; set; }
    public string? account_name { get; set; }
    public string? base_uri { get; set; }
}
