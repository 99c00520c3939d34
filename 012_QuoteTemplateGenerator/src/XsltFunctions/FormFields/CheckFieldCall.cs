/*
 * Implements the check box field function. It reads the field name, the XSL text and a default
 * checked state. It lets the form value service override the checked state, records the field in
 * the run's shared list and returns the fragment the field builds from the XSL text.
 */
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using TB.ComponentModel;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class CheckFieldCall : FormFieldFieldCallBase
    {
        public CheckFieldCall(FieldList fieldList, IFormFieldValueService formFieldValueService) : base(fieldList, formFieldValueService)
        {
        }

        public override IXdmEnumerator InternalCall(IXdmEnumerator[] arguments, DynamicContext context)
        {
            // name of field
            var id = arguments[0].GetFirstAtomicParamValue<string>();
            // XSL string 
            var xslText = arguments[1].GetFirstAtomicParamValue<string>();
            // is form field checked
            var isChecked = arguments[2].GetFirstAtomicParamValue<bool>(false);

            // The service's value for this id wins only if it converts to bool; otherwise the
            // template's third argument stays, with false passed as the fallback.
            var calcValue = _formFieldValueService.FormValue(id);
            if (calcValue.IsConvertibleTo<bool>())
                isChecked = calcValue.To<bool>();

            var field = new CheckFormField(id)
            {
                Checked = isChecked
            };
            // Adding to the shared list is what makes Generator inject this field into the
            // published PDF.
            _fieldList.Add(field);

            return field.BuildXdmDocumentFragment(xslText);
        }
    }
}
