/*
 * Serves the report writer's XSD schema from the cookbook repository as an MCP tool, so template
 * output can be matched against the required XML structure. The CookbookProvider arrives through
 * the constructor; failures return plain 'ERROR:' text, not JSON.
 */
using Quoter.MCP.Cookbook;
using ModelContextProtocol.Server;

namespace Quoter.MCP.Tools
{
    [McpServerToolType]
    public class GetSchemaTool
    {
        private readonly CookbookProvider _cookbook;

        public GetSchemaTool(CookbookProvider cookbook)
        {
            _cookbook = cookbook;
        }

        [McpServerTool(Name = "getschema")]
        [System.ComponentModel.Description("Returns the Siberix Report Writer XSD schema. Use this to understand the valid XML structure that XSLT templates must produce.")]
        public string Execute()
        {
            // An unconfigured repository and a missing file each produce their own message.
            if (!_cookbook.IsAvailable)
                return "ERROR: Cookbook repository is not configured or not found. Set the CookbookPath in SytaBex settings.";

            var content = _cookbook.GetFile("schema/Siberix.xsd");
            if (content == null)
                return "ERROR: Siberix XSD not found. Check that CookbookPath is configured and the repo contains schema/Siberix.xsd";

            return content;
        }
    }
}
