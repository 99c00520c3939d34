/*
 * Builds an email body by filling placeholders in a XAML template stored as a package resource,
 * then exports the result as XAML or HTML. Each export call reloads the template into _doc, so
 * substitutions from an earlier call do not carry over. Placeholders are filled in a fixed order:
 * simple properties of the quote's client, its user and the quote itself, then every package
 * resource under "Company.", then the quick link. Every substitution goes through Replace, which
 * finds all matches and swaps each for plain text.
 */
using System;
using System.Text.RegularExpressions;
using Quoter.Extensions;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using System.Collections.Generic;
using Telerik.Windows.Documents.TextSearch;

namespace Quoter.Email
{
    class EmailTemplateConversion
    {
        private qtQuote _quote = null;
        private RadDocument _doc = null;

        internal EmailTemplateConversion(qtQuote quote)
        {
            _quote = quote;
        }

        internal string GetOutputXaml(string templateSettingName, string cumulusQuickLink = "" )
        {
            CreateDoc(templateSettingName, cumulusQuickLink);

            // Export to XAML.
            XamlFormatProvider xamlProvider = new XamlFormatProvider();
            return xamlProvider.Export(_doc);
        }

        internal string GetOutputHtml(string templateSettingName, string cumulusQuickLink = "")
        {
            CreateDoc(templateSettingName, cumulusQuickLink);

            // Export to HTML.
            HtmlFormatProvider htmlProvider = new HtmlFormatProvider();
            return htmlProvider.Export(_doc);
        }

        private void CreateDoc(string templateSettingName, string cumulusQuickLink = "" )
        {
            string templateText = Quoter.Global.Package.GetResourceText(templateSettingName, qtPackageResource.PackageResouceType.System);
            // Throws ArgumentException when the template is missing, empty or whitespace only;
            // IsNullOrWhiteSpace alone already covers all three cases.
            if (string.IsNullOrEmpty(templateText) == true || string.IsNullOrWhiteSpace(templateText) == true)
                throw new ArgumentException("No email template has been saved in the package.");

            // Load XAML document.
            XamlFormatProvider provider = new XamlFormatProvider();
            _doc = provider.Import(templateText);

            // Order matters: text inserted by an earlier pass is searched again by later passes,
            // so a client value that contains a "Company." placeholder would itself be replaced.
            ProcessObject("Client.", _quote.Client);
            ProcessObject("User.", _quote.User);
            ProcessObject("Quote.", _quote);
            ProcessPackageResources("Company.");
            Replace("Cumulus.QuickLink", cumulusQuickLink);
            Replace("SendOnAir.QuickLink", cumulusQuickLink); //alternate method
        }

        private void ProcessObject(string prefix, object o)
        {
            // Only value-type and string properties are substituted; other reference properties
            // keep their placeholders. If reading or converting a value throws, for example on an
            // indexed property read with no index, the placeholder is blanked instead, and any
            // failure of that fallback is ignored.
            System.Reflection.PropertyInfo[] ProprtyInfoAry = o.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo pi in ProprtyInfoAry)
            {
                try
                {
                    if (pi.PropertyType.IsValueType == true || pi.PropertyType == typeof(String))
                    {
                        string textValue = pi.GetValue(o, null).SafeTo<string>();
                        this.Replace(prefix + pi.Name, textValue);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        this.Replace(prefix + pi.Name, string.Empty);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void ProcessPackageResources(string prefix)
        {
            // Each resource fills "Company." + Name with its Text; for example, a resource named
            // Phone fills "Company.Phone".
            for (int i = 0; i < Global.Package.Count; i++)
            {
                qtPackageResource resource = Global.Package.GetAt(i);
                this.Replace(prefix + resource.Name, resource.Text);
            }
        }

        private void Replace(string searchText, string replaceText)
        {
            // The search text is treated as a regular expression, so dots in names like
            // "Client.Name" are escaped to match literally.
            // A match must not be followed by a word character, so a shorter name does not match
            // inside a longer one.
            string textTestTextEscaped = Regex.Escape(searchText) + @"(?!\w)";

            RadDocumentEditor editor = new RadDocumentEditor(_doc);
            DocumentTextSearch textSearch = new DocumentTextSearch(_doc);
            List<TextRange> textRanges = new List<TextRange>();

            var foundResults = textSearch.FindAll(textTestTextEscaped);
            // All matches are copied into ranges before any edit, so the deletions and insertions
            // do not disturb the search results while they are being enumerated.
            foreach (var foundResult in foundResults)
            {
                TextRange newtr = new TextRange(new DocumentPosition(foundResult.StartPosition, true), new DocumentPosition(foundResult.EndPosition, true));
                textRanges.Add(newtr);
            }
            foreach (var tr in textRanges)
            {
                // The caret moves to the start of the match first, so that once the selection is
                // deleted the insert lands where the placeholder was.
                this._doc.CaretPosition.MoveToPosition(tr.StartPosition);
                this._doc.Selection.AddSelectionStart(tr.StartPosition);
                this._doc.Selection.AddSelectionEnd(tr.EndPosition);
                editor.Delete(false);

                SpanLayoutBox slb = this._doc.CaretPosition.GetCurrentSpanBox();
                Span span = (slb == null ? new Span() : slb.AssociatedSpan);
                StyleDefinition sd = span.ExtractStyleFromProperties();
                editor.Insert(replaceText);
                // The range positions are disposed once their replacement is done.
                tr.StartPosition.Dispose();
                tr.EndPosition.Dispose();
            }
        }
    }
}
