/*
 * Holds independent WPF converters. They cover unit field visibility by product style, currency
 * display, an outline path sized from a content presenter, scroll arrows on price list headers,
 * and a visibility that combines several boolean flags. CurrencyConverter keeps the rate it last
 * displayed so that an edited amount can be divided back into base currency; the other converters
 * keep no fields.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SytaBex.Models;
using Quoter;
using Quoter.Controls;
using Quoter.Extensions;
using TB.ComponentModel;
using System.Windows.Threading;
using System.Windows.Data;

namespace Quoter.Converters
{
  public class UnitFieldVisibilityConverter : IValueConverter
  {
    public object Convert(object value, System.Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
      if (value != null )
      {
        if(parameter != null)
        {
          // The parameter names the dimension and is upper-cased, so "y" and "Y" match. X shows
          // for every style, Y for Area and Volume, and Z for Volume only; any other parameter or
          // base style, or a null value or parameter, gives Collapsed.
          qtProductStyle style = value as qtProductStyle;

          //Volume:   X,Y,Z
          //Area:     X,Y not Z
          //Length:   X not Y,Z
          //x, xy, xyz

          switch (parameter.ToString().ToUpper())
          {
            case "X":
              return System.Windows.Visibility.Visible;
            case "Y":
              switch(style.BaseStyle)
              {
                case ProductStyleEnum.Units:
                  return System.Windows.Visibility.Collapsed;
                case ProductStyleEnum.Area:
                case ProductStyleEnum.Volume:
                  return System.Windows.Visibility.Visible;
              }
              break;
            case "Z":
              switch (style.BaseStyle)
              {
                case ProductStyleEnum.Volume:
                  return System.Windows.Visibility.Visible;
                case ProductStyleEnum.Area:
                case ProductStyleEnum.Units:
                  return System.Windows.Visibility.Collapsed;
              }
              break;
          }
        }
        return System.Windows.Visibility.Collapsed;
      }
      return System.Windows.Visibility.Collapsed;

    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value;
    }
  }

  /// <summary>
  /// lastRate belongs to the converter instance, so when one instance serves several bindings,
  /// ConvertBack divides by whichever rate was displayed most recently.
  /// </summary>
  public class CurrencyConverter : IMultiValueConverter
  {
    // Rate applied by the most recent Convert, used to turn an edited value back into base currency.
    private double lastRate = 1;

    public object Convert(object[] values, System.Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
      double val = values[0].IsConvertibleTo<double>(null) ? values[0].To<double>(null) : 0;
      qtCurrency quoteCurrency = values[1] as qtCurrency;
      if(quoteCurrency != null)
      {
        lastRate = quoteCurrency.Rate;
        // For example, 100 with a currency whose Rate is 1.5 is shown as the symbol followed by
        // 150.00, formatted by the current culture.
        val = val * quoteCurrency.Rate;
        return string.Format("{0} {1:n}", quoteCurrency.Symbol, val);
      }
      else
      {
        // With no currency, the rate resets to 1 and the amount uses the current culture's
        // currency format.
        lastRate = 1;
        return string.Format("{0:C}", val); ;
      }
    }
    //used to edit back to base currency value for grid
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      // The edited value is divided by the rate last used for display to give the base amount.
      double val = value.SafeToDouble();
      // Continuing the example, an edited 150 gives 100 back; a zero rate leaves the value as
      // entered.
      if (lastRate != 0) val = val / lastRate;
      return new object[] { val };
    }
  }

  public class ContentToPathConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();

      ContentPresenter cp = (ContentPresenter)value;
      // Sizes of 10 or less are clamped to 10; larger ones are stretched by 1.4 for height and
      // 1.25 for width. A 40 by 20 presenter therefore gives a width of 50 and a height of 28.
      double height = cp.ActualHeight <= 10 ? 10 : 1.4 * cp.ActualHeight;
      double width = cp.ActualWidth <= 10 ? 10 : 1.25 * cp.ActualWidth;
      // In that example the open outline starts at (1,0), runs down to (1,19.6), curves to
      // (8.4,28), runs along to (50,28) and curves up to (86.4,0).
      pathSegmentCollection.Add(new LineSegment(new Point(1, 0.7 * height), true));
      pathSegmentCollection.Add(new BezierSegment(new Point(1, 0.9 * height),
    new Point((0.1 * height), height), new Point((0.3 * height), height), true));
      pathSegmentCollection.Add(new LineSegment(new Point(width, height), true));
      pathSegmentCollection.Add(new BezierSegment(new Point(width + 0.6 * height, height),
          new Point(width + height, 0), new Point(width + height * 1.3, 0), true));

      PathFigure pathFigure = new PathFigure(new Point(1, 0), pathSegmentCollection, false);

      PathGeometry pg = new PathGeometry();
      pg.Figures.Add(pathFigure);

      return pg;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

  public class PriceHeaderNavigationConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var headerCell = value as Telerik.Windows.Controls.GridView.GridViewHeaderCell;
      if (headerCell is not null)
      {
        // Only a PriceListColumn can show an arrow. The parameter must be exactly the string
        // "Left" or "Right" to match the column's scroll flag.
        if (headerCell.Column is Quoter.PriceListUI.PriceListColumn)
        {
          if ((headerCell.Column as Quoter.PriceListUI.PriceListColumn).IsScrollLeftColumn && object.Equals(parameter, "Left")) return Visibility.Visible;
          if ((headerCell.Column as Quoter.PriceListUI.PriceListColumn).IsScrollRightColumn && object.Equals(parameter, "Right")) return Visibility.Visible;
        }
      }
      return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

 
  public class VisibleFrameFromSelectedRibbonConverter: IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      var visibility = Visibility.Collapsed;
      bool matchAll = (parameter is not null) && parameter.ToString()=="MatchAll";
      // Cast throws when a value is not a bool, and the catch then leaves the result Collapsed.
      try
      {
        // With parameter "MatchAll", every value must be true; otherwise one true value is enough.
        // An empty array counts as all true but not as any.
        if (matchAll && values.Cast<bool>().All(x => x == true))
        {
          visibility = Visibility.Visible;
        }
        else if (!matchAll && values.Cast<bool>().Any(x => x == true))
        {
          visibility = Visibility.Visible;
        }
      }
      catch (Exception)
      {
        // see if we can swallow this exception because 
        // this is a pretty non essential functionality
        // and doesn't need to break the application.
      }

      return visibility;
    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
