/*
 * Reuses SignatureField's setup under "initials-field", but CreateCallClass returns a
 * SignatureFieldCall carrying the Initial field type.
 */
using QuoteTemplateGenerator.PDFForms;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class InitialsField : SignatureField
    {
        public InitialsField(FormFieldFunctionContext context)
            : base(context, "initials-field")
        {
        }

        public override SignatureFieldCall CreateCallClass()
        {
            return new SignatureFieldCall(_context, PDFFormField.PDFFieldType.Initial);
        }
    }
}
