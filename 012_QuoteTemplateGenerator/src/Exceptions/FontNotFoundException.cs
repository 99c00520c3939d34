/*
 * Exception for a font that cannot be supplied, optionally recording the font's name alongside the
 * message and inner exception.
 */
using System;

namespace QuoteTemplateGenerator.Exceptions
{
    public class FontNotFoundException : Exception
    {
        /// <summary>
        /// Stays null unless a constructor taking fontName was used.
        /// </summary>
        public string FontName { get; private set; }

        public FontNotFoundException(string message) : base(message) { }
        public FontNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        public FontNotFoundException(string message, string fontName) : base (message)
        {
            FontName = fontName;
        }
        public FontNotFoundException(string message, string fontName, Exception innerException) : base(message, innerException)
        {
            FontName = fontName;
        }
    }
}
