// Stand-in for Telerik Document Processing's text-based workbook providers (Telerik.Documents.Spreadsheet.
// FormatProviders.TextBased: Csv.CsvFormatProvider, comma separated, and Txt.TxtFormatProvider, tab delimited), which
// the providers manager holds from the start. Reading and writing the text is handed on to CsvHelper; the rows go into
// one ClosedXML sheet, each value kept as the text the file holds.
using ClosedXML.Excel;
using CsvHelper;
using Telerik.Documents.Spreadsheet.Model;

namespace Telerik.Documents.Spreadsheet.FormatProviders.TextBased
{
    public abstract class TextBasedWorkbookFormatProvider : IWorkbookFormatProvider
    {
        readonly char m_separator;

        protected TextBasedWorkbookFormatProvider(char separator, string extension)
        {
            m_separator = separator;
            SupportedExtensions = new[] { extension };
        }

        public IEnumerable<string> SupportedExtensions { get; }

        /// <summary>
        /// One sheet, "Sheet1", with a row per record; quoted fields may hold separators and line breaks. The time
        /// limit is not applied.
        /// </summary>
        public Workbook Import(Stream input, TimeSpan? timeout)
        {
            var book = new XLWorkbook();
            IXLWorksheet sheet = book.AddWorksheet("Sheet1");
            using var reader = CsvReader.Create(input, new CsvReaderOptions { HasHeader = false, Separator = m_separator, AllowLineBreaksInQuotes = true }, true);
            int row = 1;
            while (reader.Read())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string value = reader.GetString(i);
                    if (!string.IsNullOrEmpty(value))
                        sheet.Cell(row, i + 1).SetValue(value);
                }
                row++;
            }
            return new Workbook(book);
        }

        /// <summary>
        /// Writes the active sheet's used cells as shown; the time limit is not applied.
        /// </summary>
        public void Export(Workbook workbook, Stream output, TimeSpan? timeout)
        {
            using var writer = CsvWriter.Create(output, new CsvWriterOptions { Separator = m_separator }, true);
            IXLRange used = workbook.ActiveWorksheet?.Sheet.RangeUsed();
            if (used == null) return;
            foreach (IXLRangeRow row in used.Rows())
                writer.WriteRecord(row.Cells().Select(c => c.GetFormattedString()).ToArray());
        }
    }
}

namespace Telerik.Documents.Spreadsheet.FormatProviders.TextBased.Csv
{
    public class CsvFormatProvider : TextBasedWorkbookFormatProvider
    {
        public CsvFormatProvider() : base(',', ".csv")
        {
        }
    }
}

namespace Telerik.Documents.Spreadsheet.FormatProviders.TextBased.Txt
{
    public class TxtFormatProvider : TextBasedWorkbookFormatProvider
    {
        public TxtFormatProvider() : base('\t', ".txt")
        {
        }
    }
}
