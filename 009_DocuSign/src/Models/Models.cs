/*
 * Plain data holders for envelope requests, signers, stored tokens, envelope, user and audit
 * summaries, plus FormField, which reads a signer number and a tab type out of a field's name.
 * Only FormField has logic. Its two methods parse the Name string and never touch FormFieldInfo.
 */
using System;
using System.Collections.Generic;

namespace DocuSign.Models;

public enum DocuSignFieldType
{
    Text,
    Check,
    Combo,
    ComboText,
    Radio,
    Signature,
    Initial,
    Number,
    Date,
    DateSigned,
    Email,
    FullName,
    FirstName,
    LastName,
    Phone,
    List,
    Note,
    Title,
    Company,
    Label,
    SignerAttachment
}

public sealed class DocuSignTokenSet
{
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }
    public string? ExpiresAtUtc { get; set; }
}

public sealed class DocuSignEnvelopeCreateRequest
{
    public string? EmailSubject { get; set; }
    public string? EmailBlurb { get; set; }
    public string? DocumentBase64 { get; set; }
    public string? DocumentName { get; set; }
    /// <summary>
    /// A request built without setting these carries "sent" as its status and "pdf" as its file
    /// extension.
    /// </summary>
    public string RequestedStatus { get; set; } = "sent";
    public string FileExtension { get; set; } = "pdf";
    /// <summary>
    /// Both lists start out empty rather than null, so callers can add signers and fields without a
    /// null check.
    /// </summary>
    public List<DocuSignSigner> Signers { get; set; } = new();
    public List<FormField> FormFields { get; set; } = new();
}

public sealed class DocuSignSigner
{
    public string? Email { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// Left unset, this is 0. No ordering or range is enforced here.
    /// </summary>
    public int SignOrder { get; set; }
    public string? SignerType { get; set; } = "signer";
}

public sealed class FormField
{
    /// <summary>
    /// Name can later be set to null through its setter. SignerIndex and DocusignType both
    /// dereference it with the null-forgiving operator, so they need a non-null Name.
    /// </summary>
    public FormField(string name)
    {
        Name = name;
    }

    public string? Name { get; set; }
    public AnchorTabProcessor.AnchorTabInfo? FormFieldInfo { get; set; }

    /// <summary>
    /// Splits the name on underscores and parses the last piece as an int, falling back to 1. For
    /// example, "DocuSignSignHere_2" gives 2, "Signature" (no underscore) gives 1 and "Sign_x"
    /// gives 1. int.TryParse also accepts "a_0" as 0 and "a_-3" as -3, so the result is not
    /// guaranteed to be 1 or more.
    /// </summary>
    public int SignerIndex()
    {
        var parts = Name!.Split('_');
        if (parts.Length < 2)
        {
            return 1;
        }

        return int.TryParse(parts[^1], out var value) ? value : 1;
    }

    /// <summary>
    /// Lower-cases the name and returns the tab type for the first marker it contains, checking
    /// each "docusign" and "esign" pair in order, with "text" when none match. Order matters
    /// wherever one marker is a prefix of another. "esignEmailAddress_1" contains both
    /// "esignemailaddress" and "esignemail", but the longer marker is tested first, so it yields
    /// "emailAddress". The same ordering puts dateSigned before date and zip5Dash4 before zip5.
    /// </summary>
    public string DocusignType()
    {
        var lower = Name!.ToLowerInvariant();
        if (lower.Contains("docusignsignhere") || lower.Contains("esignsignhere")) return "signHere";
        if (lower.Contains("docusigninitialhere") || lower.Contains("esigninitialhere")) return "initialHere";
        if (lower.Contains("docusignenvelopeid") || lower.Contains("esignenvelopeid")) return "envelopeId";
        if (lower.Contains("docusigncompany") || lower.Contains("esigncompany")) return "company";
        if (lower.Contains("docusigndatesigned") || lower.Contains("esigndatesigned")) return "dateSigned";
        if (lower.Contains("docusigntitle") || lower.Contains("esigntitle")) return "title";
        if (lower.Contains("docusignfullname") || lower.Contains("esignfullname")) return "fullName";
        if (lower.Contains("docusignlastname") || lower.Contains("esignlastname")) return "lastName";
        if (lower.Contains("docusignfirstname") || lower.Contains("esignfirstname")) return "firstName";
        if (lower.Contains("docusignemailaddress") || lower.Contains("esignemailaddress")) return "emailAddress";
        if (lower.Contains("docusignemail") || lower.Contains("esignemail")) return "email";
        if (lower.Contains("docusignphone") || lower.Contains("esignphone")) return "phone";
        if (lower.Contains("docusignnumber") || lower.Contains("esignnumber")) return "number";
        if (lower.Contains("docusigndate") || lower.Contains("esigndate")) return "date";
        if (lower.Contains("docusignssn") || lower.Contains("esignssn")) return "ssn";
        if (lower.Contains("docusignzip5dash4") || lower.Contains("esignzip5dash4")) return "zip5Dash4";
        if (lower.Contains("docusignzip5") || lower.Contains("esignzip5")) return "zip5";
        if (lower.Contains("docusignnote") || lower.Contains("esignnote")) return "note";
        if (lower.Contains("docusignlist") || lower.Contains("esignlist")) return "list";
        if (lower.Contains("docusigncheckbox") || lower.Contains("esigncheckbox")) return "checkbox";
        if (lower.Contains("docusignradio") || lower.Contains("esignradio")) return "radio";
        if (lower.Contains("docusignapprove") || lower.Contains("esignapprove")) return "approve";
        if (lower.Contains("docusigndecline") || lower.Contains("esigndecline")) return "decline";
        if (lower.Contains("docusignview") || lower.Contains("esignview")) return "view";
        if (lower.Contains("docusignsignerattachment") || lower.Contains("esignsignerattachment")) return "signerAttachment";
        return "text";
    }
}

public sealed class DocuSignEnvelopeSummary
{
    public string? EnvelopeId { get; set; }
    public string? Status { get; set; }
    public string? Uri { get; set; }
}


public sealed class DocuSignEnvelopeInfo
{
    public string? EnvelopeId { get; set; }
    public string? Status { get; set; }
    public DateTimeOffset? CreatedDateTime { get; set; }
    public DateTimeOffset? SentDateTime { get; set; }
    public DateTimeOffset? CompletedDateTime { get; set; }
    public DateTimeOffset? StatusChangedDateTime { get; set; }
    public string? EmailSubject { get; set; }
    public string? SenderUserName { get; set; }
    public string? DocName { get; set; }
}

public sealed class DocuSignUserSummary
{
    public string? Email { get; set; }
    public string? UserId { get; set; }
}

public sealed class EnvelopeAuditEvent
{
    public DateTime? EventTimestamp { get; set; }
    public string? UserName { get; set; }
    public string? Message { get; set; }
    public string? Action { get; set; }
    public string? Source { get; set; }
}
