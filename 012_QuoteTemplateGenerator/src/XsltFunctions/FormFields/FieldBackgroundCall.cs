/*
 * Parses the colour argument with Color.Parse and stores it as an RgbColor in the shared settings.
 * Any exception from reading or parsing is caught and ignored, which leaves the previous
 * background colour in place. The call always returns an empty sequence.
 */
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using Siberix.Graphics;
using System;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class FieldBackgroundCall : ExtensionFunctionCall
    {
        private PDFFormFieldSettings _settings;
        public FieldBackgroundCall( PDFFormFieldSettings settings)
        {
            _settings = settings;
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            try
            {
                var colourLiteral = arguments[0].GetFirstAtomicParamValue<string>();

                var color = Color.Parse(colourLiteral);
                // The components are passed in alpha, red, green, blue order, so a parsed alpha
                // carries over to the widget colour.
                _settings.WidgetBackgroundColour = new RgbColor(color.A, color.R, color.G, color.B);


            }
            catch (Exception e)
            {

            }
            return EmptyEnumerator.INSTANCE;
        }
    }
}
