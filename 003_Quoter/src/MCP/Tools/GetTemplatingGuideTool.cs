/*
 * Returns the templating workflow guide, stored as Markdown in the cookbook repository, as raw
 * text for an MCP client. The injected CookbookProvider is checked for availability before
 * reading, and either failure returns a plain 'ERROR:' string rather than JSON.
 */
using Quoter.MCP.Cookbook;
using ModelContextProtocol.Server;

namespace Quoter.MCP.Tools
{
    [McpServerToolType]
    public class GetTemplatingGuideTool
    {
        private readonly CookbookProvider _cookbook;

        public GetTemplatingGuideTool(CookbookProvider cookbook)
        {
            _cookbook = cookbook;
        }

        [McpServerTool(Name = "gettemplatingguide")]
        [System.ComponentModel.Description("Returns the XSLT template creation workflow guide, tool call sequence, and critical authoring rules. Call this FIRST before starting any template creation or modification work.")]
        public string Execute()
        {
            if (!_cookbook.IsAvailable)
                return "ERROR: Cookbook repository is not configured or not found. Set the CookbookPath in SytaBex settings.";

            // The path is relative to the cookbook repository; a null result is reported as the
            // guide not being found.
            var content = _cookbook.GetFile("reference/TemplatingGuide.md");
            if (content == null)
                return "ERROR: TemplatingGuide.md not found. Check that CookbookPath is configured and the repo contains reference/TemplatingGuide.md";

            return content;
        }
    }
}
