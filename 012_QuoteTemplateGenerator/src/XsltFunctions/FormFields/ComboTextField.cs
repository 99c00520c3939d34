/*
 * Defines "combotext-field" with the same four arguments as combo-field. Its ComboFieldCall has
 * text input turned on, so the resulting combo field also accepts values that are not in the
 * option list.
 */
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class ComboTextField : FormFieldBase<ComboFieldCall>
    {
        public ComboTextField(PDFForms.FieldList fieldList, IFormFieldValueService formFieldValueService) : base("combotext-field", 4, fieldList, formFieldValueService)
        {
        }

        public override XdmSequenceType[] ArgumentTypes
        {
            get
            {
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

        public override ComboFieldCall CreateCallClass()
        {
            return new ComboFieldCall(_fieldList, true, _formFieldValueService );
        }
    }
}
