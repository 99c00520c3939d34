/*
 * Exception with an optional inner exception, plus two settable text properties for extra error
 * detail.
 */
using System;

namespace QuoteTemplateGenerator.Exceptions
{
    public class QuoteFileGenerationException : Exception
    {
        public QuoteFileGenerationException(string message, Exception inner = null) : base(message, inner){}
        public string CompilerMessage { get; set; }
        public string TemplateCustomErrors { get; set; }
    }
}
