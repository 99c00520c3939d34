/*
 * Maps a stage name to that stage's main status for WPF bindings. Deriving from DependencyObject
 * lets the Stages list itself be set by a binding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using SytaBex.Models;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    public class StageNameToMainStatusConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty StagesProperty = DependencyProperty.Register("Stages", typeof(ICollection<Stage>), typeof(StageNameToMainStatusConverter), null);


        public ICollection<Stage> Stages
        {
            get { return (ICollection<Stage>)GetValue(StagesProperty); }
            set { SetValue(StagesProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stages = Stages;
            // Matching is an exact, case-sensitive name comparison. Null is returned when Stages
            // is unset or when no stage name equals the value's text.
            return stages?.FirstOrDefault(s => s.Name == value?.ToString())?.MainStatus;
         }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
