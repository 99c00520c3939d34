using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System.Linq;
using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class TextFieldCall : FormFieldFieldCallBase
    {
        bool _isMultiLine;

        public TextFieldCall(FieldList fieldList , bool multiLine , IFormFieldValueService formFieldValueService ) : base(fieldList, formFieldValueService)
        {
            _isMultiLine = multiLine;
        }

        public override IXdmEnumerator InternalCall(IXdmEnumerator[] arguments, DynamicContext context)
        {
            var fieldName = arguments[0].GetFirstAtomicParamValue<string>();
            var mapToField = arguments[1].GetFirstAtomicParamValue<string>();
            var def = arguments[2].GetFirstAtomicParamValue<string>();
            // A missing or empty default becomes an empty string, so the field value is never
            // null.
            if( string.IsNullOrEmpty( def ) )
            {
                def = string.Empty;
            }

            // get value from template data
            string user_settable_value = _formFieldValueService.FormValue(fieldName);
            // Any non-null submission wins, including an empty one: a default of N/A with
            // submitted empty text yields an empty field.
            if (user_settable_value != null)
            {
                def = user_settable_value;
            }
           
            // create a new textfield 
            var field = new TextFormField(fieldName , _isMultiLine)
            {
                Value = def
            };
            _fieldList.Add(field);

            return field.BuildXdmDocumentFragment(mapToField);

        }
    }
}
