using System.Drawing;
using System.IO;

namespace QuoteTemplateGenerator.Services
{
    /// <summary>
    /// Images from the server file store or local published files, outside template packages.
    /// </summary>
    public interface IImageService
    {
        /// <summary>
        /// Does an image exist
        /// </summary>
        /// <param name="name">Member of the server file store or located inside a resource</param>
        /// <returns>true if image exists, else false</returns>
        bool ImageExists(string name);

        /// <summary>
        /// Gets an image from a local file or from the server file store
        /// </summary>
        /// <param name="name">Member of the server file store or a locally published file</param>
        /// <returns>Stream contain the image</returns>
        Stream GetImage(string name);

        /// <summary>
        /// Gets the client logo
        /// </summary>
        /// <returns>Graphic of the client logo</returns>
        Stream GetClientLogoImage();

        /// <summary>
        /// Gets the blank image.
        /// </summary>
        /// <returns>The stream of bytes from the blank image.</returns>
        Stream GetBlankImage();

        /// <summary>
        /// Gets the graphic dimensions of an image
        /// </summary>
        /// <param name="name">Member of the server file store or a local published file</param>
        /// <returns>Size structure published file</returns>
        Size GetImageDimensions(string name);
    }
}
