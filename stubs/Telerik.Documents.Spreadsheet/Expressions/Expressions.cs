// Stand-in for Telerik Document Processing's formula expressions (Telerik.Documents.Spreadsheet.Expressions): the
// values a spreadsheet function receives and returns (numbers, text, errors, arrays, cell-range references).
// A reference's value is read from the ClosedXML sheet.
using System.Collections;
using System.Globalization;
using ClosedXML.Excel;
using Telerik.Documents.Spreadsheet.Model;

namespace Telerik.Documents.Spreadsheet.Expressions
{
    public abstract class RadExpression
    {
        /// <summary>
        /// The expression's value: a constant as it is, a reference as its cells' values.
        /// </summary>
        public abstract RadExpression GetValue();

        /// <summary>
        /// The value as a whole number, the fraction dropped (2.9 gives 2); text is read as a number. An error value
        /// or text that is no number throws.
        /// </summary>
        public int IntegerValue()
        {
            return (int)Math.Truncate(((ConstantExpression)GetValue()).ToNumber());
        }

        public string GetValueAsString()
        {
            return ((ConstantExpression)GetValue()).ToText();
        }
    }

    public abstract class ConstantExpression : RadExpression
    {
        public override RadExpression GetValue() => this;

        internal abstract double ToNumber();

        internal abstract string ToText();

        public override string ToString() => ToText();
    }

    public class NumberExpression : ConstantExpression
    {
        readonly double m_value;

        public NumberExpression(double value)
        {
            m_value = value;
        }

        internal override double ToNumber() => m_value;

        internal override string ToText() => m_value.ToString(CultureInfo.CurrentCulture);
    }

    public class StringExpression : ConstantExpression
    {
        readonly string m_value;

        public StringExpression(string value)
        {
            m_value = value ?? string.Empty;
        }

        internal override double ToNumber() => double.Parse(m_value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture);

        internal override string ToText() => m_value;
    }

    public class BooleanExpression : ConstantExpression
    {
        readonly bool m_value;

        internal BooleanExpression(bool value)
        {
            m_value = value;
        }

        internal override double ToNumber() => m_value ? 1 : 0;

        internal override string ToText() => m_value ? "TRUE" : "FALSE";
    }

    public class EmptyExpression : ConstantExpression
    {
        public static EmptyExpression Empty { get; } = new EmptyExpression();

        EmptyExpression()
        {
        }

        internal override double ToNumber() => 0;

        internal override string ToText() => string.Empty;
    }

    public class ErrorExpression : ConstantExpression
    {
        readonly string m_text;

        internal ErrorExpression(string text)
        {
            m_text = text;
        }

        internal override double ToNumber() => throw new InvalidOperationException($"The value is the error {m_text}.");

        internal override string ToText() => m_text;
    }

    public static class ErrorExpressions
    {
        public static ErrorExpression NullError { get; } = new ErrorExpression("#NULL!");

        public static ErrorExpression ReferenceError { get; } = new ErrorExpression("#REF!");
    }

    /// <summary>
    /// A rectangle of values; enumerates row by row. As one value it is its top-left element.
    /// </summary>
    public class ArrayExpression : ConstantExpression, IEnumerable<RadExpression>
    {
        readonly RadExpression[,] m_items;

        internal ArrayExpression(RadExpression[,] items)
        {
            m_items = items;
        }

        public RadExpression this[int rowIndex, int columnIndex] => m_items[rowIndex, columnIndex];

        internal override double ToNumber() => ((ConstantExpression)m_items[0, 0].GetValue()).ToNumber();

        internal override string ToText() => ((ConstantExpression)m_items[0, 0].GetValue()).ToText();

        public IEnumerator<RadExpression> GetEnumerator() => m_items.Cast<RadExpression>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CellReference
    {
        internal CellReference(int actualRowIndex, int actualColumnIndex)
        {
            ActualRowIndex = actualRowIndex;
            ActualColumnIndex = actualColumnIndex;
        }

        /// <summary>Zero-based.</summary>
        public int ActualRowIndex { get; }

        /// <summary>Zero-based.</summary>
        public int ActualColumnIndex { get; }
    }

    /// <summary>
    /// A rectangle of cells on one worksheet.
    /// </summary>
    public class CellReferenceRange
    {
        internal CellReferenceRange(Worksheet worksheet, int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex)
        {
            Worksheet = worksheet;
            FromCellReference = new CellReference(fromRowIndex, fromColumnIndex);
            ToCellReference = new CellReference(toRowIndex, toColumnIndex);
        }

        public Worksheet Worksheet { get; }

        public CellReference FromCellReference { get; }

        internal CellReference ToCellReference { get; }

        public int RowsCount => ToCellReference.ActualRowIndex - FromCellReference.ActualRowIndex + 1;

        internal int ColumnsCount => ToCellReference.ActualColumnIndex - FromCellReference.ActualColumnIndex + 1;
    }

    /// <summary>
    /// A reference to one or more cell ranges, as a formula names them.
    /// </summary>
    public class CellReferenceRangeExpression : RadExpression
    {
        readonly string m_names;

        internal CellReferenceRangeExpression(string names, IReadOnlyList<CellReferenceRange> ranges)
        {
            m_names = names;
            CellReferenceRanges = ranges;
        }

        public IEnumerable<CellReferenceRange> CellReferenceRanges { get; }

        /// <summary>
        /// The first range's cells as calculated now: one cell gives its value, more give an array.
        /// </summary>
        public override RadExpression GetValue()
        {
            CellReferenceRange range = CellReferenceRanges.First();
            IXLWorksheet sheet = range.Worksheet.Sheet;
            var items = new RadExpression[range.RowsCount, range.ColumnsCount];
            for (int r = 0; r < range.RowsCount; r++)
                for (int c = 0; c < range.ColumnsCount; c++)
                    items[r, c] = ValueOf(sheet.Cell(range.FromCellReference.ActualRowIndex + r + 1, range.FromCellReference.ActualColumnIndex + c + 1).Value);
            return items.Length == 1 ? items[0, 0] : new ArrayExpression(items);
        }

        /// <summary>
        /// The names it was read from, such as "Prices!A1:C10".
        /// </summary>
        public override string ToString() => m_names;

        static ConstantExpression ValueOf(XLCellValue value)
        {
            if (value.IsBlank) return EmptyExpression.Empty;
            if (value.IsUnifiedNumber) return new NumberExpression(value.GetUnifiedNumber());
            if (value.IsBoolean) return new BooleanExpression(value.GetBoolean());
            if (value.IsError) return new ErrorExpression(value.ToString(CultureInfo.InvariantCulture));
            return new StringExpression(value.GetText());
        }
    }
}
