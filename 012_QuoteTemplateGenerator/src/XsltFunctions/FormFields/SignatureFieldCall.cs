using Saxon.Api;
using QuoteTemplateGenerator.Utilities;
using QuoteTemplateGenerator.XsltFunctions.FormFields;
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class SignatureFieldCall : FormFieldFieldCallBase
    {
        PDFFormField.PDFFieldType _fieldType = PDFFormField.PDFFieldType.Signature;
        PDFFormFieldSettings _fieldSettings;

        public SignatureFieldCall( FieldList fieldList , IFormFieldValueService formFieldValueService ) : base(fieldList, formFieldValueService)
        {
        }

        /// <summary>
        /// A signature-like field of the given type, belonging to the signer current when it is made.
        /// </summary>
        public SignatureFieldCall(FormFieldFunctionContext context, PDFFormField.PDFFieldType fieldType) : this(context.FieldList, context.FormFieldValueService)
        {
            _fieldType = fieldType;
            _fieldSettings = context.FieldSettings;
        }


        /// <summary>
        /// No submitted value is looked up, and nothing checks for an existing field of the same
        /// name; every call adds a new field.
        /// </summary>
        public override IXdmEnumerator InternalCall(IXdmEnumerator[] arguments, DynamicContext context)
        {
            string fieldName = arguments[0].GetFirstAtomicParamValue<string>();
            string mapToField = arguments[1].GetFirstAtomicParamValue<string>();

            // create a new signature field 
            SignatureFormField sigField = new SignatureFormField( fieldName )
            {
                FieldType = _fieldType,
                SignerIndex = _fieldSettings?.CurrentSignerIndex
            };

            // append the signature field to our fieldlist (required for pdf conversion)
            _fieldList.Add(sigField);

            return sigField.BuildXdmDocumentFragment(mapToField);

        }

    }
}
