/*
 * Defines the "check-field" extension function. It takes exactly three arguments: a field name
 * string, a mapping path string and a boolean. CreateCallClass passes the definition's shared
 * field list and form value service to a CheckFieldCall.
 */
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    // Definition class is the entry point for our extension to run check
    public class CheckField : FormFieldBase<CheckFieldCall>
    {
        public CheckField( FieldList fieldList , IFormFieldValueService formFieldValueService ) : base("check-field", 3 , fieldList , formFieldValueService)
        {
        }
        
        /// <summary>
        /// Replaces the base types: here the third argument is a required boolean rather than an
        /// optional string.
        /// </summary>
        public override XdmSequenceType[] ArgumentTypes
        {
            get
            {
                return new XdmSequenceType[]
                { 
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_BOOLEAN) ) 
                };
            }
        }

        public override CheckFieldCall CreateCallClass()
        {
            return new CheckFieldCall( _fieldList, _formFieldValueService );
        }
    }
}
