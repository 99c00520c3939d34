/*
 * Code-behind for the memos list control: it exposes bindable display and permission switches with
 * defaults, reloads the memos each time the control becomes visible, and passes mouse-wheel
 * scrolling from a layout group up to the enclosing ScrollViewer.
 */
using SytaBex.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Quoter.QuoteView.Memos
{
    public partial class MemosView : UserControl
    {
        /// <summary>
        /// Defaults: the type label and the dismiss button are shown, icons are 32, thumbnails 64,
        /// and editing and deleting are allowed; XAML or bindings can change each one.
        /// </summary>
        public static readonly DependencyProperty ShowTypeLabelProperty = DependencyProperty.Register("ShowTypeLabel", typeof(bool),
                                       typeof(MemosView), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowReminderDismissButtonProperty = DependencyProperty.Register("ShowReminderDismissButton", typeof(bool),
                                       typeof(MemosView), new PropertyMetadata(true));

        public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register("IconSize", typeof(int),
                                       typeof(MemosView), new PropertyMetadata(32));
        public static readonly DependencyProperty ThumbnailSizeProperty = DependencyProperty.Register("ThumbnailSize", typeof(int),
                                       typeof(MemosView), new PropertyMetadata(64));

        public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register("CanEdit", typeof(bool),
                                       typeof(MemosView), new PropertyMetadata(true));
        public static readonly DependencyProperty CanDeleteProperty = DependencyProperty.Register("CanDelete", typeof(bool),
                                       typeof(MemosView), new PropertyMetadata(true));

        public MemosView()
        {
            InitializeComponent();
        }
        public bool ShowTypeLabel
        {
            get { return (bool)GetValue(ShowTypeLabelProperty); }
            set { SetValue(ShowTypeLabelProperty, value); }
        }
        public bool ShowReminderDismissButton
        {
            get { return (bool)GetValue(ShowReminderDismissButtonProperty); }
            set { SetValue(ShowReminderDismissButtonProperty, value); }
        }
        public int IconSize
        {
            get { return (int)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }
        public int ThumbnailSize
        {
            get { return (int)GetValue(ThumbnailSizeProperty); }
            set { SetValue(ThumbnailSizeProperty, value); }
        }
        public bool CanEdit
        {
            get { return (bool)GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }
        public bool CanDelete
        {
            get { return (bool)GetValue(CanDeleteProperty); }
            set { SetValue(CanDeleteProperty, value); }
        }

        /// <summary>
        /// Runs on each change to visible, not only the first; becoming hidden, or a DataContext
        /// that isn't a MemosViewModel, does nothing.
        /// </summary>
        void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Equals(e.NewValue, true)) // if attached to display, load memos
            {
                if (DataContext is MemosViewModel m)
                {
                    // if any memos were added while we weren't in view, then refresh from saved data
                    m.LoadMemos();
                }
            }
        }

        /// <summary>
        /// Keeps inner layout groups from swallowing the wheel: the nearest ScrollViewer ancestor
        /// is scrolled instead and the event is marked handled.
        /// </summary>
        private void RadLayoutControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // An event another handler already used is left alone, as are senders that aren't a
            // LayoutControlGroup or have no ScrollViewer above them.
            if (e.Handled) return;
            var control = sender as Telerik.Windows.Controls.LayoutControlGroup;
            if (control == null) return;
            var scrollControl = HelperFunctions.TryFindParent<ScrollViewer>(control);
            if (scrollControl == null) return;
            double delta = e.Delta;
            var scrollTop = scrollControl.VerticalOffset;
            // Delta is scaled by 1/100: one standard notch of 120 moves the offset by 1.2, and a
            // positive delta (wheel up) lowers the offset, which scrolls up.
            scrollControl.ScrollToVerticalOffset(scrollTop - (delta / 100));
            e.Handled = true;
        }

       
    }
}
