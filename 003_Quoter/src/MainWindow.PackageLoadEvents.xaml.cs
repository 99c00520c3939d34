/*
 * Reacts to a package-load event by enabling the ribbon buttons and menu items that need package
 * data, clearing the product-load busy flag and setting bPackageLoaded for the clients screen.
 * When the event names the products, price_lists or price_list_prices table, it also rebinds and
 * refreshes the product view and rebuilds the filtered category tree.
 */
using SytaBex.ClientAPI;
using SytaBex.Models;
using DataObjects;
using DataObjects.Web;
using Quoter.Email;
using Quoter.Events;
using Quoter.Integration.Cumulus;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Velopack;
using Velopack.Sources;
using Windows.System;
using XSLFormFieldProcessor;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RadWindow
    {
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		#region Events

		private void PackageSpecificTablesLoaded(PackageLoadEvent args) {
			// A null TablesLoaded logs an empty list instead of throwing; tables "products" and
			// "clients" log as "products, clients".
			Logger.Trace($"PackageSpecificTablesLoaded: {(args.TablesLoaded == null ? "" : string.Join(", ", args.TablesLoaded))} ");
			// enable package dependent buttons
			ribbonButtonEditPriceLists.IsEnabled = true;
			ribbonButtonCalcWorkbooks.IsEnabled = true;

			ribbonDashboardButtonNewQuote.IsEnabled = true;
			ribbonButtonNewQuote.IsEnabled = true;
			ribbonButtonPackageEditor.IsEnabled = true;
			// Setting ToolTip to null removes any tooltip the button carried, here and for the
			// save button below.
			ribbonButtonPackageEditor.ToolTip = null;
			ribbonButtonPackageSave.IsEnabled = true;
			ribbonButtonPackageSave.ToolTip = null;
			ribbonButtonProductAdd.IsEnabled = true;
			ribbonButtonProductDelete.IsEnabled = true;

			ribbonDashboardOpen_Quote.IsEnabled = true;
			ribbonOpen_Quote.IsEnabled = true;

			mnuDashboardIntegrationPastel_Refresh.IsEnabled = true;
			mnuDashboardIntegrationPastel_Full_Refresh.IsEnabled = true;
			ribbonDashboardIntegrationPastel.IsEnabled = true;
			mnuIntegrationPastel_Refresh.IsEnabled = true;
			mnuIntegrationPastel_Full_Refresh.IsEnabled = true;
			ribbonIntegrationPastel.IsEnabled = true;

			VM.ProductLoadBusy = false;

			ribbonAdminExport.IsEnabled = true;
			ribbonAdminImport.IsEnabled = true;


			bPackageLoaded = true;  //let the clients screen know that we've reloaded so it can get pricing for tagged quotes

			// Comparing with == true makes a null table list count as false, so a load naming only
			// "clients" skips the product refresh.
			if (args.TablesLoaded?.Contains("products") == true 
				|| args.TablesLoaded?.Contains("price_lists") == true
				|| args.TablesLoaded?.Contains("price_list_prices") == true) 
			{
				// The view is assigned and refreshed before the tree is rebuilt, and the filter
				// and discontinued setting are applied last so they act on the rebuilt tree.
				VM.ProductListView = prodView;
				prodView.Refresh();
				VM.ProdTreeMaster.LoadCategoryTree();
				VM.ProdTreeMaster.Filter(VM.ProductFilter, VM.ShowDiscontinued);
			}
		}

		#endregion
	}
}
