/*
 * Defines "text-field" with exactly three arguments using FormFieldBase's default types. Its call
 * object is a single-line TextFieldCall.
 */
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class TextField : FormFieldBase<TextFieldCall>
    {
        public TextField(PDFForms.FieldList fieldList , IFormFieldValueService formFieldValueService) : base("text-field", 3 , fieldList, formFieldValueService)
        {
        }
        
        public override TextFieldCall CreateCallClass()
        {
            return new TextFieldCall( _fieldList , false , _formFieldValueService );
        }
    }
}
