using Quoter.MCP.Services;
using Quoter.Services;
using QuoteTemplateGenerator;
using QuoteTemplateGenerator.Exceptions;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using System.Text.Json;
using System.Windows.Threading;

namespace Quoter.MCP.Tools;

/// <summary>
/// Per-call bundle of the quote XML, the template path and a Generator wired to the active quote.
/// Use it with await using so the calc message service is finalised.
/// </summary>
internal sealed class QuoteGeneratorContext : IAsyncDisposable
{
    public string QuoteXml { get; private set; }
    public string TemplatePath { get; private set; }
    public Generator Generator { get; private set; }

    private CalcMessageService _calcMessageService;

    private QuoteGeneratorContext() { }

    /// <summary>
    /// Snapshots the active quote XML on the UI dispatcher and prepares a Generator
    /// for the given template. Template path defaults to the one in the design window.
    /// Returns null if there is no active quote or the template file does not exist.
    /// </summary>
    public static async Task<QuoteGeneratorContext> PrepareAsync(string templatePath = null)
    {
        var ctx = new QuoteGeneratorContext();

        ctx.QuoteXml = await Application.Current.Dispatcher.InvokeAsync(() =>
        {
            var quote = Global.DocManager?.ActiveQuote;
            return quote?.OutputToXMLString();
        });

        // Null or empty XML means there is no active quote. Null is returned before TemplatePath
        // is set.
        if (string.IsNullOrEmpty(ctx.QuoteXml))
            return null;

        // Invalid XML characters are stripped so text from the quote does not break parsing in the
        // transform.
        ctx.QuoteXml = Extensions.MyExtensions.RemoveInvalidXmlChars(ctx.QuoteXml);

        if (string.IsNullOrEmpty(templatePath))
        {
            templatePath = await Application.Current.Dispatcher.InvokeAsync(() =>
                MainWindow.DesignerLivePDFViewWindow?.Model?.TemplateFilePath);
        }

        // Null is returned here too. Callers can tell this case from the no-quote case only by
        // whether they supplied a template path.
        if (string.IsNullOrEmpty(templatePath) || !File.Exists(templatePath))
        {
            ctx.TemplatePath = templatePath;
            return null;
        }

        ctx.TemplatePath = templatePath;

        var quote = await Application.Current.Dispatcher.InvokeAsync(() => Global.DocManager.ActiveQuote);
        var imageService = new ImageService(quote);
        var resourceService = new ResourceService();
        var outputWriterService = new NullOutputWriterService();
        var formService = new FormFieldValueService(quote);
        ctx._calcMessageService = new CalcMessageService(quote, null);
        // Prepare must run before the Generator uses the service; DisposeAsync pairs it with
        // Finalise.
        ctx._calcMessageService.Prepare();

        ctx.Generator = new Generator(imageService, resourceService, outputWriterService, formService, ctx._calcMessageService);
        // This sets the process-wide current directory to the template folder, which affects every
        // thread in the process.
        Directory.SetCurrentDirectory(Global.TemplateFolder);

        return ctx;
    }

    public ValueTask DisposeAsync()
    {
        // Null-conditional because _calcMessageService is assigned only near the end of
        // PrepareAsync.
        _calcMessageService?.Finalise();
        return ValueTask.CompletedTask;
    }

    public static string JsonError(string message)
    {
        return JsonSerializer.Serialize(new { success = false, error = message });
    }

    /// <summary>
    /// Shared JSON error payload for QuoteFileGenerationException. Use this from any
    /// MCP tool that calls GenerateReportWriterXMLUsingFile so template errors render
    /// identically across tools.
    /// </summary>
    public static string JsonGenerationError(QuoteFileGenerationException ex)
    {
        return JsonSerializer.Serialize(new
        {
            success = false,
            error = ex.Message,
            compilerMessage = ex.CompilerMessage,
            templateCustomErrors = ex.TemplateCustomErrors,
            innerException = ex.InnerException?.Message
        });
    }
}
