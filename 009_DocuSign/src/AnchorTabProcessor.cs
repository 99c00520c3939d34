/*
 * Adds DocuSign tabs to the signers of an envelope definition from two sources: anchor markers
 * found by a regex search of the request's base64 PDF, and form fields supplied directly on the
 * request. Both paths build an AnchorTabInfo, check its 1-based signer number against the
 * envelope's signer list, make sure that signer has a Tabs object, and hand off to AddTabToSigner.
 * AddTabToSigner picks a per-type builder from the field type; each builder creates its tab list
 * on first use and appends one tab. The envelope's Recipients.Signers must already be filled in
 * before either public method runs, because signer numbers index into it.
 */
using DocuSign.eSign.Model;
using DocuSign.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Telerik.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Documents.Fixed.Search;

namespace DocuSign
{
    /// <summary>
    /// Stateless apart from the logger, so one instance can process several envelopes; every call
    /// only mutates the EnvelopeDefinition passed in.
    /// </summary>
    public class AnchorTabProcessor
    {
        /// <summary>
        /// Carries one field's placement and settings. Anchors parsed from the PDF fill only the
        /// type, signer, size, radio group and unique ID. Offsets, Value, Selected, Required,
        /// ReadOnly and ComboItems stay at their defaults unless the object arrives through a
        /// request form field.
        /// </summary>
        public class AnchorTabInfo
        {
            public string AnchorText { get; set; }
            public DocuSignFieldType DocuSignFieldType { get; set; }
            public string FieldTypeCode { get; set; }
            public int SignerNumber { get; set; }
            public string Width { get; set; }
            public string Height { get; set; }
            public string XOffset { get; set; }
            public string YOffset { get; set; }
            public string RadioGroupName { get; set; }
            /// <summary>
            /// Backing store for FieldName; a null or whitespace value here means a default label
            /// is generated on the next read.
            /// </summary>
            private string _FieldName;
            public string UniqueID { get; set; }
            public bool Selected { get; set; }
            public string Value { get; set; } 
            public bool Required { get; set; }
            public bool ReadOnly { get; set; } 
            public List<string> ComboItems { get; set; } 

            /// <summary>
            /// Used as the TabLabel of every tab type except radios, where it is only the fallback
            /// Value.
            /// </summary>
            public string FieldName
            {
                // The generated name is stored, so repeated reads of the same instance return the
                // same label even when a random GUID stood in for a missing UniqueID. For example,
                // with code "s", signer 1 and UniqueID "abc", the name is "s_signer1_abc".
                get
                {
                    // If FieldName has been set explicitly, return it as-is
                    if (!string.IsNullOrWhiteSpace(_FieldName))
                        return _FieldName;

                    // Otherwise, construct and remember a default FieldName
                    _FieldName = $"{FieldTypeCode}_signer{SignerNumber}_{(UniqueID ?? Guid.NewGuid().ToString())}";
                    return _FieldName;
                }
                // Assigning null or whitespace does not pin a value: the next read builds a fresh
                // default name.
                set
                {
                    _FieldName = value;
                }
            }
        }

        private const string RegExAnchorTabPattern = @"\/([a-zA-Z]{1,4})#(\d+)(?:#([^$@\/]*))?(?:\$([^@\/]+))?(?:@([^\/]+))?\/";

        private readonly ILogger<AnchorTabProcessor> logger;

        /// <summary>
        /// Offsets in pixels used when an AnchorTabInfo leaves XOffset or YOffset null, which is
        /// always the case for anchors parsed from the PDF.
        /// </summary>
        private const string AnchorXOffetDefault = "-4";
        private const string AnchorYOffsetDefault = "0";


        public AnchorTabProcessor(ILoggerFactory loggerFactory) {
            this.logger = loggerFactory.CreateLogger<AnchorTabProcessor>();
        }

        /// <summary>
        /// Adds one tab per search hit. The matched text becomes the tab's AnchorString, so the
        /// marker text in the PDF is what positions the tab. Hits with unknown signer numbers are
        /// dropped without logging.
        /// </summary>
        public void AddFormattedAnchorTabs(DocuSignEnvelopeCreateRequest request, EnvelopeDefinition env) {
            foreach (SearchResult found in SearchPdfForAnchorTabs(request.DocumentBase64)) {
                ProcessAnchorTab(found.Result, env);
            }
        }

        /// <summary>
        /// Unlike the PDF path, this uses each field's AnchorTabInfo as given, including offsets,
        /// values and flags. Fields whose signer number is out of range are skipped silently.
        /// </summary>
        public void AddAnchorTabsFromRequest(DocuSignEnvelopeCreateRequest request, EnvelopeDefinition env) {
            foreach (FormField field in request.FormFields) {
                AnchorTabInfo anchorInfo = field.FormFieldInfo;
                if (ValidateSignerNumber(anchorInfo.SignerNumber, env.Recipients.Signers.Count)) {
                    // Signer numbers are 1-based, so signer 1 is index 0.
                    Signer signer = env.Recipients.Signers[anchorInfo.SignerNumber - 1];
                    signer.Tabs ??= new Tabs();
                    AddTabToSigner(signer, anchorInfo);
                }
            }
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException on invalid base64, and that exception
        /// reaches the public caller.
        /// </summary>
        private IEnumerable<SearchResult> SearchPdfForAnchorTabs(string documentBase64) {
            using var byteArray = new MemoryStream(Convert.FromBase64String(documentBase64));
            var pdfFormatProvider = new PdfFormatProvider();
            var document = pdfFormatProvider.Import(byteArray);
            var textSearch = new TextSearch(document);

            // Use case-insensitive search
            var options = new TextSearchOptions { UseRegularExpression = true, CaseSensitive = false };
            // The pattern is wrapped in an outer group for the search. TryParseAnchorString later
            // re-matches the bare pattern against each hit, so there the code is group 1 again.
            return textSearch.FindAll($"({RegExAnchorTabPattern})", options);
        }

        /// <summary>
        /// Parse failures and out-of-range signers both end processing of the hit without adding
        /// anything.
        /// </summary>
        private void ProcessAnchorTab(string foundText, EnvelopeDefinition env) {
            if (!TryParseAnchorString(foundText, out var anchorInfo))
                return;

            if (!ValidateSignerNumber(anchorInfo.SignerNumber, env.Recipients.Signers.Count))
                return;

            var signer = env.Recipients.Signers[anchorInfo.SignerNumber - 1];
            signer.Tabs ??= new Tabs();
            AddTabToSigner(signer, anchorInfo);
        }

        /// <summary>
        /// Returns false, with anchorInfo null, when the text does not match or the signer digits
        /// do not fit in an int. Optional groups that did not take part in the match have an empty
        /// Value. That is why the radio group and unique ID fall back to null when blank, and why
        /// ParseDimensions receives an empty string when there are no extra parameters.
        /// </summary>
        private bool TryParseAnchorString(string foundText, out AnchorTabInfo anchorInfo) {
            anchorInfo = null;
            var match = Regex.Match(foundText, RegExAnchorTabPattern);
            if (!match.Success || match.Groups.Count < 3)
                return false;

            if (!int.TryParse(match.Groups[2].Value, out var signerNumber))
                return false;

            var extraParams = match.Groups.Count > 3 ? match.Groups[3].Value : null;
            ParseDimensions(extraParams, out var width, out var height);

            // The code is lowercased for FieldTypeCode, so "/S#1/" and "/s#1/" produce the same
            // default label prefix "s_signer1_".
            anchorInfo = new AnchorTabInfo {
                AnchorText = foundText,
                FieldTypeCode = match.Groups[1].Value.ToLowerInvariant(),
                DocuSignFieldType = FieldTypeFromAnchorTypeCode(match.Groups[1].Value),
                SignerNumber = signerNumber,
                Width = width,
                Height = height,
                RadioGroupName = match.Groups.Count > 4 && !string.IsNullOrWhiteSpace(match.Groups[4].Value) ? match.Groups[4].Value : null,
                UniqueID = match.Groups.Count > 5 && !string.IsNullOrWhiteSpace(match.Groups[5].Value) ? match.Groups[5].Value : null,
            };
            return true;
        }

        /// <summary>
        /// Accepts 1 through totalSigners inclusive; zero signers rejects every number.
        /// </summary>
        private bool ValidateSignerNumber(int signerNumber, int totalSigners) =>
            signerNumber >= 1 && signerNumber <= totalSigners;

        /// <summary>
        /// Splits the extra text on '#': "150#20" gives width "150" and height "20", "150" gives
        /// only a width, and "#20" gives only a height. Parts past the second are ignored. Values
        /// are passed through as strings without numeric checks, and null leaves the tab builder's
        /// default size in place.
        /// </summary>
        private void ParseDimensions(string extraParams, out string width, out string height) {
            width = null;
            height = null;
            if (string.IsNullOrWhiteSpace(extraParams)) return;

            var parts = extraParams.Split('#');
            if (parts.Length >= 1 && !string.IsNullOrWhiteSpace(parts[0])) width = parts[0];
            if (parts.Length >= 2 && !string.IsNullOrWhiteSpace(parts[1])) height = parts[1];
        }

        /// <summary>
        /// Matching ignores case. Any letter code not listed, such as "t" or "abcd", becomes a Text
        /// field, so anchors from the PDF never reach the warning branch in AddTabToSigner. Several
        /// codes share a type: "me", "e" and "oe" all give Email, and "ot" and "mt" both give Text.
        /// </summary>
        private DocuSignFieldType FieldTypeFromAnchorTypeCode(string anchorCode) {
            return anchorCode.ToLowerInvariant() switch {
                "s" => DocuSignFieldType.Signature,
                "i" => DocuSignFieldType.Initial,                
                "ds" => DocuSignFieldType.DateSigned,
                "d" => DocuSignFieldType.Date,
                "n" => DocuSignFieldType.FullName,
                "fn" => DocuSignFieldType.FirstName,
                "ln" => DocuSignFieldType.LastName,
                "me" or "e" => DocuSignFieldType.Email,
                "oe" => DocuSignFieldType.Email,
                "mp" or "p" => DocuSignFieldType.Phone,
                "op" => DocuSignFieldType.Phone,
                "ot" => DocuSignFieldType.Text,
                "mt" => DocuSignFieldType.Text,
                "c" => DocuSignFieldType.Check,
                "num" => DocuSignFieldType.Number,
                "onum" => DocuSignFieldType.Number,
                "r" => DocuSignFieldType.Radio,
                "l" => DocuSignFieldType.List,
                "note" => DocuSignFieldType.Note,
                _ => DocuSignFieldType.Text
            };
        }

        /// <summary>
        /// Assumes signer.Tabs is already non-null; both callers set it just before calling. Only
        /// request form fields can carry a type outside these cases, and such fields are logged and
        /// otherwise ignored.
        /// </summary>
        private void AddTabToSigner(Signer signer, AnchorTabInfo info) {
            switch (info.DocuSignFieldType) {
                case DocuSignFieldType.Signature: AddSignatureTab(signer, info); break;
                case DocuSignFieldType.Initial: AddInitialsTab(signer, info); break;
                case DocuSignFieldType.Radio: AddRadioTab(signer, info); break;
                case DocuSignFieldType.DateSigned: AddDateSignedTab(signer, info); break;
                case DocuSignFieldType.Number: AddNumberTab(signer, info); break;
                case DocuSignFieldType.Date: AddDateTab(signer, info); break;
                case DocuSignFieldType.FullName: AddFullNameTab(signer, info); break;
                case DocuSignFieldType.FirstName: AddFirstNameTab(signer, info); break;
                case DocuSignFieldType.LastName: AddLastNameTab(signer, info); break;
                case DocuSignFieldType.Email: AddEmailTab(signer, info); break;
                case DocuSignFieldType.Phone: AddPhoneTab(signer, info); break;
                case DocuSignFieldType.Text: AddTextTab(signer, info); break;
                case DocuSignFieldType.Check: AddCheckboxTab(signer, info); break;
                case DocuSignFieldType.List: AddListTab(signer, info); break;
                case DocuSignFieldType.Note: AddNoteTab(signer, info); break;
                default: logger.LogWarning($"Unknown anchor tab field type '{info.FieldTypeCode}' in: {info.AnchorText}"); break;
            }
        }

        /// <summary>
        /// Each ComboItems entry becomes a list item whose text and value are the same string. The
        /// item equal to info.Value is marked selected, and a null ComboItems gives an empty item
        /// list. The default size is 200 by 15.
        /// </summary>
        private void AddListTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.ListTabs ??= new List<eSign.Model.List>();
            signer.Tabs.ListTabs.Add(new eSign.Model.List
            {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName,
                Locked = info.ReadOnly ? "true" : "false",
                Required = info.Required ? "true" : "false",
                ListItems = info.ComboItems?.Select(item => new eSign.Model.ListItem
                {
                    Text = item,
                    Value = item,
                    Selected = item == info.Value ? "true" : "false"
                }).ToList() ?? new List<eSign.Model.ListItem>()
            });
        }

        /// <summary>
        /// Default size is 200 by 60. Value is passed through and may be null.
        /// </summary>
        private void AddNoteTab(Signer signer, AnchorTabInfo info)
        {
            signer.Tabs.NoteTabs ??= new List<eSign.Model.Note>();
            signer.Tabs.NoteTabs.Add(new eSign.Model.Note {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "60",
                TabLabel = info.FieldName,
                Value = info.Value
            });
        }

        /// <summary>
        /// Signature tabs default to 200 by 60 and carry no Required or Locked setting from the
        /// info.
        /// </summary>
        private void AddSignatureTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.SignHereTabs ??= new List<eSign.Model.SignHere>();
            signer.Tabs.SignHereTabs.Add(new eSign.Model.SignHere {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "60",
                TabLabel = info.FieldName
            });
        }

        /// <summary>
        /// Initial tabs default to a 45 by 45 square.
        /// </summary>
        private void AddInitialsTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.InitialHereTabs ??= new List<eSign.Model.InitialHere>();
            signer.Tabs.InitialHereTabs.Add(new eSign.Model.InitialHere {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "45",
                Height = info.Height ?? "45",
                TabLabel = info.FieldName
            });
        }

        /// <summary>
        /// Radios are grouped per signer by name, so markers naming the same $group for the same
        /// signer end up as buttons of one RadioGroup. Radios without a group name all share
        /// "DefaultRadioGroup". No width or height is set on radios.
        /// </summary>
        private void AddRadioTab(Signer signer, AnchorTabInfo info)
        {
            signer.Tabs.RadioGroupTabs ??= new List<RadioGroup>();

            var radioGroupName = info.RadioGroupName ?? "DefaultRadioGroup"; // Ensure a name exists
            // Looks only at this signer's groups, so the same group name under two signers creates
            // two separate groups.
            var radioGroup = signer.Tabs.RadioGroupTabs.FirstOrDefault(rg => rg.GroupName == radioGroupName);

            if (radioGroup == null) {
                radioGroup = new RadioGroup {
                    GroupName = radioGroupName,
                    Radios = new List<eSign.Model.Radio>()
                };
                signer.Tabs.RadioGroupTabs.Add(radioGroup);
            }

            // When Value is null, the button's value falls back to FieldName. With a UniqueID,
            // such as "@red" on "/r#2$color@red/", that value is "r_signer2_red".
            radioGroup.Radios.Add(new eSign.Model.Radio {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Value = info.Value ?? info.FieldName,
                Selected = info.Selected ? "true" : "false",
                Required = info.Required ? "true" : "false",
                Locked = info.ReadOnly ? "true" : "false"
            });
        }

        /// <summary>
        /// Date-signed tabs default to 200 by 15 and take no value or flags from the info.
        /// </summary>
        private void AddDateSignedTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.DateSignedTabs ??= new List<DateSigned>();
            signer.Tabs.DateSignedTabs.Add(new DateSigned {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName
            });
        }

        /// <summary>
        /// Number tabs default to 200 by 15 and carry Value, Required and Locked from the info.
        /// </summary>
        private void AddNumberTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.NumberTabs ??= new List<Number>();
            signer.Tabs.NumberTabs.Add(new Number {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                Required = info.Required ? "true" : "false",
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName,
                Value = info.Value,
                Locked = info.ReadOnly ? "true" : "false"
            });
        }

        /// <summary>
        /// Date tabs default to 200 by 15 and carry Value, Required and Locked from the info.
        /// </summary>
        private void AddDateTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.DateTabs ??= new List<eSign.Model.Date>();
            signer.Tabs.DateTabs.Add(new eSign.Model.Date {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName,
                Required = info.Required ? "true" : "false",
                Value = info.Value,
                Locked = info.ReadOnly ? "true" : "false"
            });
        }

        /// <summary>
        /// Full name tabs default to 200 by 15 and take only placement, size and label from the
        /// info.
        /// </summary>
        private void AddFullNameTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.FullNameTabs ??= new List<FullName>();
            signer.Tabs.FullNameTabs.Add(new FullName {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName
            });
        }

        /// <summary>
        /// First name tabs default to 200 by 15 and take only placement, size and label from the
        /// info.
        /// </summary>
        private void AddFirstNameTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.FirstNameTabs ??= new List<FirstName>();
            signer.Tabs.FirstNameTabs.Add(new eSign.Model.FirstName {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName
            });
        }

        /// <summary>
        /// Last name tabs default to 200 by 15 and take only placement, size and label from the
        /// info.
        /// </summary>
        private void AddLastNameTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.LastNameTabs ??= new List<LastName>();
            signer.Tabs.LastNameTabs.Add(new LastName {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName
            });
        }

        /// <summary>
        /// Email tabs default to 200 by 15 and carry Value, Required and Locked from the info.
        /// </summary>
        private void AddEmailTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.EmailTabs ??= new List<Email>();
            signer.Tabs.EmailTabs.Add(new Email {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Required = info.Required ? "true" : "false",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName,
                Value = info.Value,
                Locked = info.ReadOnly ? "true" : "false"
            });
        }

        /// <summary>
        /// Phone tabs default to 200 by 15 and carry Value, Required and Locked from the info.
        /// </summary>
        private void AddPhoneTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.PhoneNumberTabs ??= new List<PhoneNumber>();
            signer.Tabs.PhoneNumberTabs.Add(new PhoneNumber {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Required = info.Required ? "true" : "false",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                TabLabel = info.FieldName,
                Value = info.Value,
                Locked = info.ReadOnly ? "true" : "false"
            });
        }

        /// <summary>
        /// Text tabs also receive every anchor code that FieldTypeFromAnchorTypeCode does not
        /// recognise. They default to 200 by 15.
        /// </summary>
        private void AddTextTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.TextTabs ??= new List<Text>();
            signer.Tabs.TextTabs.Add(new Text {
                AnchorString = info.AnchorText,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "200",
                Height = info.Height ?? "15",
                Required = info.Required ? "true" : "false",
                TabLabel = info.FieldName,
                Locked = info.ReadOnly ? "true" : "false",
                Value = info.Value
            });
        }

        /// <summary>
        /// Checkbox tabs default to a 15 by 15 square. Their Selected state comes from
        /// info.Selected, which is always false for anchors parsed from the PDF.
        /// </summary>
        private void AddCheckboxTab(Signer signer, AnchorTabInfo info) {
            signer.Tabs.CheckboxTabs ??= new List<Checkbox>();
            signer.Tabs.CheckboxTabs.Add(new Checkbox {
                AnchorString = info.AnchorText,
                TabLabel = info.FieldName,
                AnchorXOffset = info.XOffset ?? AnchorXOffetDefault,
                AnchorYOffset = info.YOffset ?? AnchorYOffsetDefault,
                AnchorUnits = "pixels",
                Width = info.Width ?? "15",
                Height = info.Height ?? "15",
                Required = info.Required ? "true" : "false",
                Selected = info.Selected ? "true" : "false",
                Locked = info.ReadOnly ? "true" : "false"
            });
        }


    }
}
