/*
 * Defines "combo-field" with exactly four arguments: field name, mapping path, default value and a
 * list of options. Its call object is a ComboFieldCall with text input turned off, so the field
 * accepts only the listed values.
 */
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class ComboField : FormFieldBase<ComboFieldCall>
    {

        public ComboField(PDFForms.FieldList fieldList , IFormFieldValueService formFieldValueService) : base("combo-field", 4, fieldList , formFieldValueService )
        {
        }

        public override XdmSequenceType[] ArgumentTypes
        {
            get
            {
                // The '+' on the last entry means the options argument must contain at least one
                // string. The other three arguments are single strings.
                return new XdmSequenceType[]
                {
                    // field name
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) , '+')
                };
            }
        }

        public  override ComboFieldCall CreateCallClass()
        {
            return new ComboFieldCall( _fieldList , false , _formFieldValueService );
        }
    }
}
