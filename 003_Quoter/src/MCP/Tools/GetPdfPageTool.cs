/*
 * Serves an MCP tool that regenerates the quote PDF from a template on every call, stores it as
 * the session's current document, and renders selected pages to PNG files. Execute checks the page
 * request and the output folder, prepares a generator context and writes the PDF into a memory
 * stream. It counts the pages with the Telerik importer, then hands the same stream to
 * RasterisePagesToFilesAsync, which copies it to a temporary file for Windows.Data.Pdf. The stream
 * is rewound to position zero after each reader, because several consumers read it in turn.
 * Failures come back as text blocks starting with "ERROR: " rather than as thrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;
using QuoteTemplateGenerator.Exceptions;
using Telerik.Documents.Fixed.FormatProviders.Pdf;

namespace Quoter.MCP.Tools;

/// <summary>
/// Rasterises single or multiple generated PDF pages as PNG images for visual inspection.
///
/// Workflow:
///   1. Run the full XSLT→PDF generation pipeline (same as generatedoc).
///   2. Store the PDF in McpSessionState.
///   3. Use Windows.Data.Pdf to rasterise the requested pages to PNG files.
///   4. Each PNG is registered via McpRenderedPageRegistry and returned with an MCP ResourceUri.
///
/// The template and quote are always rendered fresh on each call, so the image reflects
/// the exact state of what "generatedoc" would produce at this moment.
/// </summary>
[McpServerToolType]
public class GetPdfPageTool
{
    /// <summary>
    /// Every parameter is optional, so callers pass either a single pageNumber or a pages array;
    /// the default pageNumber of 0 counts as no request.
    /// </summary>
    [McpServerTool(Name = "getpdfpage"), Description(
        "Renders one or more pages of the generated PDF as PNG images for visual inspection. " +
        "Runs the full XSLT→PDF pipeline first (like generatedoc), then rasterises the requested pages.\r\n" +
        "Returns a JSON object with success status, pageCount, and an array of created image file entries (each with ResourceUri and LocalFilePath).")]
    public async Task<ContentBlock> Execute(
        [Description("The 1-based page number to render. Used when rendering a single page. Ignored if 'pages' is provided.")]
        int pageNumber = 0,
        [Description("An array of 1-based page numbers to render. If omitted, falls back to 'pageNumber'.")]
        int[]? pages = null,
        [Description("Absolute path to an output folder for the rendered PNG files. If omitted, uses the system temp directory.")]
        string? outputFolder = null,
        [Description("Absolute path to the XSLT template file. If omitted, uses the currently selected template in the CQ app.")]
        string? templatePath = null)
    {
        // Both catch blocks below turn exceptions from the whole pipeline, including page
        // rendering, into error text instead of letting the tool call throw.
        try
        {
            // ── 1. Resolve requested pages ─────────────────────────────────────
            int[]? requestedPages = ResolveRequestedPages(pages, pageNumber);
            
            if (requestedPages == null || requestedPages.Length == 0)
                return ErrorText("No pages specified. Provide either 'pageNumber' or 'pages'.");

            // This check runs after resolving, so a zero or negative entry in 'pages' is rejected
            // here; for example, pages [2, 0] fails even though 2 is valid.
            if (requestedPages.Any(p => p < 1))
                return ErrorText("All page numbers must be 1 or greater.");

            string? resolvedOutputFolder = ResolveOutputFolder(outputFolder);
            // Null means the folder did not exist and creating it failed; a blank argument never
            // reaches this branch because it resolves to the temp directory.
            if (resolvedOutputFolder == null)
                return ErrorText($"Output folder could not be created: {outputFolder}");

            // ── 2. Prepare context ────────────────────────────────────────────
            QuoteGeneratorContext? ctx = await QuoteGeneratorContext.PrepareAsync(templatePath);

            try
            {
                // The message depends on whether a template path was given: with no path the cause
                // reported is no open quote, and with a path it is a missing template file.
                if (ctx == null)
                    return ErrorText(string.IsNullOrEmpty(templatePath)
                        ? "No active quote open. Open a quote in SytaBex first."
                        : $"Template file not found: {templatePath}");

                // ── 3. Generate PDF ───────────────────────────────────────────
                var pdfOutputStream = new MemoryStream();
                // A false result means generation failed without throwing; a
                // QuoteFileGenerationException is handled by the first catch instead.
                bool success = await ctx.Generator.GenerateQuoteUsingFile(
                    ctx.QuoteXml,
                    ctx.TemplatePath,
                    pdfOutputStream);

                if (!success)
                    return ErrorText("PDF generation returned false — check template for errors.");

                // Rewinds after writing so that CountPagesAsync imports from the first byte.
                pdfOutputStream.Seek(0, SeekOrigin.Begin);

                // ── 4. Count pages ────────────────────────────────────────────
                int pageCount = await CountPagesAsync(pdfOutputStream);

                // ── 5. Store in session ───────────────────────────────────────
                McpSessionState.CurrentPdfStream = pdfOutputStream;
                // The session keeps the same stream that is then passed to the rasteriser, so the
                // stream is not disposed in this method.
                McpSessionState.CurrentPageCount = pageCount;

                // Validate page ranges
                if (pageCount > 0)
                {
                    // This check runs only when counting succeeded. A count of 0 means the import
                    // failed, and pages that are out of range are then reported one by one by the
                    // rasteriser. For example, pageCount 3 with pages [2, 5] returns an error
                    // naming 5.
                    int[] outOfRange = requestedPages.Where(p => p > pageCount).ToArray();
                    if (outOfRange.Length > 0)
                        return ErrorText($"Page(s) {string.Join(", ", outOfRange)} out of range. Document has {pageCount} page(s).");
                }

                // ── 6. Render pages to PNG files ──────────────────────────────
                var results = await RasterisePagesToFilesAsync(pdfOutputStream, requestedPages, resolvedOutputFolder!);

                // Each entry in rendered is either page, resourceUri and localFilePath, or page
                // and error, and it is serialised under those property names.
                var response = new { success = true, pageCount, rendered = results };
                return new TextContentBlock { Text = System.Text.Json.JsonSerializer.Serialize(response) };
            }
            finally
            {
                // Disposing in finally releases the context on every early return and on every
                // exception inside this block.
                if (ctx != null)
                    await ctx.DisposeAsync();
            }
        }
        catch (QuoteFileGenerationException ex)
        {
            // The compiler and template details are each appended on their own line, and only when
            // present.
            return ErrorText(
                $"Generation error: {ex.Message}" +
                (ex.CompilerMessage != null ? $"\nCompiler: {ex.CompilerMessage}" : "") +
                (ex.TemplateCustomErrors != null ? $"\nTemplate: {ex.TemplateCustomErrors}" : ""));
        }
        catch (Exception ex)
        {
            return ErrorText($"Failed to render page: {ex.Message}");
        }
    }

    /// <summary>
    /// A non-empty pages array takes precedence over pageNumber. For example, pages [3] with
    /// pageNumber 5 gives [3], while pages null with pageNumber 0 gives null, which Execute reports
    /// as no pages specified.
    /// </summary>
    private static int[]? ResolveRequestedPages(int[]? pages, int pageNumber)
    {
        if (pages != null && pages.Length > 0)
            return pages;
            
        if (pageNumber >= 1)
            return new[] { pageNumber };
            
        return null;
    }

    /// <summary>
    /// A blank argument falls back to the system temp path, and a missing folder is created. Any
    /// exception from the existence check or the creation gives null.
    /// </summary>
    private static string? ResolveOutputFolder(string? outputFolder)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(outputFolder))
                return Path.GetTempPath();
                
            if (!Directory.Exists(outputFolder))
                Directory.CreateDirectory(outputFolder);
                
            return outputFolder;
        }
        catch
        {
            return null;
        }
    }

    private static async Task<int> CountPagesAsync(MemoryStream pdfStream)
    {
        try
        {
            // Imports the PDF with Telerik's PdfFormatProvider on the UI dispatcher, with a
            // 10-second import timeout, then rewinds the stream for the next reader. Any failure
            // yields 0, which Execute treats as an unknown page count.
            return await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var provider = new PdfFormatProvider();
                var doc = provider.Import(pdfStream, TimeSpan.FromSeconds(10));
                pdfStream.Seek(0, SeekOrigin.Begin);
                return doc.Pages.Count;
            });
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Renders all pages requested to PNG files using Windows.Data.Pdf PdfDocument.
    /// Writes the PDF stream to a single shared temporary file, loads it once,
    /// then iterates rendering requested pages to individual images.
    /// </summary>
    internal static async Task<List<object>> RasterisePagesToFilesAsync(MemoryStream pdfStream, int[] pageNumbers, string outputFolder)
    {
        // Write PDF to a temp file
        string tempPdfPath = Path.Combine(Path.GetTempPath(), $"cq_mcp_{Guid.NewGuid():N}.pdf");
        var results = new List<object>();

        try
        {
            // 1. Write stream to temp file
            pdfStream.Seek(0, SeekOrigin.Begin);
            // Windows.Data.Pdf loads from a StorageFile, so the PDF is first written to a temp
            // file with a GUID in its name.
            await using (var fs = File.Create(tempPdfPath))
            {
                await pdfStream.CopyToAsync(fs);
            }
            // Rewinds again so that the preview copy below reads the whole document.
            pdfStream.Seek(0, SeekOrigin.Begin);
            
            // Refresh viewer so it tracks new byte array cleanly
            try
            {
                // If the live preview window exists, it receives a separate copy of the PDF so
                // that it does not share a position with the session stream. Any exception here is
                // swallowed, so a preview failure does not stop rendering.
                MainWindow.DesignerLivePDFViewWindow?.Dispatcher.Invoke(() =>
                {
                    var newStream = new MemoryStream();
                    pdfStream.CopyTo(newStream);
                    newStream.Seek(0, SeekOrigin.Begin);
                    pdfStream.Seek(0, SeekOrigin.Begin);

                    var viewer = MainWindow.DesignerLivePDFViewWindow;
                    if (viewer?.Model != null)
                    {
                        viewer.Model.PDFSource = null;
                        viewer.Model.PDFSource = newStream;
                    }
                });
            }
            catch { }

            // 2. Load it with Windows.Data.Pdf
            var storageFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(tempPdfPath);
            var pdfDocument = await Windows.Data.Pdf.PdfDocument.LoadFromFileAsync(storageFile);

            // 3. Render each requested page
            foreach (int pageNum in pageNumbers)
            {
                // A page beyond the loaded document's count adds an error entry and rendering
                // continues with the remaining pages, so the results can mix images and errors.
                if (pageNum > pdfDocument.PageCount)
                {
                    results.Add(new { page = pageNum, error = $"Page {pageNum} out of range ({pdfDocument.PageCount} pages)." });
                    continue;
                }

                // The GUID in the file name keeps repeated renders of the same page from
                // overwriting each other.
                string imagePath = Path.Combine(outputFolder, $"cq_mcp_page_{pageNum}_{Guid.NewGuid():N}.png");

                // PdfPage is 0-indexed
                var page = pdfDocument.GetPage((uint)(pageNum - 1));
                
                try
                {
                    // Only the width is fixed here; RenderToStreamAsync encodes as PNG by default.
                    var renderOptions = new Windows.Data.Pdf.PdfPageRenderOptions
                    {
                        DestinationWidth = 1200
                    };

                    using var memStream = new Windows.Storage.Streams.InMemoryRandomAccessStream();
                    await page.RenderToStreamAsync(memStream, renderOptions);

                    // Seek to start and copy to disk
                    memStream.Seek(0);
                    // Rendering leaves the stream at its end, which is why it was rewound before
                    // being wrapped as a .NET stream for copying.
                    using var stream = memStream.AsStreamForRead();
                    await using (var fileStream = File.Create(imagePath))
                    {
                        await stream.CopyToAsync(fileStream);
                    }

                    // The identifier returned by Register is handed back as resourceUri. The PNG
                    // stays on disk after this method returns, unlike the temp PDF.
                    string registryId = McpRenderedPageRegistry.Register(imagePath);
                    
                    results.Add(new 
                    { 
                        page = pageNum, 
                        resourceUri = registryId, 
                        localFilePath = imagePath 
                    });
                }
                finally
                {
                    // The page is disposed even when rendering or writing throws. Such an
                    // exception is not caught per page, so it ends the whole call in Execute's
                    // general catch.
                    page.Dispose();
                }
            }

            return results;
        }
        finally
        {
            // Clean up temp PDF
            try { if (File.Exists(tempPdfPath)) File.Delete(tempPdfPath); } catch { }
        }
    }

    /// <summary>
    /// Every failure message is prefixed with "ERROR: ", which is the marker clients see for
    /// errors.
    /// </summary>
    private static TextContentBlock ErrorText(string message) =>
        new TextContentBlock { Text = $"ERROR: {message}" };
}
