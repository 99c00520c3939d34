/*
 * A radio group is itself a form field of type Radio, and it holds its buttons as further
 * RadioFormField instances added through AddOption.
 */
using System.Collections.Generic;

namespace QuoteTemplateGenerator.PDFForms
{
    /// <summary>
    /// A radio button group for a PDF form.
    /// </summary>
    public class RadioFormField : PDFFormField
    {
        /// <summary>
        /// Callers can only read this list through Options, and only AddOption adds to it.
        /// </summary>
        private List<RadioFormField> _radioOptions = new List<RadioFormField>();
        public IEnumerable<RadioFormField> Options => _radioOptions;

        public bool? Selected;

        public RadioFormField(string name) : base(name)
        {
            FieldType = PDFFormField.PDFFieldType.Radio;
        }

        /// <summary>
        /// Appends without any null or duplicate check and returns the same option, so callers can
        /// go on setting it up.
        /// </summary>
        public RadioFormField AddOption(RadioFormField option)
        {
            _radioOptions.Add(option);
            return option;
        }
    }
}
