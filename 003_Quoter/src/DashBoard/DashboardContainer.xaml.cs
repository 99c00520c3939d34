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
            // Held weakly, so the subscription ends with this dashboard.
            Global.EventAggregator.GetEvent<Events.DashboardLayoutReset>().Subscribe(OnLayoutReset);
        }

        /// <summary>
        /// The widgets stand in fixed places, so a reset drops the saved layout and the default one
        /// stays in force.
        /// </summary>
        private void OnLayoutReset(bool reset)
        {
            Properties.QuoterSettings.Settings.DashboardLayout = string.Empty;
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
