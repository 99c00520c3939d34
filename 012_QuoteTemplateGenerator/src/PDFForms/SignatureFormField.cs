namespace QuoteTemplateGenerator.PDFForms
{
    /// <summary>
    /// A field for a signature on a PDF form.
    /// </summary>
    public class SignatureFormField : PDFFormField
    {
        /// <summary>
        /// Fixes FieldType to Signature; the field has no value of its own.
        /// </summary>
        public SignatureFormField(string name) : base(name)
        {
            FieldType = PDFFormField.PDFFieldType.Signature;
        }
    }
}
