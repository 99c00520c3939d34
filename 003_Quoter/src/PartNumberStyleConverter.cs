/*
 * Picks a part number style from the global integration setting and ignores the bound value:
 * PastelStyle under Pastel integration, DefaultStyle otherwise. ConvertBack throws, so only
 * one-way bindings can use it.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Quoter.Integration;

namespace Quoter
{
    public class PartNumberStyleConverter : IValueConverter
    {
        public Style DefaultStyle { get; set; }
        public Style PastelStyle { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Global.IntegrationManager.IntegrationStyle == IntegrationType.Pastel) return PastelStyle;
            else return DefaultStyle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
