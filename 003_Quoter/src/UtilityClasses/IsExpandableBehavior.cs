/*
 * Makes each RadGridView row's IsExpandable follow a property of that row's data item. The
 * property is named by IsExpandableSourcePropertyName and its value runs through one shared
 * converter instance. The binding is set when a row loads and cleared when it unloads, so a row
 * container only carries it while it is shown.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Quoter.UtilityClasses;

public class IsExpandableBehavior : Behavior<RadGridView>
{
    public static readonly DependencyProperty IsExpandableSourcePropertyNameProperty = DependencyProperty.Register(nameof(IsExpandableSourcePropertyName), typeof(string), typeof(IsExpandableBehavior), new PropertyMetadata(default));
    private IValueConverter converter = new Converters.IntegerNotZeroConverter();

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.RowLoaded += OnRowLoaded;
        AssociatedObject.RowUnloaded += OnRowUnloaded;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.RowLoaded -= OnRowLoaded;
        AssociatedObject.RowUnloaded -= OnRowUnloaded;
    }

    public string IsExpandableSourcePropertyName
    {
        get => (string)GetValue(IsExpandableSourcePropertyNameProperty);
        set => SetValue(IsExpandableSourcePropertyNameProperty, value);
    }

    private void OnRowLoaded(object? sender, RowLoadedEventArgs e)
    {
        if (e.Row is GridViewRow row)
        {
            // The path is read when the row loads, so changing the property name later only
            // affects rows loaded afterwards. With no explicit source, the binding resolves
            // against the row's DataContext.
            row.SetBinding(GridViewRow.IsExpandableProperty, new Binding(IsExpandableSourcePropertyName) { Converter = converter });
        }
    }

    private void OnRowUnloaded(object? sender, RowUnloadedEventArgs e)
    {
        if (e.Row is GridViewRow row)
        {
            // Clearing the binding leaves the row's IsExpandable at its local default until the
            // next RowLoaded binds it again.
            BindingOperations.ClearBinding(row, GridViewRow.IsExpandableProperty);
        }
    }
}
