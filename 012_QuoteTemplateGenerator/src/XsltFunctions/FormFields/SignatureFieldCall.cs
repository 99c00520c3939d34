using Saxon.Api;
using QuoteTemplateGenerator.Utilities;
using QuoteTemplateGenerator.XsltFunctions.FormFields;
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class SignatureFieldCall : FormFieldFieldCallBase
    {
        public SignatureFieldCall( FieldList fieldList , IFormFieldValueService formFieldValueService ) : base(fieldList, formFieldValueService)
        {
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
            SignatureFormField sigField = new SignatureFormField( fieldName );

            // append the signature field to our fieldlist (required for pdf conversion)
            _fieldList.Add(sigField);

            return sigField.BuildXdmDocumentFragment(mapToField);

        }

    }
}
