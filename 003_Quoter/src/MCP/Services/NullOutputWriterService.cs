using System.Text;
using QuoteTemplateGenerator.Services;

namespace Quoter.MCP.Services
{
    /// <summary>
    /// No-op output writer service for MCP use — no auto-open, no output writing.
    /// </summary>
    class NullOutputWriterService : IOutputWriterService
    {
        /// <summary>
        /// Every write is discarded on purpose, so template generation run through MCP produces no
        /// side output.
        /// </summary>
        public void Write(StringBuilder stringBuilder) { }
        public void WriteLine(string line) { }
    }
}
