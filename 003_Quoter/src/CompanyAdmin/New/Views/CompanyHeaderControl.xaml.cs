/*
 * Code-behind for the company header. Clicking an edit icon toggles the matching inline edit panel
 * (expiry, user count, premium user count, company name, offline days) between Hidden and Visible.
 * When an edited value reaches its binding source, or when the name box loses focus, that panel is
 * hidden again and layout is refreshed at once.
 */
using Quoter.CompanyAdmin.New.Models;
using Telerik.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Windows;
using Telerik.Windows.Data;
using System.Windows.Input;

namespace Quoter.CompanyAdmin.New.Views
{
    /// <summary>
    /// Interaction logic for CompanyHeaderControl.xaml
    /// </summary>
    public partial class CompanyHeaderControl : UserControl
    {           
        public CompanyHeaderControl()
        {
            InitializeComponent();
        }

        private void ToggleVis(FrameworkElement element)
        {
            // Only Hidden becomes Visible; a Collapsed or Visible element becomes Hidden, so a
            // panel starting Collapsed needs two clicks to open. Hidden keeps the panel's layout
            // space.
            element.Visibility = element.Visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
        }

        private void OnEditLicenseExpiry_Click(object sender, MouseButtonEventArgs e)
        {            
            ToggleVis(stackExpiryEdit);        
        }

        private void OnEditUserCount_Click(object sender, MouseButtonEventArgs e)
        {     
            ToggleVis(stackUserCountEdit);       
        }

        private void OnEditCompanyName_Click(object sender, MouseButtonEventArgs e)
        {       
            ToggleVis(stackNameEdit);
        }

        /// <summary>
        /// SourceUpdated fires only for bindings with NotifyOnSourceUpdated set, after the new
        /// value is written to the source.
        /// </summary>
        private void OnExpiryDate_SourceUpdated(object sender, DataTransferEventArgs e)
        {            
            stackExpiryEdit.Visibility = Visibility.Hidden;
            // UpdateLayout runs a layout pass now rather than waiting for the next one.
            this.UpdateLayout();
        }

        /// <summary>
        /// The name panel closes on focus loss, whether or not the name was changed.
        /// </summary>
        private void OnCompanyName_LostFocus(object sender, RoutedEventArgs e)
        {
            stackNameEdit.Visibility = Visibility.Hidden;
            this.UpdateLayout();
        }

        private void OnUserCount_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {            
            stackUserCountEdit.Visibility = Visibility.Hidden;
            this.UpdateLayout();
        }

        private void OnOfflineDays_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            stackOfflineEdit.Visibility = Visibility.Hidden;
            this.UpdateLayout();
        }

        private void OnEditOfflineProfile_Click(object sender, MouseButtonEventArgs e)
        {
            ToggleVis(stackOfflineEdit);
        }

        private void OnEditPremiumUserCount_Click(object sender, MouseButtonEventArgs e)
        {
            ToggleVis(stackPremiumUserCountEdit);
        }

        private void OnPremiumUserCount_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            stackPremiumUserCountEdit.Visibility = Visibility.Hidden;
            this.UpdateLayout();
        }
    }
}
