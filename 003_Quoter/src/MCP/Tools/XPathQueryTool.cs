/*
 * Serves the "xpathquery" MCP tool: the active quote is serialized to XML on the WPF dispatcher,
 * cleaned, parsed with Saxon, and the caller's XPath 3.1 expression is evaluated with the document
 * node as context. Every outcome, errors included, is returned as a JSON string carrying a success
 * flag rather than thrown. EvaluateXPath takes XML text directly and does not touch the UI, so it
 * works apart from an open quote. SerializeResult picks one of three JSON shapes depending on
 * whether the result is all nodes, a single non-node item, or a mixed sequence.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using ModelContextProtocol.Server;
using Quoter.Extensions;
using Saxon.Api;

namespace Quoter.MCP.Tools
{
    /// <summary>
    /// MCP tool that evaluates XPath 3.1 expressions against the currently active quote,
    /// returning the results so a client can assess XSLT script correctness without running a full render.
    /// </summary>
    [McpServerToolType]
    public class XPathQueryTool
    {
        [McpServerTool(Name = "xpathquery")]
        [Description("Evaluates an XPath 3.1 expression against the currently active quote XML and returns the results. " +
                     "Use this to test and verify XPath expressions during XSLT template development.")]
        public async Task<string> Execute(
            [Description("The XPath expression to evaluate against the quote XML.")] string xpath)
        {
            if (string.IsNullOrWhiteSpace(xpath))
                return JsonError("xpath parameter is required.");

            try
            {
                // Only reading and serializing the quote runs on the dispatcher; parsing and
                // evaluation run wherever the await resumes.
                string quoteXml = await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => 
                {
                    qtQuote quote = Global.DocManager?.ActiveQuote;
                    return quote?.OutputToXMLString();
                });

                // Null here covers both a missing document manager and no active quote.
                if (string.IsNullOrEmpty(quoteXml))
                    return JsonError("No active quote open. Open a quote in SytaBex first.");

                // Strips characters XML does not allow so the parser does not reject the text.
                quoteXml = quoteXml.RemoveInvalidXmlChars();
                // The UTF-8 preamble decoded to a string is the single character U+FEFF; a leading
                // one is removed before parsing.
                string _byteOrderMarkUtf8 = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
                if (quoteXml.StartsWith(_byteOrderMarkUtf8))
                {
                    quoteXml = quoteXml.Remove(0, _byteOrderMarkUtf8.Length);
                    if (!quoteXml.StartsWith("<"))
                        quoteXml = quoteXml.Insert(0, "<");
                }

                return EvaluateXPath(quoteXml, xpath);
            }
            catch (System.Xml.XmlException ex)
            {
                return JsonError($"Failed to parse quote XML: {ex.Message}");
            }
            catch (Exception ex)
            {
                return JsonError($"XPath evaluation failed: {ex.Message}");
            }
        }

        internal static string EvaluateXPath(string quoteXml, string xpath)
        {
            // A fresh Processor per call, so nothing is shared between evaluations.
            var processor = new Processor();

            // DTDs are not processed and no resolver is set, so a quote containing a DOCTYPE fails
            // with XmlException instead of loading external content.
            var readerSettings = new System.Xml.XmlReaderSettings
            {
                DtdProcessing = System.Xml.DtdProcessing.Prohibit,
                XmlResolver = null
            };

            XdmNode xmlNode;
            using (var stringReader = new StringReader(quoteXml))
            using (var xmlReader = System.Xml.XmlReader.Create(stringReader, readerSettings))
            {
                xmlNode = processor.NewDocumentBuilder().Build(xmlReader);
            }

            var xpathProcessor = processor.NewXPathCompiler();
            xpathProcessor.XPathLanguageVersion = "3.1";

            XPathExecutable expression;
            try
            {
                // Syntax and static errors are reported as an invalid expression, separately from
                // runtime errors below.
                expression = xpathProcessor.Compile(xpath);
            }
            catch (StaticError ex)
            {
                return JsonError($"Invalid XPath expression: {ex.Message}");
            }

            try
            {
                XPathSelector selector = expression.Load();
                // With the document node as context, both "/Quote" and relative paths such as
                // "Quote/Item" start from the root.
                selector.ContextItem = xmlNode;
                XdmValue result = selector.Evaluate();

                return SerializeResult(result);
            }
            catch (DynamicError ex)
            {
                return JsonError($"XPath evaluation failed: {ex.Message}");
            }
        }

        private static string SerializeResult(XdmValue value)
        {
            var items = new List<XdmItem>();
            foreach (var item in value)
                items.Add(item);

            // Check if all items are nodes (node-set)
            bool allNodes = true;
            foreach (var item in items)
            {
                if (item is not XdmNode)
                { allNodes = false; break; }
            }

            // An empty result also passes the all-nodes test, so it comes back as a nodeset with
            // count 0 and an empty list.
            if (allNodes)
            {
                var nodeResults = new List<string>(items.Count);
                foreach (XdmNode node in items)
                    nodeResults.Add(node.OuterXml);
                return System.Text.Json.JsonSerializer.Serialize(new
                {
                    success = true,
                    resultType = "nodeset",
                    count = nodeResults.Count,
                    nodes = nodeResults
                });
            }
            else if (items.Count == 1)
            {
                XdmItem item = items[0];
                // resultType is the lowercased .NET type name of the underlying value, and result
                // is its XPath string value.
                if (item is XdmAtomicValue atomic)
                {
                    var rawValue = atomic.Value;
                    string typeName = rawValue?.GetType().Name?.ToLowerInvariant() ?? "null";
                    return System.Text.Json.JsonSerializer.Serialize(new
                    {
                        success = true,
                        resultType = typeName,
                        result = atomic.GetStringValue()
                    });
                }
                // Maps, arrays and functions reach here and are labelled by GetItemType and
                // rendered with ToString.
                return System.Text.Json.JsonSerializer.Serialize(new
                {
                    success = true,
                    resultType = GetItemType(item),
                    result = item.ToString()
                });
            }
            else
            {
                // Mixed sequence — return count + items
                var seqItems = new List<string>(items.Count);
                // In a mixed sequence nodes are serialized as XML and other items via ToString,
                // both under the "nodes" key.
                foreach (XdmItem item in items)
                    seqItems.Add(item is XdmNode node ? node.OuterXml : item.ToString());
                return System.Text.Json.JsonSerializer.Serialize(new
                {
                    success = true,
                    resultType = "sequence",
                    count = seqItems.Count,
                    nodes = seqItems
                });
            }
        }

        /// <summary>
        /// Item kinds not listed fall back to their lowercased class name.
        /// </summary>
        private static string GetItemType(XdmItem item)
        {
            if (item is XdmMap) return "map";
            if (item is XdmArray) return "array";
            if (item is XdmFunctionItem) return "function";
            return item.GetType().Name.ToLowerInvariant();
        }

        /// <summary>
        /// Produces {"success":false,"error":"..."}, the same shape every failure path returns.
        /// </summary>
        private static string JsonError(string message)
        {
            return System.Text.Json.JsonSerializer.Serialize(new
            {
                success = false,
                error = message
            });
        }
    }
}
