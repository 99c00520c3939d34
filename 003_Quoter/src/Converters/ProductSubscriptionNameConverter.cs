using System;
using System.Globalization;
using System.Windows.Data;
using Quoter.Subscriptions;

namespace Quoter.Converters
{
    /// <summary>
    /// Shows a product's subscription (its FromSubscription identifier) by the subscription's name;
    /// products of the own package (no identifier) give an empty name.
    /// </summary>
    public class ProductSubscriptionNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string identifier = value as string;
            return string.IsNullOrEmpty(identifier) ? string.Empty : SubscriptionNamesCache.Lookup(identifier);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
