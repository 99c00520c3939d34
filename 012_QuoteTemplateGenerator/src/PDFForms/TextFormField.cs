namespace QuoteTemplateGenerator.PDFForms
{
    /// <summary>
    /// A text area for a PDF form. Users can type text into the area.
    /// </summary>
    public class TextFormField : PDFFormField
    {
        public TextFormField(string name, bool isMultiLine) : base(name)
        {
            // The flag chooses between MultiLineText and single-line Text.
            FieldType = isMultiLine ? PDFFieldType.MultiLineText : PDFFieldType.Text;
        }
    }
}
