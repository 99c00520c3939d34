// Stand-in for Telerik UI for WPF: RadMultiColumnComboBox and its grid items source provider.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.MultiColumnComboBox
{
    public class ItemsSourceProviderBase : DependencyObject
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsSourceProviderBase));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }

    public class GridViewItemsSourceProvider : ItemsSourceProviderBase
    {
        public bool AutoGenerateColumns { get; set; } = true;
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection(null);
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.MultiColumnComboBox;

    public class RadMultiColumnComboBox : Control
    {
        public static readonly DependencyProperty ItemsSourceProviderProperty =
            DependencyProperty.Register(nameof(ItemsSourceProvider), typeof(ItemsSourceProviderBase), typeof(RadMultiColumnComboBox));
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(RadMultiColumnComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));
        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register(nameof(DisplayMemberPath), typeof(string), typeof(RadMultiColumnComboBox));
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register(nameof(WatermarkContent), typeof(object), typeof(RadMultiColumnComboBox));

        public ItemsSourceProviderBase ItemsSourceProvider { get => (ItemsSourceProviderBase)GetValue(ItemsSourceProviderProperty); set => SetValue(ItemsSourceProviderProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public object WatermarkContent { get => GetValue(WatermarkContentProperty); set => SetValue(WatermarkContentProperty, value); }
        /// <summary>
        /// Plain flag: setting it, or calling OpenDropDown or CloseDropDown, shows nothing and
        /// cannot be bound, unlike Telerik, where it is a dependency property that opens the
        /// drop-down.
        /// </summary>
        public bool IsDropDownOpen { get; set; }

        public void OpenDropDown() => IsDropDownOpen = true;
        public void CloseDropDown() => IsDropDownOpen = false;

        public event SelectionChangeEventHandler SelectionChanged;

        /// <summary>
        /// Raised only when SelectedItem changes, so typing or picking rows raises nothing in this
        /// stub.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var removed = e.OldValue == null ? new List<object>() : new List<object> { e.OldValue };
            var added = e.NewValue == null ? new List<object>() : new List<object> { e.NewValue };
            ((RadMultiColumnComboBox)d).SelectionChanged?.Invoke(d, new SelectionChangeEventArgs(removed, added));
        }
    }
}
