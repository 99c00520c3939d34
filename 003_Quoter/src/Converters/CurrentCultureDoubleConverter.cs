using System;
using System.Globalization;

using System.Windows.Data;

namespace Quoter.Converters;


public sealed class CurrentCultureDoubleConverter : IValueConverter
{
    // From double to string:
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        // Throws if the value is not a boxed double.
        double doubleValue = (double)value;
        // Without a format parameter, up to twelve decimals are shown and trailing zeros dropped,
        // e.g. 2.5 shows "2.5".
        return doubleValue.ToString((string)parameter ?? "0.############",
            CultureInfo.CurrentCulture);
    }

    // From string to double:
    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        double doubleValue;
        // The current culture is tried first so local decimal separators win; invariant parsing
        // then accepts a "." entry, and the current culture's group separators are accepted last.
        if (Double.TryParse(value as string, NumberStyles.Float,
                CultureInfo.CurrentCulture, out doubleValue))
            return doubleValue;

        if (Double.TryParse(value as string, NumberStyles.Number,
                CultureInfo.InvariantCulture, out doubleValue))
            return doubleValue;

        if (Double.TryParse(value as string, NumberStyles.Number,
                CultureInfo.CurrentCulture, out doubleValue))
            return doubleValue;

        // Throwing here lets the binding report the text as a validation error instead of writing
        // a value.
        throw new FormatException("Unable to convert value:" + value);
    }

}
