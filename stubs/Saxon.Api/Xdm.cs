// Stand-in for Saxon.Api (Saxonica's .NET XSLT 2/3 and XPath 3.1 processor): the XDM data model.
// Nodes wrap System.Xml.Linq nodes; atomic values wrap CLR values. Only the members the callers use.
using System.Collections;
using System.Globalization;
using System.Xml.Linq;

namespace Saxon.Api
{
    /// <summary>A sequence of items.</summary>
    public class XdmValue : IEnumerable<XdmItem>
    {
        private readonly List<XdmItem> _items;

        protected XdmValue() { }

        public XdmValue(IEnumerable<XdmItem> items)
        {
            _items = new List<XdmItem>(items);
        }

        protected virtual IReadOnlyList<XdmItem> Items => _items;

        public int Count => Items.Count;

        public IEnumerator<XdmItem> GetEnumerator() => new XdmEnumerator(Items);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => string.Join(" ", Items.Select(i => i.ToString()));
    }

    /// <summary>A single item: a value that is a sequence of itself.</summary>
    public abstract class XdmItem : XdmValue
    {
        protected override IReadOnlyList<XdmItem> Items => new[] { this };

        public abstract string GetStringValue();
    }

    public class XdmAtomicValue : XdmItem
    {
        public XdmAtomicValue(string value) { Value = value; }
        public XdmAtomicValue(long value) { Value = value; }
        public XdmAtomicValue(bool value) { Value = value; }
        public XdmAtomicValue(double value) { Value = value; }
        public XdmAtomicValue(decimal value) { Value = value; }

        public object Value { get; }

        /// <summary>
        /// Numbers are formatted with .NET's invariant ToString, not XPath's canonical form as in
        /// Saxon: a double of 1e10 gives "10000000000" here where Saxon gives "1.0E10", and a
        /// decimal of 1.50 keeps "1.50" where Saxon gives "1.5".
        /// </summary>
        public override string GetStringValue() => Value switch
        {
            null => string.Empty,
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => Value.ToString()
        };

        public override string ToString() => GetStringValue();
    }

    /// <summary>A node; one wrapper per underlying node, so wrappers compare by reference.</summary>
    public class XdmNode : XdmItem
    {
        private XdmNode(XNode node) { Node = node; }

        internal XNode Node { get; }

        internal static XdmNode Wrap(XNode node)
        {
            if (node == null) return null;
            var wrapper = node.Annotation<XdmNode>();
            if (wrapper == null)
            {
                wrapper = new XdmNode(node);
                node.AddAnnotation(wrapper);
            }
            return wrapper;
        }

        /// <summary>The document node, or the top ancestor of a tree without one.</summary>
        public XdmNode Root
        {
            get
            {
                if (Node.Document != null) return Wrap(Node.Document);
                XNode top = Node;
                while (top.Parent != null) top = top.Parent;
                return Wrap(top);
            }
        }

        public XdmNode Parent => Node.Parent != null ? Wrap(Node.Parent) : (Node is XDocument ? null : Wrap(Node.Document));

        public QName NodeName => Node is XElement e ? new QName(e.Name.NamespaceName, e.Name.LocalName) : null;

        /// <summary>
        /// For a document node this stub gives only the root element's markup, so comments and
        /// processing instructions outside the root element are left out. Saxon serializes the
        /// whole document node.
        /// </summary>
        public string OuterXml => Node is XDocument d ? d.Root?.ToString() ?? string.Empty : Node.ToString();

        public override string GetStringValue() => Node switch
        {
            XDocument d => d.Root?.Value ?? string.Empty,
            XElement e => e.Value,
            XText t => t.Value,
            XComment c => c.Value,
            XProcessingInstruction p => p.Data,
            _ => string.Empty
        };

        public override string ToString() => OuterXml;
    }

    public class XdmFunctionItem : XdmItem
    {
        public override string GetStringValue() => throw new InvalidOperationException("A function item has no string value");
    }

    public class XdmMap : XdmFunctionItem { }

    public class XdmArray : XdmFunctionItem { }

    /// <summary>Enumerates the items of a sequence.</summary>
    public interface IXdmEnumerator : IEnumerator<XdmItem> { }

    internal class XdmEnumerator : IXdmEnumerator
    {
        private readonly IReadOnlyList<XdmItem> _items;
        private int _position = -1;

        internal XdmEnumerator(IReadOnlyList<XdmItem> items) { _items = items; }

        public XdmItem Current => _position >= 0 && _position < _items.Count ? _items[_position] : null;
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_position < _items.Count;
        public void Reset() => _position = -1;
        public void Dispose() { }
    }

    /// <summary>The empty sequence.</summary>
    public class EmptyEnumerator : IXdmEnumerator
    {
        public static readonly EmptyEnumerator INSTANCE = new EmptyEnumerator();

        private EmptyEnumerator() { }

        public XdmItem Current => null;
        object IEnumerator.Current => null;
        public bool MoveNext() => false;
        public void Reset() { }
        public void Dispose() { }
    }

    public sealed class QName : IEquatable<QName>
    {
        private const string XS = "http://www.w3.org/2001/XMLSchema";
        public static readonly QName XS_STRING = new QName(XS, "string");
        public static readonly QName XS_INTEGER = new QName(XS, "integer");
        public static readonly QName XS_BOOLEAN = new QName(XS, "boolean");

        public QName(string local) : this(string.Empty, local) { }

        public QName(string uri, string local)
        {
            Uri = uri ?? string.Empty;
            LocalName = local;
        }

        public string Uri { get; }
        public string LocalName { get; }

        public bool Equals(QName other) => other != null && other.Uri == Uri && other.LocalName == LocalName;
        public override bool Equals(object obj) => Equals(obj as QName);
        public override int GetHashCode() => HashCode.Combine(Uri, LocalName);
        public override string ToString() => Uri.Length == 0 ? LocalName : "Q{" + Uri + "}" + LocalName;
    }

    public abstract class XdmItemType { }

    public class XdmAtomicType : XdmItemType
    {
        private XdmAtomicType(QName name) { Name = name; }

        public QName Name { get; }

        public static XdmAtomicType BuiltInAtomicType(QName name) => new XdmAtomicType(name);
    }

    public class XdmAnyNodeType : XdmItemType
    {
        public static readonly XdmAnyNodeType Instance = new XdmAnyNodeType();

        private XdmAnyNodeType() { }
    }

    /// <summary>An item type with an occurrence indicator: ' ' exactly one, '?', '*' or '+'.</summary>
    public class XdmSequenceType
    {
        public XdmSequenceType(XdmItemType itemType, char occurrenceIndicator = ' ')
        {
            ItemType = itemType;
            OccurrenceIndicator = occurrenceIndicator;
        }

        public XdmItemType ItemType { get; }
        public char OccurrenceIndicator { get; }
    }
}
