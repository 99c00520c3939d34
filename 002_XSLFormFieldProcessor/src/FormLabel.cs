/*
 * A display-only text entry; it has no value and no stylesheet variable.
 */
namespace XSLFormFieldProcessor
{
    public class FormLabel : FormElement
    {
        public string Text { get; set; }
    }
}
