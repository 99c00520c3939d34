using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    // Definition class is the entry point for our extension to run check
    public class MultiLineField : FormFieldBase<TextFieldCall>
    {
        /// <summary>
        /// multiline-field shares text-field's signature and call class; only the multi-line flag
        /// passed below differs.
        /// </summary>
        public MultiLineField(PDFForms.FieldList fieldList , IFormFieldValueService formFieldValueService) : base("multiline-field", 3 , fieldList , formFieldValueService)
        {
        }

        public override TextFieldCall CreateCallClass()
        {
            return new TextFieldCall( _fieldList, true , _formFieldValueService );
        }
    }
}
