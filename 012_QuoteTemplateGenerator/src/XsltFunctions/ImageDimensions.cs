/*
 * Defines cq:image-dimensions, which takes one image id and returns the width and height from the
 * image service as a two-item integer sequence. The definition creates a new call object for each
 * call site, holding the same image service. A missing image or any other failure becomes an
 * XsltProcessingException that names the function, which stops the transform.
 */
using QuoteTemplateGenerator.Exceptions;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.XsltFunctions
{
    public class ImageDimensionsCall : ExtensionFunctionCall
    {
        private IImageService _imageService;

        public ImageDimensionsCall(IImageService imageService)
        {
            _imageService = imageService;
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            if (arguments.Length == 0)
                return EmptyEnumerator.INSTANCE;

            try
            {
                var id = arguments[0].GetFirstAtomicParamValue<string>();

                // Checked first so that an unknown id fails with a message that names the id.
                if (!_imageService.ImageExists(id))
                    throw new Exception($"No image found with ID {id}");

                var size = _imageService.GetImageDimensions(id);

                // Both values become long, so the items are xs:integer, as ResultType declares.
                var widthItem = new XdmAtomicValue((long)size.Width);
                var heightItem = new XdmAtomicValue((long)size.Height);

                // Width comes first, so in a template [1] selects the width and [2] the height.
                IXdmEnumerator result = (IXdmEnumerator)new XdmValue(new XdmAtomicValue[] { widthItem, heightItem }).GetEnumerator();
                return result;
            }
            catch (Exception ex)
            {
                // Also wraps the exception thrown above for a missing image.
                throw new XsltProcessingException("Exception during call to cq:image-dimensions: " + ex.Message, ex);
            }
        }
    }

    public class ImageDimensions : ExtensionFunctionDefinition
    {
        private IImageService _imageService;

        public ImageDimensions(IImageService imageService)
        {
            _imageService = imageService;
        }

        public override XdmSequenceType[] ArgumentTypes => new XdmSequenceType[] {
            new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')};

        public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "image-dimensions");

        public override int MaximumNumberOfArguments => 1;

        public override int MinimumNumberOfArguments => 1;

        public override ExtensionFunctionCall MakeFunctionCall()
        {
            return new ImageDimensionsCall(_imageService);
        }

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_INTEGER), '*');
        }
    }

}
