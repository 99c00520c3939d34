using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions
{
    /// <summary>
    /// Context object that holds services needed for image extension function calls.
    /// This context is passed to ImageExtensionFunctionCall instances.
    /// </summary>
    public class ImageFunctionContext
    {
        public IImageService ImageService { get; }

        /// <summary>
        /// Throws on null so that image function calls can use ImageService directly.
        /// </summary>
        public ImageFunctionContext(IImageService imageService)
        {
            ImageService = imageService ?? throw new ArgumentNullException(nameof(imageService));
        }
    }
}
