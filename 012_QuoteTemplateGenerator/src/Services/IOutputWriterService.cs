/*
 * Declares writing either one line or a StringBuilder's contents.
 */
using System.Text;

namespace QuoteTemplateGenerator.Services
{
    public interface IOutputWriterService
    {
        void WriteLine(string line);
        void Write(StringBuilder stringBuilder);
    }
}
