/*
 * Extends the Telerik auto-complete box so that its suggestions come from a SQLite table cache.
 * Each dependency property forwards its value into the RadSQLiteFilteringBehavior created in the
 * constructor, which builds the LIKE filter and runs the query when the base control populates.
 * Two attached properties let another element be filled from a chosen row: SourceBox hooks the
 * source control's selection event, and SQLiteFormPopulationField names the column copied into
 * that element. On Tab or Enter the highlighted suggestion is committed and focus moves on, and
 * the drop-arrow command repopulates, using the all-rows marker when the text is blank.
 */
#pragma warning disable CS8600, CS8601, CS8602, CS8603, CS8604, CS8618, CS8625

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quoter.QuoteView.ClientView;
using Telerik.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using Quoter.Integration;
using Quoter.Extensions;
using System;
using System.Windows.Controls.Primitives;

namespace Quoter
{
    public class RadSQLiteAutoCompleteBox : RadAutoCompleteBox
    {
        /// <summary>
        /// TableName has no push in its setter, so the behavior receives the table name only
        /// through OnTableNameChanged, which fires when the value differs from the current one.
        /// </summary>
        public static readonly DependencyProperty TableNameProperty =
            DependencyProperty.Register("TableName", typeof(string),
                typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(string.Empty, OnTableNameChanged));
        public string TableName
        {
            get => (string)GetValue(TableNameProperty);
            set => SetValue(TableNameProperty, value);
        }

        private static void OnTableNameChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (source_control is RadSQLiteAutoCompleteBox src) ((RadSQLiteFilteringBehavior)src.FilteringBehavior).TableName = (string)eventArgs.NewValue;
        }

        public static readonly DependencyProperty SearchFieldsProperty =
            DependencyProperty.Register("SearchFields", typeof(string),
                typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(string.Empty, OnSearchFieldsChanged));
        public string SearchFields
        {
            get => (string)GetValue(SearchFieldsProperty);
            set
            {
                // The change callback already forwards values set through SetValue, including XAML
                // and bindings that bypass this wrapper; the direct assignment below repeats it
                // for code that calls the setter.
                SetValue(SearchFieldsProperty, value);
                ((RadSQLiteFilteringBehavior)FilteringBehavior).SearchFields = value;
            }
        }

        private static void OnSearchFieldsChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Assigning SearchFields rebuilds the behavior's SQL filter. If DisplayField or
            // OrderBy are still empty, it also fills them from the first field and from the whole
            // field list.
            if (source_control is RadSQLiteAutoCompleteBox src) ((RadSQLiteFilteringBehavior)src.FilteringBehavior).SearchFields = (string)eventArgs.NewValue;
        }

        public static readonly DependencyProperty OrderByProperty =
            DependencyProperty.Register("OrderBy", typeof(string),
                typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(string.Empty, OnOrderByChanged));
        public string OrderBy
        {
            get => (string)GetValue(OrderByProperty);
            set
            {
                SetValue(OrderByProperty, value);
                ((RadSQLiteFilteringBehavior)FilteringBehavior).OrderBy = value;
            }
        }

        private static void OnOrderByChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (source_control is RadSQLiteAutoCompleteBox src) ((RadSQLiteFilteringBehavior)src.FilteringBehavior).OrderBy = (string)eventArgs.NewValue;
        }

        public static readonly DependencyProperty DisplayFieldProperty =
            DependencyProperty.Register("DisplayField", typeof(string),
                typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(string.Empty, OnDisplayFieldChanged));
        public string DisplayField
        {
            get => (string)GetValue(DisplayFieldProperty);
            set
            {
                // Forwarded as DisplayMemberPath, which FindMatchingItems stamps onto every
                // returned row. If it is set before SearchFields, the first search field no longer
                // takes its place.
                SetValue(DisplayFieldProperty, value);
                ((RadSQLiteFilteringBehavior)FilteringBehavior).DisplayMemberPath = value;
            }
        }

        private static void OnDisplayFieldChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (source_control is RadSQLiteAutoCompleteBox src) ((RadSQLiteFilteringBehavior)src.FilteringBehavior).DisplayMemberPath = (string)eventArgs.NewValue;
        }

        public static readonly DependencyProperty MinCharactersProperty =
            DependencyProperty.Register("MinCharacters", typeof(int),
                typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(0, OnMinCharactersChanged));
        /// <summary>
        /// A value of 0 turns the length check off. A positive value makes typed searches shorter
        /// than it return nothing, though the all-rows marker still passes.
        /// </summary>
        public int MinCharacters
        {
            get => (int)GetValue(MinCharactersProperty);
            set
            {
                SetValue(MinCharactersProperty, value);
                ((RadSQLiteFilteringBehavior)FilteringBehavior).MinCharacters = value;
            }
        }

        private static void OnMinCharactersChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (source_control is RadSQLiteAutoCompleteBox src) ((RadSQLiteFilteringBehavior)src.FilteringBehavior).MinCharacters = (int)eventArgs.NewValue;
        }

        /// <summary>
        /// The function receives the matched rows and ExtraFilterParameter and returns the rows
        /// actually shown; when it is null, the query result is used as is.
        /// </summary>
        public static readonly DependencyProperty ExtraFilterFunctionProperty =
            DependencyProperty.Register("ExtraFilterFunction", typeof(Func<IEnumerable<object>, object, IEnumerable<object>>),
                typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(null, OnExtraFilterFunctionChanged));
        public Func<IEnumerable<object>, object, IEnumerable<object>> ExtraFilterFunction
        {
            get => (Func<IEnumerable<object>, object, IEnumerable<object>>)GetValue(ExtraFilterFunctionProperty);
            set => SetValue(ExtraFilterFunctionProperty, value);
        }

        private static void OnExtraFilterFunctionChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (source_control is RadSQLiteAutoCompleteBox src) ((RadSQLiteFilteringBehavior)src.FilteringBehavior).ExtraFilterFunc = (Func<IEnumerable<object>, object, IEnumerable<object>>)eventArgs.NewValue;
        }

        public static readonly DependencyProperty ExtraFilterParameterProperty =
            DependencyProperty.Register("ExtraFilterParameter", typeof(object),
                typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(null, OnExtraFilterParameterChanged));
        public object ExtraFilterParameter
        {
            get => GetValue(ExtraFilterParameterProperty);
            set => SetValue(ExtraFilterParameterProperty, value);
        }

        private static void OnExtraFilterParameterChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (source_control is RadSQLiteAutoCompleteBox src) ((RadSQLiteFilteringBehavior)src.FilteringBehavior).ExtraFilterParameter = eventArgs.NewValue;
        }

        /// <summary>
        /// Attached to a target element, this names the column of the selected row whose value
        /// OnSelectSetValue writes into that element. When it is empty, the element is never
        /// filled.
        /// </summary>
        public static readonly DependencyProperty SQLiteFormPopulationFieldProperty = DependencyProperty.RegisterAttached("SQLiteFormPopulationField",
            typeof(string), typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(string.Empty));

        public static string? GetSQLiteFormPopulationField(DependencyObject obj)
        {
            return (string?) obj.GetValue(SQLiteFormPopulationFieldProperty);
        }

        public static void SetSQLiteFormPopulationField(DependencyObject obj, string? value)
        {
            obj.SetValue(SQLiteFormPopulationFieldProperty, value);
        }



        /// <summary>
        /// Attached to a target element and set to the control whose selection drives it. Assigning
        /// it subscribes to that control's SelectionChanged event.
        /// </summary>
        public static readonly DependencyProperty SourceBoxProperty =
            DependencyProperty.RegisterAttached("SourceBox", typeof(object),
            typeof(RadSQLiteAutoCompleteBox), new UIPropertyMetadata(null, OnSourceBoxChanged));

        public static object? GetSourceBox(DependencyObject obj)
        {
            return obj.GetValue(SourceBoxProperty);
        }

        public static void SetSourceBox(DependencyObject obj, object? value)
        {
            obj.SetValue(SourceBoxProperty, value);
        }

        private static void OnSourceBoxChanged(DependencyObject source_control, DependencyPropertyChangedEventArgs eventArgs)
        {
            // A null new value, such as clearing the property, subscribes nothing.
            if (source_control == null || eventArgs.NewValue == null) return;
            object d = eventArgs.NewValue;
            // The branches are tested in this order, so the first matching type decides which
            // handler is attached.
            if (d is RadSQLiteAutoCompleteBox box) {
                RadSQLiteAutoCompleteBox sqLiteAutoCompleteBox = box;
                sqLiteAutoCompleteBox.SelectionChanged += delegate (object o, SelectionChangedEventArgs e) {
                    // This reacts only after the drop-down has closed, so selections made while
                    // the list is still open do not fill the target. The added item must already
                    // be a FormattingDataRow.
                    if (!box.IsDropDownOpen && e.AddedItems.Count > 0 && e.AddedItems[0] is FormattingDataRow) {
                        RadSQLiteAutoCompleteBox.OnSelectSetValue(source_control, e.AddedItems[0] as FormattingDataRow);
                    }
                };
            } else if (eventArgs.NewValue is RadMultiColumnComboBox radMultiColumnComboBox) {
                radMultiColumnComboBox.SelectionChanged += (object o, SelectionChangeEventArgs e) => {
                    if (e.AddedItems is not null) {
                        // Only the first added item is used, and it is unwrapped to its DataRow if
                        // needed.
                        object? value = e.AddedItems.Cast<object>().FirstOrDefault();
                        if (value is not null) {
                            var val = ExtractFormattingDataRow(value);
                            if (val != null) OnSelectSetValue(source_control, val);
                        }
                    }
                };
            } else if (eventArgs.NewValue is Selector selector) {
                selector.SelectionChanged += delegate (object o, SelectionChangedEventArgs e) {
                    if (e.AddedItems.Count > 0) {
                        FormattingDataRow? row = ExtractFormattingDataRow(e.AddedItems[0]);
                        if (row != null) OnSelectSetValue(source_control, row);
                    }
                };
            }
        }

        /// <summary>
        /// Returns the item itself if it is a FormattingDataRow. Otherwise it returns the value of
        /// a public property named DataRow, found by reflection, when that value is a
        /// FormattingDataRow, and null in every other case, including a null item.
        /// </summary>
        private static FormattingDataRow? ExtractFormattingDataRow(object? item)
        {
            if (item is FormattingDataRow row) return row;
            var prop = item?.GetType().GetProperty("DataRow");
            return prop?.GetValue(item) as FormattingDataRow;
        }

        public static void OnSelectSetValue(DependencyObject element, FormattingDataRow? row)
        {
            // The element's population field picks the column; an element without one is left
            // untouched.
            string? field = element.GetValue(RadSQLiteAutoCompleteBox.SQLiteFormPopulationFieldProperty).SafeToString();
            if (!string.IsNullOrEmpty(field))
            {
                // Any exception thrown while reading the row or setting the element is caught
                // below and discarded.
                try
                {
                    var viewModel = element.GetDataContextObject<ClientViewModel>();
                    // While the ClientViewModel's quote has a blank number, any value is written,
                    // even an empty one. Once the quote has a number, only non-blank values
                    // overwrite. For example, a numbered quote with an empty column changes
                    // nothing. A missing view model or quote makes the first test false.
                    if ((viewModel?.Quote?.QuoteNumber.IsNullOrWhiteSpace() == true) || (row[field]).SafeToString().IsNullOrWhiteSpace() == false)
                    {
                        // Element types are checked in this order and only the first match is set;
                        // elements of any other type are ignored.
                        if (element is RadWatermarkTextBox)
                        {
                            (element as RadWatermarkTextBox).Text = row[field].SafeToString();
                        }
                        else if (element is TextBox)
                        {
                            (element as TextBox).Text = row[field].SafeToString();
                        }
                        else if (element is ComboBox combo)
                        {
                            // Editable combos receive the value as text, others as the selected
                            // item.
                            if (combo.IsEditable) combo.Text = row[field].SafeToString(); else combo.SelectedItem = row[field].SafeToString();
                        }
                        else if (element is RadComboBox radCombo)
                        {
                            if (radCombo.IsEditable) radCombo.Text = row[field].SafeToString(); else radCombo.SelectedItem = row[field].SafeToString();
                        }
                        else if (element is RadSQLiteAutoCompleteBox)
                        {
                            (element as RadSQLiteAutoCompleteBox).SearchText = row[field].SafeToString();
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Created once in the static constructor and bound on each instance to
        /// OnComboDropArrowClick in the instance constructor.
        /// </summary>
        public static RoutedCommand ComboDropArrowClickCommand { get; private set; }

        static RadSQLiteAutoCompleteBox()
        {
            ComboDropArrowClickCommand = new RoutedCommand("ComboDropArrowClickCommand", typeof(RadSQLiteAutoCompleteBox));
        }

        public RadSQLiteAutoCompleteBox()
        {
            CommandBindings.Add(new CommandBinding(ComboDropArrowClickCommand, OnComboDropArrowClick));
            // The behavior is built from the properties' current values, which are still the empty
            // defaults here. Later assignments reach it through the change callbacks.
            FilteringBehavior = new RadSQLiteFilteringBehavior(TableName, DisplayField, SearchFields, OrderBy) { Parent = this };
            SelectionChanged += RadSQLiteAutoCompleteBox_SelectionChanged;
            IsTabStop = true;
        }

        private void RadSQLiteAutoCompleteBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = sender as RadSQLiteAutoCompleteBox;
            if (e.AddedItems.Count > 0)
            {
                // After a selection, the chosen item's ToString text replaces the search text.
                box.SearchText = e.AddedItems[0].ToString();
            }
        }

        /// <summary>
        /// This hides the base Populate rather than overriding it, so only calls made through this
        /// type or a subclass get the blank-to-all substitution. For example, "  " becomes the
        /// all-rows marker, which FindMatchingItems turns into an empty prefix that matches every
        /// row.
        /// </summary>
        public new void Populate(string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText)) searchText = RadSQLiteFilteringBehavior.AllFilter;
            base.Populate(searchText);
        }

        private static void OnComboDropArrowClick(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is RadSQLiteAutoCompleteBox)
            {
                var box = sender as RadSQLiteAutoCompleteBox;
                box.Focus();
                // Focus comes first, then the box populates with the current text, so a blank box
                // lists all rows.
                box.Populate(box.SearchText);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            RadAutoCompleteBox autoCompleteBox = this;
            // Only Tab and Enter while the suggestion list is open are handled here.
            if (autoCompleteBox.IsDropDownOpen && (e.Key == Key.Tab || e.Key == Key.Enter))
            {
                // Reads the highlighted position from the template's list part; if the part is
                // missing, index 0, the first suggestion, is used.
                var listBox = (RadListBox)Template.FindName("PART_ListBox", this);
                int highlightedIndex = 0;
                if (listBox != null)
                {
                    highlightedIndex = listBox.HighlightedIndex;
                }

                // Walks FilteredItems to the highlighted position because it is only enumerable. A
                // negative or too-large index selects nothing.
                int index = 0;
                foreach (object item in FilteredItems)
                {
                    if (index == highlightedIndex)
                    {
                        autoCompleteBox.SelectedItem = item;
                        break;
                    }
                    index++;
                }

                var textBox = autoCompleteBox.ChildrenOfType<RadWatermarkTextBox>().FirstOrDefault();
                if (textBox != null)
                {
                    // With Shift, focus moves back; with no modifier, focus moves forward. Both
                    // mark the key handled, while other modifier combinations leave focus and the
                    // event alone.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                    {
                        textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        e.Handled = true;
                    }
                    else if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        e.Handled = true;
                    }
                }
            }
        }

        private bool IsChild(FrameworkElement child)
        {
            // Reports whether the element is among this box's FrameworkElement descendants.
            return this.ChildrenOfType<FrameworkElement>().Contains(child);
        }
    }
}
