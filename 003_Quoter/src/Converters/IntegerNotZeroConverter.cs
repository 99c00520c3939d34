using System;
using System.Globalization;
using System.Windows.Data;

namespace Quoter.Converters
{
    /// <summary>
    /// True when the bound number is not zero, e.g. a child count that makes a row expandable.
    /// Null or text that is not a number gives false.
    /// </summary>
    public class IntegerNotZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;
            try
            {
                return System.Convert.ToInt64(value, culture) != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
