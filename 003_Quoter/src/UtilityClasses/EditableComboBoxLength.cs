/*
 * Adds an attached integer MaxLength property that limits how many characters can be typed into
 * the text box inside an editable ComboBox or a RadAutoCompleteBox. Setting the property does not
 * change the text box directly. Instead it hooks the control's Loaded event, copies the new value
 * there, and ignores any other element type.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses;

public class EditableComboBoxLength
{
    public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.RegisterAttached("MaxLength", typeof(int), typeof(EditableComboBox), new UIPropertyMetadata(OnMaxLenghtChanged));

    public static int GetMaxLength(DependencyObject obj)
    {
        return (int)obj.GetValue(MaxLengthProperty);
    }

    public static void SetMaxLength(DependencyObject obj, int value)
    {
        obj.SetValue(MaxLengthProperty, value);
    }

    private static void OnMaxLenghtChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        if (obj is ComboBox comboBox)
        {
            // The inner TextBox comes from the control template, so the search for it waits until
            // the control has loaded. The value applied is the one captured from this property
            // change.
            comboBox.Loaded += (s, e) =>
            {
                var childTextbox = comboBox.FindChild("PART_EditableTextBox", typeof(TextBox));
                if (childTextbox is not null)
                {
                    childTextbox.SetValue(TextBox.MaxLengthProperty, args.NewValue);
                }
            };
        }
        else if (obj is RadAutoCompleteBox box)
        {
            box.Loaded += (s, e) =>
            {
                var childTextbox = box.FindChild("PART_EditableTextBox", typeof(TextBox));
                // If FindChild finds no part with that name, the first TextBox found by type is
                // used, so a template that names its text box differently still gets the limit.
                childTextbox ??= box.FindChildByType<TextBox>();
                if (childTextbox is not null)
                {
                    childTextbox.SetValue(TextBox.MaxLengthProperty, args.NewValue);
                }
            };
        }
    }
}
