/*
 * Plain data holders for cookbook patterns: CookbookEntry carries everything parsed from one
 * pattern markdown file, including its body, while CookbookIndexEntry keeps only the listing
 * fields copied from it for lightweight indexes.
 */
namespace Quoter.MCP.Cookbook
{
    public class CookbookEntry
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public string? Tier { get; set; }
        public string? Category { get; set; }
        public string? Summary { get; set; }
        /// <summary>
        /// Left null unless the file has a frontmatter block; such files also lack an id and are
        /// dropped before reaching callers.
        /// </summary>
        public List<string> Related { get; set; }
        public List<string> CqFunctions { get; set; }
        public List<string> QuoteXPaths { get; set; }
        public string? FullContent { get; set; }
    }

    public class CookbookIndexEntry
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public string? Tier { get; set; }
        public string? Category { get; set; }
        public string? Summary { get; set; }
        public List<string>? Related { get; set; }
    }
}
