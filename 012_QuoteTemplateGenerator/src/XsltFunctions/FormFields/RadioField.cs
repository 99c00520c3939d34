using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    // Definition class is the entry point for our extension to run check - this extension has one more parameter
    public class RadioField : FormFieldBase<RadioFieldCall>
    {

        /// <summary>
        /// radio-field takes four arguments, one more than the base signature.
        /// </summary>
        public RadioField(FieldList fieldList , IFormFieldValueService formFieldValueService ) : base("radio-field", 4 , fieldList , formFieldValueService )
        {
        }

        public override XdmSequenceType[] ArgumentTypes
        {
            get
            {
                // An empty default leaves the option unselected unless a submitted value picks it.
                return new XdmSequenceType[]
                {
                    // field name ; multiple radio buttons with this name will create radio groups
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),

                    // mapping path for field
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),

                    // value to map
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),

                    // default value
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_BOOLEAN) , '?' )             
                };
            }
        }

        /// <summary>
        /// Options of one group may come from separate template calls because the group is found in
        /// the shared field list.
        /// </summary>
        public override RadioFieldCall CreateCallClass()
        {
            return new RadioFieldCall( _fieldList , _formFieldValueService );
        }
    }
}
