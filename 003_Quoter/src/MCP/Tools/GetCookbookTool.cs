/*
 * Builds a Markdown table of every cookbook pattern in the injected provider's index and returns
 * it as plain text. Rows are ordered by tier, then category, then name. If the provider is
 * unavailable or the index is empty, an "ERROR:" string is returned instead of a table. Each cell
 * goes through EscapeCell, so pipes and line breaks in values cannot break the table, and
 * summaries are first flattened and shortened by Summarise.
 */
using System.ComponentModel;
using System.Text;
using ModelContextProtocol.Server;
using Quoter.MCP.Cookbook;

namespace Quoter.MCP.Tools
{
    [McpServerToolType]
    public class GetCookbookTool
    {
        private readonly CookbookProvider _cookbook;

        public GetCookbookTool(CookbookProvider cookbook) => _cookbook = cookbook;

        [McpServerTool(Name = "getcookbook"), Description("Returns the cookbook index (pattern names, categories, summaries, and related pattern ids) from the local cookbook repository.")]
        public string Execute()
        {
            if (!_cookbook.IsAvailable)
                return "ERROR: Cookbook repository is not configured or not found. Set the CookbookPath in SytaBex settings.";

            // Tier is a string, so it sorts as text rather than as a number: "10" comes before
            // "2".
            var entries = _cookbook.GetIndex()
                .OrderBy(e => e.Tier)
                .ThenBy(e => e.Category)
                .ThenBy(e => e.Name)
                .ToList();

            if (entries.Count == 0)
                return "ERROR: No cookbook patterns were found in the configured repository.";

            var sb = new StringBuilder();
            sb.AppendLine("# Cookbook Index");
            sb.AppendLine();
            sb.AppendLine("| Id | Name | Tier | Category | Summary | Related |");
            sb.AppendLine("| --- | --- | --- | --- | --- | --- |");

            foreach (var entry in entries)
            {
                sb.Append("| ");
                sb.Append(EscapeCell(entry.Id));
                sb.Append(" | ");
                sb.Append(EscapeCell(entry.Name));
                sb.Append(" | ");
                sb.Append(EscapeCell(entry.Tier));
                sb.Append(" | ");
                sb.Append(EscapeCell(entry.Category));
                sb.Append(" | ");
                sb.Append(EscapeCell(Summarise(entry.Summary)));
                sb.Append(" | ");
                sb.Append(EscapeCell(JoinValues(entry.Related)));
                sb.AppendLine(" |");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Splits on CR/LF, drops blank lines, trims each part and joins them with single spaces. A
        /// result over 180 characters is cut to its first 177, trailing whitespace is trimmed and
        /// "..." is appended, so a 200-character summary becomes at most 180.
        /// </summary>
        private static string Summarise(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            var normalized = string.Join(" ", text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Trim()));

            return normalized.Length <= 180 ? normalized : normalized.Substring(0, 177).TrimEnd() + "...";
        }

        /// <summary>
        /// A pipe becomes `\|` so it is not read as a column separator, and line breaks become
        /// spaces because each row must stay on one line. Null or empty input gives an empty cell.
        /// </summary>
        private static string EscapeCell(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            return value.Replace("|", "\\|").Replace("\r", " ").Replace("\n", " ").Trim();
        }

        /// <summary>
        /// A null or empty list gives an empty cell; otherwise the values are comma-separated in
        /// their stored order.
        /// </summary>
        private static string JoinValues(IReadOnlyCollection<string> values)
        {
            if (values == null || values.Count == 0)
                return string.Empty;

            return string.Join(", ", values);
        }
    }
}
