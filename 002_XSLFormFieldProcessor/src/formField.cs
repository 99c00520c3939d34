/*
 * One editable entry from a qform field element. Value starts as DefaultValue, may be replaced
 * from quote data, and becomes the text of an xsl:variable.
 */
namespace XSLFormFieldProcessor
{
    public class FormField : FormElement
    {
        public FormFieldType FieldType { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string DefaultValue { get; set; }
        public bool Required { get; set; }
        public string XPathSource { get; set; }

        public string Value { get; set; }
        public string Items { get; set; }
    }
}
