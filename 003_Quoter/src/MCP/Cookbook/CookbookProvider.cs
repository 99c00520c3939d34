/*
 * Reads pattern markdown files from a "patterns" folder under a repository directory and exposes
 * them as parsed entries. Every public query re-reads and re-parses all files through
 * LoadAllEntries, and no cache is kept, so file edits show on the next call. GetIndex projects
 * entries to the lighter index shape, GetPattern picks one by id, and GetFile reads any file under
 * the repository root. Frontmatter is parsed with regular expressions rather than a YAML library,
 * so only single-line "key: value" and "key: [a, b]" forms are recognised.
 */
using NLog;
using System.IO;
using System.Text.RegularExpressions;

namespace Quoter.MCP.Cookbook
{
    /// <summary>
    /// Loads and provides access to cookbook pattern files from a local git repository.
    /// </summary>
    public class CookbookProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _repoPath;

        public CookbookProvider(string repoPath)
        {
            // A null path becomes empty, so IsAvailable and GetFile treat the provider as
            // unconfigured instead of throwing.
            _repoPath = repoPath ?? string.Empty;
        }

        public bool IsAvailable => !string.IsNullOrEmpty(_repoPath) &&
                                   Directory.Exists(_repoPath) &&
                                   Directory.Exists(Path.Combine(_repoPath, "patterns"));

        public List<CookbookIndexEntry> GetIndex()
        {
            return LoadAllEntries()
                .Select(e => new CookbookIndexEntry
                {
                    Id = e.Id,
                    Name = e.Name,
                    Tier = e.Tier,
                    Category = e.Category,
                    Summary = e.Summary,
                    Related = e.Related
                })
                .ToList();
        }

        /// <summary>
        /// Returns the first case-insensitive id match in directory enumeration order, so if two
        /// files share an id the winner depends on that order; null when nothing matches or the
        /// provider is unavailable.
        /// </summary>
        public CookbookEntry? GetPattern(string id)
        {
            return LoadAllEntries()
                .FirstOrDefault(e => e.Id != null &&
                                     e.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Unlike the other queries this does not require the patterns folder, only a non-empty
        /// root.
        /// </summary>
        public string? GetFile(string relativePath)
        {
            if (string.IsNullOrEmpty(_repoPath)) return null;

            string basePath = Path.GetFullPath(_repoPath);
            // GetFullPath resolves ".." segments, so "../secret.txt" ends up outside the root and
            // fails the check below; an absolute relativePath replaces the base in Path.Combine
            // and is likewise rejected unless it lies under the root.
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            // Appending the separator stops a sibling such as "C:\repo2\a.md" from passing as a
            // prefix match for "C:\repo"; the comparison ignores case as Windows paths do.
            string baseWithSeparator = Path.EndsInDirectorySeparator(basePath)
                ? basePath
                : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
            {
                Logger.Warn("Cookbook file path is outside the repository: {0}", relativePath);
                return null;
            }

            if (!File.Exists(fullPath))
            {
                Logger.Warn("Cookbook file not found: {0}", fullPath);
                return null;
            }

            return File.ReadAllText(fullPath);
        }

        private List<CookbookEntry> LoadAllEntries()
        {
            var entries = new List<CookbookEntry>();
            if (!IsAvailable) return entries;

            string patternsDir = Path.Combine(_repoPath, "patterns");
            foreach (string mdFile in Directory.EnumerateFiles(patternsDir, "*.md"))
            {
                try
                {
                    string content = File.ReadAllText(mdFile);
                    // Files without an id are skipped silently, while read or parse errors are
                    // logged and skipped so one bad file does not hide the rest.
                    var entry = ParseEntry(content);
                    if (entry.Id != null)
                        entries.Add(entry);
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, "Failed to parse cookbook entry: {0}", mdFile);
                }
            }

            return entries;
        }

        private static CookbookEntry ParseEntry(string markdown)
        {
            var entry = new CookbookEntry();

            // Parse YAML frontmatter
            var yamlMatch = Regex.Match(markdown, @"^---\s*\n(.*?)\n---\s*\n", RegexOptions.Singleline);
            // The frontmatter must start at the very first character; with CRLF line ends each
            // captured line keeps its trailing "\r", which ExtractYamlValue trims and
            // ExtractYamlList's pattern allows for.
            if (yamlMatch.Success)
            {
                string yaml = yamlMatch.Groups[1].Value;
                entry.Id = ExtractYamlValue(yaml, "id");
                entry.Name = ExtractYamlValue(yaml, "name");
                entry.Tier = ExtractYamlValue(yaml, "tier");
                entry.Category = ExtractYamlValue(yaml, "category");
                entry.Related = ExtractYamlList(yaml, "related");
                entry.CqFunctions = ExtractYamlList(yaml, "cqfunctions");
                entry.QuoteXPaths = ExtractYamlList(yaml, "quotexpaths");
            }

            // Extract Description section
            string bodyAfterYaml = yamlMatch.Success ? markdown[yamlMatch.Length..] : markdown;
            // Summary is the text under "## Description" up to the next line starting with "##" or
            // the end, trimmed; for "## Description\nAdds tax.\n## Usage" it is "Adds tax.".
            var descMatch = Regex.Match(bodyAfterYaml, @"## Description\s*\n(.*?)(?=\n##|\z)",
                RegexOptions.Singleline);
            if (descMatch.Success)
                entry.Summary = descMatch.Groups[1].Value.Trim();

            // FullContent excludes the frontmatter block when one was found.
            entry.FullContent = bodyAfterYaml;
            return entry;
        }

        private static string? ExtractYamlValue(string yaml, string key)
        {
            // The key is inserted into the pattern as is and must begin a line, so an indented "
            // id:" is not found.
            var match = Regex.Match(yaml, @"^" + key + @":\s*(.+)$", RegexOptions.Multiline);
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }

        private static List<string> ExtractYamlList(string yaml, string key)
        {
            // Only one-line bracket lists match; "related: [a, b ]" gives ["a", "b"], while block
            // lists written as "- item" lines give an empty list.
            var match = Regex.Match(yaml, @"^" + key + @":\s*\[(.+)\]\r?$", RegexOptions.Multiline);
            if (!match.Success) return new List<string>();

            // Empty items are kept, so "[a,,b]" yields "a", "", "b", and surrounding quotes are
            // not removed.
            return match.Groups[1].Value
                .Split(',')
                .Select(s => s.Trim())
                .ToList();
        }
    }
}
