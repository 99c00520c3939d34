// Stand-in for Telerik UI for WPF: Telerik.Windows.Documents.Model.Styles, Layout, Lists,
// UI.TextDecorations.DecorationProviders and Core.Fonts (the style, alignment, list, underline and
// font types the document model uses).
using System.Collections.Generic;
using System.Windows.Media;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.Model.Styles
{
    public class StyleDefinition
    {
        public StyleDefinition()
        {
        }

        internal StyleDefinition(Span spanProperties)
        {
            this.SpanProperties = spanProperties;
        }

        /// <summary>The character properties this style carries.</summary>
        public Span SpanProperties { get; private set; }
    }
}

namespace Telerik.Windows.Documents.Layout
{
    public enum RadHorizontalAlignment
    {
        Left,
        Center,
        Right,
    }

    public enum RadTextAlignment
    {
        Left,
        Center,
        Right,
        Justify,
    }

    /// <summary>The laid-out box of one span.</summary>
    public class SpanLayoutBox
    {
        public SpanLayoutBox(Span associatedSpan)
        {
            this.AssociatedSpan = associatedSpan;
        }

        public Span AssociatedSpan { get; private set; }
    }
}

namespace Telerik.Windows.Documents.Lists
{
    public class ListStyle
    {
        public ListStyle(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public static class DefaultListStyles
    {
        public static readonly ListStyle Bulleted = new ListStyle("Bulleted");
    }

    /// <summary>A list of paragraphs sharing one list style; each paragraph gets the list's id.</summary>
    public class DocumentList
    {
        private static int nextId;
        private readonly List<Paragraph> paragraphs = new List<Paragraph>();

        public DocumentList(ListStyle style, RadDocument document)
        {
            this.Style = style;
            this.Document = document;
            this.ID = System.Threading.Interlocked.Increment(ref nextId);
        }

        public int ID { get; private set; }

        public ListStyle Style { get; private set; }

        public RadDocument Document { get; private set; }

        public IEnumerable<Paragraph> Paragraphs
        {
            get { return this.paragraphs; }
        }

        public void AddParagraph(Paragraph paragraph)
        {
            paragraph.ListId = this.ID;
            this.paragraphs.Add(paragraph);
        }
    }
}

namespace Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders
{
    public interface IUnderlineUIDecorationProvider
    {
    }

    public class LineUnderlineDecoration : IUnderlineUIDecorationProvider
    {
    }

    public static class UnderlineTypes
    {
        public static readonly IUnderlineUIDecorationProvider Line = new LineUnderlineDecoration();
    }
}

namespace Telerik.Windows.Documents.Core.Fonts
{
    public class FontProperties
    {
        public FontProperties(FontFamily fontFamily)
        {
            this.FontFamily = fontFamily;
        }

        public FontFamily FontFamily { get; private set; }

        public string FontFamilyName
        {
            get { return this.FontFamily?.Source; }
        }
    }
}
