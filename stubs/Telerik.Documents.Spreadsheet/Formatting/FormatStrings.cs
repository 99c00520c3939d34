// Stand-in for Telerik Document Processing's number-format description (Telerik.Documents.Spreadsheet.Formatting.FormatStrings):
// the kind of number format a format string is.
namespace Telerik.Documents.Spreadsheet.Formatting.FormatStrings
{
    public enum FormatStringCategory
    {
        General,
        Number,
        Percentage,
        Date,
        Text
    }

    public class FormatStringInfo
    {
        internal FormatStringInfo(string formatString)
        {
            Category = CategoryOf(formatString ?? string.Empty);
        }

        public FormatStringCategory Category { get; }

        /// <summary>
        /// A % outside quoted text and escapes makes a percentage; "0.00%" is Percentage, "\"%\"0" is Number.
        /// </summary>
        static FormatStringCategory CategoryOf(string formatString)
        {
            if (formatString.Length == 0 || formatString.Equals("General", StringComparison.OrdinalIgnoreCase))
                return FormatStringCategory.General;
            if (formatString == "@")
                return FormatStringCategory.Text;

            bool quoted = false;
            for (int i = 0; i < formatString.Length; i++)
            {
                char c = formatString[i];
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == '\\') i++;
                else if (!quoted && c == '%') return FormatStringCategory.Percentage;
            }

            var numberFormat = new ExcelNumberFormat.NumberFormat(formatString);
            return numberFormat.IsValid && numberFormat.IsDateTimeFormat ? FormatStringCategory.Date : FormatStringCategory.Number;
        }
    }
}
