// Stand-in for Saxon.Api (Saxonica's .NET XSLT 2/3 and XPath 3.1 processor): the processor, document
// builder, XSLT and XPath entry points and their errors. Documents are parsed with System.Xml;
// XPath hands on to System.Xml.XPath (XPath 1.0 subset); running an XSLT 2/3 stylesheet is not
// available in this stand-in and throws NotSupportedException.
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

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
        /// Reads the stylesheet; text that is not well-formed XML, or whose root is neither an
        /// xsl:stylesheet/xsl:transform nor a simplified stylesheet (xsl:version on the root),
        /// gives a StaticError that is also kept in ErrorList.
        /// </summary>
        public XsltExecutable Compile(TextReader reader)
        {
            ErrorList.Clear();
            StaticError error;
            try
            {
                XDocument stylesheet = XDocument.Load(reader, LoadOptions.SetLineInfo);
                XNamespace xsl = "http://www.w3.org/1999/XSL/Transform";
                XElement root = stylesheet.Root;
                if (root.Name == xsl + "stylesheet" || root.Name == xsl + "transform" || root.Attribute(xsl + "version") != null)
                    return new XsltExecutable(_processor, stylesheet);
                var lineInfo = (IXmlLineInfo)root;
                error = new StaticError("The root element is not a stylesheet", lineInfo.LineNumber, lineInfo.LinePosition);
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

        internal XsltExecutable(Processor processor, XDocument stylesheet)
        {
            _processor = processor;
            Stylesheet = stylesheet;
        }

        internal XDocument Stylesheet { get; }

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

        public void Run(XmlDestination destination)
        {
            throw new NotSupportedException("The Saxon.Api stand-in does not run XSLT 2.0/3.0 stylesheets.");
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

        private static XdmItem ToItem(XPathNavigator navigator) => navigator.UnderlyingObject switch
        {
            XNode node => XdmNode.Wrap(node),
            XAttribute attribute => new XdmAtomicValue(attribute.Value),
            _ => new XdmAtomicValue(navigator.Value)
        };
    }
}
