/*
 * One-way binding converter that wraps a ReportBase in a new ChatSessionViewModel; null or any
 * other value converts to null.
 */
using Quoter.Report;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Quoter.CloudiaAssistant
{
    public class ReportToChatSessionConverter : IValueConverter
    {
        #region IValueConverter Members


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value is ReportBase report)
            {
                // Every conversion builds a new view model, which starts its own session lookup.
                return new ChatSessionViewModel(report);
            }

            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported and throws.
            throw new NotImplementedException();
        }

        #endregion
    }
}
