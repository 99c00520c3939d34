/*
 * Button control that opens a caller-supplied RadContextMenu below itself when clicked, and shows
 * a FontAwesome icon that defaults to a vertical ellipsis. Menu and Icon are dependency
 * properties, so they can be set or bound from XAML. The constructor attaches the click handler to
 * the named theButton element.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using static System.Net.Mime.MediaTypeNames;

namespace Quoter.Controls
{
    /// <summary>
    /// Interaction logic for EllipsesMenuButton.xaml
    /// </summary>
    public partial class EllipsesMenuButton : UserControl
    {
        /// <summary>
        /// Null by default, and with no menu assigned a click does nothing.
        /// </summary>
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register("Menu",
            typeof(RadContextMenu),
            typeof(EllipsesMenuButton),
            new PropertyMetadata(default(RadContextMenu)));

        public RadContextMenu Menu
        {
            get => (RadContextMenu)this.GetValue(MenuProperty);
            set => this.SetValue(MenuProperty, value);
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon",
                    typeof(FontAwesome5.EFontAwesomeIcon),
                    typeof(EllipsesMenuButton),
                    new PropertyMetadata(FontAwesome5.EFontAwesomeIcon.Solid_EllipsisV));

        public FontAwesome5.EFontAwesomeIcon Icon
        {
            get => (FontAwesome5.EFontAwesomeIcon)this.GetValue(IconProperty);
            set => this.SetValue(IconProperty, value);
        }

        public EllipsesMenuButton()
        {
            InitializeComponent();

            theButton.Click += TheButton_Click;
        }

        private void TheButton_Click(object sender, RoutedEventArgs e)
        {
            if (Menu != null)
            {
                // A context menu opens in its own popup, so it receives this control's DataContext
                // and its item bindings then resolve against the same data as the button.
                Menu.DataContext = this.DataContext;
                Menu.PlacementTarget = theButton;
                Menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                Menu.IsOpen = true;
            }
        }
    }
}
