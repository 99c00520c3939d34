// Stand-in for Telerik Document Processing's cell-name helper (Telerik.Documents.Spreadsheet.Utilities.NameConverter).
using System.Text.RegularExpressions;

namespace Telerik.Documents.Spreadsheet.Utilities
{
    public static class NameConverter
    {
        static readonly Regex CellName = new Regex(@"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$");

        /// <summary>
        /// "B3" gives row 2, column 1 (zero-based). A name that is not a cell reference throws ArgumentException.
        /// </summary>
        public static void ConvertCellNameToIndex(string cellName, out int rowIndex, out int columnIndex)
        {
            Match m = CellName.Match(cellName?.Trim() ?? string.Empty);
            int row = m.Success ? int.Parse(m.Groups[2].Value) : 0;
            if (row < 1)
                throw new ArgumentException($"'{cellName}' is not a valid cell name.", nameof(cellName));

            int column = 0;
            foreach (char c in m.Groups[1].Value.ToUpperInvariant())
                column = column * 26 + (c - 'A' + 1);

            rowIndex = row - 1;
            columnIndex = column - 1;
        }
    }
}
