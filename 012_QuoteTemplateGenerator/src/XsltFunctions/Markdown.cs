/*
 * Defines cq:markdown, which converts a markdown string into Siberix markup using the shared
 * settings object, the same one cq:markdown-set changes. The markup is wrapped in a single root
 * element, parsed with its own Saxon processor, and the root of the resulting tree is returned to
 * the template. An empty argument, or markup that Saxon rejects with a StaticError, gives an empty
 * sequence.
 */
using QuoteTemplateGenerator.Utilities;
using System.IO;
using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.XsltFunctions
{
    public class MarkdownCall : ExtensionFunctionCall
    {
        private MarkdownToSiberixSettings _settings;

        public MarkdownCall(MarkdownToSiberixSettings settings)
        {
            _settings = settings;
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            if (arguments[0].MoveNext())
            {
                var markdown = ((XdmAtomicValue)arguments[0].Current).GetStringValue();
                var markupConverter = new MarkdownToSiberix();
                var siberix = markupConverter.ParseMarkdown(markdown, _settings);
                // The wrapper lets output with several top-level elements, such as two paragraphs,
                // parse as one document.
                var xml = siberix.Insert(0, "<root>") + "</root>";
                var processor = new Processor(false);
                var docBuilder = processor.NewDocumentBuilder();
                // Set before building from a StringReader, which has no location of its own to
                // supply one.
                docBuilder.BaseUri = new Uri("file:///C:/");
                var xmlReader = new StringReader(xml);
                try
                {
                    var result = docBuilder.Build(xmlReader).Root;
                    var roots = result.Root;
                    IXdmEnumerator enumerator = (IXdmEnumerator)roots.GetEnumerator();
                    return enumerator;
                }
                catch (StaticError)
                {
                    return EmptyEnumerator.INSTANCE;
                }
            }
            else
            {
                return EmptyEnumerator.INSTANCE;
            }
        }
    }

    public class Markdown : ExtensionFunctionDefinition
    {
        private MarkdownToSiberixSettings _settings;

        public Markdown(MarkdownToSiberixSettings settings)
        {
            _settings = settings;
        }

        public override XdmSequenceType[] ArgumentTypes => new XdmSequenceType[] {
            new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')};

        public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "markdown");

        public override int MaximumNumberOfArguments => 1;

        public override int MinimumNumberOfArguments => 1;

        public override ExtensionFunctionCall MakeFunctionCall()
        {
            // Every call object gets the same settings reference, so values set through
            // cq:markdown-set reach later cq:markdown calls.
            return new MarkdownCall(_settings);
        }

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            return new XdmSequenceType(XdmAnyNodeType.Instance, '*');
        }
    }
}
