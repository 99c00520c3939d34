/*
 * Renders a parsed CommonMark document as Siberix layout markup by overriding the HtmlFormatter
 * callbacks for blocks and inlines. The base calls each callback with isOpening and isClosing
 * flags, and both are true for a node that is handled in a single call. Style names, alignment,
 * intervals, indents and bullet settings all come from SiberixSettings. State is kept across calls
 * in a counter of ordered-list depth, a stack of open lists, a stack of placeholder closers, and
 * the base class's tight-paragraph and plain-text stacks. Every push made on opening is popped on
 * closing, so callbacks must arrive in tree order. Set PlaceholderResolver before formatting to
 * substitute placeholders.
 */
using CommonMark;
using CommonMark.Formatters;
using CommonMark.Syntax;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using static CommonMark.Formatters.HtmlFormatter;

namespace QuoteTemplateGenerator.Utilities
{
    public class SiberixHtmlFormatter : HtmlFormatter
    {
        /// <summary>
        /// Starts with MarkdownToSiberixSettings.Default; callers can replace it through
        /// SiberixSettings before rendering.
        /// </summary>
        public SiberixHtmlFormatter(TextWriter target, CommonMarkSettings settings) : base(target, settings)
        {
            this.SiberixSettings = MarkdownToSiberixSettings.Default;
            this._inList = new Stack<bool>();
        }

        /// <summary>
        /// Gets or sets an instance of the <see cref="MarkdownToSiberixSettings"/> class that represents 
        /// the settings that should be used when formatting markdown content for Siberix output.
        /// </summary>
        public MarkdownToSiberixSettings SiberixSettings { get; set; }

        /// <summary>
        /// Depth of the ordered lists now open. It indexes OrderedListTypes and
        /// OrderedListTemplates, so each of those needs an entry for every depth reached: 0 for the
        /// outer list, 1 for one nested inside it.
        /// </summary>
        private int _orderedListLevel;
        /// <summary>
        /// When null, placeholders are written as bracketed text instead of being replaced.
        /// </summary>
        private Func<string, string> _placeholderResolver;

        /// <summary>
        /// One entry per open placeholder: ']' when the bracket text was written, '\0' when a
        /// replacement was written and nothing is needed on close.
        /// </summary>
        readonly Stack<char> _endPlaceholders = new Stack<char>();
        /// <summary>
        /// Holds one entry per list now open; a non-zero count while a list opens means that list
        /// is nested.
        /// </summary>
        readonly Stack<bool> _inList = new Stack<bool>();


        /// <summary>
        /// Maps each block kind to a Siberix element. Paragraphs become Text, block quotes become a
        /// Block using the Quote style, lists become List with Bullets and Item children, and
        /// headings become a Text that wraps a styled Block. Any unlisted block kind throws a
        /// CommonMarkException.
        /// </summary>
        protected override void WriteBlock(Block block, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;

            switch (block.Tag)
            {
                case BlockTag.Paragraph:
                    if (isOpening)
                    {
                        this.EnsureNewLine();
                        this.Write("<Text Style=\"" + SiberixSettings.Styles.Paragraph + "\"");

                        // Add textAlignment if one is specified
                        if (SiberixSettings.TextAlignment != null) { this.Write(" Alignment=\"" + SiberixSettings.TextAlignment + "\""); }
                        // Add textInterval if one is specified
                        if (SiberixSettings.TextInterval != null) { this.Write(" Interval=\"" + SiberixSettings.TextInterval + "\""); }

                        // The position attribute goes inside the opening tag, before the '>' that
                        // closes it.
                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(block);
                        }

                        this.Write('>');
                    }

                    if (isClosing)
                    {

                        // A blank line after the paragraph in the source adds an extra line end
                        // before the closing tag.
                        if (block.IsLastLineBlank)
                        {
                            this.WriteLine();
                        }

                        this.WriteLine("</Text>");
                    }
                    break;

                case BlockTag.BlockQuote:
                    if (isOpening)
                    {
                        this.EnsureNewLine();
                        this.Write("<Block Style=\"" + SiberixSettings.Styles.Quote + "\"");

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(block);
                        }

                        this.WriteLine(">");

                        // Pushed here and popped when the block quote closes, which keeps the base
                        // class's tight-paragraph stack balanced.
                        this.RenderTightParagraphs.Push(false);
                    }

                    if (isClosing)
                    {
                        this.RenderTightParagraphs.Pop();
                        this.WriteLine("</Block>");
                    }

                    break;

                // Items need no style or numbering of their own, because the enclosing List's
                // Bullets element sets those.
                case BlockTag.ListItem:
                    if (isOpening)
                    {
                        this.EnsureNewLine();
                        this.Write("<Item");

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(block);
                        }

                        this.Write('>');
                    }

                    if (isClosing)
                    {
                        this.WriteLine("</Item>");
                    }

                    break;

                case BlockTag.List:
                    ListData data = block.ListData;
                    if (isOpening)
                    {
                        this.EnsureNewLine();
                        this.Write(data.ListType == ListType.Bullet ? "<List" : "<List");

                        // Only lists that do not start at 1 get a start attribute; for "3. foo" it
                        // writes start="3", formatted with the invariant culture.
                        if (data.Start != 1)
                        {
                            this.Write(" start=\"");
                            this.Write(data.Start.ToString(CultureInfo.InvariantCulture));
                            this.Write('"');
                        }

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(block);
                        }

                        // Add listIndent if one is specified
                        if (SiberixSettings.ListIndent != null) { this.Write(" Indent=\"" + SiberixSettings.ListIndent + "\""); }
                        // Add listInterval if one is specified
                        if (SiberixSettings.ListInterval != null) { this.Write(" Interval=\"" + SiberixSettings.ListInterval + "\""); }
                        // Add extra interval for lists within lists
                        if (this._inList.Count > 0) { this.Write(" Spacings.Top=\"" + SiberixSettings.ListInterval + "\""); }

                        this.WriteLine(">");

                        // Bullet defintion
                        this.Write("<Bullets");
                        this.Write(" Style=\"" + SiberixSettings.Styles.Bullet + "\"");
                        // Bullet lists always use UnorderedListType, while ordered lists take
                        // their type and template from the current depth. For example, an ordered
                        // list inside another ordered list reads index 1, and the depth is raised
                        // only after both reads.
                        switch (data.ListType)
                        {
                            case ListType.Bullet:
                                this.Write($" Type=\"{SiberixSettings.UnorderedListType}\"");
                                break;
                            case ListType.Ordered:
                                this.Write($" Type=\"{SiberixSettings.OrderedListTypes[this._orderedListLevel]}\"");
                                this.Write(" Template=\"" + SiberixSettings.OrderedListTemplates[this._orderedListLevel] + "\"");

                                this._orderedListLevel++;
                                break;
                        }
                        this.WriteLine("/>");

                        // The list's tightness is pushed for its children and popped when the list
                        // closes.
                        this.RenderTightParagraphs.Push(data.IsTight);

                        // Pushed after the nesting check above, so the outermost list sees an
                        // empty stack and gets no Spacings.Top.
                        this._inList.Push(true);
                    }

                    if (isClosing)
                    {
                        this.WriteLine(data.ListType == ListType.Bullet ? "</List>" : "</List>");
                        this.RenderTightParagraphs.Pop();
                        // Only ordered lists lower the depth, matching the raise made when one
                        // opens; bullet lists never change it.
                        if (data.ListType == ListType.Ordered) { this._orderedListLevel--; }
                        this._inList.Pop();
                    }

                    break;

                // Both heading syntaxes are handled the same way. The level picks the style
                // directly, so "## Title" reads Styles.Headings[2].
                case BlockTag.AtxHeading:
                case BlockTag.SetextHeading:
                    HeadingData headingData = block.Heading;
                    int heading = headingData.Level;

                    if (isOpening)
                    {
                        this.EnsureNewLine();
                        this.Write("<Text");

                        // Add textAlignment if one is specified
                        if (SiberixSettings.TextAlignment != null) { this.Write(" Alignment=\"" + SiberixSettings.TextAlignment + "\""); }
                        // Add textInterval if one is specified
                        if (SiberixSettings.TextInterval != null) { this.Write(" Interval=\"" + SiberixSettings.TextInterval + "\""); }

                        this.Write("><Block Style=\"" + SiberixSettings.Styles.Headings[heading] + "\"");

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(block);
                        }

                        this.Write('>');
                    }

                    if (isClosing)
                    {
                        this.WriteLine("</Block>");
                        this.WriteLine("</Text>");
                    }

                    break;

                // Code blocks are leaves. The content is written HTML-encoded inside pre and code
                // tags, and no child callbacks follow.
                case BlockTag.FencedCode:
                case BlockTag.IndentedCode:
                    ignoreChildNodes = true;
                    this.EnsureNewLine();
                    this.Write("<pre><code");

                    if (this.Settings.TrackSourcePosition)
                    {
                        this.WritePositionAttribute(block);
                    }

                    // Uses the first word of a fenced block's info string: "csharp title" gives
                    // class="language-csharp", and an info string with no space is used whole.
                    // Indented code has no info string and gets no class.
                    string code_info = block.FencedCodeData?.Info;
                    if (code_info?.Length > 0)
                    {
                        int first_space = code_info.IndexOf(' ');
                        if (first_space == -1)
                        {
                            first_space = code_info.Length;
                        }

                        this.Write(" class=\"language-");

                        this.WriteEncodedHtml(code_info.Substring(0, first_space));

                        this.Write('"');
                    }

                    this.Write('>');
                    this.WriteEncodedHtml(block.StringContent);
                    this.WriteLine("</code></pre>");
                    break;

                // Raw HTML blocks are copied as they are, without encoding.
                case BlockTag.HtmlBlock:
                    ignoreChildNodes = true;
                    this.Write(block.StringContent);
                    break;

                case BlockTag.ReferenceDefinition:
                    ignoreChildNodes = true;
                    break;

                // The document root and thematic breaks write nothing; the root's children are
                // still rendered.
                case BlockTag.Document:
                case BlockTag.ThematicBreak:
                    break;

                default:
                    throw new CommonMarkException("Block type " + block.Tag + " is not supported.", block);
            }

            // A leaf block that reaches this point with isClosing false would be expecting
            // children, and this throws.
            if (ignoreChildNodes && !isClosing)
            {
                throw new InvalidOperationException("Block of type " + block.Tag + " cannot contain child nodes.");
            }
        }

        /// <summary>
        /// Renders inline nodes. While the base class's RenderPlainTextInlines stack shows plain
        /// mode, as inside an image's alt text, only text and line breaks are written and
        /// formatting nodes add no markup. Otherwise each kind gets its own Siberix markup below.
        /// </summary>
        protected override void WriteInline(Inline inline, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            bool useFullRendering = false;

            // Plain mode: strings, code and raw HTML are written encoded, breaks become line ends,
            // and Strong, Emphasis, Link, Strikethrough and Placeholder write nothing while their
            // children still render.
            if (this.RenderPlainTextInlines.Peek())
            {
                switch (inline.Tag)
                {
                    case InlineTag.String:
                    case InlineTag.Code:
                    case InlineTag.RawHtml:
                        this.WriteEncodedHtml(inline.LiteralContent);
                        break;

                    case InlineTag.LineBreak:
                    case InlineTag.SoftBreak:
                        this.WriteLine();
                        break;

                    case InlineTag.Image:
                        if (isOpening)
                        {
                            this.RenderPlainTextInlines.Push(true);
                        }

                        // When an image closes, its plain-mode entry is popped. If the enclosing
                        // context is not plain, the code falls through to full rendering so that
                        // the alt attribute's closing quote, the title and " />" get written.
                        if (isClosing)
                        {
                            this.RenderPlainTextInlines.Pop();
                            if (!this.RenderPlainTextInlines.Peek())
                            {
                                useFullRendering = true;
                            }
                        }

                        break;

                    case InlineTag.Strong:
                    case InlineTag.Emphasis:
                    case InlineTag.Link:
                    case InlineTag.Strikethrough:
                    case InlineTag.Placeholder:
                        // fallback to format without HTML code
                        break;

                    default:
                        throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);
                }

                // In every plain-mode case except the image close above, children are left to
                // render and the method returns here.
                if (!useFullRendering)
                {
                    ignoreChildNodes = false;
                    return;
                }
            }

            switch (inline.Tag)
            {
                // Text is written HTML-encoded. When source positions are tracked, it is wrapped
                // in a Block so that the position can be carried as an attribute.
                case InlineTag.String:
                    ignoreChildNodes = true;

                    if (this.Settings.TrackSourcePosition)
                    {
                        this.Write("<Block");
                        this.WritePositionAttribute(inline);
                        this.Write('>');
                        this.WriteEncodedHtml(inline.LiteralContent);
                        this.Write("</Block>");
                    }
                    else
                    {
                        this.WriteEncodedHtml(inline.LiteralContent);
                    }

                    break;

                // Writes Environment.NewLine and then a line end, so a hard break produces an
                // empty line between the text on either side.
                case InlineTag.LineBreak:
                    ignoreChildNodes = true;
                    this.WriteLine(Environment.NewLine);
                    break;

                // A soft break is made as wide as a hard break only when
                // RenderSoftLineBreaksAsLineBreaks is set; otherwise it is a single line end.
                case InlineTag.SoftBreak:
                    ignoreChildNodes = true;
                    if (this.Settings.RenderSoftLineBreaksAsLineBreaks)
                    {
                        this.WriteLine(Environment.NewLine);
                    }
                    else
                    {
                        this.WriteLine();
                    }
                    break;

                // Inline code gets the Bold style and has its content encoded.
                case InlineTag.Code:
                    ignoreChildNodes = true;

                    this.Write("<Block Style=\"" + SiberixSettings.Styles.Bold + "\"");

                    if (this.Settings.TrackSourcePosition)
                    {
                        this.WritePositionAttribute(inline);
                    }

                    this.Write('>');
                    this.WriteEncodedHtml(inline.LiteralContent);
                    this.Write("</Block>");
                    break;

                // Raw inline HTML is written unencoded.
                case InlineTag.RawHtml:
                    ignoreChildNodes = true;
                    this.Write(inline.LiteralContent);
                    break;

                // Links become a Block using the Link style, with the URL in a Link attribute. The
                // URL is passed through the settings' UriResolver when one is set. A non-empty
                // LiteralContent becomes a Content attribute, and the child text goes between the
                // tags.
                case InlineTag.Link:
                    ignoreChildNodes = false;

                    if (isOpening)
                    {
                        this.Write("<Block Style=\"" + SiberixSettings.Styles.Link + "\" Link=\"");
                        var uriResolver = this.Settings.UriResolver;
                        if (uriResolver != null)
                        {
                            this.WriteEncodedUrl(uriResolver(inline.TargetUrl));
                        }
                        else
                        {
                            this.WriteEncodedUrl(inline.TargetUrl);
                        }

                        this.Write('"');
                        if (inline.LiteralContent.Length > 0)
                        {
                            this.Write(" Content=\"");
                            this.WriteEncodedHtml(inline.LiteralContent);
                            this.Write('"');
                        }

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(inline);
                        }

                        this.Write('>');
                    }

                    if (isClosing)
                    {
                        this.Write("</Block>");
                    }

                    break;

                // The image tag is left open after alt=" and plain mode is pushed, so the child
                // nodes write their text straight into the attribute. The closing call then ends
                // the attribute and the tag.
                case InlineTag.Image:
                    ignoreChildNodes = false;

                    if (isOpening)
                    {
                        this.Write("<Image Source=\"");
                        var uriResolver = this.Settings.UriResolver;
                        if (uriResolver != null)
                        {
                            this.WriteEncodedUrl(uriResolver(inline.TargetUrl));
                        }
                        else
                        {
                            this.WriteEncodedUrl(inline.TargetUrl);
                        }

                        this.Write("\" alt=\"");
                        // Guards against pushing when the image is opened and closed in the same
                        // call, because no closing pop would then happen in full mode.
                        if (!isClosing)
                        {
                            this.RenderPlainTextInlines.Push(true);
                        }
                    }

                    // A non-empty LiteralContent becomes a title attribute, after alt has been
                    // closed.
                    if (isClosing)
                    {
                        this.Write('"');
                        if (inline.LiteralContent.Length > 0)
                        {
                            this.Write(" title=\"");
                            this.WriteEncodedHtml(inline.LiteralContent);
                            this.Write('"');
                        }

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(inline);
                        }

                        this.Write(" />");
                    }

                    break;

                // Strong and Emphasis wrap their children in a Block using the Bold or Italic
                // style.
                case InlineTag.Strong:
                    ignoreChildNodes = false;

                    if (isOpening)
                    {
                        this.Write("<Block Style=\"" + SiberixSettings.Styles.Bold + "\"");

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(inline);
                        }

                        this.Write('>');
                    }

                    if (isClosing)
                    {
                        this.Write("</Block>");
                    }

                    break;

                case InlineTag.Emphasis:
                    ignoreChildNodes = false;

                    if (isOpening)
                    {
                        this.Write("<Block Style=\"" + SiberixSettings.Styles.Italic + "\"");

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(inline);
                        }

                        this.Write('>');
                    }

                    if (isClosing)
                    {
                        this.Write("</Block>");
                    }

                    break;

                // Strikethrough gets a plain Block with no style attribute.
                case InlineTag.Strikethrough:
                    ignoreChildNodes = false;

                    if (isOpening)
                    {
                        this.Write("<Block");

                        if (this.Settings.TrackSourcePosition)
                        {
                            this.WritePositionAttribute(inline);
                        }

                        this.Write('>');
                    }

                    if (isClosing)
                    {
                        this.Write("</Block>");
                    }

                    break;

                // Placeholders call the resolver with the node's TargetUrl. A non-null result is
                // written raw, children are skipped and '\0' is recorded. A null result, or no
                // resolver at all, writes "[" and renders the children, and "]" is recorded for
                // the close.
                case InlineTag.Placeholder:
                    ignoreChildNodes = false;

                    if (isOpening)
                    {
                        string replacement = null;
                        // Any failure in the resolver is rethrown as a CommonMarkException with
                        // the original as its inner exception.
                        try
                        {
                            replacement = this._placeholderResolver?.Invoke(inline.TargetUrl);
                        }
                        catch (Exception ex)
                        {
                            throw new CommonMarkException(
                                "An error occurred while resolving a placeholder.", ex);
                        }

                        if (replacement != null)
                        {
                            ignoreChildNodes = true;
                            if (this.Settings.TrackSourcePosition)
                            {
                                this.WritePositionAttribute(inline);
                            }

                            this.Write(replacement);
                            this._endPlaceholders.Push('\0');
                        }
                        else
                        {
                            ignoreChildNodes = false;
                            this.Write('[');
                            this._endPlaceholders.Push(']');
                        }
                    }

                    if (isClosing)
                    {
                        // Every placeholder close pops exactly one entry. For "[name]" with no
                        // resolver this writes the closing ']', and after a replacement it writes
                        // nothing.
                        char end_placeholder = this._endPlaceholders.Pop();
                        if (end_placeholder != '\0')
                        {
                            this.Write(end_placeholder);
                        }
                    }

                    break;

                default:
                    throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);
            }
        }

        /// <summary>
        /// Gets or sets placeholder resolver.
        /// </summary>
        public Func<string, string> PlaceholderResolver
        {
            get
            {

                return this._placeholderResolver;
            }

            // Settings this during rendering affects only placeholders reached after that point.
            set
            {

                this._placeholderResolver = value;
            }
        }
    }
}
