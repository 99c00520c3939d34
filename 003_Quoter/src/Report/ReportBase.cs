using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using CommonExtensions;
using Newtonsoft.Json.Linq;
using Quoter.Report.RadReports;
using SytaBex.Models.Reports;

namespace Quoter.Report
{
    /// <summary>
    /// Base of every report view model: the server definition it runs, the date range it is run
    /// for, the raw rows of the last run and the export of those rows to CSV or Excel.
    /// </summary>
    public abstract class ReportBase : ViewModel
    {
        public enum ExportType
        {
            CSV,
            Excel
        }

        public enum ExportViewType
        {
            /// <summary>The rows as the view currently shows them (filtered, drilled into).</summary>
            CurrentView,
            /// <summary>Every row of the last run.</summary>
            All
        }

        /// <summary>
        /// The rows of the last run: JSON row strings, or JObjects for the chart reports.
        /// </summary>
        internal object[] m_RawData = Array.Empty<object>();

        private string m_Name;
        private ReportDefinition m_Definition;
        private bool m_NeedsRefresh = true;
        private bool m_IsBusy;
        private string m_Status;
        private DateTime m_DateFrom;
        private DateTime m_DateTo;

        /// <summary>
        /// The name given to a built-in layout, else the name of its definition.
        /// </summary>
        public string Name
        {
            get => m_Name ?? m_Definition?.Name;
            set => SetValue(ref m_Name, value);
        }

        public string Description => m_Definition?.Description;

        public ReportDefinition Definition
        {
            get => m_Definition;
            set => SetValue(ref m_Definition, value);
        }

        public bool NeedsRefresh
        {
            get => m_NeedsRefresh;
            set => SetValue(ref m_NeedsRefresh, value);
        }

        public bool IsBusy
        {
            get => m_IsBusy;
            set => SetValue(ref m_IsBusy, value);
        }

        public string Status
        {
            get => m_Status;
            set => SetValue(ref m_Status, value);
        }

        public DateTime DateFrom
        {
            get => m_DateFrom;
            set => SetValue(ref m_DateFrom, value);
        }

        public DateTime DateTo
        {
            get => m_DateTo;
            set => SetValue(ref m_DateTo, value);
        }

        internal virtual event EventHandler ReportDataRefreshed;

        /// <summary>
        /// Runs the report when NeedsRefresh is set and no run is busy.
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// Reports without a view of their own export every row for both view types.
        /// </summary>
        public virtual void Export(ExportType type, ExportViewType viewType)
        {
            ExportRows(m_RawData, type);
        }

        /// <summary>
        /// Writes the rows to a temporary file named after the report and opens it in the program
        /// the user has for that file type.
        /// </summary>
        public virtual void ExportRows(IEnumerable<object> rows, ExportType exportType)
        {
            object[] rowArray = (rows ?? Enumerable.Empty<object>()).ToArray();
            string file;
            bool written;
            if (exportType == ExportType.Excel)
            {
                file = GetOutputFileName("xlsx");
                written = ExportToExcel(rowArray, file);
            }
            else
            {
                file = GetOutputFileName("csv");
                written = ExportToCSV(rowArray, false, file, false, ",", false, true);
            }

            if (written)
                file.OpenFileInDefaultApp();
        }

        /// <summary>
        /// The values the server may fill a report's parameters from; RunReportAsync keeps only the
        /// ones the definition names.
        /// </summary>
        internal IDictionary<string, string> GetAvailableExecutionParameters()
        {
            return CreateDateRangeExecutionParameters(DateFrom, DateTo);
        }

        internal static IDictionary<string, string> CreateDateRangeExecutionParameters(DateTime dateFrom, DateTime dateTo)
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "DateFrom", dateFrom.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) },
                { "DateTo", dateTo.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
            };
        }

        /// <summary>
        /// Tells the rest of the program (the Cloudia chat about this report) that the rows changed.
        /// </summary>
        internal void NotifyReportDataRefreshed()
        {
            Global.EventAggregator.GetEvent<Quoter.Events.ReportDataRefreshed>().Publish(this);
        }

        /// <summary>
        /// The column names of the rows, in the order they first appear.
        /// </summary>
        internal IEnumerable<string> HeadersFromObjects(IEnumerable<object> rows)
        {
            var headers = new List<string>();
            foreach (object row in rows ?? Enumerable.Empty<object>())
            {
                foreach (var cell in RowValues(row))
                {
                    if (!headers.Contains(cell.Key))
                        headers.Add(cell.Key);
                }
            }
            return headers;
        }

        /// <summary>
        /// A file in the temp folder named after the report and the time, e.g.
        /// "Parts List 20240131-142501.csv".
        /// </summary>
        internal string GetOutputFileName(string extension)
        {
            string name = string.IsNullOrWhiteSpace(Name) ? "Report" : Name;
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(Path.GetTempPath(), $"{name} {DateTime.Now:yyyyMMdd-HHmmss}.{extension.TrimStart('.')}");
        }

        /// <summary>
        /// Writes the rows as delimited text: a header line (unless appending to a file that
        /// already has content), one line per row, and with hasTotal a last line that sums the
        /// numeric columns. includeIndexField puts the row number first. cleanColumns turns line
        /// breaks in values into spaces and quotes values that hold the separator or a quote, so
        /// every row stays on one line. Returns false when the file can't be written.
        /// </summary>
        internal bool ExportToCSV(object[] rows, bool doAppend, string filePath, bool hasTotal, string separator,
            bool includeIndexField, bool cleanColumns)
        {
            try
            {
                rows ??= Array.Empty<object>();
                List<string> headers = HeadersFromObjects(rows).ToList();
                bool writeHeader = !(doAppend && File.Exists(filePath) && new FileInfo(filePath).Length > 0);
                var totals = new double[headers.Count];
                var numeric = Enumerable.Repeat(true, headers.Count).ToArray();

                using (var sw = new StreamWriter(filePath, doAppend, Encoding.UTF8))
                {
                    if (writeHeader)
                    {
                        var headerCells = headers.Select(h => Cell(h, separator, cleanColumns));
                        if (includeIndexField) headerCells = headerCells.Prepend("Index");
                        sw.WriteLine(string.Join(separator, headerCells));
                    }

                    int index = 0;
                    foreach (object row in rows)
                    {
                        var values = RowValues(row).ToDictionary(v => v.Key, v => v.Value);
                        var cells = new List<string>();
                        if (includeIndexField) cells.Add((++index).ToString(CultureInfo.InvariantCulture));
                        for (int i = 0; i < headers.Count; i++)
                        {
                            values.TryGetValue(headers[i], out object value);
                            string text = ValueText(value);
                            if (hasTotal && numeric[i] && !string.IsNullOrEmpty(text))
                            {
                                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                                    totals[i] += d;
                                else
                                    numeric[i] = false;
                            }
                            cells.Add(Cell(text, separator, cleanColumns));
                        }
                        sw.WriteLine(string.Join(separator, cells));
                    }

                    if (hasTotal)
                    {
                        var totalCells = headers.Select((h, i) => numeric[i] ? totals[i].ToString(CultureInfo.InvariantCulture) : string.Empty);
                        if (includeIndexField) totalCells = totalCells.Prepend("Total");
                        sw.WriteLine(string.Join(separator, totalCells));
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// One worksheet named after the report: a header row, then one row per report row.
        /// Numbers and dates keep their type so Excel can sum and sort them.
        /// </summary>
        internal bool ExportToExcel(object[] rows, string filePath)
        {
            try
            {
                rows ??= Array.Empty<object>();
                List<string> headers = HeadersFromObjects(rows).ToList();
                using (var workbook = new XLWorkbook())
                {
                    string sheetName = new string((string.IsNullOrWhiteSpace(Name) ? "Report" : Name)
                        .Where(c => "[]*?/\\:".IndexOf(c) < 0).Take(31).ToArray());
                    var sheet = workbook.Worksheets.Add(string.IsNullOrWhiteSpace(sheetName) ? "Report" : sheetName);
                    for (int col = 0; col < headers.Count; col++)
                    {
                        sheet.Cell(1, col + 1).Value = headers[col];
                        sheet.Cell(1, col + 1).Style.Font.Bold = true;
                    }

                    int rowNumber = 2;
                    foreach (object row in rows)
                    {
                        var values = RowValues(row).ToDictionary(v => v.Key, v => v.Value);
                        for (int col = 0; col < headers.Count; col++)
                        {
                            if (!values.TryGetValue(headers[col], out object value) || value == null)
                                continue;
                            var cell = sheet.Cell(rowNumber, col + 1);
                            switch (value)
                            {
                                case DateTime dt: cell.Value = dt; break;
                                case bool b: cell.Value = b; break;
                                case double or float or decimal or int or long or short or byte:
                                    cell.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture); break;
                                default: cell.Value = ValueText(value); break;
                            }
                        }
                        rowNumber++;
                    }

                    sheet.Columns().AdjustToContents();
                    workbook.SaveAs(filePath);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The value of the named column in a row; null when the row has no such column.
        /// </summary>
        internal static object FieldValue(object row, string field)
        {
            if (string.IsNullOrEmpty(field))
                return null;
            foreach (var cell in RowValues(row))
            {
                if (cell.Key == field)
                    return cell.Value;
            }
            return null;
        }

        /// <summary>
        /// The named values of one row, whatever form the report keeps it in.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, object>> RowValues(object row)
        {
            switch (row)
            {
                case null:
                    yield break;
                case DynamicRow dynamicRow:
                    foreach (string name in dynamicRow.GetDynamicMemberNames())
                        yield return new KeyValuePair<string, object>(name, dynamicRow[name]);
                    break;
                case JObject jObject:
                    foreach (JProperty prop in jObject.Properties())
                        yield return new KeyValuePair<string, object>(prop.Name, (prop.Value as JValue)?.Value ?? prop.Value.ToString());
                    break;
                case string json:
                    foreach (var value in RowValues(JObject.Parse(json)))
                        yield return value;
                    break;
                default:
                    foreach (var prop in row.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
                        yield return new KeyValuePair<string, object>(prop.Name, prop.GetValue(row));
                    break;
            }
        }

        private static string ValueText(object value)
        {
            return value switch
            {
                null => string.Empty,
                DateTime dt => dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString()
            };
        }

        private static string Cell(string text, string separator, bool clean)
        {
            if (!clean || text == null)
                return text;
            text = text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            if (text.Contains(separator) || text.Contains('"'))
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            return text;
        }
    }
}
