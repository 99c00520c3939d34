/*
 * Abstract base for the entries held in a form's element tree.
 */
namespace XSLFormFieldProcessor
{
    public abstract class FormElement
    {
        protected FormElement() { }
    }
}
