// Stand-in for Saxon.Api (Saxonica's .NET XSLT 2/3 and XPath 3.1 processor): the processor, document
// builder, XSLT and XPath entry points and their errors. Documents are parsed with System.Xml;
// XPath hands on to System.Xml.XPath (XPath 1.0 subset); stylesheets are compiled and run by .NET's
// XslCompiledTransform, which runs XSLT 1.0 (a 2.0/3.0 stylesheet in forwards-compatible mode).
// The extension functions registered with the processor reach the transform as extension objects
// (ExtensionObjects, Extensions.cs).
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Saxon.Api
{
    public class Processor
    {
        private readonly Dictionary<QName, ExtensionFunctionDefinition> _extensionFunctions = new();

        public Processor() { }

        public Processor(bool licensedEdition) { }

        /// <summary>Where compile and run messages are written.</summary>
        public TextWriter ErrorWriter { get; set; }

        public void RegisterExtensionFunction(ExtensionFunctionDefinition function)
        {
            _extensionFunctions[function.FunctionName] = function;
        }

        internal IReadOnlyDictionary<QName, ExtensionFunctionDefinition> ExtensionFunctions => _extensionFunctions;

        public DocumentBuilder NewDocumentBuilder() => new DocumentBuilder();

        public XsltCompiler NewXsltCompiler() => new XsltCompiler(this);

        public XPathCompiler NewXPathCompiler() => new XPathCompiler();

        public Serializer NewSerializer() => new Serializer();
    }

    public class DocumentBuilder
    {
        internal DocumentBuilder() { }

        public Uri BaseUri { get; set; }

        public XdmNode Build(XmlReader reader)
        {
            try
            {
                return XdmNode.Wrap(XDocument.Load(reader, LoadOptions.SetLineInfo));
            }
            catch (XmlException ex)
            {
                throw new StaticError(ex.Message, ex.LineNumber, ex.LinePosition, ex);
            }
        }

        public XdmNode Build(TextReader reader)
        {
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings(), BaseUri?.ToString()))
                return Build(xmlReader);
        }
    }

    /// <summary>A static (compile-time) error, with the position it was found at.</summary>
    public class StaticError : Exception
    {
        public StaticError(string message, int lineNumber = -1, int columnNumber = -1, Exception inner = null) : base(message, inner)
        {
            LineNumber = lineNumber;
            ColumnNumber = columnNumber;
        }

        public int LineNumber { get; }
        public int ColumnNumber { get; }

        public override string ToString() => $"Line {LineNumber} Column {ColumnNumber}: {Message}";
    }

    /// <summary>A dynamic (run-time) error.</summary>
    public class DynamicError : Exception
    {
        public DynamicError(string message, int lineNumber = -1, Exception inner = null) : base(message, inner)
        {
            LineNumber = lineNumber;
        }

        public int LineNumber { get; }
    }

    public class DynamicContext
    {
        public XdmItem ContextItem { get; internal set; }
    }

    public abstract class XmlDestination { }

    public class Serializer : XmlDestination
    {
        internal Serializer() { }

        internal Stream OutputStream { get; private set; }

        public void SetOutputStream(Stream stream) => OutputStream = stream;
    }

    public class XsltCompiler
    {
        private readonly Processor _processor;

        internal XsltCompiler(Processor processor) { _processor = processor; }

        /// <summary>Static errors found by the latest Compile.</summary>
        public IList<StaticError> ErrorList { get; } = new List<StaticError>();

        public IList<StaticError> GetErrorList() => ErrorList;

        /// <summary>
        /// Compiles the stylesheet with XslCompiledTransform; text that is not well-formed XML or
        /// does not compile gives a StaticError, with its line and column, that is also kept in
        /// ErrorList.
        /// </summary>
        public XsltExecutable Compile(TextReader reader)
        {
            ErrorList.Clear();
            StaticError error;
            try
            {
                var transform = new XslCompiledTransform();
                using (XmlReader stylesheet = XmlReader.Create(reader))
                    transform.Load(stylesheet);
                return new XsltExecutable(_processor, transform);
            }
            catch (XsltException ex)
            {
                error = new StaticError(ex.Message, ex.LineNumber, ex.LinePosition, ex);
            }
            catch (XmlException ex)
            {
                error = new StaticError(ex.Message, ex.LineNumber, ex.LinePosition, ex);
            }
            ErrorList.Add(error);
            _processor.ErrorWriter?.WriteLine(error.ToString());
            throw error;
        }
    }

    public class XsltExecutable
    {
        private readonly Processor _processor;

        internal XsltExecutable(Processor processor, XslCompiledTransform transform)
        {
            _processor = processor;
            Transform = transform;
        }

        internal XslCompiledTransform Transform { get; }

        public XsltTransformer Load() => new XsltTransformer(_processor, this);
    }

    public class XsltTransformer
    {
        private readonly Processor _processor;
        private readonly XsltExecutable _executable;
        private readonly Dictionary<QName, XdmValue> _parameters = new();

        internal XsltTransformer(Processor processor, XsltExecutable executable)
        {
            _processor = processor;
            _executable = executable;
        }

        public XdmNode InitialContextNode { get; set; }

        public void SetParameter(QName name, XdmValue value) => _parameters[name] = value;

        /// <summary>
        /// Transforms InitialContextNode with the parameters set and the processor's extension
        /// functions, writing the result to the serializer's output stream; an error while running
        /// becomes a DynamicError.
        /// </summary>
        public void Run(XmlDestination destination)
        {
            var arguments = new XsltArgumentList();
            foreach (var parameter in _parameters)
                arguments.AddParam(parameter.Key.LocalName, parameter.Key.Uri, parameter.Value is XdmAtomicValue atomic ? atomic.Value : parameter.Value.ToString());
            ExtensionObjects.Add(arguments, _processor.ExtensionFunctions.Values);
            try
            {
                _executable.Transform.Transform(InitialContextNode.Node.CreateNavigator(), arguments, ((Serializer)destination).OutputStream);
            }
            catch (XsltException ex)
            {
                // A failing extension function reaches here wrapped by the transform; its own
                // message is the one reported.
                throw new DynamicError(ex.InnerException?.Message ?? ex.Message, ex.LineNumber, ex);
            }
        }
    }

    public class XPathCompiler
    {
        internal XPathCompiler() { }

        public string XPathLanguageVersion { get; set; }

        public XPathExecutable Compile(string source)
        {
            try
            {
                return new XPathExecutable(XPathExpression.Compile(source));
            }
            catch (XPathException ex)
            {
                throw new StaticError(ex.Message, inner: ex);
            }
        }
    }

    public class XPathExecutable
    {
        private readonly XPathExpression _expression;

        internal XPathExecutable(XPathExpression expression) { _expression = expression; }

        public XPathSelector Load() => new XPathSelector(_expression);
    }

    public class XPathSelector
    {
        private readonly XPathExpression _expression;

        internal XPathSelector(XPathExpression expression) { _expression = expression; }

        public XdmItem ContextItem { get; set; }

        public XdmValue Evaluate()
        {
            if (ContextItem is not XdmNode context)
                throw new DynamicError("The context item is absent or is not a node");
            object result;
            try
            {
                result = context.Node.CreateNavigator().Evaluate(_expression);
            }
            catch (XPathException ex)
            {
                throw new DynamicError(ex.Message, inner: ex);
            }
            return result switch
            {
                XPathNodeIterator nodes => new XdmValue(nodes.Cast<XPathNavigator>().Select(ToItem)),
                bool b => new XdmAtomicValue(b),
                double d => new XdmAtomicValue(d),
                _ => new XdmAtomicValue(Convert.ToString(result))
            };
        }

        internal static XdmItem ToItem(XPathNavigator navigator) => navigator.UnderlyingObject switch
        {
            XNode node => XdmNode.Wrap(node),
            XAttribute attribute => new XdmAtomicValue(attribute.Value),
            _ => new XdmAtomicValue(navigator.Value)
        };
    }
}
