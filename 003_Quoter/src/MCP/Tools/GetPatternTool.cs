/*
 * Returns one cookbook pattern as Markdown. It first asks the provider for the raw file
 * patterns/<id>.md and returns it verbatim. Only if that file is missing or blank does it fall
 * back to the parsed entry and rebuild front matter plus body with BuildMarkdown. Problems are
 * reported as "ERROR:" strings rather than exceptions.
 */
using System.ComponentModel;
using System.IO;
using System.Text;
using ModelContextProtocol.Server;
using Quoter.MCP.Cookbook;

namespace Quoter.MCP.Tools
{
    [McpServerToolType]
    public class GetPatternTool
    {
        private readonly CookbookProvider _cookbook;

        public GetPatternTool(CookbookProvider cookbook) => _cookbook = cookbook;

        [McpServerTool(Name = "getpattern"), Description("Returns the full cookbook entry for a specific pattern id, including front matter, description, XSLT snippet, Siberix output, and pitfalls.")]
        public string Execute(string id)
        {
            if (!_cookbook.IsAvailable)
                return "ERROR: Cookbook repository is not configured or not found. Set the CookbookPath in SytaBex settings.";

            if (string.IsNullOrWhiteSpace(id))
                return "ERROR: Pattern id is required.";

            // The ".md" extension is appended here, so callers pass the bare id.
            var fileContent = _cookbook.GetFile(Path.Combine("patterns", id + ".md"));
            if (!string.IsNullOrWhiteSpace(fileContent))
                return fileContent;

            var entry = _cookbook.GetPattern(id);
            if (entry == null)
                return $"ERROR: Pattern not found: {id}. Check that the cookbook repo contains patterns/{id}.md";

            return BuildMarkdown(entry);
        }

        /// <summary>
        /// Writes the fields between "---" lines, with list fields in brackets and empty brackets
        /// when a list is null or empty. A null FullContent gives an empty body, and leading
        /// whitespace is trimmed so the body starts right after the blank line.
        /// </summary>
        private static string BuildMarkdown(CookbookEntry entry)
        {
            var sb = new StringBuilder();

            sb.AppendLine("---");
            sb.AppendLine($"id: {entry.Id}");
            sb.AppendLine($"name: {entry.Name}");
            sb.AppendLine($"tier: {entry.Tier}");
            sb.AppendLine($"category: {entry.Category}");
            sb.AppendLine($"related: [{JoinValues(entry.Related)}]");
            sb.AppendLine($"cqfunctions: [{JoinValues(entry.CqFunctions)}]");
            sb.AppendLine($"quotexpaths: [{JoinValues(entry.QuoteXPaths)}]");
            sb.AppendLine("---");
            sb.AppendLine();
            sb.AppendLine((entry.FullContent ?? string.Empty).TrimStart());

            return sb.ToString();
        }

        /// <summary>
        /// A null or empty list yields an empty string, so the front matter shows "[]".
        /// </summary>
        private static string JoinValues(IReadOnlyCollection<string> values)
        {
            if (values == null || values.Count == 0)
                return string.Empty;

            return string.Join(", ", values);
        }
    }
}
