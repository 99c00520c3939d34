using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    // Definition class is the entry point for our extension to run check
    public class SignatureField : FormFieldBase<SignatureFieldCall>
    {

        /// <summary>
        /// signature-field takes exactly two arguments and, unlike the base signature, has no
        /// default value.
        /// </summary>
        public SignatureField(FieldList fieldList , IFormFieldValueService formFieldValueService) : base("signature-field", 2, fieldList , formFieldValueService)
        {
        }

        public SignatureField(FormFieldFunctionContext context, string functionName = "signature-field") : base(functionName, 2, context)
        {
        }

        public override XdmSequenceType[] ArgumentTypes
        {
            get
            {
                // Both arguments are required single strings; an empty sequence for either fails
                // the declared type.
                return new XdmSequenceType[]
                {     
                    // field name ; this name has to be unique per signature field
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),

                    // mapping path for field
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) )            
                };
            }
        }

        public override SignatureFieldCall CreateCallClass()
        {
            return _context != null
                ? new SignatureFieldCall(_context, PDFFormField.PDFFieldType.Signature)
                : new SignatureFieldCall( _fieldList , _formFieldValueService );
        }
    }
}
