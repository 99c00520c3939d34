using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.AcroForms;
using UglyToad.PdfPig.AcroForms.Fields;

namespace PDFFormProcessor
{
    /// <summary>
    /// A filled-in form field read back from a PDF.
    /// </summary>
    public class FormFieldEntry
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Reads the values the user typed into the form fields of a generated quote PDF, so they can
    /// be stored with the quote.
    /// </summary>
    public class Processor
    {
        /// <summary>
        /// One entry per field that holds data, named by its full (dotted) field name. Text fields
        /// give their text, check boxes "true" or "false", radio groups the selected option and
        /// choice fields their selected options joined with commas. Without includeBlankFields,
        /// fields with no value are left out. A PDF without a form gives no entries.
        /// </summary>
        public IEnumerable<FormFieldEntry> GetFormFieldEntries(Stream pdfStream, bool includeBlankFields)
        {
            var entries = new List<FormFieldEntry>();
            using (var document = PdfDocument.Open(pdfStream))
            {
                if (!document.TryGetForm(out AcroForm form))
                    return entries;

                foreach (var field in form.Fields)
                    AddEntries(field, null, includeBlankFields, entries);
            }
            return entries;
        }

        private static void AddEntries(AcroFieldBase field, string parentName, bool includeBlankFields, List<FormFieldEntry> entries)
        {
            string partial = field.Information?.PartialName;
            string name = string.IsNullOrEmpty(parentName) ? partial : string.IsNullOrEmpty(partial) ? parentName : parentName + "." + partial;

            string value;
            switch (field)
            {
                case AcroTextField text:
                    value = text.Value;
                    break;
                case AcroCheckboxField check:
                    value = check.IsChecked ? "true" : "false";
                    break;
                case AcroCheckboxesField checks:
                    value = checks.Children.OfType<AcroCheckboxField>().Any(c => c.IsChecked) ? "true" : "false";
                    break;
                case AcroRadioButtonsField radios:
                    value = radios.Children.OfType<AcroRadioButtonField>().FirstOrDefault(r => r.IsSelected)?.CurrentValue?.Data;
                    break;
                case AcroComboBoxField combo:
                    value = string.Join(",", combo.SelectedOptions ?? new List<string>());
                    break;
                case AcroListBoxField list:
                    value = string.Join(",", list.SelectedOptions ?? new List<string>());
                    break;
                case AcroNonTerminalField group:
                    foreach (var child in group.Children)
                        AddEntries(child, name, includeBlankFields, entries);
                    return;
                default:
                    // Push buttons and signatures hold no value.
                    return;
            }

            if (string.IsNullOrEmpty(name) || (!includeBlankFields && string.IsNullOrEmpty(value)))
                return;

            entries.Add(new FormFieldEntry { Name = name, Value = value });
        }
    }
}
