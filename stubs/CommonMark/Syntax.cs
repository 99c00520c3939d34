// Stand-in for CommonMark.NET (namespace CommonMark.Syntax): the Markdown syntax tree the formatter
// walks. CommonMarkConverter fills it from Markdig's parse. Only the members the callers use.
namespace CommonMark.Syntax
{
    public enum BlockTag
    {
        Document,
        BlockQuote,
        List,
        ListItem,
        FencedCode,
        IndentedCode,
        HtmlBlock,
        Paragraph,
        AtxHeading,
        SetextHeading,
        ThematicBreak,
        ReferenceDefinition
    }

    public enum InlineTag
    {
        String,
        SoftBreak,
        LineBreak,
        Code,
        RawHtml,
        Emphasis,
        Strong,
        Link,
        Image,
        Strikethrough,
        Placeholder
    }

    public enum ListType
    {
        Bullet,
        Ordered
    }

    public class ListData
    {
        public ListType ListType { get; set; }
        public int Start { get; set; } = 1;
        public bool IsTight { get; set; }
    }

    public struct HeadingData
    {
        public HeadingData(int level) { Level = (byte)level; }

        public byte Level { get; }
    }

    public class FencedCodeData
    {
        public string Info { get; set; }
    }

    public class Block
    {
        public Block(BlockTag tag, int sourcePosition, int sourceLength)
        {
            Tag = tag;
            SourcePosition = sourcePosition;
            SourceLength = sourceLength;
        }

        public BlockTag Tag { get; }
        public int SourcePosition { get; }
        public int SourceLength { get; }
        /// <summary>True when a blank line follows the block in the source.</summary>
        public bool IsLastLineBlank { get; set; }
        public ListData ListData { get; set; }
        public HeadingData Heading { get; set; }
        public FencedCodeData FencedCodeData { get; set; }
        /// <summary>The literal text of code and HTML blocks.</summary>
        public string StringContent { get; set; }

        internal List<Block> Children { get; } = new List<Block>();
        /// <summary>Inline content of paragraphs and headings; null for other blocks.</summary>
        internal List<Inline> InlineContent { get; set; }
    }

    public class Inline
    {
        public Inline(InlineTag tag, int sourcePosition, int sourceLength)
        {
            Tag = tag;
            SourcePosition = sourcePosition;
            SourceLength = sourceLength;
        }

        public InlineTag Tag { get; }
        public int SourcePosition { get; }
        public int SourceLength { get; }
        /// <summary>The text of a string, code or raw HTML inline; the title of a link or image.</summary>
        public string LiteralContent { get; set; } = string.Empty;
        public string TargetUrl { get; set; }

        internal List<Inline> Children { get; } = new List<Inline>();
    }
}
