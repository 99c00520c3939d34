namespace QuoteTemplateGenerator.PDFForms
{
    /// <summary>
    /// A dropdown field for a PDF form. Can also act as a free text field.
    /// </summary>
    public class ComboFormField : PDFFormField
    {
        /// <summary>
        /// Values displayed in the dropdown.
        /// </summary>
        public string[] ComboItems;

        /// <summary>
        /// A dropdown field for a PDF form.     
        /// </summary>
        /// <param name="name">A unique identifier for this field.</param>
		/// <param name="allowTextInput">Indicates if this field allows free text input</param>
        /// <param name="items">Values displayed in the dropdown.</param>
        public ComboFormField(string name, bool allowTextInput, string[] items = null) : base(name)
        {
            // Free text input selects ComboText, otherwise Combo. The items may be null when no
            // list is supplied.
            FieldType = allowTextInput ? PDFFieldType.ComboText : PDFFieldType.Combo;
            ComboItems = items;
        }
    }
}
