using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Quoter
{
    /// <summary>
    /// The mouse position read from Windows (GetCursorPos), which stays right during a drag and
    /// drop, when WPF's Mouse.GetPosition does not update.
    /// </summary>
    public static class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        /// <summary>
        /// The mouse position relative to the element.
        /// </summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            var mouse = new Win32Point();
            GetCursorPos(ref mouse);
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }
    }
}
