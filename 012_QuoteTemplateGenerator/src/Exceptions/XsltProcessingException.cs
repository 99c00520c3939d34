/*
 * Exception type built from a message alone, or from a message and an inner exception.
 */
using System;

namespace QuoteTemplateGenerator.Exceptions
{
    public class XsltProcessingException : Exception
    {
        public XsltProcessingException(string message) : base(message)
        {
        }

        public XsltProcessingException(string message, Exception ex) : base(message, ex)
        {

        }
    }
}
