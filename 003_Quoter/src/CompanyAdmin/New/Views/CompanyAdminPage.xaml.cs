/*
 * Code-behind for the company admin page. It listens for CompanyAdminViewSelect events and, when
 * the session is online, sets the view model's SelectedPage and shows only the panel or frame for
 * that page, collapsing the rest. A grid's selection handler expands the newly selected item's
 * detail row, and it collapses the previous item's row when that item was a UserViewModel. Text
 * boxes that need validation push their text to the source on load, so validation runs at once.
 */
using Quoter.CompanyAdmin.New.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Quoter.CompanyAdmin.New.Views
{
    /// <summary>
    /// Interaction logic for CompanyAdminPage.xaml
    /// </summary>
    public partial class CompanyAdminPage : UserControl
    {
        Telerik.Windows.Controls.GridView.GridViewRow lastExpandedRow = null;       
        public CompanyAdminPage()
        {            
            InitializeComponent();
            // SelectView casts DataContext to CompanyAdminViewModel, so one must be set before
            // this event is published.
            Global.EventAggregator.GetEvent<Events.CompanyAdminViewSelect>().Subscribe(this.SelectView);
        }

        private void SelectView(Quoter.CompanyAdmin.New.Models.CompanyAdminViewModel.PageSelection selection)
        {
            if (!Global.Session.OfflineMode)
            {
                ((CompanyAdminViewModel)DataContext).SelectedPage = selection;
                // Each of the five targets shows only for its own value: Teams shows teamsFrame
                // alone, and None collapses all five.
                companyAdminView.Visibility = selection == CompanyAdminViewModel.PageSelection.CompanyAdmin ? Visibility.Visible : Visibility.Collapsed;
                targetFrame.Visibility = selection == CompanyAdminViewModel.PageSelection.Targets ? Visibility.Visible : Visibility.Collapsed;
                securityFrame.Visibility = selection == CompanyAdminViewModel.PageSelection.Security ? Visibility.Visible : Visibility.Collapsed;
                teamsFrame.Visibility = selection == CompanyAdminViewModel.PageSelection.Teams ? Visibility.Visible : Visibility.Collapsed;
                orgChartFrame.Visibility = selection == CompanyAdminViewModel.PageSelection.OrgChart ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnGrid_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            Telerik.Windows.Controls.GridView.GridViewRow prevRow = null;
            Telerik.Windows.Controls.GridView.GridViewRow currentRow = null;

            Telerik.Windows.Controls.RadGridView grid = sender as Telerik.Windows.Controls.RadGridView;
            // Only the first removed and first added items are used.
            object removeItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            // Details are collapsed only for UserViewModel items; any other removed item keeps its
            // row as it was.
            if (removeItem is UserViewModel)
            {
                prevRow = grid.ItemContainerGenerator.ContainerFromItem(e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null) as Telerik.Windows.Controls.GridView.GridViewRow;
                // ContainerFromItem gives null when the item has no generated row, hence the
                // checks here and below.
                if (prevRow != null)
                {
                    prevRow.DetailsVisibility = Visibility.Collapsed;
                }
            }

            if (e.AddedItems.Count > 0)
            {   
                currentRow = grid.ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) as Telerik.Windows.Controls.GridView.GridViewRow;
                if (currentRow != null)
                {
                    currentRow.DetailsVisibility = Visibility.Visible;
                }
            }
        }

        private void OnValidationRequiredControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox)
            {
                System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
                // Pushes the box's current text to its source at load, so the binding's validation
                // runs before any edit.
                tb.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            }
        }
    }
}
