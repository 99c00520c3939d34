/*
 * Renders chosen pages of a PDF on disk to PNG files with the Windows PDF API and reports each
 * file's path. Execute validates the path, extension and output folder, loads the document once,
 * picks the pages, then renders each page into memory and copies it to a uniquely named file. A
 * failure on one page is recorded in that page's entry and the loop moves on; failures before the
 * loop return a single 'ERROR:' text block.
 */
using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Storage;
using Windows.Storage.Streams;
using Stream = System.IO.Stream;

namespace Quoter.MCP.Tools;

[McpServerToolType]
public class RenderDocumentPagesTool
{
    [McpServerTool(Name = "renderdocumentpages")]
    [System.ComponentModel.Description("Renders pages from an existing PDF file to PNG images. Useful for converting a source/reference document into images for visual inspection by the AI agent.")]
    public async Task<ContentBlock> Execute(
        [System.ComponentModel.Description("Absolute path to the PDF file to render.")] string documentPath,
        [System.ComponentModel.Description("An array of 1-based page numbers to render. If omitted, all pages are rendered.")] int[] pages = null,
        [System.ComponentModel.Description("Absolute path to the output directory for the PNG files. If omitted, uses the system temp directory.")] string outputDirectory = null)
    {
        if (string.IsNullOrWhiteSpace(documentPath))
            return ErrorText("documentPath is required.");

        if (!File.Exists(documentPath))
            return ErrorText($"File not found: {documentPath}");

        // The extension check ignores case, so 'Report.PDF' passes.
        var ext = Path.GetExtension(documentPath)?.ToLowerInvariant();
        if (ext != ".pdf")
            return ErrorText($"Unsupported file type '{ext}'. Only PDF files are currently supported.");

        string outDir;
        try
        {
            // The output folder defaults to the system temp directory and is created when absent;
            // a creation error stops the tool.
            outDir = string.IsNullOrWhiteSpace(outputDirectory) ? Path.GetTempPath() : outputDirectory;
            if (!Directory.Exists(outDir))
                Directory.CreateDirectory(outDir);
        }
        catch (Exception ex)
        {
            return ErrorText($"Could not create output directory: {ex.Message}");
        }

        try
        {
            var file = await StorageFile.GetFileFromPathAsync(documentPath);
            var pdfDocument = await PdfDocument.LoadFromFileAsync(file);
            var totalPages = pdfDocument.PageCount;

            // Determine which pages to render.
            int[] pageList;
            if (pages != null && pages.Length > 0)
            {
                // Values below 1 are rejected first, so the uint cast in the range check never
                // sees a negative number. Example: with 3 pages, [2, 5] fails naming page 5.
                if (pages.Any(p => p < 1))
                    return ErrorText("All page numbers must be 1 or greater.");

                var invalid = pages.Where(p => (uint)p > totalPages).ToArray();
                if (invalid.Length > 0)
                    return ErrorText($"Page(s) {string.Join(", ", invalid)} out of range. Document has {totalPages} page(s).");

                // Requested pages keep their order and any duplicates; each copy gets its own
                // file.
                pageList = pages;
            }
            else
            {
                // With no pages given, every page from 1 to the page count is rendered.
                pageList = Enumerable.Range(1, (int)totalPages).ToArray();
            }

            var docBaseName = Path.GetFileNameWithoutExtension(documentPath);
            var imageUris = new System.Collections.Generic.List<object>();

            foreach (var pageNumber in pageList)
            {
                try
                {
                    // The GUID suffix keeps renders of the same page from overwriting earlier
                    // files.
                    var filePath = Path.Combine(outDir, $"{docBaseName}_page_{pageNumber}_{Guid.NewGuid():N}.png");
                    // Page numbers are 1-based while GetPage takes a 0-based index, so page 1 is
                    // index 0.
                    using var pdfPage = pdfDocument.GetPage((uint)(pageNumber - 1));

                    // Only the destination width is set, fixing the rendered width at 1200 pixels.
                    var renderOptions = new PdfPageRenderOptions { DestinationWidth = 1200 };

                    using var stream = new InMemoryRandomAccessStream();
                    await pdfPage.RenderToStreamAsync(stream, renderOptions);
                    // Rendering leaves the stream positioned at its end; rewinding lets the copy
                    // read the image from the start.
                    stream.Seek(0);

                    using var netStream = stream.AsStreamForRead();
                    await using (var fileStream = File.Create(filePath))
                    {
                        await netStream.CopyToAsync(fileStream);
                    }
                    imageUris.Add(new { page = pageNumber, filePath });
                }
                catch (Exception pageEx)
                {
                    imageUris.Add(new { page = pageNumber, error = pageEx.Message });
                }
            }

            // Entries are anonymous objects, so reflection tells failed entries apart by their
            // 'error' property; success is true only if no page failed.
            var success = imageUris.Count == pageList.Length &&
                          imageUris.TrueForAll(r => r.GetType().GetProperty("error") == null);

            return new TextContentBlock
            {
                Text = System.Text.Json.JsonSerializer.Serialize(new
                {
                    success,
                    totalPages = (int)totalPages,
                    pages = imageUris
                })
            };
        }
        catch (Exception ex)
        {
            return ErrorText($"Failed to render document: {ex.Message}");
        }
    }

    private static TextContentBlock ErrorText(string message) =>
        new TextContentBlock { Text = $"ERROR: {message}" };
}
