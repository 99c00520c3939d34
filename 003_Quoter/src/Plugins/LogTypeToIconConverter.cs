/*
 * Maps a plugin log entry's type to a Font Awesome icon for display, giving each named log type
 * its own icon.
 */
using FontAwesome5;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Quoter.Plugins
{
    public class LogTypeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed LogTypeEnum, because anything else throws on the cast.
            SytaBex.Models.Plugins.LogItem.LogTypeEnum val = (SytaBex.Models.Plugins.LogItem.LogTypeEnum)value;

            switch (val)
            {
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Error:
                    return EFontAwesomeIcon.Solid_ExclamationTriangle;
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Warning:
                    return EFontAwesomeIcon.Solid_ExclamationCircle;
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Inbound:
                    return EFontAwesomeIcon.Solid_ArrowCircleDown;
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Outbound:
                    return EFontAwesomeIcon.Solid_ArrowCircleUp;
                case SytaBex.Models.Plugins.LogItem.LogTypeEnum.Unknown:
                    // Unknown gets a plain question mark. A numeric value outside the named
                    // members falls to default and gets the circled variant, so the two cases stay
                    // distinguishable.
                    return EFontAwesomeIcon.Solid_Question;
                default:
                    return EFontAwesomeIcon.Solid_QuestionCircle;

            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns Inbound for any input, so a two-way binding would always write Inbound back.
            return SytaBex.Models.Plugins.LogItem.LogTypeEnum.Inbound;
        }
    }
}
