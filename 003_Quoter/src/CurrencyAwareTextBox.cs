/*
 * Displays a number formatted through an optional Currency and writes what the user types back
 * into the CurrencyValue dependency property. Typed text is unformatted, parsed and
 * reverse-converted before being stored in CurrencyValue. When CurrencyValue or Currency changes,
 * FormatText rewrites the text, but only while the box lacks keyboard focus. The binding's
 * UpdateSourceTrigger decides whether text is committed on each keystroke or when focus leaves.
 */
using Quoter.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Quoter
{
    /// <summary>
    /// Subclass of AutotSelectTextBox that traps LostFocus event to update the bound Property.
    /// This fixes the problem in MVVM applications where leaving the text box does not 
    /// trigger an update of the bound field (when using LostFocus as the binding trigger).
    /// </summary>
    public class CurrencyAwareTextBox : AutoSelectTextBox
    {
        public CurrencyAwareTextBox()
        {
            LostFocus += OnLostFocus;
            TextChanged += CurrencyAwareTextBox_TextChanged;
            DataContextChanged += CurrencyAwareTextBox_DataContextChanged;
            LostKeyboardFocus += CurrencyAwareTextBox_LostKeyboardFocus;
            TextBoxMaskBehavior.SetMask(this, MaskType.Decimal);
        }

        /// <summary>
        /// Commits on every keyboard focus loss, whatever the binding type, so tabbing away always
        /// writes the text back.
        /// </summary>
        private void CurrencyAwareTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateCurrencyValue();
        }

        /// <summary>
        /// This event is raised when the bound view model changes.  We want to use this
        /// to set the initial text of the box, in case it is bound to PropertyChanged update (which never triggers)
        /// </summary>
        private void CurrencyAwareTextBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Asks focus to move to the previous element in tab order; if the box held keyboard
            // focus, the lost-focus handlers then commit its text.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
        }

        private void CurrencyAwareTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Per-keystroke commits happen only for PropertyChanged bindings; OnLostFocus checks
            // the opposite condition, so the two paths do not overlap.
            if (IsPropertyChangedBinding())
            {
                UpdateCurrencyValue();
            }
        }

        public static readonly DependencyProperty CurrencyValueProperty = DependencyProperty.Register(
            "CurrencyValue",
            typeof(double),
            typeof(CurrencyAwareTextBox),
            new UIPropertyMetadata(0.0, OnCurrencyValueChanged));

        public double CurrencyValue
        {
            get { return (double)GetValue(CurrencyValueProperty); }
            set { SetValue(CurrencyValueProperty, value); FormatText(); }
        }

        public static readonly DependencyProperty CurrencyProperty = DependencyProperty.Register(
           "Currency",
           typeof(qtCurrency),
           typeof(CurrencyAwareTextBox),
           new UIPropertyMetadata(null, OnCurrencyChanged));

        public qtCurrency Currency
        {
            get { return (qtCurrency)GetValue(CurrencyProperty); }
            set { SetValue(CurrencyProperty, value); FormatText(); }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsPropertyChangedBinding())
            {
                UpdateCurrencyValue();
            }
        }

        private void UpdateCurrencyValue()
        {
            var currency = Currency;
            // Without a Currency the text is never parsed back, so CurrencyValue keeps its last
            // value.
            if (currency != null)
            {
                string unformattedText = Currency.Unformat(Text);
                double doubleValue = unformattedText.SafeCultureConvertTo(0.0);
                double convertedValue = currency.ReverseConvert(doubleValue);
                CurrencyValue = convertedValue;
            }
        }

        private bool IsPropertyChangedBinding()
        {
            BindingExpression be = GetBindingExpression(CurrencyValueProperty);
            // A missing binding, or a Default or LostFocus trigger even with TwoWay mode, yields
            // false, leaving commits to focus loss.
            if (be is {})
                return  be.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.PropertyChanged &&
                        (be.ParentBinding.Mode == BindingMode.TwoWay || be.ParentBinding.Mode == BindingMode.OneWayToSource);
            else
                return false;
        }

        private static void OnCurrencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != args.OldValue)
            {
                CurrencyAwareTextBox control = obj as CurrencyAwareTextBox;
                if (control is {}) control.FormatText();
            }
        }

        private static void OnCurrencyValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != args.OldValue)
            {
                CurrencyAwareTextBox control = obj as CurrencyAwareTextBox;
                // Routes changes made through bindings or SetValue into the CLR setter so
                // FormatText runs; setting the same value again does not re-raise this callback,
                // so the chain stops.
                if (control is {}) control.CurrencyValue = args.NewValue.SafeCultureConvertTo(0.0);
            }
        }

        private void FormatText()
        {
            // Skipped while focused so reformatting never replaces what the user is typing.
            if (!IsKeyboardFocused)
            {
                if (Currency != null)
                {
                    this.Text = Currency.ToString(CurrencyValue);
                }
                else
                {
                    // Uses the current culture's number format with two decimals, e.g. 1234.5
                    // shows as 1,234.50 under en-US.
                    this.Text = string.Format("{0:n}", CurrencyValue);
                }
            }
        }
    }
}
