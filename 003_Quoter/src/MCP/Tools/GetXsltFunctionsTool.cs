/*
 * Returns the Markdown reference for the cq: XSLT extension functions from the cookbook repository
 * as raw text. Availability of the injected CookbookProvider is checked first, and a missing
 * repository or a missing file each return their own plain 'ERROR:' string, never JSON.
 */
using Quoter.MCP.Cookbook;
using ModelContextProtocol.Server;

namespace Quoter.MCP.Tools
{
    [McpServerToolType]
    public class GetXsltFunctionsTool
    {
        private readonly CookbookProvider _cookbook;

        public GetXsltFunctionsTool(CookbookProvider cookbook)
        {
            _cookbook = cookbook;
        }

        [McpServerTool(Name = "getxsltfunctions")]
        [System.ComponentModel.Description("Returns documentation for all cq: namespace extension functions available in XSLT templates. These include resource access, markdown conversion, image dimensions, form fields, and calculation message functions.")]
        public string Execute()
        {
            if (!_cookbook.IsAvailable)
                return "ERROR: Cookbook repository is not configured or not found. Set the CookbookPath in SytaBex settings.";

            // The content is returned unchanged; a null result becomes the not-found error.
            var content = _cookbook.GetFile("reference/CqFunctions.md");
            if (content == null)
                return "ERROR: CqFunctions.md not found. Check that CookbookPath is configured and the repo contains reference/CqFunctions.md";

            return content;
        }
    }
}
