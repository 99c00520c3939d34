// Stand-in for Telerik Document Processing's spreadsheet model (Telerik.Documents.Spreadsheet.Model: Workbook,
// its worksheets, column widths). Only the members the Quoter parts call; each hands the work on to a ClosedXML
// workbook, whose calculation engine recalculates formulas when their inputs change.
using ClosedXML.Excel;

namespace Telerik.Documents.Spreadsheet.Model
{
    public class Workbook : IDisposable
    {
        internal XLWorkbook Book { get; }

        readonly Dictionary<IXLWorksheet, Worksheet> m_sheets = new Dictionary<IXLWorksheet, Worksheet>();

        /// <summary>
        /// A blank workbook holding one empty sheet, so it can be edited and saved as it is.
        /// </summary>
        public Workbook() : this(new XLWorkbook())
        {
            Book.AddWorksheet("Sheet1");
        }

        internal Workbook(XLWorkbook book)
        {
            Book = book;
            Worksheets = new WorksheetCollection(this);
        }

        public WorksheetCollection Worksheets { get; }

        public WorksheetCollection Sheets => Worksheets;

        /// <summary>
        /// The sheet whose tab is active in the file, else the first; null when the workbook has no sheet.
        /// </summary>
        public Worksheet ActiveWorksheet
        {
            get
            {
                IXLWorksheet sheet = Book.Worksheets.FirstOrDefault(s => s.TabActive) ?? Book.Worksheets.FirstOrDefault();
                return sheet == null ? null : Wrap(sheet);
            }
        }

        /// <summary>
        /// One Worksheet per ClosedXML sheet, so a sheet found twice is the same object.
        /// </summary>
        internal Worksheet Wrap(IXLWorksheet sheet)
        {
            if (!m_sheets.TryGetValue(sheet, out Worksheet worksheet))
                m_sheets[sheet] = worksheet = new Worksheet(this, sheet);
            return worksheet;
        }

        internal void Forget(IXLWorksheet sheet)
        {
            m_sheets.Remove(sheet);
        }

        public void Dispose()
        {
            Book.Dispose();
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        readonly Workbook m_workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            m_workbook = workbook;
        }

        public int Count => m_workbook.Book.Worksheets.Count;

        /// <summary>
        /// Null when the workbook has no sheet of that name.
        /// </summary>
        public Worksheet GetByName(string sheetName)
        {
            return m_workbook.Book.TryGetWorksheet(sheetName, out IXLWorksheet sheet) ? m_workbook.Wrap(sheet) : null;
        }

        /// <summary>
        /// Deletes the sheet at the zero-based position.
        /// </summary>
        public void RemoveAt(int index)
        {
            IXLWorksheet sheet = m_workbook.Book.Worksheet(index + 1);
            sheet.Delete();
            m_workbook.Forget(sheet);
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return m_workbook.Book.Worksheets.Select(m_workbook.Wrap).ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Worksheet
    {
        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
            Cells = new Cells(sheet);
        }

        internal Workbook Workbook { get; }

        internal IXLWorksheet Sheet { get; }

        public string Name => Sheet.Name;

        public Cells Cells { get; }

        /// <summary>
        /// Kept with the sheet for the editor; the xlsx file's own column widths are left as they are.
        /// </summary>
        public ColumnWidth DefaultColumnWidth { get; set; }

        /// <summary>
        /// The rectangle from the first to the last cell holding a value or formula; A1 alone when the sheet is empty.
        /// </summary>
        public CellRange UsedCellRange
        {
            get
            {
                IXLRange used = Sheet.RangeUsed(XLCellsUsedOptions.Contents);
                if (used == null)
                    return new CellRange(new CellIndex(0, 0), new CellIndex(0, 0));
                return new CellRange(
                    new CellIndex(used.FirstRow().RowNumber() - 1, used.FirstColumn().ColumnNumber() - 1),
                    new CellIndex(used.LastRow().RowNumber() - 1, used.LastColumn().ColumnNumber() - 1));
            }
        }
    }

    public class ColumnWidth
    {
        public ColumnWidth(double value, bool isCustom)
        {
        }
    }
}
