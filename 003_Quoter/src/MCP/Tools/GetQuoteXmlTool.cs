using ModelContextProtocol.Server;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Quoter.MCP.Tools
{
    /// <summary>
    /// Returns the serialised XML of the currently active quote – the same data
    /// that SytaBex feeds to its own XSLT pipeline.
    /// </summary>
    [McpServerToolType]
    public class GetQuoteXmlTool
    {
        /// <summary>Full XML representation of the current quote.</summary>
        [McpServerTool(Name = "getquotexml"), Description("Returns the serialised XML of the currently active quote in the SytaBex application. This is the data that XSLT templates transform into Siberix Report Writer XML.")]
        public async Task<string> Execute(
            [Description("If true, returns a condensed version (1 option, 2 products max) to save tokens.")]
            bool summary = false)
        {
            // The active quote is read on the UI dispatcher because it is owned by the WPF thread.
            string? xml = await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                qtQuote? quote = Global.DocManager?.ActiveQuote;
                return quote?.OutputToXMLString();
            });

            // A null quote and an empty serialisation give the same error.
            if (string.IsNullOrEmpty(xml))
                return "ERROR: No active quote. Open a quote in SytaBex first.";

            if (summary)
            {
                xml = SummariseQuoteXml(xml);
            }

            return xml;
        }

        /// <summary>
        /// Limits apply to every QuoteOption in the document, however deeply nested, but only to
        /// products directly under Products/Product of the first one.
        /// </summary>
        private string SummariseQuoteXml(string fullXml)
        {
            try
            {
                // Simple Linq to XML summarization
                var doc = System.Xml.Linq.XDocument.Parse(fullXml);
                
                // Keep only the first option
                var options = doc.Descendants("QuoteOption").ToList();
                // The list is taken before removal so the live Descendants query is not changed
                // while it is being read.
                foreach (var extraOption in options.Skip(1))
                {
                    extraOption.Remove();
                }

                // Queried again after removal; this is the same element as options[0].
                var firstOption = doc.Descendants("QuoteOption").FirstOrDefault();
                if (firstOption != null)
                {
                    // Keep only first 2 products
                    var products = firstOption.Element("Products")?.Elements("Product").ToList();
                    if (products != null)
                    {
                        // With 0–2 products nothing is removed; with 5, products 3 to 5 go.
                        foreach (var extraProduct in products.Skip(2))
                        {
                            extraProduct.Remove();
                        }
                    }
                }

                // XDocument.ToString leaves out the XML declaration and re-indents, so the summary
                // text is not a byte-wise subset of the input.
                return doc.ToString();
            }
            catch
            {
                // Fallback to full XML if parsing/removal fails
                return fullXml;
            }
        }
    }
}
