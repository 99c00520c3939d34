/*
 * Code-behind for a price list import dialog that passes user actions to a PriceImportViewModel it
 * reads from DataContext. Grid-wide actions like the Accept All checkbox and clipboard paste call
 * view-model methods. The dialog in turn listens to the view model so it can rebind its grid. The
 * DataContext must already be a PriceImportViewModel once InitializeComponent returns, or the
 * constructor's cast throws.
 */
namespace Quoter.ImportExport.Prices
{
    using Telerik.Windows.Controls.GridView;
    using System;
    using System.Windows.Controls;
    using System.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows;

    /// <summary>
    /// Interaction logic for PriceImportDialog.xaml
    /// </summary>
    public partial class PriceImportDialog : Telerik.Windows.Controls.RadWindow
    {
        public PriceImportDialog()
        {
            InitializeComponent();
            // string.Format turns the Header object into a string, and a null Header becomes an
            // empty string.
            HelperFunctions.ShowInTaskbar(this, string.Format("{0}",Header));
            PriceImportViewModel vm = (PriceImportViewModel)DataContext;
            vm.ComparePriceTypeChanged += OnComparePriceTypeChanged;
        }

        private void OnComparePriceTypeChanged(object sender, EventArgs e)
        {
            // The compare price type changed, so the grid is rebound to refresh what it shows.
            gridView.Rebind();
        }

        private void OnAddNewItem(object sender, GridViewAddingNewEventArgs e)
        {

        }

        private void OnAcceptAll_Unchecked(object sender, RoutedEventArgs e)
        {
            ((PriceImportViewModel)this.DataContext).AcceptAll(false);
        }

        private void OnAcceptAll_Checked(object sender, RoutedEventArgs e)
        {
            ((PriceImportViewModel)this.DataContext).AcceptAll(true);
        }

        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only on a Yes answer; No leaves the import as it is.
            if (MessageBox.Show("Are you sure you want to close this price list import window?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                this.Close();
        }

        private void OnCliboardPasteComplete(object sender, RadRoutedEventArgs e)
        {
            ((PriceImportViewModel)this.DataContext).PropogatePriceListChange();
        }

        private void GridContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Any exception raised while selecting the clicked cell is caught and ignored, so the
            // menu still opens.
            try
            {
                RadContextMenu contextMenu = (RadContextMenu)sender;
                GridViewCell cell = contextMenu.GetClickedElement<GridViewCell>();
                if (cell != null)
                {
                    // Clearing first leaves the right-clicked cell as the only selected cell and
                    // the current cell.
                    this.gridView.SelectedCells.Clear();
                    cell.IsCurrent = true;
                    cell.IsSelected = true;
                    this.gridView.SelectedCells.Add(new GridViewCellInfo(cell));
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
