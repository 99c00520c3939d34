/*
 * A user control that is shown only while the session is in offline mode, with a bindable SubText
 * that defaults to a notice that quotes are unavailable offline.
 */
using System.Windows;
using System.Windows.Controls;
using Quoter.Extensions;


namespace Quoter.OfflineMode
{
    /// <summary>
    /// Interaction logic for OfflineModeLabel.xaml
    /// </summary>
    public partial class OfflineModeLabel : UserControl
    {
        public static readonly DependencyProperty SubTextProperty =
            DependencyProperty.Register("SubText", typeof(string), typeof(OfflineModeLabel), new UIPropertyMetadata("Quotes are unavailable in offline mode"));

        public string SubText
        {
            get { return (string)GetValue(SubTextProperty); }
            set { SetValue(SubTextProperty, value); }
        }

        public OfflineModeLabel()
        {
            InitializeComponent();

            // Visibility is set once here, so a label that already exists does not change if
            // offline mode is switched later.
            if (!this.InDesignMode())
            {
                Visibility = Global.Session.OfflineMode ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
