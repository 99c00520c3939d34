/*
 * Maps a stored unit symbol to the matching UnitOfMeasure in the list passed as the converter
 * parameter, and maps a chosen unit back to its symbol.
 */
using System;
using Quoter;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Markup;

using System.Globalization;

namespace Quoter.Converters
{
  public class UnitOfMeasureSelectionConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      UnitOfMeasure uom = null;
      if (value != null && parameter != null)
      {
        string sUnit = value.ToString();
        UnitOfMeasureList listUnits = parameter as UnitOfMeasureList;
        // SingleOrDefault throws if two units share the symbol, so the symbols in the list must be
        // unique.
        UnitOfMeasure ruleForThisLevel = listUnits.SingleOrDefault(u => u.Symbol == sUnit);
        // handle spelt out volume unit
        if(ruleForThisLevel != null)
        {
          uom = ruleForThisLevel;
        } 
        else
        {
          // An unknown symbol falls back to the single unit whose Symbol is null or empty, or to
          // null if there is none.
          uom = listUnits.SingleOrDefault(u => string.IsNullOrEmpty(u.Symbol));
        }
      }
      return uom;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if(value != null && value is UnitOfMeasure)
      {
        UnitOfMeasure uom = value as UnitOfMeasure;
        return uom.Symbol;
      }
      return value;
    }
  }


}
