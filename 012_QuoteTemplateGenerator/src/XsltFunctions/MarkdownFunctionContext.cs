/*
 * Bundles the Markdown conversion settings with a Saxon Processor so both reach markdown
 * conversion code as one object. The constructor throws ArgumentNullException if either is null,
 * and the getter-only properties keep both fixed afterwards.
 */
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions
{
    /// <summary>
    /// Context object containing services needed for markdown conversion.
    /// </summary>
    public class MarkdownFunctionContext
    {
        public MarkdownToSiberixSettings MarkdownSettings { get; }
        public Processor Processor { get; }

        public MarkdownFunctionContext(MarkdownToSiberixSettings markdownSettings, Processor processor)
        {
            MarkdownSettings = markdownSettings ?? throw new ArgumentNullException(nameof(markdownSettings));
            Processor = processor ?? throw new ArgumentNullException(nameof(processor));
        }
    }
}
