/*
 * Picks the background brush for a price-import column: the bound value is a price type name, the
 * converter parameter is a column header, and the result is yellow when that header belongs to
 * that price type's group of columns, otherwise transparent. The lookup table is static and
 * read-only, so every binding shares it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Quoter.ImportExport.Prices
{
    public class ColumnHighlightConverter : IValueConverter
    {
        private static readonly Brush HighlightBrush = new SolidColorBrush(Colors.Yellow);
        private static readonly Brush TransparentBrush = Brushes.Transparent;

        /// <summary>
        /// Keys are matched case-insensitively, but each header set uses the default case-sensitive
        /// string comparer. For example, ("monthly", "Old Monthly") gives yellow, while ("Monthly",
        /// "old monthly") gives transparent.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> PriceTypeToColumnHeaders = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "Base Price", new HashSet<string> { "Price", "Increase", "%",  "Old Price" } },
            { "Monthly", new HashSet<string> { "Monthly", "Increase", "%",  "Old Monthly" } },
            { "Monthly Cost", new HashSet<string> { "Monthly Cost", "Increase", "%",  "Old Monthly Cost" } },
            { "Monthly Retail", new HashSet<string> { "Monthly Retail", "Increase", "%",  "Old Monthly Retail" } },
            { "Once Off", new HashSet<string> { "Once Off", "Increase", "%",  "Old Once Off" } },
            { "Once Off Cost", new HashSet<string> { "Once Off Cost", "Increase", "%",  "Old Once Off Cost" } },
            { "Once Off Retail", new HashSet<string> { "Once Off Retail", "Increase", "%",  "Old Once Off Retail" } },
            { "Source Cost", new HashSet<string> { "Source Cost", "Increase", "%",  "Old Source Cost" } }
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value or parameter skips every check and falls through to the
            // transparent brush at the end.
            if (value is string priceType && parameter is string columnHeader)
            {
                if (string.IsNullOrEmpty(priceType) || string.IsNullOrEmpty(columnHeader))
                    return TransparentBrush;
                else if (PriceTypeToColumnHeaders.TryGetValue(priceType, out var columnHeaders))
                {
                    // "Increase" and "%" appear in every set, so those two columns are highlighted
                    // under any known price type.
                    if (columnHeaders.Contains(columnHeader))
                    {
                        return HighlightBrush;
                    }
                }
            }

            return TransparentBrush;
        }

        /// <summary>
        /// Highlighting is display-only, so only one-way bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
