// Stand-in for Telerik UI for WPF: input controls (combo boxes, watermark/password/masked/numeric inputs, date pickers, rating, slider, colour pickers, autocomplete).
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadComboBox : ComboBox
    {
        public bool AllowMultipleSelection { get; set; }

        /// <summary>
        /// Nothing here keeps SelectedItems in step with the selection, and AllowMultipleSelection
        /// has no effect. In Telerik the collection lists the items the user has selected.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> SelectedItems { get; } = new System.Collections.ObjectModel.ObservableCollection<object>();
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register(nameof(WatermarkContent), typeof(object), typeof(RadWatermarkTextBox));
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(RadWatermarkTextBox));

        public object WatermarkContent { get => GetValue(WatermarkContentProperty); set => SetValue(WatermarkContentProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    }

    /// <summary>
    /// The stub does no masking, so a password kept in Text is shown as typed. Telerik's password
    /// box hides the characters.
    /// </summary>
    public class RadPasswordBox : RadWatermarkTextBox
    {
        /// <summary>The typed password; the stand-in keeps it in Text.</summary>
        public string Password { get => Text; set => Text = value; }
    }

    public class RadMaskedInputBase : Control
    {
    }

    public class RadMaskedNumericInput : RadMaskedInputBase
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double?), typeof(RadMaskedNumericInput),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadMaskedNumericInput)d).RaiseEvent(new RadRoutedEventArgs(ValueChangedEvent, d))));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMaskedNumericInput));

        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>The value as the input shows it.</summary>
        public string Text => Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;

        public event RadRoutedEventHandler ValueChanged { add => AddHandler(ValueChangedEvent, value); remove => RemoveHandler(ValueChangedEvent, value); }
    }

    public class RadNumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double?), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Minimum is not enforced here, and there is no Maximum. With Minimum 5, setting Value to
        /// 2 leaves 2, whereas Telerik clamps Value into its range.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(RadNumericUpDown));

        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    }

    public enum InputMode
    {
        DatePicker,
        TimePicker,
        DateTimePicker,
    }

    public class RadDateTimePicker : Control
    {
        /// <summary>
        /// SelectedValue, SelectedDate, SelectedTime and CurrentDateTimeText are separate values
        /// here, so setting one leaves the others unchanged. Telerik keeps the date and time parts
        /// in step with SelectedValue.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register(nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register(nameof(SelectedDate), typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register(nameof(SelectedTime), typeof(TimeSpan?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty CurrentDateTimeTextProperty =
            DependencyProperty.Register(nameof(CurrentDateTimeText), typeof(string), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty InputModeProperty =
            DependencyProperty.Register(nameof(InputMode), typeof(InputMode), typeof(RadDateTimePicker), new PropertyMetadata(InputMode.DateTimePicker));
        public static readonly DependencyProperty DateTimeWatermarkContentProperty =
            DependencyProperty.Register(nameof(DateTimeWatermarkContent), typeof(object), typeof(RadDateTimePicker));
        public static readonly DependencyProperty CultureProperty =
            DependencyProperty.Register(nameof(Culture), typeof(CultureInfo), typeof(RadDateTimePicker));

        public DateTime? SelectedValue { get => (DateTime?)GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public TimeSpan? SelectedTime { get => (TimeSpan?)GetValue(SelectedTimeProperty); set => SetValue(SelectedTimeProperty, value); }
        public string CurrentDateTimeText { get => (string)GetValue(CurrentDateTimeTextProperty); set => SetValue(CurrentDateTimeTextProperty, value); }
        public InputMode InputMode { get => (InputMode)GetValue(InputModeProperty); set => SetValue(InputModeProperty, value); }
        public object DateTimeWatermarkContent { get => GetValue(DateTimeWatermarkContentProperty); set => SetValue(DateTimeWatermarkContentProperty, value); }
        public CultureInfo Culture { get => (CultureInfo)GetValue(CultureProperty); set => SetValue(CultureProperty, value); }
        public bool IsDropDownOpen { get; set; }

        /// <summary>
        /// Never raised in this stub, so handlers attached here do not run.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;
    }

    public class RadDatePicker : RadDateTimePicker
    {
        public RadDatePicker() { InputMode = InputMode.DatePicker; }
    }

    public class RadRating : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double?), typeof(RadRating),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadRating)d).RaiseEvent(new RoutedPropertyChangedEventArgs<double?>((double?)e.OldValue, (double?)e.NewValue, ValueChangedEvent))));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double?>), typeof(RadRating));

        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged { add => AddHandler(ValueChangedEvent, value); remove => RemoveHandler(ValueChangedEvent, value); }
    }

    public class RadSlider : Slider
    {
    }

    public class RadListBox : ListBox
    {
        public int HighlightedIndex { get; set; }
    }

    public class RadColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(System.Windows.Media.Color), typeof(RadColorPicker));

        public System.Windows.Media.Color SelectedColor { get => (System.Windows.Media.Color)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
    }

    public class RadColorEditor : Control
    {
    }
}

namespace Telerik.Windows.Controls.ColorEditor.Pad
{
    /// <summary>The colour pad inside RadColorEditor.</summary>
    public class Pad : Control
    {
    }
}

namespace Telerik.Windows.Controls
{

    public enum TextSearchMode
    {
        StartsWith,
        Contains,
    }

    public interface IFilteringBehavior
    {
        IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode);
    }

    public class FilteringBehavior : IFilteringBehavior
    {
        /// <summary>The items whose text starts with (or, in Contains mode, holds) the search text, ignoring case.</summary>
        public virtual IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            searchText ??= string.Empty;
            return items.Cast<object>().Except(escapedItems ?? Enumerable.Empty<object>()).Where(item =>
            {
                // Items are matched by their ToString text and textSearchPath is ignored. Telerik
                // reads the text from the property that path names.
                string text = item?.ToString() ?? string.Empty;
                return textSearchMode == TextSearchMode.Contains
                    ? text.Contains(searchText, StringComparison.OrdinalIgnoreCase)
                    : text.StartsWith(searchText, StringComparison.OrdinalIgnoreCase);
            }).ToList();
        }
    }

    public class RadAutoCompleteBox : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteBox));
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register(nameof(SearchText), typeof(string), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(RadAutoCompleteBox));
        public static readonly DependencyProperty FilteringBehaviorProperty =
            DependencyProperty.Register(nameof(FilteringBehavior), typeof(IFilteringBehavior), typeof(RadAutoCompleteBox));
        public static readonly DependencyProperty TextSearchModeProperty =
            DependencyProperty.Register(nameof(TextSearchMode), typeof(TextSearchMode), typeof(RadAutoCompleteBox), new PropertyMetadata(TextSearchMode.StartsWith));

        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadAutoCompleteBox));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string SearchText { get => (string)GetValue(SearchTextProperty); set => SetValue(SearchTextProperty, value); }
        public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }
        public IFilteringBehavior FilteringBehavior { get => (IFilteringBehavior)GetValue(FilteringBehaviorProperty); set => SetValue(FilteringBehaviorProperty, value); }
        public TextSearchMode TextSearchMode { get => (TextSearchMode)GetValue(TextSearchModeProperty); set => SetValue(TextSearchModeProperty, value); }

        /// <summary>The items the last Populate found.</summary>
        public IEnumerable<object> FilteredItems { get; private set; } = Array.Empty<object>();

        public event SelectionChangedEventHandler SelectionChanged { add => AddHandler(SelectionChangedEvent, value); remove => RemoveHandler(SelectionChangedEvent, value); }

        /// <summary>Runs the filtering behaviour over the items for the given text.</summary>
        public void Populate(string searchText)
        {
            // Populate runs only when it is called. Changing SearchText does not filter here,
            // unlike Telerik's box, which filters as the user types.
            IList items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var behavior = FilteringBehavior ?? new FilteringBehavior();
            FilteredItems = behavior.FindMatchingItems(searchText, items, Enumerable.Empty<object>(), null, TextSearchMode)?.ToList() ?? new List<object>();
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var removed = e.OldValue == null ? new object[0] : new[] { e.OldValue };
            var added = e.NewValue == null ? new object[0] : new[] { e.NewValue };
            ((RadAutoCompleteBox)d).RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }
    }
}
