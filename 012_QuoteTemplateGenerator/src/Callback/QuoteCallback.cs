/*
 * Supplies the Siberix report engine's ICallback hooks for quote templates, answering merge codes,
 * image requests and font requests through an image service and a resource service passed in at
 * construction. Merge codes and image paths are split on dots. A leading "package" token sends the
 * lookup to the resource service using the second token, and other paths go to the image service.
 * Failed image lookups fall back to the blank image, while a missing font throws. Most remaining
 * hooks do nothing or return null.
 */
using Siberix.Graphics;
using System;
using System.IO;
using Siberix.Report;
using Siberix.Report.Text;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Exceptions;

namespace QuoteTemplateGenerator.Callback
{
    public class QuoteCallback : ICallback, IDisposable
    {
        private IImageService _imageService;
        private IResourceService _resourceService;

        public QuoteCallback(IImageService imageService, IResourceService resourceService)
        {
            _imageService = imageService;
            _resourceService = resourceService;
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Hands the path back unchanged; no mapping is applied.
        /// </summary>
        public string ResolvePath(string path)
        {
            return path;
        }

        /// <summary>
        /// Returns "1" or "0" for names ending in "exists", and a resource string for "package"
        /// names. Anything else returns an empty string, as does any step that throws.
        /// </summary>
        public string OnMergeCode(string name)
        {
            try
            {
                char[] dotSeperator = { '.' };
                string[] tokens = name.Split(dotSeperator, StringSplitOptions.RemoveEmptyEntries);

                bool conditionalStatement = false;
                // The "exists" suffix counts only after at least one other token, so a bare
                // "exists" is not treated as a test.
                if (tokens.Length > 1 && tokens[tokens.Length-1].Equals("exists", StringComparison.OrdinalIgnoreCase))
                {
                    conditionalStatement = true;
                }


                /*
                 Syntax to print a string value from a custom embedded resource: =Callback.package.STRING_NAME
                 Syntax to print is string exists from a custom embedded resource: =Callback.package.STRING_NAME.exists
                 Syntax to print an image from a custom embedded resource: Use an image loader, for example =Loader:Callback.package.IMAGE_NAME.png
                 Syntax to print is image exists from a custom embedded resource: =Callback.package.IMAGE_NAME.png.exists
                 */
                if (tokens.Length > 0 && tokens[0].Equals("package", StringComparison.OrdinalIgnoreCase))
                {
                    if (conditionalStatement)
                    {
                        // Only the second token is checked, against both strings and images:
                        // "package.LOGO.png.exists" tests "LOGO" and drops the extension.
                        return _resourceService.StringExists(tokens[1]) || _resourceService.ImageExists(tokens[1]) ? "1" : "0";
                    }
                    else
                    {
                        // A bare "package" with no second token throws on tokens[1], and the catch
                        // turns that into an empty string.
                        return _resourceService.GetString(tokens[1]);
                    }
                }

                if (conditionalStatement)
                {
                    // The full name, still ending in ".exists", is passed to the image service.
                    return _imageService.ImageExists(name) ? "1" : "0";
                }
            }
            catch (Exception)
            {

            }

            return string.Empty;
        }

        public void OnInjector(string name, IText text, Style style, Hyperlink hyperlink) { }

        public void OnInjector(string name, IGroup group) { }

        public void OnInjector(string name, ISite site) { }

        public void OnInjector(string name, ICanvas canvas) { }

        public Style GetStyle(string name)
        {
            return null;
        }

        /// <summary>
        /// A null stream raises FontNotFoundException carrying the requested path as FontName,
        /// instead of falling back to a default.
        /// </summary>
        public Stream LoadFont(string path)
        {
            Stream font = _resourceService.GetFont(path);

            if (font == null)
                throw new FontNotFoundException($"Could not find font {path}", path);

            return font;
        }

        public IDrawing OnDrawing(string name)
        {
            return null;
        }

        public Stream LoadImage(string path)
        {
            bool success = true;
            return InternalLoadImage(path, ref success);
        }

        private Stream InternalLoadImage(string path, ref bool success)
        {
            success = false;

            // Null or empty paths return null, the only case that skips the blank-image fallback.
            if (string.IsNullOrEmpty(path))
                return null;

            /*
             Syntax to load an image from a custom embedded resource: =Callback.package.IMAGE_NAME.png
             */
            try
            {
                // An optional "Loader:" prefix is removed without regard to case, so
                // "Loader:package.X.png" and "package.X.png" resolve alike.
                if (path.StartsWith("Loader:",StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring("Loader:".Length);
                }

                char[] dotSeperator = { '.' };
                string[] tokens = path.Split(dotSeperator, StringSplitOptions.RemoveEmptyEntries);

                if (tokens.Length > 0 && tokens[0].Equals("client", StringComparison.OrdinalIgnoreCase))
                {
                    // Any "client" path other than "client.logo" falls through to the blank image
                    // at the end.
                    if (tokens.Length > 1 && tokens[1].Equals("logo", StringComparison.OrdinalIgnoreCase))
                    {
                        Stream clientImage = _imageService.GetClientLogoImage();
                        return SiberixImageStream(clientImage);
                    }
                }
                else if (tokens.Length > 0 && tokens[0].Equals("package", StringComparison.OrdinalIgnoreCase))
                {
                    if (tokens.Length > 1)
                    {
                        // "package.HEADER.png" requests resource image "HEADER".
                        Stream customImage = _resourceService.GetImage(tokens[1]);
                        return SiberixImageStream(customImage);
                    }
                }
                else
                {
                    // Paths with neither leading token go to the image service whole, after the
                    // prefix is removed.
                    Stream fileImage = _imageService.GetImage(path);
                    return SiberixImageStream(fileImage);
                }
            }
            catch (Exception)
            {

            }

            // Reached by unmatched client or package paths and by any exception from the lookups.
            return SiberixImageStream(_imageService.GetBlankImage());
        }

        private Stream SiberixImageStream(Stream stream)
        {
            // A null stream is replaced by the blank image before being wrapped in Siberix Image,
            // whose Stream is returned.
            return (new Image(stream ?? _imageService.GetBlankImage())).Stream;
        }

        public Stream LoadMetafile(string path)
        {
            return null;
        }

        public void OnInjector(string id, IElement element) { }

        public void OnLoadEnd(IElement element) { }

        public void OnLoadStart(IElement element) { }
    }
}
