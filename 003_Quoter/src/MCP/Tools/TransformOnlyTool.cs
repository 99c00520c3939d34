/*
 * Runs the XSLT template against the active quote and saves the resulting report XML to a temp
 * file, returning its path as JSON without rendering a PDF. QuoteGeneratorContext supplies the
 * quote snapshot and the generator, and its disposal runs whenever Execute returns, on error paths
 * too.
 */
using ModelContextProtocol.Server;
using QuoteTemplateGenerator;
using QuoteTemplateGenerator.Exceptions;
using System;
using System.IO;
using System.Threading.Tasks;
using Quoter.Extensions;

namespace Quoter.MCP.Tools;

[McpServerToolType]
public class TransformOnlyTool
{
    [McpServerTool(Name = "transformonly")]
    [System.ComponentModel.Description("Runs only the XSLT transform (no PDF render) and writes the intermediate Siberix XML to a temp file. Much faster than generatedoc — use this for structural iteration before visual inspection. Returns the file path to the generated XML.")]
    public async Task<string> Execute(
        [System.ComponentModel.Description("Absolute path to the XSLT template file. If omitted, uses the currently selected template in the CQ app.")] string templatePath = null)
    {
        await using var ctx = await QuoteGeneratorContext.PrepareAsync(templatePath);
        // A null context covers both no active quote and a missing template; the message names the
        // quote when no path was passed, otherwise the path.
        if (ctx == null)
            return QuoteGeneratorContext.JsonError(string.IsNullOrEmpty(templatePath)
                ? "No active quote open. Open a quote in SytaBex first."
                : "Template not found: " + templatePath);

        try
        {
            var siberixXml = await ctx.Generator.GenerateReportWriterXMLUsingFile(ctx.QuoteXml, ctx.TemplatePath);
            var tempPath = Path.Combine(Path.GetTempPath(), $"cq_mcp_transform_{Guid.NewGuid():N}.xml");
            await File.WriteAllTextAsync(tempPath, siberixXml);
            return System.Text.Json.JsonSerializer.Serialize(new { success = true, outputPath = tempPath });
        }
        catch (QuoteFileGenerationException ex)
        {
            return QuoteGeneratorContext.JsonGenerationError(ex);
        }
        catch (Exception ex)
        {
            return QuoteGeneratorContext.JsonError($"Transform failed: {ex.Message}");
        }
    }
}
