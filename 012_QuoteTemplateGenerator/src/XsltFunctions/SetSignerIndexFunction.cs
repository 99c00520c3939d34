/*
 * Implements the XSLT extension function set-signer-index, which takes one xs:integer and stores
 * it as CurrentSignerIndex on a PDFFormFieldSettings object. The definition hands its own settings
 * instance to each call object it makes. A template call therefore changes state shared with all
 * other code holding those settings. Values of zero or below raise XsltProcessingException, and
 * any other failure is wrapped in one.
 */
using Saxon.Api;
using QuoteTemplateGenerator.Utilities;
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Exceptions;

namespace QuoteTemplateGenerator.XsltFunctions
{
    public class SetSignerIndexCall : ExtensionFunctionCall
    {
        private PDFFormFieldSettings _settings;

        public SetSignerIndexCall(PDFFormFieldSettings settings)
                                    : base()
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            try
            {
                // A value from the 0L default is caught by the check below and never stored.
                var SignerIndex = arguments[0].GetFirstAtomicParamValue<long>(0L);

                if (SignerIndex <= 0) throw new XsltProcessingException($"cq:set-signer-index() must be passed a non-zero index, provided value was {SignerIndex}");

                _settings.CurrentSignerIndex = (int) SignerIndex;
            }
            catch (XsltProcessingException) { throw; }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, while the earlier catch
                // rethrows XsltProcessingException unchanged.
                throw new XsltProcessingException("Exception during call to cq:set-signer-index : " + e.Message, e);
            }

            return EmptyEnumerator.INSTANCE;
        }
    }

    public class SetSignerIndex : ExtensionFunctionDefinition
    {
        PDFFormFieldSettings _settings;

        public SetSignerIndex(PDFFormFieldSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }
        public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "set-signer-index");

        public override int MinimumNumberOfArguments => 1;
        public override int MaximumNumberOfArguments => 1;

        /// <summary>
        /// The ' ' occurrence indicator requires exactly one integer.
        /// </summary>
        public override XdmSequenceType[] ArgumentTypes => [new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_INTEGER), ' ')];
        public override ExtensionFunctionCall MakeFunctionCall()
        {
            return new SetSignerIndexCall(_settings);
        }

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            // Declared as an optional string, so the empty sequence that Call returns fits this
            // type.
            return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '?');
        }
    }
}
