/*
 * Exception type with a single message-only constructor.
 */
using System;

namespace QuoteTemplateGenerator.Exceptions
{
    public class QuoteXmlException : Exception
    {
        public QuoteXmlException(string message) : base(message)
        {
        }
    }
}
