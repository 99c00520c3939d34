namespace QuoteTemplateGenerator.PDFForms
{
    /// <summary>
    /// A simple PDF Forms checkbox.
    /// </summary>
    public class CheckFormField : PDFFormField
    {
        /// <summary>
        /// Nullable, so an unset state is distinguishable from unchecked.
        /// </summary>
        public bool? Checked;

        public CheckFormField(string name)
            : base(name)
        {
            FieldType = PDFFieldType.Check;
        }
    }
}
