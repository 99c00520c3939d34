// Stand-in for Telerik UI for WPF: Telerik.Windows routed event types.
using System.Windows;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs() { }
        public RadRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}
