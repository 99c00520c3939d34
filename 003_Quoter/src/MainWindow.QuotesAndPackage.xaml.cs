/*
 * Handles the main window's ribbon, menu and mouse events for quotes, quote options, the product
 * catalogue, data resyncs and template development. Most handlers read or change the shared Global
 * state (the DocManager's active quote and its options, the Package, ProductList and Session) and
 * the view model VM, then rebuild or refresh whatever views depend on it. option_AcceptanceChanged
 * is the common refresh path: options created by ribbonOption_Add_Click subscribe to it, and it is
 * called directly after quotes are opened or options added, so acceptance flags and status checks
 * are recomputed. Several handlers ignore clicks that come from items inside their drop-downs. For
 * template work, a FileSystemWatcher on the template file triggers regeneration on the UI thread,
 * stopping and restarting itself around each run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using SytaBex.Models;
using Microsoft.Win32;
using NLog;
using Quoter;
using Quoter.Calculation;
using Quoter.Extensions;
using Quoter.ImportExport;
using Quoter.QuoteDocumentView;
using Quoter.ServerQuoteBrowser;
using Quoter.TemplateDebugging;
using Telerik.Windows;
using Telerik.Windows.Controls;
using LivePDFView = Quoter.QuoteDocumentView.LivePDFView;

namespace Quoter
{
    public partial class MainWindow : RadWindow
    {
        /// <summary>
        /// Recomputes acceptance flags on every option of the active quote and refreshes status
        /// checks. It is also called with null arguments as a general refresh after quotes are
        /// opened, downloaded or given new options, so it must not rely on sender or e.
        /// </summary>
        private void option_AcceptanceChanged(object sender, EventArgs e)
        {
            var activeQuote = Global.DocManager.ActiveQuote;

            if (activeQuote != null)
            {
                // Counts accepted options rather than finding one. With options A (accepted), B
                // and C, the count is 1, so B and C get OtherOptionAccepted = true and A gets
                // false. If A and B are both accepted, only C is flagged, because the flag also
                // requires the option itself not to be accepted.
                var acceptedOption =  activeQuote.Options.Count(o => o.OptionAccepted);
                // Ensure other options know their status regarding acceptance of other options
                foreach (var opt in Global.DocManager.ActiveQuote.Options)
                {
                  // Every option mirrors the quote-level rejected status, so a rejected quote
                  // marks all its options, whatever their acceptance.
                  opt.QuoteRejected = activeQuote.QuoteStatus == QuoteStatusEnum.Rejected;
                  opt.OtherOptionAccepted = acceptedOption > 0 && !opt.OptionAccepted;
                }
                // Runs after the flags are updated, so the payment option selection is based on
                // the new acceptance state.
                activeQuote.EnsurePaymentOptionSelection();
            }
            // Notify the user interface...
            UpdateStatusChecks();
        }

        private void option_Calculated(object sender, EventArgs e)
        {
            // This refreshes the live quote preview if it is open...
            TriggerLiveQuoteViewUpdate();
        }

        /// <summary>
        /// Reloads the product package and reports the result through a session notification rather
        /// than a message box.
        /// </summary>
        private void ribbonQuote_Reload_Package_Click(object sender, RoutedEventArgs e)
        {
            // We don't want this to just dismiss the drop down when
            // it is expanded, we want it to continue sitting there waiting for the mouse
            // cursor to leave it BEFORE the drop down is hidden...
            if ((e.OriginalSource is System.Windows.Controls.MenuItem) && !(e.OriginalSource is RadRibbonSplitButton))
                return;

            // The notification is added before the reload starts, and only its Detail text is
            // changed afterwards, so the user sees the same entry update in place.
            var message = new NotificationMessage("Reloading package", "...");
            Global.Session.AddNotification(message);
            // The && short-circuits: LoadPackage runs only if ReloadPackage returns true. Success
            // also needs LoadPackage to return a positive count. Because Global.Package is passed
            // by ref, LoadPackage can replace the package instance itself.
            if (Global.ProductsDatabase.ReloadPackage() && (Global.ProductsDatabase.LoadPackage(ref Global.Package) > 0))
            {
                message.Detail = "Package reloaded successfully.";
            }
            else
            {
                message.Detail = "Package failed to reload.";
            }
        }

        [Obsolete("Package files no longer used.", true)]
        private void mnuManualPackageDownload_Click(object sender, RoutedEventArgs e)
        {
            if (Global.Session.PackageVersion == 0)
            {
            }
            else
            {
            }
        }

        /// <summary>
        /// Despite the name, this returns true when a resync may go ahead, which is when no quote
        /// is active. When a quote is open it shows a warning and returns false, so callers use it
        /// as a guard clause.
        /// </summary>
        private bool MessageboxIfResyncNotAllowed()
        {
            if (Global.DocManager.ActiveQuote != null)
            {
                MessageBox.Show("Please close any open quotes before performing a Resync.", "Cannot Refresh Data", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        private void mnuIntegrationPastel_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // We don't want this to just dismiss the drop down when
            // it is expanded, we want it to continue sitting there waiting for the mouse
            // cursor to leave it BEFORE the drop down is hidden...
            if ((e.OriginalSource is System.Windows.Controls.MenuItem) && !(e.OriginalSource is RadRibbonSplitButton))
                return;

            // After the drop-down guard and the open-quote check, this delegates to the partial
            // refresh. That method repeats the check, which passes because nothing has changed in
            // between.
            if (!MessageboxIfResyncNotAllowed()) return;
            mnuIntegrationPastel_Partial_Refresh_Click(sender, e);
        }

        private void mnuIntegrationPastel_Partial_Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageboxIfResyncNotAllowed()) return;
            // With no SQLite cache there is nothing to refresh, and the click does nothing and
            // shows no message.
            if (Global.IntegrationManager.SQLiteDBCache != null)
                Global.IntegrationManager.SQLiteDBCache.BackgroundRefresh();
        }

        /// <summary>
        /// A full resync needs all three conditions: no open quote, online mode, and a non-null
        /// cache. Even then it runs only after the user confirms.
        /// </summary>
        private void mnuIntegrationPastel_Full_Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageboxIfResyncNotAllowed()) return;
            if (Global.Session.OfflineMode)
            {
                MessageBox.Show("Full Resync is unavailable in Offline Mode.", "Full Refresh", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                if (Global.IntegrationManager.SQLiteDBCache != null)
                {
                    var message = "Are you sure you want to do a complete refresh of the data? This is re-download all of the data from the server and could take some time to complete.";
                    // Only an explicit No cancels. The dialog offers only Yes and No, so any other
                    // result goes on to the full refresh.
                    if (MessageBox.Show(message, "Full Refresh", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;
                    Global.IntegrationManager.SQLiteDBCache.FullRefresh();
                }
            }
        }

        private void ribbonQuote_New_Click(object sender, RoutedEventArgs e)
        {
            // A user with no accessible price list cannot get past this point, so no empty quote
            // is ever created for them.
            if (!Global.Package.PriceLists.UserHasAccessToAnyPriceLists())
            {
                MessageBox.Show("You do not have access to any price lists, so you are unable to create a new quote.", "No Price Lists Available", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The quote gets a clone of the package's base currency instead of the package's
                // own instance. Currency changes made on the quote therefore go to the clone.
                qtQuote quote = new qtQuote
                {
                    User = Global.User,
                    Currency = (Global.Package.Currencies.GetBaseCurrency().Clone() as qtCurrency)
                };

                quote.AttachCustomFields();
                // The stage history is loaded on a thread-pool thread and the task is not awaited,
                // so the new quote opens without waiting for it.
                Task.Run(quote.GetStageHistory); // prefetch this for snappier rendering when opening quote stages tab.
                // The quote must be added to DocManager before ribbonOption_Add_Click runs,
                // because that method adds its option to DocManager.ActiveQuote.
                Global.DocManager.Add(quote);
                // Passing null for e skips the drop-down guard in ribbonOption_Add_Click (it
                // checks e != null first), so a first option is always attempted for a new quote.
                ribbonOption_Add_Click(null, null);
                UpdateLayout();            // ensures the control is created by the tabcontrol
                Global.DocManager.EnsureActiveOptionSelected();
                // Always select Quotes Tab
                VM.ViewManager.NavigateToView(rbntabQuotes.Tag.ToString());
            }
        }

        private void ribbonQuote_Open_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = ".quote";
            dlg.Filter = "Quote Files (*.quote)|*.quote";
            var result = dlg.ShowDialog();
            if (result == true)
            {
                try
                {
                    // Any exception thrown while loading or registering the quote is caught below
                    // and shown with its message.
                    var quote = qtQuote.LoadFromFile(dlg.FileName, false);
                    Global.DocManager.Add(quote);
                    Global.DocManager.EnsureActiveOptionSelected();
                    // Recomputes acceptance flags and status checks for the loaded options before
                    // the user-linking step.
                    option_AcceptanceChanged(null, null);
                    // IMPORTANT: 
                    // if we opened a locally saved quote that was originally saved on ourserver by our user profile - link to the current user so that consistency is maintained - if the user changes name and updates their profile details 
                    // the saved quote (that was created by the user in their profile) would then show the quote creator name as the old details. Linking the user details
                    // ensure that the new user details are always pointed to.are shown in the quote
                    if (quote.idUser == Global.Session.UserID)
                    {
                        quote.User = Global.User;
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show("Unable to open quote, Windows returned: " + x.Message);
                }
            }
        }

        private void ribbonQuote_Open_Server(object sender, RoutedEventArgs e)
        {
            // We don't want this to just dismiss the drop down when
            // it is expanded, we want it to continue sitting there waiting for the mouse
            // cursor to leave it BEFORE the drop down is hidden...
            if ((e.OriginalSource is RadMenuItem) && 
                ((e.OriginalSource != mnuOpenServerMyQuotes) &&
                 (e.OriginalSource != mnuDashboardOpenServerMyQuotes)))
                 return;

            ShowServerQuoteBrowser(ServerQuoteBrowserWindow.QuotesToList.Person);
        }

        void OnQuoteBrowser_Open(object sender, EventArgs e)
        {
            ProcessQuoteBrowserOpenRequest(sender as ServerQuoteBrowserWindow);
        }

        private void ribbonQuote_Open_Server_All(object sender, RoutedEventArgs e)
        {
            ShowServerQuoteBrowser(ServerQuoteBrowserWindow.QuotesToList.All);
        }

        private void ribbonQuote_Open_Server_Team(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowServerQuoteBrowser(ServerQuoteBrowserWindow.QuotesToList.Team);
        }

        /// <summary>
        /// Each call creates a new, non-modal browser window, so several can be open at once. Each
        /// one raises OnOpenQuote back into OnQuoteBrowser_Open, which reads the selection from the
        /// sender.
        /// </summary>
        void ShowServerQuoteBrowser(ServerQuoteBrowserWindow.QuotesToList type)
        {
            var browser = new ServerQuoteBrowserWindow(type);
            browser.Owner = Global.TheMainWindow.ParentOfType<Window>();
            browser.Show();
            HelperFunctions.ShowInTaskbar(browser, string.Format("{0}", browser.Header));
            // The handler is attached after Show. The non-modal window returns control at once, so
            // the user can only pick a quote after this subscription exists.
            browser.OnOpenQuote += OnQuoteBrowser_Open;
        }

        void ProcessQuoteBrowserOpenRequest(ServerQuoteBrowserWindow browser)
        {
            // Goes ahead if either an ID or a quote number is selected. The online path uses only
            // the ID and the offline path uses only the number.
            if ((browser.SelectedQuoteID != 0) || (browser.SelectedQuoteNumber != null))
            {
                if (!Global.Session.OfflineMode)
                {
                    // Open from server...
                    Global.Session.DownloadAndOpenQuote(browser.SelectedQuoteID);
                }
                else
                {
                    Global.Session.OpenOfflineQuote(browser.SelectedQuoteNumber);
                }
                // Runs after either open path, so acceptance flags are recomputed for whichever
                // quote is now active.
                option_AcceptanceChanged(null, null);
            }
        }

        /// <summary>
        /// Saves the active quote both to the server and to a local .quote file that the user
        /// picks.
        /// </summary>
        private async void ribbonQuote_Save_Click(object sender, RoutedEventArgs e)
        {
            var qtActive = Global.DocManager.ActiveQuote;
            if (qtActive == null) return;
            // FullValidation returns a count, and any positive count stops the save before a
            // dialog is shown.
            if (qtActive.FullValidation() > 0) return;

            try
            {
                var dlg = new SaveFileDialog();
                dlg.DefaultExt = ".quote";
                dlg.Filter = "Quote Files (*.quote)|*.quote";
                if (dlg.ShowDialog() == true)
                {
                    // The server save runs first, and only after the user has confirmed the file
                    // dialog. Cancelling the dialog saves nothing anywhere.
                    Global.Session.SaveQuoteToServer(qtActive, null, true);
                    // OutputToXML writes a temporary file and returns its path. The path is copied
                    // over the chosen file (overwrite is true) and the temporary file is then
                    // deleted.
                    var sSavedFile = await qtActive.OutputToXML();
                    File.Copy(sSavedFile, dlg.FileName, true);
                    HelperFunctions.TryDeleteTempFile(sSavedFile);
                }
            }
            catch (Exception x)
            {
                MessageBox.Show("Failed saving quote, Windows returned: " + x.Message);
            }
        }

        /// <summary>
        /// Validates the active quote before saving it to the server. A positive validation count
        /// stops here, as it does for the local save.
        /// </summary>
        private void ribbonQuote_Save_Server(object sender, RoutedEventArgs e)
        {
            var qtActive = Global.DocManager.ActiveQuote;
            if (qtActive == null) return;
            if (qtActive.FullValidation() > 0) return;

            // We don't want this to just dismiss the drop down when
            // it is expanded, we want it to continue sitting there waiting for the mouse
            // cursor to leave it BEFORE the drop down is hidden...
            if (e.OriginalSource is RadMenuItem)
                return;

            Global.Session.SaveQuoteToServer(qtActive, null, true);
        }

        private void ribbonQuote_Close_Click(object sender, RoutedEventArgs e)
        {
            // After the active quote is closed, the layout is forced and an option is selected in
            // whichever quote DocManager makes active next.
            Global.DocManager.Close(Global.DocManager.ActiveQuote);
            UpdateLayout();             // ensures the control is created by the tabcontrol
            Global.DocManager.EnsureActiveOptionSelected();
        }

        /// <summary>
        /// Adds an option named from the current count plus one. For example, with two options the
        /// new one is "Option 3". Names are not checked against existing ones, so with "Option 1"
        /// and "Option 3" left after a deletion, the next is also "Option 3".
        /// </summary>
        private void ribbonOption_Add_Click(object sender, RoutedEventArgs e)
        {
            // We don't want this to just dismiss the drop down when
            // it is expanded, we want it to continue sitting there waiting for the mouse
            // cursor to leave it BEFORE the drop down is hidden...
            if ((e != null) && (e.OriginalSource is RadMenuItem))
                return;

            if (Global.DocManager.ActiveQuote != null)
            {
                var optionCount = Global.DocManager.ActiveQuote.Options.Count;
                optionCount++;
                var newOptionName = "Option " + optionCount.ToString();
                var option = new qtOption() { Name = newOptionName };
                // Subscribing before AddOption means later acceptance changes on this option
                // re-run the shared recompute, and the direct call below applies it at once for
                // the new option.
                option.AcceptanceChanged += option_AcceptanceChanged;
                Global.DocManager.ActiveQuote.AddOption(option);
                option_AcceptanceChanged(null, null);
            }
        }

        private void ribbonOption_Delete_Click(object sender, RoutedEventArgs e)
        {
            if (Global.DocManager.ActiveQuote != null)
            {
                Global.DocManager.ActiveQuote.CloseActiveOption();
            }
        }

        /// <summary>
        /// Copies the active option through its own command. When no option is active it adds a new
        /// blank option instead, passing null for e so the drop-down guard is skipped.
        /// </summary>
        private void ribbonQuote_Copy_Option_Click(object sender, RoutedEventArgs e)
        {
            if (Global.DocManager.ActiveQuote != null)
            {
                if (Global.DocManager.ActiveQuote.ActiveOption != null)
                    Global.DocManager.ActiveQuote.ActiveOption.CopyOptionCommand.Execute(null);
                else
                {
                    ribbonOption_Add_Click(sender, null);
                }
            }
        }

        private void tbQuoteTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is looked at, and only when it is a quote. Other tab
                // content, or an empty selection change, leaves the active quote as it is.
                if (e.AddedItems[0] is qtQuote q)
                {
                    // Skips the reassignment when the tab is already the active quote. This avoids
                    // a redundant layout pass and option selection. The static Equals also handles
                    // a null ActiveQuote.
                    if (!Equals(Global.DocManager.ActiveQuote, e.AddedItems[0]))
                    {
                        Global.DocManager.ActiveQuote = (qtQuote)e.AddedItems[0];
                        UpdateLayout();             // ensures the control is created by the tabcontrol
                        Global.DocManager.EnsureActiveOptionSelected();
                    }
                }
            }
        }

        /// <summary>
        /// Saves package product edits. If a product's category changed, the category tree is
        /// rebuilt first so the product appears under its new branch.
        /// </summary>
        private void ribbonAdmin_Product_Save_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;

            if (VM.ProductCategoryChanged)
            {
                // Detach from tree in any case...
                var selectedProduct = VM.SelectedProduct;
                // The currently selected product is captured before the rebuild and passed to it.
                // Afterwards its Selected flag is set again so the same product stays highlighted.
                VM.ProdTreeMaster.LoadCategoryTree(selectedProduct);
                VM.ProductListView.Refresh();
                // The flag is cleared so a later save with no category edits does not rebuild the
                // tree again.
                VM.ProductCategoryChanged = false;
                // restore selection...
                selectedProduct.Selected = true;
            }

            // The package is saved whether or not the category tree was rebuilt.
            Global.Package.Save(null, true, true);

            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void ribbonAdmin_Product_Delete_Click(object sender, RoutedEventArgs e)
        {
            qtProduct p = VM.SelectedProduct;
            if (p != null)
            {
                if (MessageBox.Show("Are you sure you want to delete " + p.ProductName + " from the database?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The product is deleted from storage, removed from the global list and the
                    // tree is rebuilt, in that order. The tree is rebuilt with no selection,
                    // because the deleted product can no longer be selected.
                    p.DeleteProductAndChildren();
                    Global.ProductList.Remove(p);
                    VM.ProdTreeMaster.LoadCategoryTree(null);
                }
            }
        }
        
        /// <summary>
        /// Recursively collects all leaf products from a ProductListTreeItemViewModel
        /// </summary>
        private IEnumerable<qtProduct> GetAllLeafProducts(ProductListTreeItemViewModel node)
        {
            foreach (var child in node.Children)
            {
                if (child is ProductTreeLeaf leaf)
                    yield return leaf.Product;
                else
                {
                    foreach (var p in GetAllLeafProducts(child))
                        yield return p;
                }
            }
        }

        private void CategoryContextMenu_Rename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The category comes from the DataContext of the clicked menu element. Any other
                // sender or context type makes the handler return quietly.
                var category = (sender as System.Windows.FrameworkElement)?.DataContext as ProductTreeCategory;
                if (category == null) return;

                var oldName = category.Name;
                var p = new DialogParameters
                {
                    Header = "Rename Category",
                    Content = "Enter new category name:",
                    DefaultPromptResultValue = oldName,
                };
                // The rename happens in the prompt's Closed callback, after this handler has
                // returned. A null DialogResult counts as cancel, and a blank entry or an
                // unchanged name also exits without changes.
                p.Closed += (object s, WindowClosedEventArgs args) =>
                {
                    try
                    {
                        if (!args.DialogResult.GetValueOrDefault() || string.IsNullOrWhiteSpace(args.PromptResult)) return;
                        var newName = args.PromptResult.Trim();
                        if (newName == oldName) return;

                        // The leaves are collected into a list before any TreeCategory is
                        // rewritten, so the loop works on a fixed set of products.
                        var allProducts = GetAllLeafProducts(category).ToList();
                        foreach (var prod in allProducts)
                        {
                            // TreeCategory is preferred and the plain Category is used as a
                            // fallback. The result is always written back to TreeCategory, even
                            // when no segment matched.
                            var categoryString = !string.IsNullOrEmpty(prod.TreeCategory) ? prod.TreeCategory : prod.Category;
                            if (string.IsNullOrEmpty(categoryString)) continue;
                            var parts = categoryString.Split('/');
                            // Only the first path segment equal to the old name is replaced.
                            // Renaming "Doors" to "Gates" turns "Doors/Interior/Doors" into
                            // "Gates/Interior/Doors". A segment matches only on exact,
                            // case-sensitive equality.
                            for (int i = 0; i < parts.Length; i++)
                            {
                                if (parts[i] == oldName)
                                {
                                    parts[i] = newName;
                                    break;
                                }
                            }
                            prod.TreeCategory = string.Join("/", parts);
                        }
                        // Rebuilds the tree once after all products are updated, so the renamed
                        // branch appears with its new name.
                        VM.ProdTreeMaster.LoadCategoryTree(null);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error renaming category '{0}'", oldName);
                        MessageBox.Show("An error occurred while renaming the category. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                };
                RadWindow.Prompt(p);
            }
            catch (Exception x)
            {
                Logger.Error(x, "Error opening rename category dialog");
            }
        }

        private void CategoryContextMenu_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var category = (sender as System.Windows.FrameworkElement)?.DataContext as ProductTreeCategory;
                if (category == null) return;

                // Taken as a list up front so the count can be shown in the prompt and so that
                // removals from ProductList do not affect the set being deleted.
                var products = GetAllLeafProducts(category).ToList();

                if (products.Count == 0)
                {
                    MessageBox.Show("This category contains no products to delete.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (MessageBox.Show($"Are you sure you want to delete the entire '{category.Name}' category and all {products.Count} product(s) within it?",
                    "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    foreach (var product in products)
                    {
                        // Each product has its own try, so one failed deletion is logged and the
                        // loop goes on to the rest. The tree is rebuilt once after the loop,
                        // however many deletions failed.
                        try
                        {
                            product.DeleteProductAndChildren();
                            Global.ProductList.Remove(product);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Error deleting product '{0}' (id: {1})", product.ProductName, product.idProduct);
                        }
                    }
                    VM.ProdTreeMaster.LoadCategoryTree(null);
                }
            }
            catch (Exception x)
            {
                Logger.Error(x, "Error deleting category");
                MessageBox.Show("An error occurred while deleting the category. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Renames a category in the grouped list view, where the clicked element's DataContext is
        /// a CollectionViewGroup whose Name is the category text.
        /// </summary>
        private void GroupedCategoryContextMenu_Rename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var element = sender as FrameworkElement;
                var group = element?.DataContext as CollectionViewGroup;
                if (group == null) return;

                var oldName = group.Name?.ToString();
                if (string.IsNullOrEmpty(oldName)) return;

                var p = new DialogParameters
                {
                    Header = "Rename Category",
                    Content = "Enter new category name:",
                    DefaultPromptResultValue = oldName,
                };
                p.Closed += (object s, WindowClosedEventArgs args) =>
                {
                    try
                    {
                        if (!args.DialogResult.GetValueOrDefault() || string.IsNullOrWhiteSpace(args.PromptResult)) return;
                        var newName = args.PromptResult.Trim();
                        if (newName == oldName) return;

                        // Unlike the tree rename, this changes only the Category property, and
                        // only on products whose Category equals the old name exactly. Products in
                        // a sub-path such as "Doors/Interior" are not matched when renaming
                        // "Doors".
                        var productsInGroup = Global.ProductList.Where(p => p.Category == oldName).ToList();
                        foreach (var prod in productsInGroup)
                        {
                            prod.Category = newName;
                        }

                        // The grouped view is refreshed so its groups are rebuilt from the new
                        // Category values. The tree is then reloaded and the current filter text
                        // and discontinued flag are applied to it again.
                        prodView.Refresh();
                        VM.ProdTreeMaster.LoadCategoryTree(null);
                        VM.ProdTreeMaster.Filter(VM.ProductFilter, VM.ShowDiscontinued);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error renaming grouped category '{0}'", oldName);
                        MessageBox.Show("An error occurred while renaming the category. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                };
                RadWindow.Prompt(p);
            }
            catch (Exception x)
            {
                Logger.Error(x, "Error opening rename grouped category dialog");
            }
        }

        /// <summary>
        /// Returns at once. The export runs on a thread-pool thread, and its task is not awaited or
        /// observed here.
        /// </summary>
        private void ExportProductsTo(ProductExporter.ExportFormat format)
        {
            Task.Run(async () =>
            {
                ProductExporter exporter = new ProductExporter();
                await exporter.Export(format);
            });
        }

        private void ribbonAdmin_ExportCSV(object sender, RoutedEventArgs e)
        {
            ExportProductsTo(ProductExporter.ExportFormat.CSV);
        }

        private void ribbonAdmin_ExportExcel(object sender, RoutedEventArgs e)
        {
            ExportProductsTo(ProductExporter.ExportFormat.XLSX);
        }

        private void ribbonAdmin_Import(object sender, RoutedEventArgs e)
        {
            ImportDialog form = new ImportDialog();
            form.Owner = Global.TheMainWindow.ParentOfType<Window>();
            // ShowDialog blocks until the import dialog ends, and Close then runs on the finished
            // window.
            form.ShowDialog();
            form.Close();
            return;
        }

        private void lstProducts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((Global.DocManager.ActiveQuote != null) && (Global.DocManager.ActiveQuote.ActiveOption != null) && Global.DocManager.ActiveQuote.ActiveOption.CanAddProducts)
            {
                // Finds the product under the mouse position in the list, so a double-click on
                // empty space or on a header gives null and adds nothing.
                var p = (sender as FrameworkElement).GetDataContextTypeAtPoint<qtProduct>(e.GetPosition(sender as FrameworkElement));
                if (p != null)
                {
                    // The quote receives a new qtProduct built from the package product, not the
                    // package's own instance. The selected price list is passed so the option can
                    // price it.
                    qtProduct newProduct = new qtProduct(p); // put a copy of the package product into the quote
                    Global.DocManager.ActiveQuote.ActiveOption.AddProduct(newProduct, VM.SelectedPriceList);
                }
            }
        }

        private void treeProducts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((Global.DocManager.ActiveQuote != null) && (Global.DocManager.ActiveQuote.ActiveOption != null) && Global.DocManager.ActiveQuote.ActiveOption.CanAddProducts)
            {
                // Unlike the list handler, the tree uses the view model's selected product rather
                // than hit-testing the mouse position.
                var p = VM.SelectedProduct;
                if (p != null)
                {
                    qtProduct newProduct = new qtProduct(p); // put a copy of the package product into the quote
                    Global.DocManager.ActiveQuote.ActiveOption.AddProduct(newProduct, VM.SelectedPriceList);
                }
            }
        }

        private void ribbonAdmin_PackageEditor(object sender, RoutedEventArgs e)
        {
            // The calculation cache is reset before the editor opens, so calculations run after
            // package edits do not use cached results.
            CalcEngineCache.Reset();
            var packageEditor = new PackageEditorWindow();
            packageEditor.Owner = Global.TheMainWindow.ParentOfType<Window>();
            packageEditor.ShowDialog();
            // Only an OK result spreads changes: the theme event is raised, the theme applied, and
            // every open quote refreshes its currency from the edited package.
            if (packageEditor.DialogResult == true)
            {
                Global.Package.RaisePackageThemeChanged();
                ApplyPackageTheme();
                // Update everything in document...
                foreach (var q in Global.DocManager.Quotes)
                {
                    q.RefreshCurrency();
                }
            }
            packageEditor.Close();
        }

        private async void ribbonDev_GenerateXML(object sender, RoutedEventArgs e)
        {
            if (Global.DocManager.ActiveQuote == null) return;
            // Writes the active quote's XML to a file and opens it in the application Windows
            // associates with its type.
            var sFileName = await Global.DocManager.ActiveQuote.OutputToXML();
            MyExtensions.OpenFileInDefaultApp(sFileName);
        }

        private async void ribbonDev_Show_Merged_XML(object sender, RoutedEventArgs e)
        {
            if (Global.DocManager.ActiveQuote == null) return;
            try
            {
                // Summaries are recalculated first so the merged output reflects the current
                // option values. The template path is read from the developer combo box text.
                Global.DocManager.ActiveQuote.CalcSummaries();
                var templateName = ribbonCombo_Dev_QuoteTemplate.Text;
                var outputFile = await GenerateSiberixXMLFromQuote(templateName, Global.DocManager.ActiveQuote);
                // A null or empty result is treated as no output, and nothing is opened.
                if (!string.IsNullOrEmpty(outputFile))
                {
                    MyExtensions.OpenFileInDefaultApp(outputFile);
                }
            }
            catch (Exception x)
            {
                MessageBox.Show("Unable to show merged Report Writer XML: " + x.Message);
            }
        }

        private void ribbonUser_Click(object sender, RoutedEventArgs e)
        {
            var userDialog = new UserDetails();
            userDialog.DataContext = Global.User;
            userDialog.Owner = Global.TheMainWindow.ParentOfType<Window>();
            userDialog.ShowDialog();
            // Profile details are pushed to the server only on OK. The photo is uploaded as bytes
            // only when the dialog reports that it changed.
            if (userDialog.DialogResult == true)
            {
                Global.Session.UpdateUserDetails(Global.User, Global.Session.UniqueCompanyID);
                if (userDialog.ProfilePhotoChanged)
                    Global.Session.SetUserImage(Global.User, Global.User.UserProfileImage.Value.BytesFromImage(), "ProfilePic", "");
            }
        }

        private void ribbontBtn_Dev_Browse_Click(object sender, RoutedEventArgs e)
        {
            var openDialog = new OpenFileDialog();
            if (openDialog.ShowDialog() == true)
            {
                // The chosen path becomes the template that the live preview and the template file
                // watcher read when they next start.
                ribbonCombo_Dev_QuoteTemplate.Text = openDialog.FileName;
            }
        }

        private void ribbonAdd_Custom_Product(object sender, RoutedEventArgs e)
        {
            if (Global.DocManager.ActiveQuote != null)
            {
                if (Global.DocManager.ActiveQuote.ActiveOption != null)
                {
                    // A custom product is added with editable details and prices and no price list
                    // argument. The option must exist first, so with no active option nothing is
                    // added.
                    Global.DocManager.ActiveQuote.ActiveOption.AddProduct(new qtProductCustom {Selected = true, NoModifyUnits = false, ProductName = "Custom Product", EditableDetails = true, EditablePrices = true});
                }
            }
        }

        /// <summary>
        /// Static, so there is one template output window for the whole process. It is created and
        /// shown only while the static field is null, and it is not reactivated when it already
        /// exists.
        /// </summary>
        public static void EnsureDebugWindow()
        {
            if (TemplateDebugWindow == null)
            {
                TemplateDebugWindow = new TemplateOutputWindow();
                TemplateDebugWindow.ShowInTaskbar = true;
                TemplateDebugWindow.ShowActivated = true;
                TemplateDebugWindow.Show();
            }
        }

        /// <summary>
        /// Creates the designer live preview window once and activates it on later calls. The
        /// template path is read from the combo box only at creation, so changing it afterwards
        /// does not affect the open window.
        /// </summary>
        public void EnsureDebugLivePreviewWindow()
        {
            if (DesignerLivePDFViewWindow == null)
            {
                DesignerLivePDFViewWindow = new Quoter.TemplateDebugging.LivePDFView();
                DesignerLivePDFViewWindow.Model.TemplateFilePath = this.ribbonCombo_Dev_QuoteTemplate.Text;
                DesignerLivePDFViewWindow.ShowInTaskbar = true;
                DesignerLivePDFViewWindow.ShowActivated = true;
                DesignerLivePDFViewWindow.Show();

                // When the window closes, the field is cleared so the next call creates a fresh
                // window, and the template file watcher is stopped, since nothing is left to
                // preview.
                DesignerLivePDFViewWindow.Closed += (o, e) =>
                {
                    DesignerLivePDFViewWindow = null;
                    this.StopWatchingXSLTFile();
                };
            }
            else
            {
                DesignerLivePDFViewWindow.Activate();
            }
        }

        public void EnsureLiveQuoteViewWindow(bool bringToTop = false)
        {
            // The method can be called from any thread. From a non-UI thread it re-runs itself
            // synchronously on the UI thread and returns, so the window is only ever created and
            // touched on the UI thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() => EnsureLiveQuoteViewWindow(bringToTop));
                return;
            }

            if (LivePDFViewWindow == null)
            {
                LivePDFViewWindow = new LivePDFView();
                LivePDFViewWindow.ShowInTaskbar = true;
                LivePDFViewWindow.ShowActivated = true;
                LivePDFViewWindow.Show();

                // Clearing the field on close means a later call creates a new window instead of
                // using a closed one.
                LivePDFViewWindow.Closed += (o, e) =>
                {
                    LivePDFViewWindow = null;
                };
            }

            // A window that already exists is only brought forward when asked. Without bringToTop,
            // a minimized or hidden window is left as it is.
            if (bringToTop)
            {
                if (!LivePDFViewWindow.IsVisible)
                {
                    LivePDFViewWindow.Show();
                }

                if (LivePDFViewWindow.WindowState == WindowState.Minimized)
                {
                    LivePDFViewWindow.WindowState = WindowState.Normal;
                }

                // Bring the window to the front of the Z-order...
                LivePDFViewWindow.Activate();
                // Setting Topmost and clearing it at once lifts the window above the others
                // without leaving it pinned on top.
                LivePDFViewWindow.Topmost = true;
                LivePDFViewWindow.Topmost = false;
                LivePDFViewWindow.Focus();
            }
        }

        /// <summary>
        /// Watches one file: the directory of filePath, filtered to its file name, with
        /// subdirectories off. Call StopWatchingXSLTFile first, because this method overwrites
        /// m_watcher without disposing a previous instance.
        /// </summary>
        private void StartWatchingXSLTFile(string filePath)
        {
            this.m_watcher = new System.IO.FileSystemWatcher();
            this.m_watcher.Path = System.IO.Path.GetDirectoryName(filePath);
            this.m_watcher.NotifyFilter = System.IO.NotifyFilters.FileName
                                | System.IO.NotifyFilters.Size
                | System.IO.NotifyFilters.LastWrite
                | System.IO.NotifyFilters.LastAccess
                | System.IO.NotifyFilters.CreationTime;
            this.m_watcher.Filter = System.IO.Path.GetFileName(filePath);
            this.m_watcher.EnableRaisingEvents = true;
            this.m_watcher.IncludeSubdirectories = false;

            // Changed and Renamed both lead to regeneration. The watcher raises these events on a
            // thread-pool thread, which is why the handlers dispatch their work to the UI thread.
            this.m_watcher.Changed += this.OnXsltFile_Changed;
            this.m_watcher.Renamed += this.OnXsltFileWatcher_Rename;
            this.m_watcher.Error += this.OnXsltFileWatcher_Error;
        }

        private void OnXsltFileWatcher_Rename(object sender, System.IO.RenamedEventArgs e)
        {
            // Stopping first means that a burst of events from one save, or writes made during
            // regeneration, do not start several overlapping regenerations.
            this.StopWatchingXSLTFile();

            // update the GUI thread...
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.DevelopmentGenerateAndShowQuote(true);
                // Restarts with the combo box's current text, which may point to a different file
                // than the one that was just renamed.
                StartWatchingXSLTFile(this.ribbonCombo_Dev_QuoteTemplate.Text);
            }));

        }

        private void OnXsltFileWatcher_Error(object sender, System.IO.ErrorEventArgs e)
        {

        }

        /// <summary>
        /// Handles a change to the template file by stopping the watcher, regenerating and showing
        /// the quote on the UI thread, and then watching again.
        /// </summary>
        void OnXsltFile_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            this.StopWatchingXSLTFile();

            // update the GUI thread...
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.DevelopmentGenerateAndShowQuote(true);
                // Watching resumes only after regeneration, so changes made while it runs are not
                // detected.
                StartWatchingXSLTFile(this.ribbonCombo_Dev_QuoteTemplate.Text);
            }));
        }

        /// <summary>
        /// Can be called repeatedly: once the watcher has been unsubscribed, disposed and set to
        /// null, further calls do nothing. The designer preview window's Closed handler also calls
        /// it.
        /// </summary>
        public void StopWatchingXSLTFile()
        {
            if (this.m_watcher != null)
            {
                this.m_watcher.Changed -= this.OnXsltFile_Changed;
                this.m_watcher.Renamed -= this.OnXsltFileWatcher_Rename;
                this.m_watcher.Error -= this.OnXsltFileWatcher_Error;
                m_watcher.Dispose();
                m_watcher = null;
            }
        }
    }
}
