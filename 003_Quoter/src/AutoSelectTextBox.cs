using System.Windows.Controls;
using System.Windows.Input;

namespace Quoter
{
    /// <summary>
    /// A TextBox that selects all of its text when it receives focus, from the keyboard or from a
    /// first mouse click, so typing replaces the old value.
    /// </summary>
    public class AutoSelectTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            SelectAll();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The first click only focuses the box (which selects all); later clicks place the caret.
            if (!IsKeyboardFocusWithin)
            {
                e.Handled = true;
                Focus();
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}
