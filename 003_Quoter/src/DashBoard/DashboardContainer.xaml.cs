using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Quoter.DashBoard
{
    /// <summary>
    /// Interaction logic for DashboardContainer.xaml
    /// </summary>
    public partial class DashboardContainer : UserControl
    {
        public DashboardContainer()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Loaded can fire more than once, so the widget gets the current session user each time it
        /// is loaded.
        /// </summary>
        private void RadialWidget_Loaded(object sender, RoutedEventArgs e)
        {
            ((Widgets.RadialWidget)sender).UserID = Global.Session.UserID;

        }

        private void OnSelf_Checked(object sender, RoutedEventArgs e)
        {
            radialWidget?.SetViewMode(Widgets.ViewMode.Self);

        }


        private void OnTeam_Checked(object sender, RoutedEventArgs e)
        {
            radialWidget?.SetViewMode(Widgets.ViewMode.Team);

        }
    }
}
