/*
 * Supplies text and image values to a template merge through IMergeCallback, resolving dotted
 * codes against the current quote and the global package. GetText answers package resource
 * lookups, existence checks, product image IDs and the current date, and returns the code
 * unchanged when nothing matches. GetImage goes through InternalLoadImage, which strips an
 * optional "Loader:" prefix and looks for a client logo, a package image or a product image by ID,
 * using ChildImage to search products and their children. Found bytes are decoded, scaled to the
 * field's dimensions by ScaleImage and re-encoded as PNG. SetQuote must be called first, because
 * client and product lookups read the stored quote.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Windows;
using System.Xml;
using Siberix;
using System.Windows.Resources;
using QuoterTemplateProcessor;
using Siberix.Graphics;

namespace Quoter
{
    public class TemplateCallback : IMergeCallback
    {
        /// <summary>
        /// Quote whose client and options are searched for images. While it is null, client and
        /// product lookups throw inside InternalLoadImage, the exception is caught there, and the
        /// lookup ends at its fallback.
        /// </summary>
        private qtQuote m_quote;
        internal void SetQuote(qtQuote q)
        {
            m_quote = q;
        }
        public System.IO.Stream GetImage(string code, XmlNode xNode, PictureFieldDimensions dimensions)
        {
            // Becomes true only when InternalLoadImage found real image data. Its final No_image
            // fallback leaves this false, so GetImage returns null in that case.
            bool bSuccess = false;
            System.IO.Stream stream = InternalLoadImage(code, ref bSuccess);
            // CanSeek is required because the stream is rewound and its Length is used to read all
            // of its bytes.
            if (bSuccess && stream != null && stream.CanSeek)
            {
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                BinaryReader b = new BinaryReader(stream);
                byte[] baImage = b.ReadBytes((int)stream.Length);
                b.Close();
                // The raw bytes are decoded and resized to fit the field; a decode failure yields
                // null.
                return ImageFromBytes(baImage, dimensions);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Resolves a text merge code. For example, "package.Header.exists" splits into three parts
        /// and looks up the resource Header, first as Custom and then as System. It yields "1" when
        /// that resource has text or an image, and "0" otherwise. "package.Header" returns the
        /// resource text. Any code left unresolved, including a missing package resource, comes
        /// back unchanged.
        /// </summary>
        public string GetText(string code, XmlNode xNode)
        {
            if (code.Equals("package.currentdate", StringComparison.OrdinalIgnoreCase))
            {
                // Both date codes return the current local time in the round-trip "o" format,
                // which includes the date, the time and the offset.
                return DateTime.Now.ToString("o");
            }
            else if (code.Equals("package.currenttime", StringComparison.OrdinalIgnoreCase))
            {
                return DateTime.Now.ToString("o");
            }
            char[] c = { '.' };
            // Empty entries are dropped, so "package..Header" splits the same way as
            // "package.Header".
            string[] strSplit = code.Split(c, StringSplitOptions.RemoveEmptyEntries);
            bool bExistsCall = false;
            if (strSplit.Length > 1 && strSplit[strSplit.Length - 1].Equals("exists", StringComparison.OrdinalIgnoreCase))
            {
                bExistsCall = true;
            }

            if (strSplit.Length > 1 && strSplit[0].Equals("package", StringComparison.OrdinalIgnoreCase))
            {
                qtPackageResource n = Global.Package.GetResource(strSplit[1], qtPackageResource.PackageResouceType.Custom);
                // A Custom resource takes precedence over a System resource of the same name.
                if (n == null) n = Global.Package.GetResource(strSplit[1], qtPackageResource.PackageResouceType.System);
                if (bExistsCall)
                {
                    // if just want to check if it exists...
                    if (n == null) return "0";
                    if (n.Text.Length == 0 && n.Image == null) return "0";
                    return "1";
                }
                if (n != null) return n.Text;
            }
            else if (strSplit.Length > 0 && strSplit[0].Equals("product", StringComparison.OrdinalIgnoreCase))
            {
                // For "product.Image", the text of the merge node's ImageID child is returned. An
                // absent or empty value falls through to returning the code itself.
                if (strSplit.Length > 1 && strSplit[1].Equals("Image", StringComparison.OrdinalIgnoreCase))
                {
                    if (xNode != null)
                    {
                        XmlNode imageNode = xNode.SelectSingleNode("ImageID");
                        if (imageNode != null && !string.IsNullOrEmpty(imageNode.InnerText))
                        {
                            return imageNode.InnerText;
                        }
                    }
                }
            }

            return code;
        }

        /// <summary>
        /// Finds image data for a code and sets success when it does. Dispatch depends on the first
        /// dotted part: "client" selects the quote's client logo, "package" selects a package
        /// resource image, and anything else is treated as a product ImageID. Exceptions are
        /// caught, and unmatched codes end at the embedded No_image picture with success still
        /// false.
        /// </summary>
        private System.IO.Stream InternalLoadImage(string path, ref bool success)
        {
            success = false;
            if (string.IsNullOrEmpty(path)) return null;

            qtQuote q = m_quote;
            try
            {
                if (path.StartsWith("Loader:", StringComparison.OrdinalIgnoreCase))
                {
                    // A code such as "Loader:client.logo" is handled the same way as
                    // "client.logo".
                    path = path.Substring("Loader:".Length);
                }
                char[] c = { '.' };
                string[] strSplit = path.Split(c, StringSplitOptions.RemoveEmptyEntries);
                if (strSplit.Length > 0 && strSplit[0].Equals("client", StringComparison.OrdinalIgnoreCase))
                {
                    if (strSplit.Length > 1 && strSplit[1].Equals("logo", StringComparison.OrdinalIgnoreCase))
                    {
                        if (q.Client.LogoData != null)
                        { // option requested was client logo, which was available in client requested
                            System.IO.MemoryStream m = new System.IO.MemoryStream(q.Client.LogoData);
                            success = true;
                            return m;
                        }
                    }
                }
                else if (strSplit.Length > 0 && strSplit[0].Equals("package", StringComparison.OrdinalIgnoreCase))
                {
                    // package.logo Logo = "package.logo"
                    // package.paymentlogo PaymentLogo = "package.paymentlogo"
                    // package.coverpicture CoverPicture = "package.coverpicture"
                    // package.displaylogo DisplayLogo = "package.displaylogo"
                    if (strSplit.Length > 1)
                    {
                        BitmapImage i = null;

                        // "package.logo" maps to the CompanyLogo resource. Any other name is
                        // looked up as given, across any resource type.
                        if (strSplit[1].Equals("logo", StringComparison.OrdinalIgnoreCase))
                            i = Global.Package.GetResourceImage("CompanyLogo", qtPackageResource.PackageResouceType.Any);
                        else
                            i = Global.Package.GetResourceImage(strSplit[1], qtPackageResource.PackageResouceType.Any);

                        if (i != null)
                        {
                            success = true;
                            System.IO.MemoryStream imageStream = new System.IO.MemoryStream(HelperFunctions.BytesFromImage(i));
                            return imageStream;
                        }
                    }
                }
                else
                {
                    foreach (qtOption opt in q.Options)
                    {
                        foreach (qtProduct product in opt.Products)
                        {
                            // The whole code, not one of its dotted parts, is compared with the
                            // ImageID, and the comparison is case-sensitive.
                            if (product.ImageID == path)
                            {
                                if (product.ProductImage != null)
                                {
                                    success = true;
                                    System.IO.MemoryStream imageStream = new System.IO.MemoryStream(HelperFunctions.BytesFromImage(product.ProductImage.Value));
                                    return imageStream;
                                }
                                else
                                {
                                    // if the product image isn't set but the ImageID is set - return the standard "No image" picture
                                    Uri imgUri = new Uri("/img/No_image.png", UriKind.Relative);
                                    StreamResourceInfo i = Application.GetResourceStream(imgUri);
                                    success = true;
                                    return i.Stream;
                                }
                            }
                            // When the product's own ImageID does not match, images attached to
                            // the product and its descendants are searched before moving on to the
                            // next product.
                            System.IO.Stream q1 = ChildImage(product, path, ref success);
                            if (q1 != null) return q1;
                            foreach (qtProduct subProduct in product.Children)
                            {
                                System.IO.Stream q2 = ChildImage(subProduct, path, ref success);
                                if (q2 != null)
                                {
                                    return q2;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when nothing matched or an exception occurred. It returns the embedded
            // No_image picture while success stays false.
            Uri imgUri1 = new Uri("/img/No_image.png", UriKind.Relative);
            StreamResourceInfo sri = Application.GetResourceStream(imgUri1);
            Image noImage = new Image(sri.Stream);
            return noImage.Stream;
        }

        /// <summary>
        /// Searches depth-first, checking the product's own attached images before recursing into
        /// each child. An attached image whose ID matches but whose Image is null is skipped, and
        /// the search continues. When nothing is found it returns null and leaves bSuccess
        /// untouched.
        /// </summary>
        private System.IO.Stream ChildImage(qtProduct product, string ID, ref bool bSuccess)
        {
            foreach (qtProductImage img in product.AttachedImages)
            {
                if (img.ImageID == ID)
                {
                    if (img.Image != null)
                    {
                        bSuccess = true;
                        System.IO.MemoryStream imageStream = new System.IO.MemoryStream(HelperFunctions.BytesFromImage(img.Image.Value));
                        return imageStream;
                    }
                }
            }
            foreach (qtProduct subProduct in product.Children)
            {
                System.IO.Stream q = ChildImage(subProduct, ID, ref bSuccess);
                if (q != null) return q;
            }
            return null;
        }

        #region Helter Functions
        /// <summary>
        /// Decodes the image twice: first to learn its pixel size, then at the size chosen by
        /// ScaleImage. OnLoad caching makes each decode read the whole stream at EndInit, so the
        /// stream is rewound between the two decodes. Returns null for null input or for any decode
        /// or encode failure.
        /// </summary>
        private System.IO.Stream ImageFromBytes(byte[] baImage, PictureFieldDimensions dimensions)
        {
            if (baImage == null) return null;
            try
            {
                System.IO.MemoryStream imgStream = new System.IO.MemoryStream(baImage);
                imgStream.Seek(0, System.IO.SeekOrigin.Begin);
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = imgStream;
                image.EndInit();
                imgStream.Seek(0, System.IO.SeekOrigin.Begin);

                Size newSize = ScaleImage(new Size(image.PixelWidth, image.PixelHeight), dimensions);

                BitmapImage image2 = new BitmapImage();
                image2.BeginInit();
                // Setting both decode dimensions stretches the image to exactly newSize. The casts
                // truncate fractions, so 133.7 becomes 133.
                image2.DecodePixelWidth = (int)newSize.Width;
                image2.DecodePixelHeight = (int)newSize.Height;
                image2.CacheOption = BitmapCacheOption.OnLoad;
                image2.StreamSource = imgStream;
                image2.EndInit();

                // BytesFromImage would copy the unscaled source bytes, so the scaled decode is
                // encoded instead.
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image2));
                imgStream = new System.IO.MemoryStream();
                encoder.Save(imgStream);
                imgStream.Seek(0, System.IO.SeekOrigin.Begin);

                return imgStream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Free dimensions keep the current size. Otherwise, MaxHeight takes the smaller of the
        /// field height and the image height and derives the width from the aspect ratio, so a
        /// 400x200 image in a field 100 high becomes 200x100. With only MaxWidth, the width is
        /// capped and the height derived; with neither flag, the field's exact size is used.
        /// </summary>
        private Size ScaleImage(Size current, PictureFieldDimensions dimensions)
        {
            Size newSize = current;
            if (!dimensions.Free)
            {
                // Height divided by width, for example 0.5 for a 400x200 image.
                double dAspectRatio = current.Height / current.Width;

                newSize = new Size();
                if (dimensions.MaxHeight)
                {
                    newSize.Height = dimensions.MaxHeight ? Math.Min(dimensions.Height, current.Height) : dimensions.Height;
                    newSize.Width = newSize.Height / dAspectRatio;
                }
                else if (dimensions.MaxWidth)
                {
                    newSize.Width = dimensions.MaxWidth ? Math.Min(dimensions.Width, current.Width) : dimensions.Width;
                    newSize.Height = newSize.Width * dAspectRatio;
                }
                else if (!dimensions.MaxHeight && !dimensions.MaxWidth)
                {
                    newSize.Height = dimensions.Height;
                    newSize.Width = dimensions.Width;
                }

                // not an if/else...
                if (dimensions.MaxHeight)
                {
                    // When MaxWidth is also set, the derived width is capped as well. The 200-wide
                    // result above, in a field 150 wide, becomes 150 while its height stays 100.
                    newSize.Height = dimensions.MaxHeight ? Math.Min(dimensions.Height, newSize.Height) : dimensions.Height;
                }
                if (dimensions.MaxWidth)
                {
                    newSize.Width = dimensions.MaxWidth ? Math.Min(dimensions.Width, newSize.Width) : dimensions.Width;
                }
            }

            return newSize;
        }
        #endregion
    }
}
