// Stand-in for CommonMark.NET (namespace CommonMark): parsing is handed on to Markdig, whose tree is
// turned into the CommonMark.Syntax tree.
using CommonMark.Syntax;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using MdBlock = Markdig.Syntax.Block;
using MdInline = Markdig.Syntax.Inlines.Inline;
using Block = CommonMark.Syntax.Block;
using Inline = CommonMark.Syntax.Inline;

namespace CommonMark
{
    public class CommonMarkSettings
    {
        public static CommonMarkSettings Default { get; } = new CommonMarkSettings();

        /// <summary>Writes data-sourcepos attributes.</summary>
        public bool TrackSourcePosition { get; set; }

        public bool RenderSoftLineBreaksAsLineBreaks { get; set; }

        /// <summary>Rewrites link and image targets before they are written.</summary>
        public Func<string, string> UriResolver { get; set; }
    }

    public class CommonMarkException : Exception
    {
        public CommonMarkException(string message, Exception inner) : base(message, inner) { }

        public CommonMarkException(string message, Block block) : base(message) { BlockElement = block; }

        public CommonMarkException(string message, Inline inline) : base(message) { InlineElement = inline; }

        public Block BlockElement { get; }
        public Inline InlineElement { get; }
    }

    public static class CommonMarkConverter
    {
        /// <summary>
        /// The settings argument is never read here, so TrackSourcePosition,
        /// RenderSoftLineBreaksAsLineBreaks and UriResolver have no effect on parsing, unlike
        /// CommonMark.NET, whose parser takes its settings into account.
        /// </summary>
        public static Block Parse(string source, CommonMarkSettings settings = null)
        {
            source ??= string.Empty;
            MarkdownDocument parsed = Markdig.Markdown.Parse(source);
            string[] lines = source.Replace("\r\n", "\n").Split('\n');
            var document = new Block(BlockTag.Document, 0, source.Length);
            AddBlocks(parsed, document, source, lines);
            return document;
        }

        private static void AddBlocks(ContainerBlock container, Block target, string source, string[] lines)
        {
            foreach (MdBlock child in container)
            {
                Block converted = Convert(child, source, lines);
                if (converted != null)
                    target.Children.Add(converted);
            }
        }

        private static Block Convert(MdBlock source, string text, string[] lines)
        {
            Block block;
            switch (source)
            {
                case HeadingBlock heading:
                    block = NewBlock(heading.IsSetext ? BlockTag.SetextHeading : BlockTag.AtxHeading, source);
                    block.Heading = new HeadingData(heading.Level);
                    block.InlineContent = ConvertInlines(heading.Inline);
                    break;
                case ParagraphBlock paragraph:
                    block = NewBlock(BlockTag.Paragraph, source);
                    block.InlineContent = ConvertInlines(paragraph.Inline);
                    // The line the paragraph ends on, counted from its last character.
                    int end = Math.Min(paragraph.Span.End, text.Length - 1);
                    int lastLine = end < 0 ? 0 : text.AsSpan(0, end + 1).Count('\n') - (text[end] == '\n' ? 1 : 0);
                    block.IsLastLineBlank = lastLine + 1 < lines.Length && string.IsNullOrWhiteSpace(lines[lastLine + 1])
                                            && lastLine + 2 < lines.Length;
                    break;
                case FencedCodeBlock fenced:
                    block = NewBlock(BlockTag.FencedCode, source);
                    block.FencedCodeData = new FencedCodeData { Info = fenced.Info };
                    block.StringContent = LinesOf(fenced);
                    break;
                case CodeBlock code:
                    block = NewBlock(BlockTag.IndentedCode, source);
                    block.StringContent = LinesOf(code);
                    break;
                case HtmlBlock html:
                    block = NewBlock(BlockTag.HtmlBlock, source);
                    block.StringContent = LinesOf(html);
                    break;
                case ThematicBreakBlock:
                    block = NewBlock(BlockTag.ThematicBreak, source);
                    break;
                case LinkReferenceDefinitionGroup:
                case LinkReferenceDefinition:
                    block = NewBlock(BlockTag.ReferenceDefinition, source);
                    break;
                case QuoteBlock quote:
                    block = NewBlock(BlockTag.BlockQuote, source);
                    AddBlocks(quote, block, text, lines);
                    break;
                case ListBlock list:
                    block = NewBlock(BlockTag.List, source);
                    int start = 1;
                    if (list.IsOrdered && int.TryParse(list.OrderedStart, out int parsedStart))
                        start = parsedStart;
                    block.ListData = new ListData { ListType = list.IsOrdered ? ListType.Ordered : ListType.Bullet, Start = start, IsTight = !list.IsLoose };
                    AddBlocks(list, block, text, lines);
                    break;
                case ListItemBlock item:
                    block = NewBlock(BlockTag.ListItem, source);
                    AddBlocks(item, block, text, lines);
                    break;
                case ContainerBlock other:
                    // Containers from extensions: their blocks take the container's place.
                    block = NewBlock(BlockTag.BlockQuote, source);
                    AddBlocks(other, block, text, lines);
                    break;
                default:
                    return null;
            }
            return block;
        }

        private static Block NewBlock(BlockTag tag, MdBlock source) => new Block(tag, source.Span.Start, source.Span.Length);

        private static string LinesOf(LeafBlock block)
        {
            string text = block.Lines.ToString();
            return text.Length == 0 ? text : text + "\n";
        }

        private static List<Inline> ConvertInlines(ContainerInline container)
        {
            var result = new List<Inline>();
            if (container != null)
                AddInlines(container, result);
            return result;
        }

        private static void AddInlines(ContainerInline container, List<Inline> target)
        {
            foreach (MdInline child in container)
            {
                switch (child)
                {
                    case LiteralInline literal:
                        target.Add(Leaf(InlineTag.String, child, literal.Content.ToString()));
                        break;
                    case CodeInline code:
                        target.Add(Leaf(InlineTag.Code, child, code.Content));
                        break;
                    case HtmlInline html:
                        target.Add(Leaf(InlineTag.RawHtml, child, html.Tag));
                        break;
                    case HtmlEntityInline entity:
                        target.Add(Leaf(InlineTag.String, child, entity.Transcoded.ToString()));
                        break;
                    case LineBreakInline lineBreak:
                        target.Add(Leaf(lineBreak.IsHard ? InlineTag.LineBreak : InlineTag.SoftBreak, child, string.Empty));
                        break;
                    case AutolinkInline autolink:
                        var auto = Leaf(InlineTag.Link, child, string.Empty);
                        auto.TargetUrl = autolink.IsEmail ? "mailto:" + autolink.Url : autolink.Url;
                        auto.Children.Add(Leaf(InlineTag.String, child, autolink.Url));
                        target.Add(auto);
                        break;
                    case EmphasisInline emphasis:
                        InlineTag tag = emphasis.DelimiterChar == '~' ? InlineTag.Strikethrough
                            : emphasis.DelimiterCount >= 2 ? InlineTag.Strong : InlineTag.Emphasis;
                        var styled = Leaf(tag, child, string.Empty);
                        AddInlines(emphasis, styled.Children);
                        target.Add(styled);
                        break;
                    case LinkInline link:
                        var linked = Leaf(link.IsImage ? InlineTag.Image : InlineTag.Link, child, link.Title ?? string.Empty);
                        linked.TargetUrl = link.GetDynamicUrl?.Invoke() ?? link.Url;
                        AddInlines(link, linked.Children);
                        target.Add(linked);
                        break;
                    case ContainerInline other:
                        // Delimiters left unmatched by the parser: their text and children stay in place.
                        if (other is DelimiterInline delimiter)
                            target.Add(Leaf(InlineTag.String, child, delimiter.ToLiteral()));
                        AddInlines(other, target);
                        break;
                    default:
                        target.Add(Leaf(InlineTag.String, child, child.ToString()));
                        break;
                }
            }
        }

        private static Inline Leaf(InlineTag tag, MdInline source, string content) =>
            new Inline(tag, source.Span.Start, source.Span.Length) { LiteralContent = content ?? string.Empty };
    }
}
