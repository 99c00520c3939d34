/*
 * Defines "field-background", which takes exactly one colour string. The call object writes the
 * parsed colour into the PDFFormFieldSettings instance supplied here, so the setting is shared
 * with whatever else holds that object. The declared result is an optional string, but the call
 * always returns an empty sequence.
 */
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using Siberix.Graphics;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields 
{
    // Definition class is the entry point for our extension to set the form field background colour
    public class FieldBackground : ExtensionFunctionDefinition
    {
        /// <summary>
        /// The same settings object is handed to every FieldBackgroundCall, and that call changes
        /// its WidgetBackgroundColour in place.
        /// </summary>
        private PDFFormFieldSettings _settings;
        public FieldBackground(PDFFormFieldSettings settings)
        {
            _settings = settings;
        }

        public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "field-background");

        public override int MinimumNumberOfArguments => 1;

        public override int MaximumNumberOfArguments => 1;

        public override XdmSequenceType[] ArgumentTypes
        {
            get
            {
                return new XdmSequenceType[]
                {
                    // colour literal .. eg. #f0f0f0 = anything acceptable by Color.Parse
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING))
                };
            }
        }

        public override ExtensionFunctionCall MakeFunctionCall()
        {
            return new FieldBackgroundCall( _settings );
        }

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '?');
        }
    }
}
