// Stand-in for Telerik Document Processing's cell values (Telerik.Documents.Spreadsheet.Model: ICellValue,
// NumberCellValue, CellValueType, CellValueFormat). Values are read from the ClosedXML cell; a formula's result
// comes from ClosedXML's calculation engine.
using System.Globalization;
using ClosedXML.Excel;
using Telerik.Documents.Spreadsheet.Formatting.FormatStrings;

namespace Telerik.Documents.Spreadsheet.Model
{
    public enum CellValueType
    {
        Empty,
        Number,
        Text,
        Boolean,
        Formula,
        Error
    }

    public interface ICellValue
    {
        /// <summary>
        /// What the cell holds: a formula cell is Formula whatever it gives.
        /// </summary>
        CellValueType ValueType { get; }

        /// <summary>
        /// The type of the cell's result (a formula's calculated value).
        /// </summary>
        CellValueType ResultValueType { get; }

        /// <summary>
        /// The cell's result (a formula's calculated value) as text, numbers written with the given number format.
        /// </summary>
        string GetResultValueAsString(CellValueFormat format);
    }

    public class CellValueFormat
    {
        public static CellValueFormat GeneralFormat { get; } = new CellValueFormat("General");

        public CellValueFormat(string formatString)
        {
            FormatString = formatString;
            FormatStringInfo = new FormatStringInfo(formatString);
        }

        public string FormatString { get; }

        public FormatStringInfo FormatStringInfo { get; }
    }

    /// <summary>
    /// A cell holding a number (not a formula).
    /// </summary>
    public class NumberCellValue : ICellValue
    {
        internal NumberCellValue(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public CellValueType ValueType => CellValueType.Number;

        public CellValueType ResultValueType => CellValueType.Number;

        public string GetResultValueAsString(CellValueFormat format)
        {
            return CellValue.FormatNumber(Value, format);
        }
    }

    class CellValue : ICellValue
    {
        readonly IXLCell m_cell;

        CellValue(IXLCell cell)
        {
            m_cell = cell;
        }

        internal static ICellValue Of(IXLCell cell)
        {
            if (!cell.HasFormula && cell.Value.IsUnifiedNumber)
                return new NumberCellValue(cell.Value.GetUnifiedNumber());
            return new CellValue(cell);
        }

        public CellValueType ValueType => m_cell.HasFormula ? CellValueType.Formula : TypeOf(m_cell.Value);

        // Reading Value evaluates the formula again when a cell it depends on has changed.
        public CellValueType ResultValueType => TypeOf(m_cell.Value);

        public string GetResultValueAsString(CellValueFormat format)
        {
            XLCellValue value = m_cell.Value;
            if (!value.IsUnifiedNumber)
                return value.ToString(CultureInfo.CurrentCulture);
            return FormatNumber(value.GetUnifiedNumber(), format);
        }

        static CellValueType TypeOf(XLCellValue value)
        {
            if (value.IsBlank) return CellValueType.Empty;
            if (value.IsUnifiedNumber) return CellValueType.Number;
            if (value.IsBoolean) return CellValueType.Boolean;
            if (value.IsError) return CellValueType.Error;
            return CellValueType.Text;
        }

        internal static string FormatNumber(double number, CellValueFormat format)
        {
            var numberFormat = new ExcelNumberFormat.NumberFormat(format?.FormatString ?? "General");
            return numberFormat.IsValid
                ? numberFormat.Format(number, CultureInfo.CurrentCulture)
                : number.ToString(CultureInfo.CurrentCulture);
        }
    }
}
