using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quoter
{
    /// <summary>
    /// Attached Mask for a TextBox: with Integer only digits and a minus sign can be typed or
    /// pasted, with Decimal also the current culture's decimal and group separators. Text set by
    /// code or bindings is not checked, so formatted values (currency symbols) still show.
    /// </summary>
    public static class TextBoxMaskBehavior
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.RegisterAttached(
            "Mask",
            typeof(MaskType),
            typeof(TextBoxMaskBehavior),
            new FrameworkPropertyMetadata(MaskType.Any, OnMaskChanged));

        public static MaskType GetMask(DependencyObject obj)
        {
            return (MaskType)obj.GetValue(MaskProperty);
        }

        public static void SetMask(DependencyObject obj, MaskType value)
        {
            obj.SetValue(MaskProperty, value);
        }

        private static void OnMaskChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not TextBox textBox)
                return;

            textBox.PreviewTextInput -= TextBox_PreviewTextInput;
            DataObject.RemovePastingHandler(textBox, TextBox_Pasting);

            if ((MaskType)e.NewValue != MaskType.Any)
            {
                textBox.PreviewTextInput += TextBox_PreviewTextInput;
                DataObject.AddPastingHandler(textBox, TextBox_Pasting);
            }
        }

        private static void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsAllowed(GetMask((DependencyObject)sender), e.Text))
                e.Handled = true;
        }

        private static void TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetDataPresent(DataFormats.UnicodeText)
                ? e.DataObject.GetData(DataFormats.UnicodeText) as string
                : null;
            if (text == null || !IsAllowed(GetMask((DependencyObject)sender), text))
                e.CancelCommand();
        }

        /// <summary>
        /// Every character must be allowed by the mask; for example "12,5" passes Decimal under a
        /// culture with a comma separator and fails Integer.
        /// </summary>
        private static bool IsAllowed(MaskType mask, string text)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            foreach (char c in text)
            {
                if (char.IsDigit(c) || format.NegativeSign.IndexOf(c) >= 0)
                    continue;
                if (mask == MaskType.Decimal
                    && (format.NumberDecimalSeparator.IndexOf(c) >= 0 || format.NumberGroupSeparator.IndexOf(c) >= 0))
                    continue;
                return false;
            }
            return true;
        }
    }
}
