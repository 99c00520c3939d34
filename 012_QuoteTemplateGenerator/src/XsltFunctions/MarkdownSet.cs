/*
 * Defines cq:markdown-set(name, value), which stores one property on the markdown settings object
 * and returns an empty sequence. ExtensionRegistration passes the same object to cq:markdown, so
 * the change affects markdown converted later in the same run. Generator restores the defaults
 * before each run.
 */
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions
{
    public class MarkdownSetCall : ExtensionFunctionCall
    {
        private MarkdownToSiberixSettings _settings;

        public MarkdownSetCall(MarkdownToSiberixSettings settings)
        {
            _settings = settings;
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            // When the first argument is an empty sequence, no property is set.
            if (arguments[0].MoveNext())
            {
                var prop = ((XdmAtomicValue)arguments[0].Current).GetStringValue();
                arguments[1].MoveNext();
                var value = ((XdmAtomicValue)arguments[1].Current).GetStringValue();
                // The property name is taken from the template as given; interpreting it is left
                // to the settings object.
                _settings.Set(prop, value);
            }
            return EmptyEnumerator.INSTANCE;
        }
    }

    public class MarkdownSet : ExtensionFunctionDefinition
    {
        private MarkdownToSiberixSettings _settings;

        public MarkdownSet(MarkdownToSiberixSettings settings)
        {
            _settings = settings;
        }

        public override XdmSequenceType[] ArgumentTypes => new XdmSequenceType[] {
            new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')};

        public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "markdown-set");

        public override int MaximumNumberOfArguments => 2;

        public override int MinimumNumberOfArguments => 2;

        public override ExtensionFunctionCall MakeFunctionCall()
        {
            return new MarkdownSetCall(_settings);
        }

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '?');
        }
    }
}
