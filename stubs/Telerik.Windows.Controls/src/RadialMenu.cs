// Stand-in for Telerik UI for WPF: RadRadialMenu, its items and command service.
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.RadialMenu;
using Telerik.Windows.Controls.RadialMenu.Commands;

namespace Telerik.Windows.Controls.RadialMenu.Commands
{
    public enum CommandId
    {
        NavigateToView,
    }

    public class CommandService
    {
        /// <summary>
        /// Runs nothing and always returns false in this stub, while Telerik's command service
        /// executes the command and reports whether it ran.
        /// </summary>
        public bool ExecuteCommand(CommandId id, object parameter) => false;
    }
}

namespace Telerik.Windows.Controls.RadialMenu
{
    public class NavigateContext
    {
        public NavigateContext(RadRadialMenuItem menuItem) { MenuItemTarget = menuItem; }

        internal RadRadialMenuItem MenuItemTarget { get; }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadRadialMenu : ItemsControl
    {
        public static double AnimationSpeedFactor { get; set; } = 1;

        public CommandService CommandService { get; } = new CommandService();

        public bool IsOpen { get; set; }
    }

    public class RadRadialMenuItem : HeaderedItemsControl
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadRadialMenuItem));

        public event RadRoutedEventHandler Click { add => AddHandler(ClickEvent, value); remove => RemoveHandler(ClickEvent, value); }
    }
}
