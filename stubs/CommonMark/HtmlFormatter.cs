// Stand-in for CommonMark.NET (namespace CommonMark.Formatters): the formatter base that walks the
// syntax tree and calls WriteBlock/WriteInline for each element, with the writing helpers that
// derived formatters use. This base writes a small HTML form of each element.
using System.Globalization;
using System.Text;
using CommonMark.Syntax;

namespace CommonMark.Formatters
{
    public class HtmlFormatter
    {
        private readonly TextWriter _target;
        private char _last = '\n';

        public HtmlFormatter(TextWriter target, CommonMarkSettings settings)
        {
            _target = target ?? throw new ArgumentNullException(nameof(target));
            Settings = settings ?? CommonMarkSettings.Default;
            RenderTightParagraphs.Push(false);
            RenderPlainTextInlines.Push(false);
        }

        protected CommonMarkSettings Settings { get; }

        /// <summary>True while paragraphs of a tight list are written.</summary>
        protected Stack<bool> RenderTightParagraphs { get; } = new Stack<bool>();

        /// <summary>True while inlines are written as plain text (image alt text).</summary>
        protected Stack<bool> RenderPlainTextInlines { get; } = new Stack<bool>();

        /// <summary>
        /// Walks the tree. A block or inline with children (or inline content) gets an opening
        /// call, its children unless ignoreChildNodes was set, then a closing call; one without
        /// them gets a single call that both opens and closes.
        /// </summary>
        public void WriteDocument(Block document)
        {
            WriteBlockTree(document);
            _target.Flush();
        }

        private void WriteBlockTree(Block block)
        {
            bool hasContent = block.Children.Count > 0 || block.InlineContent != null;
            WriteBlock(block, true, !hasContent, out bool ignoreChildNodes);
            if (!hasContent)
                return;
            if (!ignoreChildNodes)
            {
                if (block.InlineContent != null)
                    foreach (Inline inline in block.InlineContent)
                        WriteInlineTree(inline);
                foreach (Block child in block.Children)
                    WriteBlockTree(child);
            }
            WriteBlock(block, false, true, out _);
        }

        private void WriteInlineTree(Inline inline)
        {
            bool hasChildren = inline.Children.Count > 0;
            WriteInline(inline, true, !hasChildren, out bool ignoreChildNodes);
            if (!hasChildren)
                return;
            if (!ignoreChildNodes)
                foreach (Inline child in inline.Children)
                    WriteInlineTree(child);
            WriteInline(inline, false, true, out _);
        }

        protected virtual void WriteBlock(Block block, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;
            // An ordered list gets no start attribute here, even when ListData.Start is not 1;
            // CommonMark.NET writes start="n" for such lists.
            string tag = block.Tag switch
            {
                BlockTag.Paragraph => RenderTightParagraphs.Peek() ? null : "p",
                BlockTag.BlockQuote => "blockquote",
                BlockTag.List => block.ListData?.ListType == ListType.Ordered ? "ol" : "ul",
                BlockTag.ListItem => "li",
                BlockTag.AtxHeading or BlockTag.SetextHeading => "h" + block.Heading.Level.ToString(CultureInfo.InvariantCulture),
                _ => null
            };
            switch (block.Tag)
            {
                // The info string in FencedCodeData is ignored, so no language class is written on
                // the code element; CommonMark.NET adds class="language-…" taken from the info
                // string's first word.
                case BlockTag.FencedCode:
                case BlockTag.IndentedCode:
                    ignoreChildNodes = true;
                    EnsureNewLine();
                    Write("<pre><code>");
                    WriteEncodedHtml(block.StringContent);
                    WriteLine("</code></pre>");
                    return;
                case BlockTag.HtmlBlock:
                    ignoreChildNodes = true;
                    Write(block.StringContent);
                    return;
                case BlockTag.ThematicBreak:
                    EnsureNewLine();
                    WriteLine("<hr />");
                    return;
                case BlockTag.ReferenceDefinition:
                    ignoreChildNodes = true;
                    return;
                case BlockTag.List:
                    if (isOpening) RenderTightParagraphs.Push(block.ListData?.IsTight ?? false);
                    if (isClosing) RenderTightParagraphs.Pop();
                    break;
            }
            if (tag == null)
                return;
            if (isOpening)
            {
                EnsureNewLine();
                Write("<" + tag);
                if (Settings.TrackSourcePosition) WritePositionAttribute(block);
                Write('>');
            }
            if (isClosing)
                WriteLine("</" + tag + ">");
        }

        protected virtual void WriteInline(Inline inline, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;
            switch (inline.Tag)
            {
                case InlineTag.String:
                    WriteEncodedHtml(inline.LiteralContent);
                    return;
                case InlineTag.Code:
                    Write("<code>");
                    WriteEncodedHtml(inline.LiteralContent);
                    Write("</code>");
                    return;
                case InlineTag.RawHtml:
                    Write(inline.LiteralContent);
                    return;
                case InlineTag.LineBreak:
                    WriteLine("<br />");
                    return;
                case InlineTag.SoftBreak:
                    WriteLine();
                    return;
            }
            // Image gets no tag here, so this stub writes an image only as its child inlines (the
            // alt text), unlike CommonMark.NET, which writes an img element with src and alt
            // attributes.
            string tag = inline.Tag switch
            {
                InlineTag.Emphasis => "em",
                InlineTag.Strong => "strong",
                InlineTag.Strikethrough => "del",
                InlineTag.Link => "a",
                _ => null
            };
            if (tag == null)
                return;
            if (isOpening)
            {
                Write("<" + tag);
                // No title attribute is written, though a link's LiteralContent holds its title;
                // CommonMark.NET writes title="…" when the title is not empty.
                if (inline.Tag == InlineTag.Link)
                {
                    Write(" href=\"");
                    WriteEncodedUrl(Settings.UriResolver != null ? Settings.UriResolver(inline.TargetUrl) : inline.TargetUrl);
                    Write('"');
                }
                Write('>');
            }
            if (isClosing)
                Write("</" + tag + ">");
        }

        protected void Write(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            _target.Write(text);
            _last = text[text.Length - 1];
        }

        protected void Write(char c)
        {
            _target.Write(c);
            _last = c;
        }

        protected void WriteLine()
        {
            _target.Write('\n');
            _last = '\n';
        }

        protected void WriteLine(string text)
        {
            Write(text);
            WriteLine();
        }

        /// <summary>Starts a new line unless the output already ends with one.</summary>
        protected void EnsureNewLine()
        {
            if (_last != '\n')
                WriteLine();
        }

        protected void WriteEncodedHtml(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var encoded = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                encoded.Append(c switch
                {
                    '&' => "&amp;",
                    '<' => "&lt;",
                    '>' => "&gt;",
                    '"' => "&quot;",
                    _ => c.ToString()
                });
            }
            Write(encoded.ToString());
        }

        /// <summary>Percent-encodes what may not stand in a URL and HTML-encodes the rest.</summary>
        protected void WriteEncodedUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            var encoded = new StringBuilder(url.Length);
            foreach (byte b in Encoding.UTF8.GetBytes(url))
            {
                char c = (char)b;
                if (b >= 0x80 || c <= ' ' || c == '"' || c == '<' || c == '>' || c == '\\' || c == '^' || c == '`' || c == '{' || c == '|' || c == '}')
                    encoded.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
                else if (c == '&')
                    encoded.Append("&amp;");
                else if (c == '\'')
                    encoded.Append("&#x27;");
                else
                    encoded.Append(c);
            }
            Write(encoded.ToString());
        }

        protected void WritePositionAttribute(Block block) => WritePositionAttribute(block.SourcePosition, block.SourceLength);

        protected void WritePositionAttribute(Inline inline) => WritePositionAttribute(inline.SourcePosition, inline.SourceLength);

        private void WritePositionAttribute(int position, int length)
        {
            Write(" data-sourcepos=\"");
            Write(position.ToString(CultureInfo.InvariantCulture));
            Write('-');
            Write((position + length).ToString(CultureInfo.InvariantCulture));
            Write('"');
        }
    }
}
