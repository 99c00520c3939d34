// Stand-in for Telerik Document Processing's cell-name helper (Telerik.Documents.Spreadsheet.Utilities.NameConverter):
// A1-style names to zero-based indexes and back, and range names to reference expressions.
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Telerik.Documents.Spreadsheet.Expressions;
using Telerik.Documents.Spreadsheet.Model;

namespace Telerik.Documents.Spreadsheet.Utilities
{
    public static class NameConverter
    {
        static readonly Regex CellName = new Regex(@"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$");
        static readonly Regex ColumnName = new Regex(@"^\$?([A-Za-z]{1,3})$");

        // [Sheet!]A1[:B2] or [Sheet!]A:B; a sheet name with spaces is quoted as 'My Sheet'.
        static readonly Regex RangeName = new Regex(
            @"^(?:(?:'(?<sheet>(?:[^']|'')+)'|(?<sheet>[^'!:]+))!)?" +
            @"(?:(?<from>\$?[A-Za-z]{1,3}\$?[0-9]{1,7})(?::(?<to>\$?[A-Za-z]{1,3}\$?[0-9]{1,7}))?|(?<fromCol>\$?[A-Za-z]{1,3}):(?<toCol>\$?[A-Za-z]{1,3}))$");

        /// <summary>
        /// "B3" gives row 2, column 1 (zero-based). A name that is not a cell reference throws ArgumentException.
        /// </summary>
        public static void ConvertCellNameToIndex(string cellName, out int rowIndex, out int columnIndex)
        {
            Match m = CellName.Match(cellName?.Trim() ?? string.Empty);
            int row = m.Success ? int.Parse(m.Groups[2].Value) : 0;
            if (row < 1 || row > XLHelper.MaxRowNumber)
                throw new ArgumentException($"'{cellName}' is not a valid cell name.", nameof(cellName));

            rowIndex = row - 1;
            columnIndex = ConvertColumnNameToIndex(m.Groups[1].Value);
        }

        /// <summary>
        /// "A" gives 0, "AB" 27; letters are read in either case. Anything else throws ArgumentException.
        /// </summary>
        public static int ConvertColumnNameToIndex(string columnName)
        {
            Match m = ColumnName.Match(columnName?.Trim() ?? string.Empty);
            int column = 0;
            foreach (char c in m.Groups[1].Value.ToUpperInvariant())
                column = column * 26 + (c - 'A' + 1);
            if (!m.Success || column > XLHelper.MaxColumnNumber)
                throw new ArgumentException($"'{columnName}' is not a valid column name.", nameof(columnName));
            return column - 1;
        }

        /// <summary>
        /// 0 gives "A", 27 gives "AB".
        /// </summary>
        public static string ConvertColumnIndexToName(int columnIndex)
        {
            return XLHelper.GetColumnLetterFromNumber(columnIndex + 1);
        }

        /// <summary>
        /// Row 2, column 1 gives "B3".
        /// </summary>
        public static string ConvertCellIndexToName(CellIndex cellIndex)
        {
            return ConvertColumnIndexToName(cellIndex.ColumnIndex) + (cellIndex.RowIndex + 1);
        }

        /// <summary>
        /// Reads comma-separated range names ("A1:C10", "Prices!$A$2:$D$40", "'Price List'!A:C") as seen from a cell of
        /// the given worksheet; a name without a sheet refers to that worksheet. False when a name cannot be read or
        /// names no sheet of the workbook.
        /// </summary>
        public static bool TryConvertNamesToCellReferenceRangeExpression(string names, Worksheet worksheet, int rowIndex, int columnIndex, out CellReferenceRangeExpression expression)
        {
            expression = null;
            if (string.IsNullOrWhiteSpace(names) || worksheet == null)
                return false;

            var ranges = new List<CellReferenceRange>();
            foreach (string name in names.Split(','))
            {
                Match m = RangeName.Match(name.Trim());
                if (!m.Success)
                    return false;

                Worksheet sheet = m.Groups["sheet"].Success
                    ? worksheet.Workbook.Worksheets.GetByName(m.Groups["sheet"].Value.Replace("''", "'"))
                    : worksheet;
                if (sheet == null)
                    return false;

                int fromRow, fromColumn, toRow, toColumn;
                if (m.Groups["from"].Success)
                {
                    ConvertCellNameToIndex(m.Groups["from"].Value, out fromRow, out fromColumn);
                    toRow = fromRow;
                    toColumn = fromColumn;
                    if (m.Groups["to"].Success)
                        ConvertCellNameToIndex(m.Groups["to"].Value, out toRow, out toColumn);
                }
                else
                {
                    fromRow = 0;
                    toRow = XLHelper.MaxRowNumber - 1;
                    fromColumn = ConvertColumnNameToIndex(m.Groups["fromCol"].Value);
                    toColumn = ConvertColumnNameToIndex(m.Groups["toCol"].Value);
                }

                ranges.Add(new CellReferenceRange(sheet,
                    Math.Min(fromRow, toRow), Math.Min(fromColumn, toColumn),
                    Math.Max(fromRow, toRow), Math.Max(fromColumn, toColumn)));
            }

            expression = new CellReferenceRangeExpression(names, ranges);
            return true;
        }
    }
}
