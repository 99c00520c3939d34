/*
 * Exposes rendered PDF page images as an MCP resource: the id taken from the URI is looked up in
 * McpRenderedPageRegistry, and the file it maps to is read whole and returned as a PNG blob.
 */
using ModelContextProtocol;
using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;

namespace Quoter.MCP.Resources
{
    /// <summary>
    /// MCP resource that serves rendered PDF page images.
    /// URI scheme: cq://rendered-page/{id}
    /// </summary>
    [McpServerResourceType]
    public class RenderedPagesResource
    {
        [McpServerResource(UriTemplate = "cq://rendered-page/{id}", Name = "Rendered PDF Page", MimeType = "image/png")]
        public static BlobResourceContents GetPage(RequestContext<ReadResourceRequestParams> requestContext, string id)
        {
            // An unknown id and a registered file already deleted from disk both produce the same
            // KeyNotFoundException.
            if (!McpRenderedPageRegistry.TryGetFilePath(id, out string filePath) || !File.Exists(filePath))
                throw new KeyNotFoundException($"Rendered page '{id}' not found or has been cleaned up.");

            byte[] bytes = File.ReadAllBytes(filePath);
            return BlobResourceContents.FromBytes(bytes, $"cq://rendered-page/{id}", "image/png");
        }
    }
}
