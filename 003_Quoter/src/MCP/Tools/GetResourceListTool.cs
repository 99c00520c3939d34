/*
 * Builds a Markdown list of the resources an XSLT template can reference, reading them from the
 * loaded package on the UI dispatcher. Execute writes sections for images and text resources, adds
 * a section for custom fonts when any exist, and ends with fixed special image sources.
 * GetImageDimensions supplies a pixel size for each image line. When no package is loaded, an
 * error string is returned instead of the list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ModelContextProtocol.Server;

namespace Quoter.MCP.Tools;

/// <summary>
/// Returns a list of resources available to XSLT templates via the package: URI scheme.
/// These include images (e.g. package:CompanyLogo) and text resources accessible
/// via cq:resource() in XSLT.
/// </summary>
[McpServerToolType]
public class GetResourceListTool
{
    [McpServerTool(Name = "getresourcelist"), Description(
        "Returns a list of all available package resources (images, text, fonts) that can be used in XSLT templates.")]
    public async Task<string> Execute()
    {
        // The whole listing is built inside one dispatcher call, and the resulting string is
        // returned to the caller.
        return await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
        {
            var resources = Global.Package?.Resources;

            if (resources == null)
                return "ERROR: Package not loaded.";

            var sb = new StringBuilder();

            sb.AppendLine("# Available Package Resources");
            sb.AppendLine();

            // --- Images ---
            sb.AppendLine("## Images");
            sb.AppendLine("Reference in XSLT as `Package.{Name}` in Image Source attributes.");
            sb.AppendLine();

            // The CompanyLogo line is written even when no such custom resource exists; its size
            // then reads "dimensions unavailable".
            var logo = resources.FirstOrDefault(r => r.Name == "CompanyLogo" && r.Type == qtPackageResource.PackageResouceType.Custom);
            sb.AppendLine($"- `Package.CompanyLogo` — the company logo image ({GetImageDimensions(logo)})");
            // Any custom resource with raw image bytes counts as an image, so a resource that
            // holds both bytes and text is listed under both headings.
            foreach (var r in resources.Where(r => r.RawImageData != null && r.Type == qtPackageResource.PackageResouceType.Custom))
            {
                sb.AppendLine($"- `Package.{r.Name}` — {r.Description ?? "(no description)"} ({GetImageDimensions(r)})");
            }
            sb.AppendLine();

            // --- Text ---
            sb.AppendLine("## Text Resources");
            sb.AppendLine("Retrieve in XSLT via `cq:resource('{Name}')`.");
            sb.AppendLine();
            foreach (var r in resources.Where(r => r.Type == qtPackageResource.PackageResouceType.Custom && r.Text != null && r.Text.Length > 0))
            {
                sb.AppendLine($"- `{r.Name}` — {r.Description ?? "(no description)"}");
            }
            // These company fields are listed unconditionally, whatever the package contains.
            sb.AppendLine("- `CompanyName` - the current company name");
            sb.AppendLine("- `RegisteredName` - the registered name of the company");
            sb.AppendLine("- `TaxNumber` - the tax/VAT number of the company");
            sb.AppendLine("- `TermsAndConditions`");
            sb.AppendLine("- `CompanyBankDetails`");
            sb.AppendLine("- `CompanyAddress`");

            // --- Fonts (informational) ---
            if (resources.Any(r => r.Type == qtPackageResource.PackageResouceType.Font))
            {
                // This section is reached only when at least one font resource exists, so
                // otherwise it is absent from the output.
                sb.AppendLine();
                sb.AppendLine("## Custom Fonts");
                sb.AppendLine("These will be available to styles using the font name with a `.ttf` extension");
                sb.AppendLine();
                foreach (var r in resources.Where(r => r.Type == qtPackageResource.PackageResouceType.Font))
                {
                    sb.AppendLine($"- `{r.Name}`");
                }
            }

            sb.AppendLine();
            sb.AppendLine("## Special Image Sources");
            sb.AppendLine("- `Client.Logo` — the client's logo image from the quote");
            sb.AppendLine("- `{ImageID}` — product image, use the `ImageID` element from quote XML Product nodes");

            return sb.ToString();
        });
    }

    /// <summary>
    /// Prefers the already decoded Image and decodes RawImageData only when that is null. A missing
    /// resource, a zero width or height, or a decoding exception all give "dimensions unavailable";
    /// a 300 by 120 image yields "300x120px".
    /// </summary>
    private static string GetImageDimensions(qtPackageResource? resource)
    {
        if (resource == null)
            return "dimensions unavailable";

        try
        {
            var image = resource.Image;

            if (image == null && resource.RawImageData != null)
                image = HelperFunctions.ImageFromBytes(resource.RawImageData, 0);

            if (image != null && image.PixelWidth > 0 && image.PixelHeight > 0)
            {
                return $"{image.PixelWidth}x{image.PixelHeight}px";
            }
        }
        catch
        {
            // Ignore failures; the image data may not be decodable.
        }

        return "dimensions unavailable";
    }
}
