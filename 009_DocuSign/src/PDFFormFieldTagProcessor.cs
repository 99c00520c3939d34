/*
 * Turns the form fields of an envelope create request into DocuSign tabs attached to the
 * envelope's signers. AddTabs walks the request's fields in order and gets a tab type string and a
 * signer index from each field through extension methods. It then appends one tab of the matching
 * kind to that signer's Tabs. The signers must already be in env.Recipients.Signers before the
 * call, because the index is checked against that list and tabs are written onto those objects in
 * place. Each tab is tied to its PDF position by the field name, used as the tab label or, for
 * checkboxes and radios, as the anchor string.
 */
using System.Linq;
using DocuSign.eSign.Model;
using DocuSign.Models;
using Microsoft.Extensions.Logging;

namespace DocuSign;

/// <summary>
/// Holds nothing but the logger, so one instance can handle any number of requests; all output goes
/// into the EnvelopeDefinition passed in.
/// </summary>
public class PDFFormFieldTagProcessor
{
    private readonly ILogger logger;

    public PDFFormFieldTagProcessor(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger<PDFFormFieldTagProcessor>();
    }

    /// <summary>
    /// Changes env in place and returns nothing. Calling it twice on the same envelope appends a
    /// second copy of every tab, because lists are only created when null and never cleared.
    /// Expects env.Recipients and its Signers list to be non-null, since Signers.Count is read when
    /// checking indexes.
    /// </summary>
    public void AddTabs(DocuSignEnvelopeCreateRequest request, EnvelopeDefinition env)
    {
        // A null FormFields collection is treated as empty, so env is then left untouched.
        foreach (var f in request.FormFields ?? Enumerable.Empty<FormField>())
        {
            var fieldType = f.DocusignType();
            var signer = f.SignerIndex();
            // The signer index is 1-based: with three signers, index 2 selects Signers[1], while 0
            // or 4 are out of range and the field is skipped without any tab or log entry.
            if (signer < 1 || signer > env.Recipients.Signers.Count)
                continue;
            // Converts the 1-based index to a list position; the range check above keeps it within
            // the list.
            var theSigner = env.Recipients.Signers[signer - 1];
            // Tabs and each per-type list are created only on first use, so tabs already on the
            // signer are kept and new ones are appended after them.
            theSigner.Tabs ??= new Tabs();
            // The type string is compared with case-sensitive equality, so a value such as
            // "SignHere" matches no branch and drops to the text fallback at the end.
            if (fieldType == "signHere")
            {
                theSigner.Tabs.SignHereTabs ??= new();
                theSigner.Tabs.SignHereTabs.Add(
                    new()
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "initialHere")
            {
                theSigner.Tabs.InitialHereTabs ??= [];
                theSigner.Tabs.InitialHereTabs.Add(
                    new()
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "dateSigned")
            {
                theSigner.Tabs.DateSignedTabs ??= [];
                theSigner.Tabs.DateSignedTabs.Add(
                    new DateSigned
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "fullName")
            {
                theSigner.Tabs.FullNameTabs ??= [];
                theSigner.Tabs.FullNameTabs.Add(
                    new FullName
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "text")
            {
                theSigner.Tabs.TextTabs ??= [];
                // Explicit text fields produce the same kind of tab as the fallback branch at the
                // end.
                theSigner.Tabs.TextTabs.Add(
                    new Text
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "checkbox")
            {
                // Checkboxes set AnchorString instead of TabLabel, so DocuSign places them by
                // searching the document text for the field name rather than matching a labelled
                // field.
                theSigner.Tabs.CheckboxTabs ??= [];
                theSigner.Tabs.CheckboxTabs.Add(
                    new Checkbox
                    {
                        AnchorString = f.Name
                    }
                );
            }
            else if (fieldType == "radio")
            {
                // Each radio field becomes its own group named after the field, holding a single
                // radio anchored on the same name; two fields with the same name give two separate
                // groups.
                theSigner.Tabs.RadioGroupTabs ??= [];
                theSigner.Tabs.RadioGroupTabs.Add(
                    new RadioGroup()
                    {
                        GroupName = f.Name,
                        Radios =
                        [
                            new Radio
                            {
                                AnchorString = f.Name
                            }
                        ]
                    }
                );
            }
            else if (fieldType == "list")
            {
                theSigner.Tabs.ListTabs ??= [];
                theSigner.Tabs.ListTabs.Add(
                    new List
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "company")
            {
                theSigner.Tabs.CompanyTabs ??= [];
                theSigner.Tabs.CompanyTabs.Add(
                    new Company
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "email")
            {
                theSigner.Tabs.EmailTabs ??= [];
                theSigner.Tabs.EmailTabs.Add(
                    new Email
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "note")
            {
                theSigner.Tabs.NoteTabs ??= [];
                theSigner.Tabs.NoteTabs.Add(
                    new Note
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "number")
            {
                theSigner.Tabs.NumberTabs ??= [];
                theSigner.Tabs.NumberTabs.Add(
                    new Number
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "zip5" || fieldType == "zip5Dash4")
            {
                // Both zip formats map to the same Zip tab; which of the two formats was requested
                // is not carried into the tab.
                theSigner.Tabs.ZipTabs ??= [];
                theSigner.Tabs.ZipTabs.Add(
                    new Zip
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "phone")
            {
                theSigner.Tabs.PhoneNumberTabs ??= [];
                theSigner.Tabs.PhoneNumberTabs.Add(
                    new PhoneNumber
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "ssn")
            {
                theSigner.Tabs.SsnTabs ??= [];
                theSigner.Tabs.SsnTabs.Add(
                    new Ssn
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "emailAddress")
            {
                theSigner.Tabs.EmailAddressTabs ??= [];
                theSigner.Tabs.EmailAddressTabs.Add(
                    new EmailAddress
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "date")
            {
                theSigner.Tabs.DateTabs ??= [];
                theSigner.Tabs.DateTabs.Add(
                    new Date
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "firstName")
            {
                theSigner.Tabs.FirstNameTabs ??= [];
                theSigner.Tabs.FirstNameTabs.Add(
                    new FirstName
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "lastName")
            {
                theSigner.Tabs.LastNameTabs ??= [];
                theSigner.Tabs.LastNameTabs.Add(
                    new LastName
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "title")
            {
                theSigner.Tabs.TitleTabs ??= [];
                theSigner.Tabs.TitleTabs.Add(
                    new Title
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "envelopeId")
            {
                theSigner.Tabs.EnvelopeIdTabs ??= [];
                theSigner.Tabs.EnvelopeIdTabs.Add(
                    new EnvelopeId
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "approve")
            {
                theSigner.Tabs.ApproveTabs ??= [];
                theSigner.Tabs.ApproveTabs.Add(
                    new Approve
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "decline")
            {
                theSigner.Tabs.DeclineTabs ??= [];
                theSigner.Tabs.DeclineTabs.Add(
                    new Decline
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "view")
            {
                theSigner.Tabs.ViewTabs ??= [];
                theSigner.Tabs.ViewTabs.Add(
                    new View
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else if (fieldType == "signerAttachment")
            {
                theSigner.Tabs.SignerAttachmentTabs ??= [];
                theSigner.Tabs.SignerAttachmentTabs.Add(
                    new SignerAttachment
                    {
                        TabLabel = f.Name
                    }
                );
            }
            else
            {
                // Any type string not listed above, including null, falls back to a plain text tab
                // labelled with the field name.
                theSigner.Tabs.TextTabs ??= [];
                theSigner.Tabs.TextTabs.Add(
                    new Text
                    {
                        TabLabel = f.Name
                    }
                );
            }
        }
    }
}
