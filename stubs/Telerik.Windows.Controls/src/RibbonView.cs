// Stand-in for Telerik UI for WPF: RibbonView (RadRibbonView, tabs, groups, ribbon buttons, application menu, quick access bar).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public enum ButtonSize
    {
        Small,
        Medium,
        Large,
    }

    /// <summary>The text and size every ribbon button carries.</summary>
    internal static class RibbonButtonProperties
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(RibbonButtonProperties));
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.RegisterAttached("Size", typeof(ButtonSize), typeof(RibbonButtonProperties), new PropertyMetadata(ButtonSize.Medium));
        public static readonly DependencyProperty SmallImageProperty =
            DependencyProperty.RegisterAttached("SmallImage", typeof(ImageSource), typeof(RibbonButtonProperties));
        public static readonly DependencyProperty LargeImageProperty =
            DependencyProperty.RegisterAttached("LargeImage", typeof(ImageSource), typeof(RibbonButtonProperties));
    }

    public class RadRibbonView : System.Windows.Controls.Primitives.Selector
    {
        public static readonly DependencyProperty ApplicationMenuProperty =
            DependencyProperty.Register(nameof(ApplicationMenu), typeof(object), typeof(RadRibbonView));
        public static readonly DependencyProperty QuickAccessToolBarProperty =
            DependencyProperty.Register(nameof(QuickAccessToolBar), typeof(QuickAccessToolBar), typeof(RadRibbonView));

        public object ApplicationMenu
        {
            get => GetValue(ApplicationMenuProperty);
            set => SetValue(ApplicationMenuProperty, value);
        }

        public QuickAccessToolBar QuickAccessToolBar
        {
            get => (QuickAccessToolBar)GetValue(QuickAccessToolBarProperty);
            set => SetValue(QuickAccessToolBarProperty, value);
        }

        /// <summary>
        /// This is a plain property here rather than a dependency property as in Telerik, so it
        /// cannot be the target of a binding.
        /// </summary>
        public string Title { get; set; }

        public new event RadSelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new RadSelectionChangedEventArgs(e.RoutedEvent, e.RemovedItems, e.AddedItems));
        }
    }

    public class RadRibbonTab : HeaderedItemsControl
    {
        /// <summary>
        /// ContextualGroupName is only stored. A tab that names a contextual group is not hidden or
        /// shown with that group, as it is in Telerik.
        /// </summary>
        public static readonly DependencyProperty ContextualGroupNameProperty =
            DependencyProperty.Register(nameof(ContextualGroupName), typeof(string), typeof(RadRibbonTab));

        /// <summary>
        /// This IsSelected is the tab's own property and is not linked to the Selector's selection.
        /// Setting it does not select the tab in its RadRibbonView as in Telerik, and selecting in
        /// the view does not set it.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(RadRibbonTab));

        public string ContextualGroupName
        {
            get => (string)GetValue(ContextualGroupNameProperty);
            set => SetValue(ContextualGroupNameProperty, value);
        }

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
    }

    public class RadRibbonGroup : HeaderedItemsControl
    {
    }

    public class RadRibbonContextualGroup : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(RadRibbonContextualGroup));
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(nameof(Color), typeof(Color), typeof(RadRibbonContextualGroup));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }

    public class QuickAccessToolBar : ItemsControl
    {
    }

    public class ApplicationMenu : ItemsControl
    {
    }

    public class RadRibbonButton : RadButton
    {
        public static readonly DependencyProperty TextProperty = RibbonButtonProperties.TextProperty.AddOwner(typeof(RadRibbonButton));
        public static readonly DependencyProperty SizeProperty = RibbonButtonProperties.SizeProperty.AddOwner(typeof(RadRibbonButton));
        public static readonly DependencyProperty SmallImageProperty = RibbonButtonProperties.SmallImageProperty.AddOwner(typeof(RadRibbonButton));
        public static readonly DependencyProperty LargeImageProperty = RibbonButtonProperties.LargeImageProperty.AddOwner(typeof(RadRibbonButton));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ButtonSize Size { get => (ButtonSize)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public ImageSource LargeImage { get => (ImageSource)GetValue(LargeImageProperty); set => SetValue(LargeImageProperty, value); }
    }

    public class RadRibbonToggleButton : RadToggleButton
    {
        public static readonly DependencyProperty TextProperty = RibbonButtonProperties.TextProperty.AddOwner(typeof(RadRibbonToggleButton));
        public static readonly DependencyProperty SizeProperty = RibbonButtonProperties.SizeProperty.AddOwner(typeof(RadRibbonToggleButton));
        public static readonly DependencyProperty SmallImageProperty = RibbonButtonProperties.SmallImageProperty.AddOwner(typeof(RadRibbonToggleButton));
        public static readonly DependencyProperty LargeImageProperty = RibbonButtonProperties.LargeImageProperty.AddOwner(typeof(RadRibbonToggleButton));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ButtonSize Size { get => (ButtonSize)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public ImageSource LargeImage { get => (ImageSource)GetValue(LargeImageProperty); set => SetValue(LargeImageProperty, value); }
    }

    public class RadRibbonSplitButton : RadSplitButton
    {
        public static readonly DependencyProperty TextProperty = RibbonButtonProperties.TextProperty.AddOwner(typeof(RadRibbonSplitButton));
        public static readonly DependencyProperty SizeProperty = RibbonButtonProperties.SizeProperty.AddOwner(typeof(RadRibbonSplitButton));
        public static readonly DependencyProperty SmallImageProperty = RibbonButtonProperties.SmallImageProperty.AddOwner(typeof(RadRibbonSplitButton));
        public static readonly DependencyProperty LargeImageProperty = RibbonButtonProperties.LargeImageProperty.AddOwner(typeof(RadRibbonSplitButton));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ButtonSize Size { get => (ButtonSize)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public ImageSource LargeImage { get => (ImageSource)GetValue(LargeImageProperty); set => SetValue(LargeImageProperty, value); }
    }

    public class RadRibbonDropDownButton : RadDropDownButton
    {
        public static readonly DependencyProperty TextProperty = RibbonButtonProperties.TextProperty.AddOwner(typeof(RadRibbonDropDownButton));
        public static readonly DependencyProperty SizeProperty = RibbonButtonProperties.SizeProperty.AddOwner(typeof(RadRibbonDropDownButton));
        public static readonly DependencyProperty SmallImageProperty = RibbonButtonProperties.SmallImageProperty.AddOwner(typeof(RadRibbonDropDownButton));
        public static readonly DependencyProperty LargeImageProperty = RibbonButtonProperties.LargeImageProperty.AddOwner(typeof(RadRibbonDropDownButton));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ButtonSize Size { get => (ButtonSize)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public ImageSource LargeImage { get => (ImageSource)GetValue(LargeImageProperty); set => SetValue(LargeImageProperty, value); }
    }

    public class RadBadge : ContentControl
    {
    }
}
