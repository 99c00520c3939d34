/*
 * Turns an image name into a new stream that the caller owns. "Client.Logo", in any case, gives
 * the client's logo bytes or a built-in placeholder. Any other name is matched by ImageID across
 * each option's products, their attached images and their descendants, then against the quote's
 * attachments, which are read from local files. Null means nothing matched.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using System.Windows;
using System.Windows.Resources;
using QuoteTemplateGenerator.Services;

namespace Quoter.Services
{
    public class ImageService : IImageService
    {
        qtQuote quote;
        public ImageService(qtQuote qt) 
        { 
            quote = qt;
        }

        public Stream GetBlankImage()
        {
            Uri resourceUri = new Uri("/img/No_image.png", UriKind.Relative);
            StreamResourceInfo noImageInfo = System.Windows.Application.GetResourceStream(resourceUri);
            return noImageInfo.Stream;
        }

        public Stream GetClientLogoImage()
        {
            if (quote.Client.LogoData != null)
                return new MemoryStream(quote.Client.LogoData);
            else
                return GetBlankImage();
        }

        public Stream GetImage(string name)
        {
            if(string.Equals(name, "Client.Logo", StringComparison.OrdinalIgnoreCase))
            {
                return GetClientLogoImage();
            }

            foreach(var option in quote.Options)
            {
                foreach(var product in option.Products)
                {
                    if(product.ImageID == name)
                    {
                        // A matching top-level product with no image data ends the whole search
                        // with null, so later products and attachments are not checked.
                        if (product.ProductImageData == null)
                            return null;
                        return new MemoryStream(product.ProductImageData);
                    }

                    // Attached images are checked before the product's children, so an attached
                    // image wins over a child product with the same ID.
                    foreach(var xtra in product.AttachedImages)
                    {
                        if (xtra.ImageID == name)
                        {
                            return new MemoryStream(xtra.ImageData);
                        }
                        
                    }
                    var childProductImageStream = GetChildProductImage(name, product);
                    if (childProductImageStream != null)
                        return childProductImageStream;
                }
            }

            // look through the Attachments - string name here is actually the attachment ID (for the time being)
            if (quote.Attachments != null && quote.Attachments.Any())
            {
                foreach (var attachment in quote.Attachments)
                {
                    // Attachments match on ImageID converted to a string; if reading the file
                    // fails, the loop moves on to the next attachment.
                    if (attachment.ImageID.ToString() == name)
                    {
                        try
                        {
                            return new MemoryStream(System.IO.File.ReadAllBytes(attachment.LocalFile!));
                        }
                        catch (Exception)
                        {
                            // something went wrong loading this image
                        }
                    }
                }
            }

            return null;
        }

        public bool ImageExists(string name)
        {
            // The logo is tested directly because GetImage returns the placeholder instead of null
            // when there is no logo.
            if (string.Equals(name, "Client.Logo", StringComparison.OrdinalIgnoreCase))
            {
                return quote.Client.LogoData != null;
            }
            else
            {
                using (var imageStream = GetImage(name))
                {
                    return imageStream != null;
                }
            }
        }

        /// <summary>
        /// Returns (0, 0) when nothing matches; for "Client.Logo" with no logo, it returns the
        /// placeholder's size.
        /// </summary>
        public System.Drawing.Size GetImageDimensions(string name)
        {
            using (var imageStream = GetImage(name))
            {
                if (imageStream == null)
                    return new System.Drawing.Size(0, 0);
                using (var img = Image.FromStream(imageStream, false, false))
                {
                    return img.Size;
                }
            }
        }

        /// <summary>
        /// Depth-first search through Children. A matching child with no data returns null from
        /// that level only, so the caller goes on to the remaining siblings.
        /// </summary>
        private Stream GetChildProductImage(string name, qtProduct parent)
        {
            foreach(qtProduct child in parent.Children)
            {
                if (child.ImageID == name)
                {
                    if (child.ProductImageData == null)
                        return null;
                    return new MemoryStream(child.ProductImageData);
                }
                var nestedImage = GetChildProductImage(name, child);
                if (nestedImage != null)
                    return nestedImage;
            }
            return null;
        }
    }
}
