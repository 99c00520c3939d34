// Stand-in for Telerik Document Processing's workbook import/export (Telerik.Documents.Spreadsheet.FormatProviders:
// IWorkbookFormatProvider, WorkbookFormatProvidersManager, and its OpenXml.Xlsx.XlsxFormatProvider). Reading and
// writing the xlsx is handed on to ClosedXML.
using ClosedXML.Excel;
using Telerik.Documents.Spreadsheet.Model;

namespace Telerik.Documents.Spreadsheet.FormatProviders
{
    public interface IWorkbookFormatProvider
    {
        /// <summary>
        /// File extensions the provider reads and writes, with the dot (".xlsx").
        /// </summary>
        IEnumerable<string> SupportedExtensions { get; }

        Workbook Import(Stream input, TimeSpan? timeout);

        void Export(Workbook workbook, Stream output, TimeSpan? timeout);
    }

    /// <summary>
    /// The providers the program registered, found by file extension.
    /// </summary>
    public static class WorkbookFormatProvidersManager
    {
        /// <summary>
        /// The CSV and TXT providers are registered from the start; others are registered by the program.
        /// </summary>
        static readonly List<IWorkbookFormatProvider> Providers = new List<IWorkbookFormatProvider>
        {
            new TextBased.Csv.CsvFormatProvider(),
            new TextBased.Txt.TxtFormatProvider()
        };

        /// <summary>
        /// A provider of a type already registered replaces the earlier one.
        /// </summary>
        public static void RegisterFormatProvider(IWorkbookFormatProvider provider)
        {
            lock (Providers)
            {
                Providers.RemoveAll(p => p.GetType() == provider.GetType());
                Providers.Add(provider);
            }
        }

        /// <summary>
        /// ".xlsx" or ".XLSX"; null when no registered provider handles the extension.
        /// </summary>
        public static IWorkbookFormatProvider GetProviderByExtension(string extension)
        {
            lock (Providers)
            {
                return Providers.FirstOrDefault(p => p.SupportedExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase));
            }
        }
    }
}

namespace Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    public class XlsxFormatProvider : IWorkbookFormatProvider
    {
        public IEnumerable<string> SupportedExtensions { get; } = new[] { ".xlsx" };

        /// <summary>
        /// Reads the whole workbook into memory, so the stream may be closed afterwards. ClosedXML loads in one
        /// synchronous call, so the time limit is not applied.
        /// </summary>
        public Workbook Import(Stream input, TimeSpan? timeout)
        {
            return new Workbook(new XLWorkbook(input));
        }

        /// <summary>
        /// Writes the workbook as xlsx; the time limit is not applied.
        /// </summary>
        public void Export(Workbook workbook, Stream output, TimeSpan? timeout)
        {
            workbook.Book.SaveAs(output);
        }
    }
}
