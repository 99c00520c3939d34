// Stand-in for Telerik UI for WPF: menus, context menus, tab control, expander, docking panes, tile view, badges and panels.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadMenuItem : HeaderedItemsControl
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(RadMenuItem));

        public System.Windows.Input.ICommand Command
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public event RadRoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }
    }

    public class RadContextMenu : ContextMenu
    {
        public static readonly new DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu));

        public static RadContextMenu GetContextMenu(DependencyObject obj) => (RadContextMenu)obj.GetValue(ContextMenuProperty);
        public static void SetContextMenu(DependencyObject obj, RadContextMenu value) => obj.SetValue(ContextMenuProperty, value);

        public static readonly RoutedEvent ItemClickEvent =
            EventManager.RegisterRoutedEvent("ItemClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));
        public static readonly RoutedEvent OpeningEvent =
            EventManager.RegisterRoutedEvent("Opening", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        public event RadRoutedEventHandler ItemClick { add => AddHandler(ItemClickEvent, value); remove => RemoveHandler(ItemClickEvent, value); }
        public event RadRoutedEventHandler Opening { add => AddHandler(OpeningEvent, value); remove => RemoveHandler(OpeningEvent, value); }
    }

    public class RadTabControl : System.Windows.Controls.TabControl
    {
        public Telerik.Windows.Controls.TabControl.TabStripAlign Align { get; set; }
        public Orientation TabOrientation { get; set; }

        public new event RadSelectionChangedEventHandler SelectionChanged;
    }

    public class RadTabItem : TabItem
    {
    }

    public class RadExpander : Expander
    {
    }

    public class RadDocking : ContentControl
    {
    }

    public class RadPane : HeaderedContentControl
    {
        public bool IsActive { get; set; }
    }

    public class RadTileView : ItemsControl
    {
    }

    public class RadTileViewItem : HeaderedContentControl
    {
    }

    public class RadWrapPanel : WrapPanel
    {
    }

    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator));
        public static readonly DependencyProperty DisplayAfterProperty =
            DependencyProperty.Register(nameof(DisplayAfter), typeof(TimeSpan), typeof(RadBusyIndicator));
        public static readonly DependencyProperty AnimationStyleProperty =
            DependencyProperty.Register(nameof(AnimationStyle), typeof(Style), typeof(RadBusyIndicator));

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public TimeSpan DisplayAfter { get => (TimeSpan)GetValue(DisplayAfterProperty); set => SetValue(DisplayAfterProperty, value); }
        public Style AnimationStyle { get => (Style)GetValue(AnimationStyleProperty); set => SetValue(AnimationStyleProperty, value); }
    }
}

namespace Telerik.Windows.Controls.TabControl
{
    public enum TabStripAlign
    {
        Left,
        Center,
        Right,
        Justify,
    }
}
