/*
 * StringWriter that ends each string passed to Write or WriteAsync with Environment.NewLine,
 * appending it only when missing.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace QuoteTemplateGenerator.Utilities
{
    public class NewLineStringWriter : StringWriter
    {
        public NewLineStringWriter() : base()
        { }

        public override void Write(string? value)
        {
            // An empty string also gets a lone newline, while null passes through unchanged.
            if(value != null && !value.EndsWith(Environment.NewLine))
            {
                value += Environment.NewLine;
            }

            base.Write(value);
        }

        public override Task WriteAsync(string? value)
        {
            if (value != null && !value.EndsWith(Environment.NewLine))
            {
                value += Environment.NewLine;
            }

            return base.WriteAsync(value);
        }
    }
}
