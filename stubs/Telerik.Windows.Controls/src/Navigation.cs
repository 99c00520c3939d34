// Stand-in for Telerik UI for WPF: menus, context menus, tab control, expander, docking panes, tile view, badges and panels.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>A menu item whose Click is raised as a RadRoutedEvent; a leaf item then raises its menu's ItemClick.</summary>
    public class RadMenuItem : MenuItem
    {
        public static readonly new RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
            if (!HasItems) RaiseEvent(new RadRoutedEventArgs(RadContextMenu.ItemClickEvent, this));
        }
    }

    /// <summary>
    /// A context menu set on an element through the attached ContextMenu property becomes that element's context menu.
    /// Opening is raised as it opens (handling it closes the menu again), after the element under the mouse is kept for
    /// GetClickedElement.
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly new DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu),
                new PropertyMetadata((d, e) => { if (d is FrameworkElement element) element.ContextMenu = (RadContextMenu)e.NewValue; }));

        /// <summary>The element under the mouse in the menu's target when the menu opened.</summary>
        internal DependencyObject ClickedElement { get; private set; }

        protected override void OnOpened(RoutedEventArgs e)
        {
            var target = PlacementTarget;
            ClickedElement = target?.InputHitTest(System.Windows.Input.Mouse.GetPosition(target)) as DependencyObject;
            var opening = new RadRoutedEventArgs(OpeningEvent, this);
            RaiseEvent(opening);
            // A handled Opening skips base.OnOpened, so no Opened event follows. Telerik raises
            // Opening before the menu shows, so a handled one never displays it.
            if (opening.Handled) { IsOpen = false; return; }
            base.OnOpened(e);
        }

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
        /// <summary>
        /// Stored only: tabs keep the standard TabControl placement, while Telerik aligns and
        /// orients the strip by these values.
        /// </summary>
        public Telerik.Windows.Controls.TabControl.TabStripAlign Align { get; set; }
        public Orientation TabOrientation { get; set; }

        public new event RadSelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new RadSelectionChangedEventArgs(e.RoutedEvent, e.RemovedItems, e.AddedItems));
        }
    }

    public class RadTabItem : TabItem
    {
    }

    public class RadExpander : Expander
    {
    }

    /// <summary>
    /// Plain ContentControl, with none of the pane docking, floating or dragging of Telerik's
    /// RadDocking.
    /// </summary>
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
        /// <summary>
        /// With no template, IsBusy, BusyContent, DisplayAfter and AnimationStyle are only stored
        /// and no busy overlay appears, unlike Telerik.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator));
        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register(nameof(BusyContent), typeof(object), typeof(RadBusyIndicator));
        public static readonly DependencyProperty DisplayAfterProperty =
            DependencyProperty.Register(nameof(DisplayAfter), typeof(TimeSpan), typeof(RadBusyIndicator));
        public static readonly DependencyProperty AnimationStyleProperty =
            DependencyProperty.Register(nameof(AnimationStyle), typeof(string), typeof(RadBusyIndicator));

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public object BusyContent { get => GetValue(BusyContentProperty); set => SetValue(BusyContentProperty, value); }
        public TimeSpan DisplayAfter { get => (TimeSpan)GetValue(DisplayAfterProperty); set => SetValue(DisplayAfterProperty, value); }
        public string AnimationStyle { get => (string)GetValue(AnimationStyleProperty); set => SetValue(AnimationStyleProperty, value); }
    }
}

namespace Telerik.Windows.Controls.TabControl
{
    public enum TabStripAlign
    {
        Left,
        Right,
        Justify,
    }
}
