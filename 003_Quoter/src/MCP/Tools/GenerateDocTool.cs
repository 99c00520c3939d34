/*
 * Generates a PDF for the active quote from an XSLT template on disk, records its page count, and
 * returns a JSON summary. QuoteGeneratorContext.PrepareAsync gathers the quote XML, template path
 * and generator. A null context produces an error, and the message depends on whether a path was
 * passed. On success the PDF stream and page count go into static McpSessionState for later tools.
 * If the live PDF viewer window is open, it gets its own copy of the PDF.
 */
using System.ComponentModel;
using System.Text.Json;
using ModelContextProtocol.Server;
using QuoteTemplateGenerator.Exceptions;

namespace Quoter.MCP.Tools
{
    [McpServerToolType]
    public class GenerateDocTool
    {
        [McpServerTool(Name = "generatedoc"), Description("Runs the full XSLT→Siberix→PDF pipeline using a template file on disk against the active quote. Returns JSON with success status, page count, and any errors. After calling this, use getpdfpage to visually inspect the rendered output.")]
        public async Task<string> Execute(
        [Description("Absolute path to the XSLT template file. If omitted, uses the currently selected template in the CQ app.")] string templatePath = null)
        {
            // `await using` disposes the context on every exit path, including the early error
            // return below.
            await using var ctx = await QuoteGeneratorContext.PrepareAsync(templatePath);
            if (ctx == null)
                return QuoteGeneratorContext.JsonError(!string.IsNullOrEmpty(templatePath)
                    ? $"Template file not found: {templatePath}"
                    : "No active quote open. Open a quote in SytaBex first.");

            try
            {
                // This stream is not disposed here because, on success, it outlives this call
                // through McpSessionState.
                var outputStream = new MemoryStream();
                bool success = await ctx.Generator.GenerateQuoteUsingFile(ctx.QuoteXml, ctx.TemplatePath, outputStream);
                if (success)
                {
                    // Generation leaves the position at the end of the stream, so it is rewound
                    // before the PDF import reads it.
                    outputStream.Seek(0, SeekOrigin.Begin);
                    int pageCount = 0;
                    try
                    {
                        // The import runs on the UI dispatcher with a 10-second timeout. Any
                        // failure is swallowed and leaves pageCount at 0, so an unparsable PDF
                        // still reports success with zero pages.
                        pageCount = await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            var format = new Telerik.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
                            var doc = format.Import(outputStream, TimeSpan.FromSeconds(10));
                            // Rewinds again so the next reader of the shared stream starts at byte
                            // 0.
                            outputStream.Seek(0, SeekOrigin.Begin);
                            return doc.Pages.Count;
                        });
                    }
                    catch { }

                    // The stream and its count are replaced together, so session state always
                    // describes the same PDF.
                    McpSessionState.CurrentPdfStream = outputStream;
                    McpSessionState.CurrentPageCount = pageCount;

                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var pdfViewWindow = MainWindow.DesignerLivePDFViewWindow;
                        if (pdfViewWindow?.Model != null)
                        {
                            outputStream.Seek(0, SeekOrigin.Begin);
                            // The viewer gets a separate copy, so its reads do not move the
                            // position of the shared stream.
                            var watchCopy = new MemoryStream();
                            outputStream.CopyTo(watchCopy);
                            watchCopy.Seek(0, SeekOrigin.Begin);
                            // CopyTo leaves the shared stream at its end, so it is rewound once
                            // more before being left in session state.
                            outputStream.Seek(0, SeekOrigin.Begin);
                            pdfViewWindow.Model.PDFSource = null;
                            pdfViewWindow.Model.PDFSource = watchCopy;
                        }
                    });

                    // formFields is null when the generator exposes no PDFFields list.
                    return JsonSerializer.Serialize(new
                    {
                        success = true,
                        pageCount,
                        formFields = ctx.Generator.PDFFields?.Select(f => f.Name).ToList(),
                        message = "PDF generated successfully"
                    });
                }
                // Reached when the generator reports failure without throwing.
                return QuoteGeneratorContext.JsonError("Generation returned false — check template for errors.");
            }
            catch (QuoteFileGenerationException ex)
            {
                // Generator-specific exceptions get their own JSON shape; everything else falls
                // through to the generic message below.
                return QuoteGeneratorContext.JsonGenerationError(ex);
            }
            catch (Exception ex)
            {
                return QuoteGeneratorContext.JsonError($"Generation failed: {ex.Message}");
            }
        }
    }
}
