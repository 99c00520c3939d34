/*
 * Exposes a resource by name to an MCP client as a temp image file, inline text or a font path.
 * Execute normalises the name, then ResolveResource reads the active quote or the loaded package
 * on the WPF dispatcher and packs the outcome into a ResolvedResource, whose Type picks the JSON
 * reply. Image bytes go to a uniquely named temp file whose extension comes from
 * DetectImageExtension, and that file is registered with McpRenderedPageRegistry. Failures come
 * back as a JSON object with success false and an error message rather than as exceptions.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ModelContextProtocol.Server;

namespace Quoter.MCP.Tools
{
    [McpServerToolType]
    public class GetResourceTool
    {
        [McpServerTool(Name = "getresource")]
        [System.ComponentModel.Description("Saves an image package resource to a temp file and returns its path, allowing visual inspection of images. Returns text resources directly. Use resource names exactly as shown in getresourcelist. Package image names may be passed with or without the 'Package.' prefix. Use 'Client.Logo' for the active quote's client logo.")]
        public async Task<string> Execute(
            [System.ComponentModel.Description("The resource name (e.g. 'CoverBackground', 'Package.CoverBackground', 'TermsAndConditions', 'Client.Logo').")] string name)
        {
            // Blank or whitespace names are rejected before any lookup.
            if (string.IsNullOrWhiteSpace(name))
                return JsonError("Resource name is required.");

            // Strip "Package." prefix so package image names resolve with or without it.
            string lookupName = name.StartsWith("Package.", StringComparison.OrdinalIgnoreCase)
                ? name.Substring("Package.".Length)
                : name;

            // Resolution reads application state, so it runs through the UI dispatcher; only the
            // resolved data comes back, and the file writing below happens outside that call.
            // Example: 'package.CoverBackground' was already stripped to 'CoverBackground', since
            // the prefix test ignores case.
            var resolved = await Application.Current.Dispatcher.InvokeAsync(() => ResolveResource(lookupName));

            // A non-null Error means nothing was resolved; only FromError sets it.
            if (resolved.Error != null)
                return JsonError(resolved.Error);

            try
            {
                switch (resolved.Type)
                {
                    case ResourceType.Image:
                        // The extension is guessed from the leading bytes; the bytes themselves
                        // are written unchanged.
                        var ext = DetectImageExtension(resolved.Data);
                        // A fresh GUID in the name keeps repeated requests for the same resource
                        // from overwriting each other's files.
                        var tempPath = Path.Combine(Path.GetTempPath(), $"cq_res_{Guid.NewGuid():N}{ext}");
                        File.WriteAllBytes(tempPath, resolved.Data);
                        var resourceUri = McpRenderedPageRegistry.Register(tempPath);
                        // The reply carries both the registry URI and the raw temp path.
                        return System.Text.Json.JsonSerializer.Serialize(new { name, type = "image", resourceUri, description = resolved.Description, tempPath });

                    case ResourceType.Text:
                        return System.Text.Json.JsonSerializer.Serialize(new { name, type = "text", description = resolved.Description, content = resolved.TextContent });

                    case ResourceType.Font:
                        // Fonts are not copied; the path is the package's own file, already
                        // confirmed to exist.
                        return System.Text.Json.JsonSerializer.Serialize(new { name, type = "font", description = resolved.Description, path = resolved.ExistingFilePath });

                    default:
                        return JsonError($"Resource '{lookupName}' not found. Use getresourcelist to see available resources.");
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while building a reply, such as a failed temp write,
                // becomes a JSON error.
                return JsonError($"Failed to write resource to temp file: {ex.Message}");
            }
        }

        /// <summary>
        /// Checks run in a fixed order: the 'Client.Logo' name, then the package; within a package
        /// resource a font type wins, then image bytes, then text, so a resource holding both bytes
        /// and text resolves as an image.
        /// </summary>
        private static ResolvedResource ResolveResource(string name)
        {
            // The match ignores case, so 'client.logo' also selects the logo, and
            // 'Package.Client.Logo' lands here after prefix stripping.
            if (string.Equals(name, "Client.Logo", StringComparison.OrdinalIgnoreCase))
            {
                var quote = Global.DocManager?.ActiveQuote;
                if (quote == null)
                    return ResolvedResource.FromError("No active quote. Open a quote in SytaBex first.");

                var logoBytes = quote.Client?.LogoData;
                // A zero-length array counts as no logo, the same as null.
                if (logoBytes == null || logoBytes.Length == 0)
                    return ResolvedResource.FromError("The active quote's client has no logo.");

                return ResolvedResource.FromImage(logoBytes);
            }

            var package = Global.Package;
            if (package == null)
                return ResolvedResource.FromError("Package not loaded.");

            var resource = package.GetResource(name);
            if (resource == null)
                return ResolvedResource.FromError($"Resource '{name}' not found. Use getresourcelist to see available resources.");

            if (resource.Type == qtPackageResource.PackageResouceType.Font)
            {
                // A font is served only if its recorded path is non-empty and the file is on disk;
                // otherwise the error quotes the stored path.
                if (!string.IsNullOrEmpty(resource.FilePath) && File.Exists(resource.FilePath))
                    return ResolvedResource.FromFont(resource.FilePath, resource.Description);

                return ResolvedResource.FromError($"Font '{name}' exists in the package but its file is missing at: {resource.FilePath}");
            }

            var imageBytes = resource.RawImageData;
            if (imageBytes != null && imageBytes.Length > 0)
                return ResolvedResource.FromImage(imageBytes, resource.Description);

            if (!string.IsNullOrEmpty(resource.Text))
                return ResolvedResource.FromText(resource.Text, resource.Description);

            // Reached when a non-font resource has neither image bytes nor text; the message names
            // its type.
            return ResolvedResource.FromError($"Resource '{name}' exists (Type: {resource.Type}) but has no accessible data.");
        }

        private static string DetectImageExtension(byte[] bytes)
        {
            // Anything shorter than four bytes, even a three-byte GIF header, falls back to '.bin'
            // before any signature is tested; otherwise the first matching signature wins.
            if (bytes == null || bytes.Length < 4) return ".bin";
            if (bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47) return ".png";
            if (bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF) return ".jpg";
            if (bytes[0] == 0x42 && bytes[1] == 0x4D) return ".bmp";
            if (bytes[0] == 0x47 && bytes[1] == 0x49 && bytes[2] == 0x46) return ".gif";
            return ".bin";
        }

        private static string JsonError(string message) =>
            System.Text.Json.JsonSerializer.Serialize(new { success = false, error = message });

        private enum ResourceType { None, Image, Text, Font }

        /// <summary>
        /// Carries one resolution outcome from the dispatcher back to Execute; each factory sets
        /// only the fields its Type uses.
        /// </summary>
        private sealed class ResolvedResource
        {
            public ResourceType Type { get; private set; }
            public byte[] Data { get; private set; }
            public string TextContent { get; private set; }
            public string Description { get; private set; }
            public string ExistingFilePath { get; private set; }
            public string Error { get; private set; }

            public static ResolvedResource FromImage(byte[] data, string description = null) =>
                new ResolvedResource { Type = ResourceType.Image, Data = data, Description = description };

            public static ResolvedResource FromText(string text, string description = null) =>
                new ResolvedResource { Type = ResourceType.Text, TextContent = text, Description = description };

            public static ResolvedResource FromFont(string filePath, string description = null) =>
                new ResolvedResource { Type = ResourceType.Font, ExistingFilePath = filePath, Description = description };

            public static ResolvedResource FromError(string error) =>
                new ResolvedResource { Type = ResourceType.None, Error = error };
        }
    }
}
