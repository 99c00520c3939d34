// Stand-in for Telerik Document Processing's cell access (Telerik.Documents.Spreadsheet.Model: Cells, CellSelection,
// CellIndex, CellRange, RangePropertyValue). Reading and writing go to the ClosedXML sheet; indexes are zero-based.
using ClosedXML.Excel;

namespace Telerik.Documents.Spreadsheet.Model
{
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

        public CellSelection this[CellIndex index]
        {
            get { return this[index.RowIndex, index.ColumnIndex]; }
        }

        /// <summary>
        /// The number of rows a sheet can hold.
        /// </summary>
        public int RowCount => XLHelper.MaxRowNumber;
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

        /// <summary>
        /// Written as text, as it stands.
        /// </summary>
        public void SetValue(string value)
        {
            m_cell.Value = value;
        }

        public RangePropertyValue<ICellValue> GetValue()
        {
            return new RangePropertyValue<ICellValue>(CellValue.Of(m_cell));
        }

        /// <summary>
        /// The cell's number format.
        /// </summary>
        public RangePropertyValue<CellValueFormat> GetFormat()
        {
            IXLNumberFormat numberFormat = m_cell.Style.NumberFormat;
            string format = !string.IsNullOrEmpty(numberFormat.Format)
                ? numberFormat.Format
                : BuiltInFormats.TryGetValue(numberFormat.NumberFormatId, out string code) ? code : "General";
            return new RangePropertyValue<CellValueFormat>(new CellValueFormat(format));
        }

        // The number formats an xlsx file refers to by id only (ECMA-376 Part 1, 18.8.30).
        static readonly Dictionary<int, string> BuiltInFormats = new Dictionary<int, string>
        {
            [0] = "General", [1] = "0", [2] = "0.00", [3] = "#,##0", [4] = "#,##0.00",
            [9] = "0%", [10] = "0.00%", [11] = "0.00E+00", [12] = "# ?/?", [13] = "# ??/??",
            [14] = "mm-dd-yy", [15] = "d-mmm-yy", [16] = "d-mmm", [17] = "mmm-yy", [18] = "h:mm AM/PM",
            [19] = "h:mm:ss AM/PM", [20] = "h:mm", [21] = "h:mm:ss", [22] = "m/d/yy h:mm",
            [37] = "#,##0 ;(#,##0)", [38] = "#,##0 ;[Red](#,##0)", [39] = "#,##0.00;(#,##0.00)", [40] = "#,##0.00;[Red](#,##0.00)",
            [45] = "mm:ss", [46] = "[h]:mm:ss", [47] = "mmss.0", [48] = "##0.0E+0", [49] = "@",
        };
    }

    public class RangePropertyValue<T>
    {
        internal RangePropertyValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// Zero-based row and column of one cell; two indexes are equal when both parts are.
    /// </summary>
    public class CellIndex : IEquatable<CellIndex>
    {
        public CellIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; }

        public int ColumnIndex { get; }

        public bool Equals(CellIndex other) => other is not null && other.RowIndex == RowIndex && other.ColumnIndex == ColumnIndex;

        public override bool Equals(object obj) => Equals(obj as CellIndex);

        public override int GetHashCode() => HashCode.Combine(RowIndex, ColumnIndex);

        public static bool operator ==(CellIndex left, CellIndex right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(CellIndex left, CellIndex right) => !(left == right);
    }

    /// <summary>
    /// A rectangle of cells from its top-left to its bottom-right index.
    /// </summary>
    public class CellRange
    {
        internal CellRange(CellIndex fromIndex, CellIndex toIndex)
        {
            FromIndex = fromIndex;
            ToIndex = toIndex;
        }

        public CellIndex FromIndex { get; }

        public CellIndex ToIndex { get; }

        public CellRange GetFirstRow()
        {
            return new CellRange(FromIndex, new CellIndex(FromIndex.RowIndex, ToIndex.ColumnIndex));
        }
    }
}
