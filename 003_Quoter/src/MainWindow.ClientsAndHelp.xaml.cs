/*
 * Handles ribbon and pane events for the main window. The import handler reads a JSON array of
 * qtProduct from a transfer file and renames clashing entries. It flags and re-clones the nested
 * products, then prices each one from the latest or current price list, overlaid with the exported
 * values. Each product is added to Global.ProductList, and fixed properties are ensured
 * afterwards. The other handlers open the client, contact, subscription and feedback dialogs,
 * publish dashboard events, forward help clicks to video buttons, attach drag-drop handlers, set
 * the product list pane's active state, and copy the active quote through VM.DocManager.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Quoter.ClientView;
using Quoter.Controls;
using Quoter.Events;
using Quoter.ImportExport.Clients;
using Quoter.ImportExport.Contacts;
using Quoter.Integration.ServerSync;
using Quoter.SplashNews;
using Quoter.Subscriptions;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using Telerik.Windows.Controls.TabControl;
using Velopack;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.DragDrop;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Imports products from a transfer file chosen by the user, adding each processed
        /// top-level product to Global.ProductList one at a time.
        /// </summary>
        private void ribbonAdmin_Import_From_Dump(object sender, RadRoutedEventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            file.Filter = "SytaBex Transfer Files (.qtf)|*.qtf";
            // ShowDialog returns a nullable bool, and only an explicit true (a file was chosen)
            // continues; cancelling does nothing.
            if (file.ShowDialog() == true)
            {
                // Any exception from reading, deserializing or processing is caught and shown in a
                // message box; products already added earlier in the loop stay in
                // Global.ProductList.
                try
                {
                    using (StreamReader sr = File.OpenText(file.FileName))
                    {
                        JsonSerializer s = new JsonSerializer();
                        qtProduct[] packages = (qtProduct[])s.Deserialize(sr, typeof(qtProduct[]));


                        // The duplicate check runs against the live list, which includes products
                        // added earlier in this import, so for two identical entries in one file
                        // the first keeps its name and the second becomes "Name (copy)".
                        foreach (qtProduct product in packages)
                        {
                            // Make sure there is a unique product name
                            if (Global.ProductList.Any(p => p.ProductName == product.ProductName && p.Category == product.Category && p.PartNumber == product.PartNumber))
                                product.ProductName += " (copy)";

                            // Reset before the product's records are enumerated and replaced
                            // below.
                            product.ResetParent();

                            // The ToList snapshot lets the loop swap records in the tree without
                            // enumerating it while it changes, and the type filter keeps only
                            // records that are qtProduct or derived from it.
                            foreach (SyncedRecord r in product.EnumerateRecords().Where(r => typeof(qtProduct).IsAssignableFrom(r.GetType())).ToList())
                            {
                                qtProduct item = r as qtProduct;
                                // Every enumerated product gets the flag, the root too when it is
                                // yielded, but only the non-root items are replaced by a clone of
                                // the same Type; the flag is set again on each clone.
                                item.m_ProductOfPackage = true;
                                if (item != product)
                                {
                                    qtProduct newprod = item.CloneAsNewType(item.Type);
                                    newprod.m_ProductOfPackage = true;
                                    item.ReplaceInParentWith(newprod);
                                }
                            }

                            // The same price list is passed to the product tree and then used for
                            // each item's price lookup.
                            var pricelist = Global.Package.PriceLists.LatestOrCurrent();

                            product.CurrentPriceListChanged(pricelist);
                            // Enumerated again, not reused from the first loop, so that the clones
                            // swapped in above are the items that get priced.
                            foreach (SyncedRecord r in product.EnumerateRecords().Where(r => typeof(qtProduct).IsAssignableFrom(r.GetType())).ToList())
                            {
                                qtProduct item = r as qtProduct;
                                // Fill in blanks
                                item.PriceListPrice = pricelist.PriceForProduct(item, false);
                                // Two fallback rules apply here: CostPrice, BasePrice, Monthly and
                                // OnceOff take the export value or 0, while the six nullable
                                // fields below keep their current value when the export is null.
                                // For example, ExportPrice null gives CostPrice 0, but
                                // ExportRetailPrice null leaves RetailPrice at what
                                // PriceForProduct returned.
                                item.PriceListPrice.CostPrice = item.ExportPrice.GetValueOrDefault();
                                item.BasePrice = item.ExportPrice.GetValueOrDefault();
                                item.PriceListPrice.Monthly = item.ExportMonthly.GetValueOrDefault();
                                item.PriceListPrice.OnceOff = item.ExportOnceOff.GetValueOrDefault();
                                item.Monthly = item.ExportMonthly.GetValueOrDefault();
                                item.OnceOff = item.ExportOnceOff.GetValueOrDefault();
                                item.PriceListPrice.RetailPrice = item.ExportRetailPrice.HasValue ? (double)item.ExportRetailPrice : item.PriceListPrice.RetailPrice;
                                item.PriceListPrice.MonthlyCost = item.ExportMonthlyCost.HasValue ? (double)item.ExportMonthlyCost : item.PriceListPrice.MonthlyCost;
                                item.PriceListPrice.MonthlyRetail = item.ExportMonthlyRetail.HasValue ? (double)item.ExportMonthlyRetail : item.PriceListPrice.MonthlyRetail;
                                item.PriceListPrice.OnceOffCost = item.ExportOnceOffCost.HasValue ? (double)item.ExportOnceOffCost : item.PriceListPrice.OnceOffCost;
                                item.PriceListPrice.OnceOffRetail = item.ExportOnceOffRetail.HasValue ? (double)item.ExportOnceOffRetail : item.PriceListPrice.OnceOffRetail;
                                item.PriceListPrice.SourceCost = item.ExportSourceCost.HasValue ? (double)item.ExportSourceCost : item.PriceListPrice.SourceCost;
                                // These item-level fields fall back to the item's own existing
                                // value, not to the price list entry filled in above.
                                item.RetailPrice = item.ExportRetailPrice.HasValue ? (double)item.ExportRetailPrice : item.RetailPrice;
                                item.MonthlyCost = item.ExportMonthlyCost.HasValue ? (double)item.ExportMonthlyCost : item.MonthlyCost;
                                item.MonthlyRetail = item.ExportMonthlyRetail.HasValue ? (double)item.ExportMonthlyRetail : item.MonthlyRetail;
                                item.OnceOffCost = item.ExportOnceOffCost.HasValue ? (double)item.ExportOnceOffCost : item.OnceOffCost;
                                item.OnceOffRetail = item.ExportOnceOffRetail.HasValue ? (double)item.ExportOnceOffRetail : item.OnceOffRetail;
                                item.SourceCost = item.ExportSourceCost.HasValue ? (double)item.ExportSourceCost : item.SourceCost;

                                // PriceToEdit is pointed at the price list entry just filled in.
                                item.PriceToEdit = item.PriceListPrice;
                            }


                            // Only the top-level product's custom properties and images are
                            // re-parented, not those of the nested items.
                            foreach (qtCustomProductProperty cpp in product.CustomProperties)
                            {
                                cpp.Parent = product;
                            }
                            foreach (qtProductImage img in product.AttachedImages)
                            {
                                img.Parent = product;
                            }
                            // Added only after cloning and pricing are complete, so a failure
                            // above leaves this product out of the list.
                            Global.ProductList.Add(product);
                        }

                        // Ensure required fields are there
                        foreach (qtProduct product in Global.ProductList.Where(p => p.Type == ProductType.Product))
                        {
                            Global.Package.EnsureFixedProperties(product);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred importing from the transfer file: " + ex.Message);
                }
            }
        }

        private void ribbonClient_New(object sender, RoutedEventArgs e)
        {
            // Does nothing if no ClientMainViewModel instance exists yet.
            ClientMainViewModel.Instance?.NewClientCommand.Execute(null);
        }

        private void ribbonClient_Merge(object sender, RoutedEventArgs e)
        {
            ClientMainViewModel.Instance?.ShowMergeWindow();
        }

        private void ribbonClient_Import(object sender, RoutedEventArgs e)
        {
            // Modal and owned by this window; the handler returns only after the dialog closes.
            var cw = new ClientImportWindow() { Owner = this };
            cw.ShowDialog();
        }

        private void ribbonContact_Import(object sender, RoutedEventArgs e)
        {
            var cw = new ContactImportWindow() { Owner = this };
            cw.ShowDialog();
        }

      
        private void ribbonAdmin_Subscription_Click(object sender, RoutedEventArgs e)
        {
            // Offline mode stops here, before any subscription window is created.
            if (Global.Session.OfflineMode)
            {
                RadWindow.Alert(new DialogParameters { Content = "Subscriptions unavailable in Offline Mode.", CancelButtonContent = null });
                return;
            }

            // The owner is the Window that contains Global.TheMainWindow, not this instance
            // directly.
            SubscriptionWindow win = new SubscriptionWindow() { Owner = Global.TheMainWindow.ParentOfType<Window>() };
            win.ShowDialog();
            // Runs only after the modal window closes, so the publish button reflects changes made
            // in it.
            RepopulateSubscriptioPublishButton();
        }

        private void ribbontBtn_ResetDashboard_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers to DashboardLayoutReset receive true; this handler does no resetting
            // itself.
            Global.EventAggregator.GetEvent<DashboardLayoutReset>().Publish(true);
        }

        private void ribbontBtn_RefreshDashboard_Click(object sender, RoutedEventArgs e)
        {
            // Asks every subscriber to refresh all dashboard items.
            Global.EventAggregator.GetEvent<DashboardRefresh>().Publish(DashboardRefresh.RefreshItem.All);
        }

        private void ribbonFeedbackButton_Click(object sender, RoutedEventArgs e)
        {
            var window = new FeedbackWindow();
            // Set before ShowDialog so the modal feedback window gets its own taskbar entry.
            RadWindowInteropHelper.SetShowInTaskbar(window, true);
            window.Owner = this;
            window.ShowDialog();
        }

        private void ribbonHelp_Video_Splitbutton_Click(object sender, RoutedEventArgs e)
        {
            // The split button's main click replays the "creating a quote" video button, as its
            // menu item does.
            creatingQuoteButton.FireClick();
        }

        private void ribbonDashboardHelp_Video_Splitbutton_Click(object sender, RoutedEventArgs e)
        {
            dashboardCreatingQuoteButton.FireClick();
        }

        private void ribbonHelp_News(object sender, RoutedEventArgs e)
        {
            SplashNewsViewModel.ShowAllArticles();
        }

        /// <summary>
        /// The ribbonHelp and ribbonDashboardHelp handlers forward to separate button instances, so
        /// each ribbon keeps its own targets.
        /// </summary>
        private void ribbonHelp_CreatingQuote_Click(object sender, MouseButtonEventArgs e)
        {
            creatingQuoteButton.FireClick();
        }

        private void ribbonDashboardHelp_CreatingQuote_Click(object sender, MouseButtonEventArgs e)
        {
            dashboardCreatingQuoteButton.FireClick();
        }

        private void ribbonHelp_DashboardVideo_Click(object sender, MouseButtonEventArgs e)
        {
            dashboardVideoButton.FireClick();
        }

        private void ribbonDashboardHelp_DashboardVideo_Click(object sender, MouseButtonEventArgs e)
        {
            dashboardDashboardVideoButton.FireClick();
        }

        private void ribbonHelp_LeadsVideo_Click(object sender, MouseButtonEventArgs e)
        {
            leadsVideoButton.FireClick();
        }

        private void ribbonDashboardHelp_LeadsVideo_Click(object sender, MouseButtonEventArgs e)
        {
            dashboardLeadsVideoButton.FireClick();
        }

        private void ribbonPackage_PriceUpdates_Click(object sender, MouseButtonEventArgs e)
        {
            tutorialVideoPriceUpdates.FireClick();
        }

        private void ribbonPackage_ImportExportVideo_Click(object sender, MouseButtonEventArgs e)
        {
            tutorialVideoImportExport.FireClick();
        }

        private void ribbonPackage_ProductsVideo_Click(object sender, MouseButtonEventArgs e)
        {
            tutorialVideoProducts.FireClick();
        }

        #region ProductPackaging
        private void OnProductListBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The flat list uses OnDragInitialize and the tree uses OnDragInitializeTree, while
            // both share OnGiveFeedback.
            DragDropManager.AddDragInitializeHandler((sender as FrameworkElement), OnDragInitialize);
            DragDropManager.AddGiveFeedbackHandler((sender as FrameworkElement), OnGiveFeedback);
        }

        private void OnProductTreeControl_Loaded(object sender, RoutedEventArgs e)
        {
            DragDropManager.AddDragInitializeHandler((sender as FrameworkElement), OnDragInitializeTree);
            DragDropManager.AddGiveFeedbackHandler((sender as FrameworkElement), OnGiveFeedback);
        }

        private void tbQuoteTabs_SelectionChanged(object sender, Telerik.Windows.Controls.RadSelectionChangedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Walks the RadPane descendants of the nearest RadDocking ancestor and deactivates only
        /// the first one tagged "ProductList"; object.Equals tolerates panes with a null Tag.
        /// </summary>
        private void OnProductFrame_GotFocus(object sender, RoutedEventArgs e)
        {
            // Ring around active option
            var host = sender as FrameworkElement;
            RadDocking dockingControl = host.ParentOfType<RadDocking>();
            if (dockingControl != null)
            {
                foreach (RadPane pane in dockingControl.ChildrenOfType<RadPane>())
                {
                    if (object.Equals(pane.Tag, "ProductList"))
                    {
                        pane.IsActive = false;
                        break;
                    }
                }
            }
        }

        private void OnProductList_GotFocus(object sender, RoutedEventArgs e)
        {
            // Ring around active option
            RadPane pane = sender as RadPane;
            // Focus inside the product list pane marks it active, the counterpart of the handlers
            // that clear it.
            pane.IsActive = true;
        }

        /// <summary>
        /// Same deactivation as OnProductFrame_GotFocus, triggered from the quote view.
        /// </summary>
        private void OnQuoteView_GotFocus(object sender, RoutedEventArgs e)
        {
            // Ring around active option
            var host = sender as FrameworkElement;
            RadDocking dockingControl = host.ParentOfType<RadDocking>();
            if (dockingControl != null)
            {
                foreach (RadPane pane in dockingControl.ChildrenOfType<RadPane>())
                {
                    if (object.Equals(pane.Tag, "ProductList"))
                    {
                        pane.IsActive = false;
                        break;
                    }
                }
            }
        }

        private void ribbonQuote_Copy_CurrentQuote(object sender, RadRoutedEventArgs e)
        {
            // With no active quote the command does nothing.
            if (VM.DocManager.ActiveQuote == null)
                return;

            try
            {
                // Copies the quote with all of its options and makes the copy the active document.
                var copy = VM.DocManager.ActiveQuote.Copy(VM.DocManager.ActiveQuote.Options);
                VM.DocManager.Add(copy, bMakeActive: true);
            }
            catch (Exception ex)
            {
                // Failures go to the session notification list rather than a blocking dialog.
                Global.Session.AddNotification(new NotificationMessage() { Header = "Unable to Copy Quote", Detail = ex.Message });
            }
        }

        private void ribbonQuote_Copy_CurrentOption(object sender, RadRoutedEventArgs e)
        {
            if (VM.DocManager.ActiveQuote == null)
                return;

            try
            {
                // The filter passes only the options equal to ActiveOption, so the copy carries
                // just the option currently selected.
                var copy = VM.DocManager.ActiveQuote.Copy(VM.DocManager.ActiveQuote.Options.Where( o => o == VM.DocManager.ActiveQuote.ActiveOption));
                VM.DocManager.Add(copy, bMakeActive: true);
            }
            catch (Exception ex)
            {
                Global.Session.AddNotification(new NotificationMessage() { Header = "Unable to Copy Quote", Detail = ex.Message });
            }
        }
    }
}
