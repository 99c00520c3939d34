/*
 * Adds a Window extension that clears two bits in the value user32 holds at index -16 for the
 * window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Quoter
{
    internal static class WindowExtensions
    {

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);



        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle; 
            int currentStyle = GetWindowLong(hwnd, (-16));

            // All other bits are kept; the handle exists only once the window's source is
            // initialized.
            SetWindowLong(hwnd, (-16), currentStyle & ~(0x20000 | 0x10000));
        }
    }
}
