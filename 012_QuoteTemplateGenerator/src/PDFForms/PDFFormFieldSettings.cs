using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;

namespace QuoteTemplateGenerator.PDFForms
{
    /// <summary>
    /// Settings for pdf form fields
    /// </summary>
    public class PDFFormFieldSettings
    {
        /// <summary>
        /// The background colour for the widgets is the same colour as form background on every page
        /// </summary>
        public RgbColor WidgetBackgroundColour { get; set; }

        /// <summary>
        /// How form fields are handed on: as PDF form fields, or (FDFProcessingInstruction) with
        /// each field's identifier text left in the page for a signing service to anchor on.
        /// </summary>
        public enum FieldExportStyle
        {
            Fields,
            AcroForm,
            FDFProcessingInstruction
        }

        public FieldExportStyle ExportStyle { get; set; }

        /// <summary>
        /// The signer that fields created from now on belong to, counted from 1; changed by
        /// cq:set-signer-index.
        /// </summary>
        public int CurrentSignerIndex { get; set; }

        /// <summary>
        /// Constructors
        /// </summary>
        public PDFFormFieldSettings()
        {
            // Default is a pale warm tint given as 0-255 RGB components; callers may replace it
            // before the form fields are styled.
            WidgetBackgroundColour = new RgbColor(253, 245, 230);
            ExportStyle = FieldExportStyle.Fields;
            CurrentSignerIndex = 1;
        }
    }
}
