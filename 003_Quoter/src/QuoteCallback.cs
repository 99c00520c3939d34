/*
 * Acts as the callback a Siberix report uses while building a quote document. It answers merge
 * codes and supplies image streams, while the other hooks return null, pass their input through or
 * do nothing. Merge codes are split on dots: a leading "package" reads a package resource, and a
 * trailing "exists" turns the answer into "1" or "0". Image paths go through InternalLoadImage,
 * which picks the client logo, a package image or a product image from the active quote and hands
 * the bitmap to StreamfromBitmapImage. When no image can be produced, the bundled No_image.png
 * placeholder stream is returned and the ref success flag is false.
 */
using Quoter.Extensions;
using Quoter.UtilityClasses;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Quoter {
    /// <summary>
    /// Holds no state of its own; each call reads the active quote and package through Global at
    /// the moment it runs, so results follow whichever quote is active while the report renders.
    /// </summary>
    public class QuoteCallback : Siberix.Report.ICallback, IDisposable {
        public QuoteCallback() {
        }

        public void Dispose() { }

        /// <summary>
        /// Paths are handed back unchanged, so the report resolves them exactly as written in the
        /// template.
        /// </summary>
        public string ResolvePath(string path) { return path; }

        /// <summary>
        /// Example: "package.Terms.exists" splits into package, Terms and exists, so it answers "1"
        /// when the Terms resource has text or an image and "0" otherwise, while "package.Terms"
        /// returns that resource's text. Any exception inside, such as reading split[1] when the
        /// code is only "package", ends in the empty string.
        /// </summary>
        public string OnMergeCode(string name) {
            try {
                char[] delims = new[] { '.' };
                string[] split = name.Split(delims, StringSplitOptions.RemoveEmptyEntries);
                bool mustExist = false;
                // A lone segment is never taken as the suffix, so the bare name "exists" is not
                // treated as a check.
                if (split.Length > 1) {
                    if (split[split.Length - 1].Equals("exists", StringComparison.OrdinalIgnoreCase)) {
                        mustExist = true;
                    }
                }
                if (split.Length > 0 && split[0].Equals("package", StringComparison.OrdinalIgnoreCase)) {
                    // Custom resources are tried first, so a custom resource takes precedence over
                    // a system resource with the same name.
                    var resource = Global.Package.GetResource(split[1], qtPackageResource.PackageResouceType.Custom);
                    if (resource == null) resource = Global.Package.GetResource(split[1], qtPackageResource.PackageResouceType.System);
                    if (mustExist) {
                        if (resource == null) return "0";
                        // A resource that exists but has empty text and no image still counts as
                        // absent.
                        if (resource.Text.Length == 0 && resource.Image == null) return "0";
                        return "1";
                    }
                    // Without the suffix, a missing resource makes resource.Text throw, and the
                    // catch below turns that into the empty string.
                    return resource.Text.SafeToString();
                } else {
                    if (mustExist) {
                        bool b = false;
                        // The whole name, suffix included, is passed as the image path; only the
                        // success flag is used and the returned stream is discarded.
                        InternalLoadImage(name, ref b);
                        if (b) return "1";
                        else return "0";
                    }
                }
            } catch (Exception) { }
            // Reached for non-package codes without the exists suffix and after any exception.
            return string.Empty;
        }

        public void OnInjector(string name, Siberix.Report.Text.IText text, Siberix.Report.Text.Style style, Siberix.Report.Text.Hyperlink hyperlink) { }

        public void OnInjector(string name, Siberix.Report.IGroup group) { }

        public void OnInjector(string name, Siberix.Report.ISite site) { }

        public void OnInjector(string name, Siberix.Report.ICanvas canvas) { }

        public Siberix.Report.Text.Style GetStyle(string name) {
            return null;
        }

        public Stream LoadFont(string path) { return null; }

        /// <summary>
        /// Returns null for every name, so no custom drawing is ever supplied.
        /// </summary>
        public Siberix.Report.IDrawing OnDrawing(string name) {
            if (string.IsNullOrEmpty(name)) return null;
            return null;
        }

        /// <summary>
        /// bSuccess ends true only when the conversion completes; a null bitmap or any exception
        /// falls through to the placeholder with bSuccess set to false.
        /// </summary>
        private Stream StreamfromBitmapImage(BitmapImage bitmap, ref bool bSuccess) {
            bSuccess = true;
            try {
                if (bitmap != null) {
                    if (Global.RuntimeSettings.ImageResolutionOptimisation) {
                        // Clamp the bitmap to a smaller size, this is to reduce PDF size, and increase PDF generation speed
                        bitmap = HelperFunctions.ClampBitmapImage(bitmap, 2048, 2048);
                    }
                    byte[] img = HelperFunctions.BytesFromImage(bitmap);
                    MemoryStream stream = new MemoryStream(img);
                    Siberix.Graphics.Image image = new Siberix.Graphics.Image(stream);
                    return image.Stream;
                }
            } catch (Exception) { }
            bSuccess = false;
            // The placeholder comes from the application's resources, and this step sits outside
            // the try, so a failure here propagates to the caller.
            Uri uri = new Uri("/img/No_image.png", UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo sri = System.Windows.Application.GetResourceStream(uri);
            Siberix.Graphics.Image pimage = new Siberix.Graphics.Image(sri.Stream);
            return pimage.Stream;
        }

        /// <summary>
        /// Report-facing entry point that discards the success flag, so the report gets the
        /// placeholder rather than null for a missing image; only an empty path gives null.
        /// </summary>
        public Stream LoadImage(string path) {
            bool ok = true;
            return InternalLoadImage(path, ref ok);
        }

        private Stream InternalLoadImage(string path, ref bool success) {
            // Starts false so that every route to the placeholder reports failure; only
            // StreamfromBitmapImage sets it to true.
            success = false;
            if (string.IsNullOrEmpty(path)) return null;
            qtQuote quote = Global.DocManager.ActiveQuote;
            try {
                // The prefix is optional and case-insensitive, so "Loader:client.logo" and
                // "client.logo" select the same image.
                if (path.StartsWith("Loader:", StringComparison.OrdinalIgnoreCase)) {
                    path = path.Substring("Loader:".Length);
                }
                char[] delims = new[] { '.' };
                string[] split = path.Split(delims, StringSplitOptions.RemoveEmptyEntries);
                // Among client paths, only "client.logo" resolves; any other client path, or a
                // missing active quote, ends at the placeholder.
                if (split.Length > 0 && split[0].Equals("client", StringComparison.OrdinalIgnoreCase)) {
                    if (split.Length > 1 && split[1].Equals("logo", StringComparison.OrdinalIgnoreCase)) {
                        return StreamfromBitmapImage(quote.Client.Logo, ref success);
                    }
                } else if (split.Length > 0 && split[0].Equals("package", StringComparison.OrdinalIgnoreCase)) {
                    // The second segment names a package image of any resource type; "package"
                    // with no second segment gets the placeholder.
                    if (split.Length > 1) return StreamfromBitmapImage(Global.Package.GetResourceImage(split[1], qtPackageResource.PackageResouceType.Any), ref success);
                } else {
                    // Any other path is an image ID, searched across every option and product of
                    // the active quote in order; the first match wins.
                    foreach (qtOption option in quote.Options) {
                        foreach (qtProduct product in option.Products) {
                            // This compares the full path left after the prefix is removed, not
                            // the split segments.
                            if (product.ImageID == (path)) {
                                if (product.ProductImage != null) {
                                    return StreamfromBitmapImage(product.ProductImage.Value, ref success);
                                } else {
                                    // A product whose ID matches but has no image yields the
                                    // placeholder at once, with the flag still false.
                                    Uri uri = new Uri("/img/No_image.png", UriKind.Relative);
                                    System.Windows.Resources.StreamResourceInfo sri = System.Windows.Application.GetResourceStream(uri);
                                    Siberix.Graphics.Image pimage = new Siberix.Graphics.Image(sri.Stream);
                                    return pimage.Stream;
                                }
                            } else {
                                // When the product's own ID differs, its attached images and its
                                // descendants are searched before the loop moves to the next
                                // product.
                                Stream img = ChildImage(product, path, ref success);
                                if (img != null) return img;
                                foreach (qtProduct child in product.Children) {
                                    Stream image = ChildImage(child, path, ref success);
                                    if (image != null) {
                                        return image;
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception) { }
            // Reached when nothing matched or an exception was caught.
            Uri uir = new Uri("/img/No_image.png", UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo st = System.Windows.Application.GetResourceStream(uir);
            Siberix.Graphics.Image image2 = new Siberix.Graphics.Image(st.Stream);
            return image2.Stream;
        }

        /// <summary>
        /// The search is depth-first: this product's attached images first, then each child
        /// recursively. A matching entry with a null Image is skipped and the search continues. The
        /// method returns null when nothing matches, which lets the caller keep looking.
        /// </summary>
        public Stream ChildImage(qtProduct product, string ID, ref bool bSuccess) {
            foreach (qtProductImage image in product.AttachedImages) {
                // IDs are compared as strings, so the path must equal the ID's ToString() form
                // exactly.
                if (image.ImageID.ToString() == ID) {
                    if (image.Image != null) {
                        return StreamfromBitmapImage(image.Image.Value, ref bSuccess);
                    }
                }
            }
            foreach (qtProduct child in product.Children) {
                Stream image = ChildImage(child, ID, ref bSuccess);
                if (image != null)
                    return image;
            }
            return null;
        }

        public Stream LoadMetafile(string path) {
            return null;
        }

        public void OnInjector(string id, Siberix.Report.IElement element) { }

        public void OnLoadEnd(Siberix.Report.IElement element) { }

        public void OnLoadStart(Siberix.Report.IElement element) { }
    }
}
