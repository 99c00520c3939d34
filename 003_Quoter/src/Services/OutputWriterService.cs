/*
 * Forwards template output to the debug window when one is open; otherwise the text is discarded.
 */
using System.Text;
using QuoteTemplateGenerator.Services;

namespace Quoter.Services
{
    public class OutputWriterService : IOutputWriterService
    {
        public void Write(StringBuilder stringBuilder)
        {
            MainWindow.TemplateDebugWindow?.AddContent(stringBuilder);
        }

        public void WriteLine(string line)
        {
            MainWindow.TemplateDebugWindow?.AddContent(line);
        }
    }
}
