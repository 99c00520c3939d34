// Stand-in for Telerik Document Processing's spreadsheet model (Telerik.Documents.Spreadsheet.Model: Workbook,
// Worksheets, Worksheet.Cells, cell values). Only the members the Quoter parts call; each hands the work on to a
// ClosedXML workbook, whose calculation engine recalculates formulas when their inputs change.
using System.Globalization;
using ClosedXML.Excel;

namespace Telerik.Documents.Spreadsheet.Model
{
    public class Workbook
    {
        internal XLWorkbook Book { get; }

        internal Workbook(XLWorkbook book)
        {
            Book = book;
            Worksheets = new WorksheetCollection(this);
        }

        public WorksheetCollection Worksheets { get; }
    }

    public class WorksheetCollection
    {
        readonly Workbook m_workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            m_workbook = workbook;
        }

        /// <summary>
        /// Null when the workbook has no sheet of that name.
        /// </summary>
        public Worksheet GetByName(string sheetName)
        {
            return m_workbook.Book.TryGetWorksheet(sheetName, out IXLWorksheet sheet) ? new Worksheet(sheet) : null;
        }
    }

    public class Worksheet
    {
        internal Worksheet(IXLWorksheet sheet)
        {
            Cells = new Cells(sheet);
        }

        public Cells Cells { get; }
    }

    /// <summary>
    /// Cells by zero-based row and column index.
    /// </summary>
    public class Cells
    {
        readonly IXLWorksheet m_sheet;

        internal Cells(IXLWorksheet sheet)
        {
            m_sheet = sheet;
        }

        public CellSelection this[int rowIndex, int columnIndex]
        {
            get { return new CellSelection(m_sheet.Cell(rowIndex + 1, columnIndex + 1)); }
        }
    }

    public class CellSelection
    {
        readonly IXLCell m_cell;

        internal CellSelection(IXLCell cell)
        {
            m_cell = cell;
        }

        public void SetValue(double value)
        {
            m_cell.Value = value;
        }

        public RangePropertyValue<ICellValue> GetValue()
        {
            return new RangePropertyValue<ICellValue>(new CellValue(m_cell));
        }
    }

    public class RangePropertyValue<T>
    {
        internal RangePropertyValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public interface ICellValue
    {
        /// <summary>
        /// The cell's result (a formula's calculated value) as text, numbers written with the given number format.
        /// </summary>
        string GetResultValueAsString(CellValueFormat format);
    }

    public class CellValueFormat
    {
        public CellValueFormat(string formatString)
        {
            FormatString = formatString;
        }

        public string FormatString { get; }
    }

    class CellValue : ICellValue
    {
        readonly IXLCell m_cell;

        internal CellValue(IXLCell cell)
        {
            m_cell = cell;
        }

        public string GetResultValueAsString(CellValueFormat format)
        {
            // Reading Value evaluates the formula again when a cell it depends on has changed.
            XLCellValue value = m_cell.Value;
            if (!value.IsUnifiedNumber)
                return value.ToString(CultureInfo.CurrentCulture);

            double number = value.GetUnifiedNumber();
            var numberFormat = new ExcelNumberFormat.NumberFormat(format?.FormatString ?? "General");
            return numberFormat.IsValid
                ? numberFormat.Format(number, CultureInfo.CurrentCulture)
                : number.ToString(CultureInfo.CurrentCulture);
        }
    }
}
