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
        /// Constructors
        /// </summary>
        public PDFFormFieldSettings()
        {
            // Default is a pale warm tint given as 0-255 RGB components; callers may replace it
            // before the form fields are styled.
            WidgetBackgroundColour = new RgbColor(253, 245, 230);
        }
    }
}
