/*
 * Field kinds; a field's "type" attribute is converted to one of these, with Text as fallback.
 */
namespace XSLFormFieldProcessor
{
    public enum FormFieldType
    {
        Text,
        MultilineText,
        MultiLine,
        Numeric,
        Number,
        Date,
        Time,
        DateTime,
        Check,
        Combo,
        Select,
        Undefined,
        String,
        Currency,
        Boolean,
        MultiSelect
    }

}
