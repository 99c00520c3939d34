// Stand-in for Telerik UI for WPF: RadDataFilter and RadDataForm (Telerik.Windows.Controls.Data.*).
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.Data.DataForm;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    public class ItemPropertyDefinition
    {
        public string PropertyName { get; set; }
    }
}

namespace Telerik.Windows.Controls.Data.DataForm
{
    public class AutoGeneratingFieldEventArgs : EventArgs
    {
        public string PropertyName { get; set; }
        public DataFormDataField DataField { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadDataFilter : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(IEnumerable), typeof(RadDataFilter));

        public IEnumerable Source { get => (IEnumerable)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        /// <summary>The source as the filter passes it on; the stand-in evaluates no filter, so it is the source itself.</summary>
        public IEnumerable FilteredSource => Source;

        public FilterDescriptorCollection FilterDescriptors { get; } = new FilterDescriptorCollection();
    }

    public class DataFormDataField : ContentControl
    {
        public string Label { get; set; }
        public string Description { get; set; }
        public Binding DataMemberBinding { get; set; }
    }

    public class DataFormComboBoxField : DataFormDataField
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(DataFormComboBoxField));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMemberPath { get; set; }
    }

    public class RadDataForm : Control
    {
        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(RadDataForm));

        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }

        /// <summary>
        /// Never raised in this stub, which generates no fields, whereas Telerik raises it once for
        /// each field it auto-generates.
        /// </summary>
        public event EventHandler<AutoGeneratingFieldEventArgs> AutoGeneratingField;
    }
}

namespace Telerik.Windows.Automation.Peers
{
    public enum AutomationMode
    {
        Disabled,
        Advanced,
    }

    public static class AutomationManager
    {
        public static AutomationMode AutomationMode { get; set; } = AutomationMode.Advanced;
    }
}
