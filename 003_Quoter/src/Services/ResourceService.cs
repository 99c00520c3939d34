using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuoteTemplateGenerator.Services;

namespace Quoter.Services
{
    /// <summary>
    /// The resources of the loaded package for the template generator: strings and images by name
    /// (custom resources first, then system ones), quote templates and font files.
    /// </summary>
    public class ResourceService : IResourceService
    {
        private static qtPackageResource Find(string name)
        {
            if (string.IsNullOrEmpty(name) || Global.Package == null)
                return null;
            return Global.Package.GetResource(name, qtPackageResource.PackageResouceType.Custom)
                ?? Global.Package.GetResource(name, qtPackageResource.PackageResouceType.System);
        }

        public bool StringExists(string name)
        {
            return !string.IsNullOrEmpty(Find(name)?.Text);
        }

        /// <summary>
        /// A missing string gives an empty string.
        /// </summary>
        public string GetString(string name)
        {
            return Find(name)?.Text ?? string.Empty;
        }

        public bool ImageExists(string name)
        {
            var data = Find(name)?.RawImageData;
            return data != null && data.Length > 0;
        }

        /// <summary>
        /// A new stream over the image bytes, which the caller owns; null when there is no image.
        /// </summary>
        public Stream GetImage(string name)
        {
            var data = Find(name)?.RawImageData;
            return data != null && data.Length > 0 ? new MemoryStream(data) : null;
        }

        /// <summary>
        /// The content of the quote template of that name; empty when the package has none.
        /// </summary>
        public string GetTemplate(string templateName)
        {
            var template = Global.Package?.GetResource(templateName, qtPackageResource.PackageResouceType.QuoteTemplate);
            if (template == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(template.Text))
                return template.Text;
            return !string.IsNullOrEmpty(template.FilePath) && File.Exists(template.FilePath)
                ? File.ReadAllText(template.FilePath)
                : string.Empty;
        }

        public IEnumerable<string> CustomResourceNames()
        {
            return Global.Package?.Resources
                .Where(r => r.Type == qtPackageResource.PackageResouceType.Custom)
                .Select(r => r.Name)
                .ToList() ?? Enumerable.Empty<string>();
        }

        /// <summary>
        /// The font resource is matched by its name or by the file name of the path the renderer
        /// asks for; null when the package has no such font.
        /// </summary>
        public Stream GetFont(string name)
        {
            if (string.IsNullOrEmpty(name) || Global.Package == null)
                return null;

            string fileName = Path.GetFileName(name);
            var font = Global.Package.GetResource(name, qtPackageResource.PackageResouceType.Font)
                ?? Global.Package.Resources.FirstOrDefault(r => r.Type == qtPackageResource.PackageResouceType.Font
                    && (string.Equals(r.Name, fileName, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Path.GetFileName(r.FilePath ?? string.Empty), fileName, StringComparison.OrdinalIgnoreCase)));

            var data = font?.RawImageData;
            return data != null && data.Length > 0 ? new MemoryStream(data) : null;
        }
    }
}
