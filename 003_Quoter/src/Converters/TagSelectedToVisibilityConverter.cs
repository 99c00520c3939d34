/*
 * Shows a tag marker only when the tag in values[1] is among the tags of the item in values[0],
 * matching tags by Id. The item may be a stage board quote, a quote-view client model (whose tags
 * come from its Quote) or a client-view client model. The first type that matches decides.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using Quoter.QuoteView.ClientView;
using Quoter.DashBoard.Widgets.StageBoard;

namespace Quoter.Converters
{
    public class TagSelectedToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(
          object[] values,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            var tag = values[1] as Quoter.Tags.TagViewModel;
            if(tag is not null)
            {
                var quoteboardItem = values[0] as Quoter.DashBoard.Widgets.StageBoard.StageBoardQuoteViewModel;
                if (quoteboardItem is not null)
                {
                    // `is true` turns a null Tags list into false, so an item with no tag list
                    // gives Hidden.
                    return quoteboardItem.Tags?.Any(t => t.Id == tag.Id) is true ? Visibility.Visible : Visibility.Hidden;
                }
                var quoteview = values[0] as Quoter.QuoteView.ClientView.ClientViewModel;
                if (quoteview is not null)
                {
                    return quoteview.Quote.Tags?.Any(t => t.Id == tag.Id) is true ? Visibility.Visible : Visibility.Hidden;
                }
                var clientview = values[0] as Quoter.ClientView.ClientViewModel;
                if(clientview is not null)
                {
                    return clientview.Tags?.Any(t=>t.Id == tag.Id) is true ? Visibility.Visible : Visibility.Hidden;
                }
            }
            // A missing tag, an unrecognised item or no match yields Hidden rather than Collapsed,
            // so the marker keeps its layout space.
            return Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
