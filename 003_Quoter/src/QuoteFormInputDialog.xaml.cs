using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using XSLFormFieldProcessor;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for QuoteFormInputDialog.xaml
    /// </summary>
    public partial class QuoteFormInputDialog : Window
    {
        Processor m_xslFormProcessor;
        Dictionary<FormField, UIElement> m_fieldDictionary;

        // Form layout metrics. All lengths are in device-independent pixels.
        //   ColumnGap      – spacing between the two fields of a row.
        //   FieldSpacing   – vertical space between two fields in a column.
        //   RequiredMarkerWidth – width of the column reserved for the
        //                         required-field marker.
        //   NestedGroupIndent  – space below a sub group and above a check box.
        private const double ColumnGap = 24;
        private const double FieldSpacing = 8;
        private const double RequiredMarkerWidth = 26;
        private const double NestedGroupIndent = 12;

        public QuoteFormInputDialog()
        {
            InitializeComponent();
            imageHeader.Source = HelperFunctions.TryGetBrandingImage(@"Menu_Icon_2024.png");
            m_fieldDictionary = new Dictionary<FormField, UIElement>();
        }

        internal Processor XslFormProcessor
        {
            get
            {
                return m_xslFormProcessor;
            }
            set
            {
                m_xslFormProcessor = value;
                // Every assignment rebuilds the whole form from the processor's elements, and the
                // field controls exist only after this runs. A null value fails in
                // CreateFieldControls, which reads Name at once.
                CreateFieldControls();
            }
        }

        private void CreateFieldControls()
        {
            // Set caption
            labelHeader.Content = m_xslFormProcessor.Name;

            // Clear existing display control(s)
            m_fieldDictionary.Clear();
            // Both must be emptied before a rebuild. CreateFieldRow uses Dictionary.Add, which
            // throws if a key from the previous build is still present.
            formContent.Children.Clear();

            // Form metadata authored in the XML is laid out in two columns. Fields and
            // ungrouped labels accumulate in a run; a group gets a full-width, labelled
            // block of its own. A section heading leads its two columns - no rule above
            // the first section, so there is none above the first row either.
            List<FormElement> run = new List<FormElement>();

            foreach (FormElement element in XslFormProcessor.Elements)
            {
                if (element is FormGroup group)
                {
                    // The pending run is flushed before the group so the form keeps the document
                    // order of its elements.
                    AddColumnRun(run);
                    AddBlock(CreateSection(group));
                }
                else
                {
                    run.Add(element);
                }
            }

            // This flushes the run that follows the last group. AddColumnRun ignores an empty run.
            AddColumnRun(run);
        }

        /// <summary>
        /// Lay out a run of fields and ungrouped labels in two columns, leaving
        /// the shorter column simply empty.
        /// </summary>
        private void AddColumnRun(List<FormElement> run)
        {
            if (run.Count == 0)
                return;

            AddBlock(CreateColumns(run));
            // The caller reuses this list, so it is emptied once its controls have been built.
            run.Clear();
        }

        /// <summary>
        /// Rules divide the form into groups; everything else reads on the form's own ground.
        /// </summary>
        private void AddBlock(FrameworkElement block)
        {
            // A rule goes only between blocks, never above the first one. An empty form gets no
            // rule at all.
            if (formContent.Children.Count > 0)
            {
                formContent.Children.Add(new Border
                {
                    Height = 1,
                    Margin = new Thickness(0, 8, 0, 14),
                    Style = (Style)Resources["GroupRuleStyle"]
                });
            }

            formContent.Children.Add(block);
        }

        private FrameworkElement CreateSection(FormGroup group)
        {
            StackPanel section = new StackPanel();

            section.Children.Add(new TextBlock
            {
                Text = group.Label,
                Style = (Style)Resources["SectionHeadingStyle"]
            });

            section.Children.Add(CreateColumns(group.Elements));

            return section;
        }

        /// <summary>
        /// Lay out elements in two equal columns. The i-th row holds elements 2i and
        /// 2i+1; a missing second entry leaves that column empty. Where a sub group
        /// is paired with a standalone element, the standalone element is moved down
        /// so it sits level with the sub group's first element, below its heading.
        /// </summary>
        private Grid CreateColumns(IList<FormElement> elements)
        {
            Grid columns = new Grid();
            columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ColumnGap) });
            columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Row r holds elements 2r and 2r+1. With 5 elements this gives rows 0, 1 and 2, and
            // row 2 holds only elements[4], in the left column.
            for (int i = 0; i < elements.Count; i += 2)
            {
                columns.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                FrameworkElement left = CreateFormElement(elements[i], false);
                FrameworkElement right = (i + 1 < elements.Count)
                    ? CreateFormElement(elements[i + 1], false)
                    : null;

                // Only a mixed pair needs moving. Two sub groups both open with a heading and are
                // already level, and two plain elements have no heading to clear.
                if ((right != null) && ((elements[i] is FormGroup) != (elements[i + 1] is FormGroup)))
                {
                    // The cast to Panel holds because a sub group built with nested false is
                    // returned as its bare StackPanel. Only nested sub groups are wrapped in a
                    // DockPanel.
                    if (elements[i] is FormGroup)
                        right = AlignBelowHeading(right, (Panel)left);
                    else
                        left = AlignBelowHeading(left, (Panel)right);
                }

                Grid.SetRow(left, i / 2);
                columns.Children.Add(left);

                if (right != null)
                {
                    Grid.SetRow(right, i / 2);
                    // Column 1 is the fixed ColumnGap spacer, so the right cell goes into column
                    // 2.
                    Grid.SetColumn(right, 2);
                    columns.Children.Add(right);
                }
            }

            return columns;
        }

        /// <summary>
        /// Lead the cell with a spacer as tall as the sub group's heading - bound to
        /// the heading's actual height and margin - so the cell sits level with the
        /// sub group's first element.
        /// </summary>
        private static FrameworkElement AlignBelowHeading(FrameworkElement cell, Panel subGroup)
        {
            // CreateSubGroup always adds the heading TextBlock as the first child, so this cast
            // relies on that order.
            FrameworkElement heading = (FrameworkElement)subGroup.Children[0];

            Border spacer = new Border { Margin = heading.Margin };
            // ActualHeight excludes the margin, so the spacer copies the heading's margin and
            // binds only its height. Binding instead of a fixed value keeps the pair level when
            // the heading wraps to two lines or its style changes.
            spacer.SetBinding(FrameworkElement.HeightProperty, new Binding("ActualHeight") { Source = heading });

            StackPanel aligned = new StackPanel();
            aligned.Children.Add(spacer);
            aligned.Children.Add(cell);
            return aligned;
        }

        private FrameworkElement CreateFormElement(FormElement element, bool insideSubGroup)
        {
            if (element is FormGroup group)
                return CreateSubGroup(group, insideSubGroup);

            if (element is FormLabel label)
            {
                return new TextBlock
                {
                    Text = label.Text,
                    Style = (Style)Resources["FormLabelStyle"]
                };
            }

            return CreateFieldRow((FormField)element);
        }

        private FrameworkElement CreateSubGroup(FormGroup group, bool nested)
        {
            StackPanel panel = new StackPanel();

            panel.Children.Add(new TextBlock
            {
                Text = group.Label,
                Style = (Style)Resources["SubGroupHeadingStyle"]
            });

            foreach (FormElement element in group.Elements)
            {
                panel.Children.Add(CreateFormElement(element, true));
            }

            // A top-level sub group is returned bare, with bottom spacing. Only sub groups inside
            // another sub group get the left rule.
            if (!nested)
            {
                panel.Margin = new Thickness(0, 0, 0, NestedGroupIndent);
                return panel;
            }

            // A thin rule runs the depth of the nested group so the eye follows it back
            // to the enclosing one. It belongs to the sub group's own width, not to the
            // enclosing row - a rule beside one field would imply a neighbour.
            Border rule = new Border
            {
                Width = 2,
                Margin = new Thickness(0, 0, 10, 0),
                Style = (Style)Resources["GroupRuleStyle"]
            };
            // LastChildFill is on by default, so the panel fills the width beside the rule.
            DockPanel.SetDock(rule, Dock.Left);

            return new DockPanel
            {
                Margin = new Thickness(0, 2, 0, 8),
                Children = { rule, panel }
            };
        }

        /// <summary>
        /// These are the types whose control InputFromField builds with the field label as its own
        /// Label. For them CreateFieldRow adds no caption above the input.
        /// </summary>
        private static bool HasFloatingLabel(FormField field)
        {
            return field.FieldType == FormFieldType.Undefined
                || field.FieldType == FormFieldType.String
                || field.FieldType == FormFieldType.Text
                || field.FieldType == FormFieldType.Number
                || field.FieldType == FormFieldType.Currency;
        }

        /// <summary>
        /// A field is a caption over its input, with the required marker held at the
        /// input's right in the column set aside for it.
        /// </summary>
        private Grid CreateFieldRow(FormField field)
        {
            Grid grid = new Grid { Margin = new Thickness(0, 0, 0, FieldSpacing) };
            // MinWidth keeps the input at least 80 wide in a narrow column. The marker column
            // stays fixed at RequiredMarkerWidth.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 80 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(RequiredMarkerWidth) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }); // caption
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }); // input

            // InputFromField only creates FrameworkElement controls, so this cast holds.
            FrameworkElement input = (FrameworkElement)InputFromField(field);
            Grid.SetRow(input, 1);

            if (input is System.Windows.Controls.CheckBox checkBox)
            {
                // A check box carries its own caption.
                checkBox.Content = field.Label;
                checkBox.Margin = new Thickness(0, NestedGroupIndent, 0, 0);
            }
            else if (!HasFloatingLabel(field))
            {
                // Inputs without a label of their own get a caption above them.
                // The tool tip shows a caption clipped by the column width.
                grid.Children.Add(new TextBlock
                {
                    Text = field.Label,
                    ToolTip = field.Label,
                    Style = (Style)Resources["FieldCaptionStyle"]
                });
            }
            
            grid.Children.Add(input);

            if (field.Required)
            {
                Image marker = new Image
                {
                    Style = Resources["RequiredStyle"] as Style,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right
                };
                // The marker shares the input's row, so it is centred against the input and not
                // the caption.
                Grid.SetRow(marker, 1);
                Grid.SetColumn(marker, 1);
                grid.Children.Add(marker);
            }

            // Add throws ArgumentException if the same field appears twice in the form. OK_Click
            // looks up its focus and highlight targets in this map.
            m_fieldDictionary.Add(field, input);

            return grid;
        }

        private UIElement InputFromField(FormField field)
        {
            UIElement ctrl = null;

            // Each control gets one TwoWay binding with path Value. It resolves against the
            // FormField that is set as DataContext at the end of this method, so edits are written
            // back to the field.
            Binding valueBinding = new Binding("Value");
            valueBinding.Mode = BindingMode.TwoWay;

            switch (field.FieldType)
            {
                case FormFieldType.Boolean:
                    ctrl = new System.Windows.Controls.CheckBox();
                    ((System.Windows.Controls.CheckBox)ctrl).SetBinding(System.Windows.Controls.CheckBox.IsCheckedProperty, valueBinding);
                    break;


                // A CultureInfo created by name is writable, which is why its date and time
                // patterns can be overridden below. The patterns give year-month-day dates and
                // 24-hour times.
                case FormFieldType.Date:
                    ctrl = new Telerik.Windows.Controls.RadDatePicker();
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).DateTimeWatermarkContent = "Enter date";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).InputMode = Telerik.Windows.Controls.InputMode.DatePicker;
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture = new System.Globalization.CultureInfo("en-US");
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture.DateTimeFormat.ShortTimePattern = "HH:mm";
                    // Date binds CurrentDateTimeText, a string, so StringFormat shapes the text
                    // written to the field: a four-digit year, then a two-digit month and day,
                    // separated by dashes.
                    valueBinding.StringFormat = "yyyy-MM-dd";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).SetBinding(Telerik.Windows.Controls.RadDatePicker.CurrentDateTimeTextProperty, valueBinding);
                    break;

                case FormFieldType.DateTime:
                    ctrl = new Telerik.Windows.Controls.RadDatePicker();
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).DateTimeWatermarkContent = "Enter date and time";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).InputMode = Telerik.Windows.Controls.InputMode.DateTimePicker;
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture = new System.Globalization.CultureInfo("en-US");
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture.DateTimeFormat.ShortTimePattern = "HH:mm";
                    valueBinding.StringFormat = "yyyy-MM-dd HH:mm";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).SetBinding(Telerik.Windows.Controls.RadDatePicker.SelectedValueProperty, valueBinding);
                    break;

                case FormFieldType.Time:
                    ctrl = new Telerik.Windows.Controls.RadDatePicker();
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).DateTimeWatermarkContent = "Enter time";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).InputMode = Telerik.Windows.Controls.InputMode.TimePicker;
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture = new System.Globalization.CultureInfo("en-US");
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).Culture.DateTimeFormat.ShortTimePattern = "HH:mm";
                    valueBinding.StringFormat = "HH:mm";
                    ((Telerik.Windows.Controls.RadDatePicker)ctrl).SetBinding(Telerik.Windows.Controls.RadDatePicker.SelectedTimeProperty, valueBinding);
                    break;

                case FormFieldType.Number:
                case FormFieldType.Currency:
                    ctrl = new Telerik.Windows.Controls.RadWatermarkTextBox { Label = field.Label };
                    TextBoxMaskBehavior.SetMask(ctrl as Telerik.Windows.Controls.RadWatermarkTextBox, MaskType.Decimal);
                    valueBinding.StringFormat = "g";
                    ((Telerik.Windows.Controls.RadWatermarkTextBox)ctrl).SetBinding(System.Windows.Controls.TextBox.TextProperty, valueBinding);
                    break;

                case FormFieldType.String:
                case FormFieldType.Text:
                    ctrl = new Telerik.Windows.Controls.RadWatermarkTextBox { Label = field.Label };
                    ((Telerik.Windows.Controls.RadWatermarkTextBox)ctrl).AcceptsReturn = true;
                    ((Telerik.Windows.Controls.RadWatermarkTextBox)ctrl).MinLines = 2;
                    ((Telerik.Windows.Controls.RadWatermarkTextBox)ctrl).MaxLines = 4;
                    ((Telerik.Windows.Controls.RadWatermarkTextBox)ctrl).VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    ((Telerik.Windows.Controls.RadWatermarkTextBox)ctrl).SetBinding(System.Windows.Controls.TextBox.TextProperty, valueBinding);
                    break;

                case FormFieldType.Select:
                case FormFieldType.MultiSelect:
                    ctrl = new Telerik.Windows.Controls.RadComboBox();
                    // Items is a comma-separated list. RemoveEmptyEntries drops the gap in "a,,b"
                    // and a trailing comma, giving two items. Entries are not trimmed, so "a, b"
                    // yields " b" with its leading space.
                    string[] items = field.Items.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in items)
                    {
                        ((Telerik.Windows.Controls.RadComboBox)ctrl).Items.Add(item);
                    }
                    ((Telerik.Windows.Controls.RadComboBox)ctrl).SetBinding(Telerik.Windows.Controls.RadComboBox.TextProperty, valueBinding);
                    break;

                default:
                    ctrl = new Telerik.Windows.Controls.RadWatermarkTextBox { Label = field.Label };
                    ((Telerik.Windows.Controls.RadWatermarkTextBox)ctrl).SetBinding(System.Windows.Controls.TextBox.TextProperty, valueBinding);
                    break;
            }

            // Keeping a reference to the data context (form field object) - easier when fetching field values.
            ((FrameworkElement)ctrl).DataContext = field;

            return ctrl;
        }

        /// <summary>
        /// Only required fields whose border still carries the Gold brush from OK_Click are reset.
        /// Their thickness drops to 0, and the brush is left as it is.
        /// </summary>
        private void ClearBorders()
        {
            foreach(KeyValuePair<FormField, UIElement> p in m_fieldDictionary)
            {
                if(p.Key.Required)
                {
                    if(p.Value is Control c)
                    {
                        if((c.BorderBrush is System.Windows.Media.SolidColorBrush brush) && (brush.Color == System.Windows.Media.Colors.Gold))
                            c.BorderThickness = new Thickness(0);
                    }
                }
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The previous error is hidden before the next attempt.
            ErrorText.Visibility = Visibility.Collapsed;

            // Highlights from the previous attempt are removed before validating again, so a field
            // corrected since then no longer shows Gold.
            ClearBorders();

            try
            {
                // ValidateFields reports failure by throwing XsltFormValidationException, so
                // DialogResult is set only when it returns.
                m_xslFormProcessor.ValidateFields();

                DialogResult = true;
                Close();
            }
            catch(XsltFormValidationException xfvex)
            {
                // Set focus on first failed field
                UIElement uiFieldFailedFocus = m_fieldDictionary[xfvex.ValidationFieldsWhichFailed[0]];
                uiFieldFailedFocus.Focus();

                // Set error message (in footer)
                ErrorText.Text = xfvex.Message;
                ErrorText.Visibility = Visibility.Visible;

                // Highlight (form field) controls still needing user input
                foreach(FormField f in xfvex.ValidationFieldsWhichFailed)
                {
                    // TryGetValue skips a failed field that has no control on this form.
                    if(m_fieldDictionary.TryGetValue(f, out UIElement uiField))
                    {
                        if(uiField is Control c)
                        {
                            c.BorderThickness = new Thickness(2);
                            c.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gold);
                        }
                    }
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
