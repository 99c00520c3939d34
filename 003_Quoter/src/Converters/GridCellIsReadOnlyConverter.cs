/*
 * Works out whether a Telerik grid cell is read-only from the cell in values[0] and a data column
 * in values[1]. If the column has no IsReadOnlyBinding, the cell column's own IsReadOnly flag
 * decides. If it has one, the binding is evaluated by hand against the cell's data.
 */
using System;
using System.Windows.Data;

using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Quoter.Extensions;
using System.Reflection;
using System.Globalization;

namespace Quoter.Converters;

public class GridCellIsReadOnlyConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var isReadOnly = false;

        var gridCell = values[0] as GridViewCell;
        var target = values[1] as GridViewDataColumn;
        if(target?.IsReadOnlyBinding is null)
        {
            isReadOnly = gridCell.Column?.IsReadOnly ?? false;
        }
        else
        {
            var binding = target.IsReadOnlyBinding;
            var obj = binding.ProvideValue(null);
            var src = binding.Source ?? gridCell.DataContext;

            var propPath = binding?.Path?.Path;
            // Reflection reads the one property named by the path from the binding's Source, or
            // from the cell's DataContext when Source is null; with no path, the source object
            // itself is the value.
            var val = propPath is not null
                ? src?.GetType().GetProperty(propPath).GetValue(src)
                : src;

            if (val is not null && target.IsReadOnlyBinding?.Converter is not null) val = target.IsReadOnlyBinding.Converter.Convert(val, typeof(bool), target.IsReadOnlyBinding.ConverterParameter, CultureInfo.CurrentCulture);
            isReadOnly = val is not null? val.SafeToBool() : false;

        }

        return isReadOnly;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
