/*
 * Maps a plugin log entry's type to a hex colour string for display: errors are red, warnings
 * orange and inbound blue, while outbound, unknown or any other value is black.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Quoter.Plugins
{
    public class LogTypeToColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed LogTypeEnum, because any other type fails the cast and
            // throws.
            SytaBex.Models.Plugins.LogItem.LogTypeEnum val = (SytaBex.Models.Plugins.LogItem.LogTypeEnum)value;

            switch (val)
            {
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Error:
                    return "#FF0000"; // red
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Warning:
                    return "#FFA500"; // orange
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Inbound:
                    return "#0000FF"; // blue
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Outbound:
                    return "#000000"; // black 
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Unknown:
                default:
                    return "#000000"; // black

            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns Inbound whatever the input, so conversion only really works in one
            // direction.
            return SytaBex.Models.Plugins.LogItem.LogTypeEnum.Inbound;
        }
    }
}
