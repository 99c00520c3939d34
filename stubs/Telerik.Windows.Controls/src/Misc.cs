// Stand-in for Telerik UI for WPF: theming (StyleManager, themes), desktop alerts and context-menu hit lookup.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public class Windows8Theme : Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class DesktopAlertParameters
    {
        public object Header { get; set; }
        public object Content { get; set; }
        public object Icon { get; set; }
        public double IconColumnWidth { get; set; }
        public Thickness IconMargin { get; set; }
        public bool CanAutoClose { get; set; }
        public bool CanMove { get; set; }
        public int ShowDuration { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }

    public class RadDesktopAlertManager
    {
        public double AlertsDistance { get; set; }

        public void ShowAlert(DesktopAlertParameters alertParameters, bool useAnimation) { }
    }

    public static class RadContextMenuExtensions
    {
        /// <summary>The element of the given type that was under the mouse pointer when the menu opened.</summary>
        public static T GetClickedElement<T>(this RadContextMenu menu) where T : FrameworkElement
        {
            var element = menu.ClickedElement;
            return element as T ?? element?.ParentOfType<T>();
        }
    }
}
