/*
 * Picks one of three styles from a license expiry date: OK if more than 60 days remain, expiring
 * for 1 to 60 days, and expired for 0 or fewer, while a value that isn't a DateTime gets OKStyle.
 * Any style left unassigned is returned as null. Conversion only goes one way.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Xml.Serialization;
using DataObjects;

namespace Quoter.CompanyAdmin
{
    internal class LicenseInfoStyleConverter : System.Windows.Data.IValueConverter
    {
        internal Style OKStyle { get; set; }
        internal Style ExpiringStyle { get; set; }
        internal Style ExpiredStyle { get; set; }
        
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Style s = OKStyle;
            
            if (value is DateTime)
            {
                // Days is the whole days left, truncated toward zero, so 12 hours remaining gives
                // 0 and the expired style.
                int days = ((DateTime)value).Subtract(DateTime.Now).Days;
                if (days > 60)
                    s = OKStyle;
                else if (days > 0)
                    s = ExpiringStyle;
                else
                    s = ExpiredStyle;
            }

            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

}
