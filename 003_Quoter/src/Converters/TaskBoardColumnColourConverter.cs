/*
 * Picks a brush for a task board column by finding the available stage whose Name equals the
 * column's GroupName text and parsing that stage's Color string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using SytaBex.Models;
using Quoter.Extensions;
using Telerik.Windows.Controls;


namespace Quoter.Converters;

public class TaskBoardColumnColourConverter : IMultiValueConverter
{
  public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {

    var data = values[0].GetDataContextObject<TaskBoardColumn>();
    var availableStages = values[1] as IEnumerable<Stage>;
    var stageName = data.GroupName.ToString();
    var stage = availableStages is not null ? availableStages.FirstOrDefault(s => s.Name == stageName) : null; 
    if (stage is not null)
    {
      // ColorConverter accepts hex or named colour strings and throws on any other string. That
      // exception is dropped, so the column gets no brush (null) instead of breaking the binding.
      try
      {
        Color stageColour = (Color)System.Windows.Media.ColorConverter.ConvertFromString(stage.Color);
        return new SolidColorBrush(stageColour);
      }
      catch (Exception)
      {
        //not interested
      }
    }
    return null;
  }

  public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
  {
    throw new NotImplementedException();
  }
}
