/*
 * Converts Markdown to formatted text. CommonMark parses the input into a block tree, and
 * SiberixHtmlFormatter walks that tree and writes the result.
 */
using CommonMark;
using CommonMark.Syntax;
using System.IO;
using System.Text;

namespace QuoteTemplateGenerator.Utilities
{
    public class MarkdownToSiberix
    {
        public MarkdownToSiberix()
        {
        }

        public string ParseMarkdown(string markdown, MarkdownToSiberixSettings settings = null)
        {
            Block document = CommonMarkConverter.Parse(markdown);
            StringBuilder stringBuilder = new StringBuilder();
            // The writer wraps stringBuilder, so whatever WriteDocument emits collects there and
            // becomes the return value.
            SiberixHtmlFormatter formatter = new SiberixHtmlFormatter(new StringWriter(stringBuilder), CommonMarkSettings.Default);
            // A null settings argument leaves the formatter's own SiberixSettings as they are.
            if (settings != null)
            {
                formatter.SiberixSettings = settings;
            }
            formatter.WriteDocument(document);
            return stringBuilder.ToString();
        }
    }
}
