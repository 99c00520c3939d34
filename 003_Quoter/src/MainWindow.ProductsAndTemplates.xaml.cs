/*
 * Handles the main window's product lists, quote template menus, subscription catalog publishing,
 * theme switching and reaction to active-quote changes. Clicks and selection changes in the
 * product list and product tree set VM.SelectedProduct and publish ProductListSelectionChanged
 * through Global.EventAggregator, so other listeners follow the same product. ApplyPackageTheme
 * fills the Generate Quote drop-down from the package's QuoteTemplate resources filtered by
 * UserHasAccessToTemplate, and ribbonGenerate_Quote_Click applies the same filter again when it
 * picks the template to render. ChangeTheme swaps the application-wide merged theme dictionaries
 * and is static, so it needs no window instance. Shared state is read from and written to Global:
 * session, package, integration manager, document manager and product list.
 */
using DataObjects.Web;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NLog;
using Quoter.Converters;
using Quoter.Events;
using Quoter.Extensions;
using Quoter.Integration;
using Quoter.OnlinePackageEditor;
using Quoter.Properties;
using Quoter.QuoteDocumentView;
using Quoter.QuoteView;
using Quoter.Security;
using Quoter.Subscriptions;
using Quoter.Tutor;
using Quoter.UtilityClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

namespace Quoter
{
    public partial class MainWindow : RadWindow
    {
        /// <summary>
        /// Runs once the window has loaded and passes Global.CurrentSecurity to
        /// SecurityObject.UpdateSecurity; ApplyPackageTheme later reads the same security object
        /// for DevelopmentInterface.
        /// </summary>
        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SecurityObject.UpdateSecurity(Global.CurrentSecurity);
        }

        private void HideAdminOnlyStuff()
        {
            if (!Global.Session.UserIsAdmin)
            {
                // Collapsed rather than Hidden, so the two admin tabs also give up their space in
                // the ribbon for non-admin users.
                this.rbntabAdmin.Visibility = Visibility.Collapsed;
                this.rbntabCompanyAdmin.Visibility = Visibility.Collapsed;
            }

            if (!Global.Session.UserIsSuperAdmin)
            {
            }
        }
       
        void SetupDragDrop()
        {
        }

        /// <summary>
        /// Starts a drag from a product list row. The row's DataContext is paired with the
        /// currently selected price list in a ProductDragDropContext stored under the key
        /// "DragData". If the row's data is not a qtProduct, Product is null but the drag still
        /// goes ahead.
        /// </summary>
        void OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move;

            IDragPayload dragPayload = DragDropPayloadManager.GeneratePayload(null);
            // OriginalSource must be a FrameworkElement; for any other source the cast yields null
            // and reading DataContext throws.
            object dragContent = (args.OriginalSource as FrameworkElement).DataContext;
            var dragData = new UtilityClasses.ProductDragDropContext
            {
                Product = dragContent as qtProduct,
                PriceList = VM.SelectedPriceList
            };
            
            dragPayload.SetData("DragData", dragData);
            args.Data = dragPayload;

            // The drag visual shows the dragged item through the cue template attached to the
            // sender; when that cue is not a DataTemplate, the cast gives null and the
            // ContentControl falls back to its default content display.
            object rowCue = TelerikDragDropHelper.GetDragDropCue(sender as DependencyObject);
            args.DragVisual = new ContentControl
            {
                Content = dragContent,
                ContentTemplate = rowCue as DataTemplate
            };

            // Marking the event handled stops other drag-initialize handlers further along the
            // route from replacing this payload.
            args.Handled = true;
        }

        /// <summary>
        /// Tree counterpart of OnDragInitialize. Only ProductTreeLeaf nodes can be dragged, and the
        /// payload and visual carry the leaf's Product rather than the leaf itself.
        /// </summary>
        void OnDragInitializeTree(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move;

            IDragPayload dragPayload = DragDropPayloadManager.GeneratePayload(null);
            object dragContent = (args.OriginalSource as FrameworkElement).DataContext;

            var treeLeaf = dragContent as ProductTreeLeaf;
            if (treeLeaf != null)
            {
                var dragData = new UtilityClasses.ProductDragDropContext
                {
                    Product = treeLeaf.Product,
                    PriceList = VM.SelectedPriceList
                };

                dragPayload.SetData("DragData", dragData);
                args.Data = dragPayload;

                object rowCue = TelerikDragDropHelper.GetDragDropCue(sender as DependencyObject);
                args.DragVisual = new ContentControl
                {
                    Content = treeLeaf.Product,
                    ContentTemplate = rowCue as DataTemplate
                };
            }
            else
            {
                // Cancelling here means a node that is not a ProductTreeLeaf never starts a drag.
                args.Cancel = true;
            }
        }

        void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs args)
        {
            // Forces the plain arrow cursor for the whole drag instead of the cursors that reflect
            // the current drop effect.
            args.SetCursor(System.Windows.Input.Cursors.Arrow);
        }

        private void HelpdeskChecker()
        {
            
        }

        /// <summary>
        /// Chooses the local SQLite cache class, its file and its table list from the integration
        /// style. It then hooks the package's cache-load handling to that cache and starts a
        /// refresh on a thread-pool thread, so this method returns without waiting for the refresh.
        /// </summary>
        private void LoadSQLiteDBCache()
        {
            string[] tables;

            switch (Global.IntegrationManager.IntegrationStyle)
            {
                case IntegrationType.Pastel:
                    // The table names are written as one comma-separated string, split on commas
                    // and trimmed, so an entry such as " products" reaches the cache as
                    // "products".
                    tables = "prospects, products, warehouses, product_warehouses, customers, currency, currencyhist, productgroup, pricelists, pricelistprices, discountmatrix, product_defaults, salesreps, taxrate, unitsofmeasure, volumediscountline, volumediscountlinelevel, volumediscounts, project, agents, opportunities, countries, areas, sectors"
                        .Split(new char[] { ',' })
                        .Select(s => s.Trim())
                        .ToArray();

                    Global.IntegrationManager.SQLiteDBCache = new Quoter.Integration.Pastel.DatabaseCache(Global.Session.UniqueCompanyID, "PastelEvo", "pastel_cache.s3db", tables);
                    // Only this branch sets GenericIndexField, to "id"; the default branch leaves
                    // the generic cache's own value.
                    Global.IntegrationManager.SQLiteDBCache.GenericIndexField = "id";
                break;

                // IntegrationType.None and every style not listed above fall through to the
                // generic cache.
                case IntegrationType.None:
                default:
                    tables = "resources, clients, client_contacts, products, product_images, product_properties, price_lists, price_list_prices, currencies, areas, mandatory_fields, payment_options, product_styles, visibility_settings, custom_fields, parts, calculation_workbooks, product_fixed_properties"
                        .Split(new char[] { ',' })
                        .Select(s => s.Trim())
                        .ToArray();
                    Global.IntegrationManager.SQLiteDBCache = new Quoter.Integration.GenericSQLiteDBCache(Global.Session.UniqueCompanyID, "QuoteAir", "generic_cache.s3db", tables);
                    break;
            }
            // Binding comes before the background refresh starts on the next line, so load events
            // raised by that refresh already have the package's handler attached.
            Global.Package.BindCacheLoadEvent(Global.IntegrationManager.SQLiteDBCache);
            // The task is not awaited, so exceptions from BackgroundRefresh stay inside the task
            // and never reach this method.
            Task.Run(() => Global.IntegrationManager.SQLiteDBCache.BackgroundRefresh(false, null));
        }

        private void LoadPastelIntegration()
        {
            
        }

        /// <summary>
        /// Applies package branding to the ribbon and rebuilds the email and Generate Quote
        /// drop-downs. Both menus are cleared before they are filled, so calling this again after
        /// the package changes does not duplicate items.
        /// </summary>
        internal void ApplyPackageTheme()
        {
            Logger.Trace("Applying package theme");

            bool bStretchBackground = (Global.Package.GetResourceText("StretchBackground", qtPackageResource.PackageResouceType.System)).SafeToBool();

            BitmapImage companyLogoImage = HelperFunctions.TryGetBrandingImage("Menu_Icon_2024.png");

            if (companyLogoImage != null)
            {
            }

            // set the logo for pastel users to the full logo
            if (Global.IntegrationManager.IntegrationStyle == IntegrationType.Pastel)
            {
                // Only for this integration style, the ribbonGroupCumulus group and its button are
                // relabelled and given the branding image. If the image could not be loaded,
                // companyLogoImage is null and the button has no icon.
                ribbonGroupCumulus.Header = "Send on Air";
                ribbonCumulus_Quote.SmallImage = companyLogoImage;
                ribbonCumulus_Quote.LargeImage = companyLogoImage;
                ribbonCumulus_Quote.Content = "Send on Air";
            }

            string sDefaultMailClient = string.Empty;
            try
            {
                // If the default mail client cannot be determined, sDefaultMailClient stays empty
                // and the first email menu item gets an empty header.
                sDefaultMailClient = HelperFunctions.getDefaultMailClient();
            }
            catch (Exception ex)
            {
                
            }

            // email through the desktop mail client or through the SMTP editor (ribbonEmail_Quote_Click reads Header and Tag)
            RadContextMenu email_dropdownmenu = ribbonEmail_Quote.DropDownContent as RadContextMenu;
            email_dropdownmenu.Items.Clear();
            foreach (string mailHeader in new[] { sDefaultMailClient, "SMTP" })
            {
                // Both items share one click handler and both get an empty Tag, so only their
                // Header tells them apart.
                RadMenuItem emailMenuItem = new RadMenuItem() { Header = mailHeader, Tag = string.Empty };
                emailMenuItem.Click += ribbonEmail_Quote_Click;
                email_dropdownmenu.Items.Add(emailMenuItem);
            }

            // build up the list of available quote templates
            RadContextMenu quotes_dropdownmenu = ribbonGenerate_Quote.DropDownContent as RadContextMenu;

            // Cleared first because this method can run more than once; the items are rebuilt from
            // the current package resources.
            quotes_dropdownmenu.Items.Clear();

            // Templates are visited in ascending Sort order. Items at the top level and inside
            // each category therefore follow Sort, and each category submenu is placed where its
            // first accessible template falls.
            foreach (var quoteTemplate in Global.Package.Resources.Where(res => res.Type == qtPackageResource.PackageResouceType.QuoteTemplate).OrderBy(res => res.Sort))
            {
                // Check whether this user has access to this template
                if (!UserHasAccessToTemplate(quoteTemplate)) continue;
                
                // Trimming means " Sales " and "Sales" share one submenu; a null Category stays
                // null and the template goes to the top level.
                string category = quoteTemplate.Category?.Trim();

                if (string.IsNullOrWhiteSpace(category))
                {
                    // top level menu item 
                    string sDisplay = quoteTemplate.Name;
                    // In the development interface the description is appended for identification,
                    // e.g. name "Standard" with description "A4" displays "Standard [A4]".
                    if (Global.CurrentSecurity.DevelopmentInterface && !string.IsNullOrWhiteSpace(quoteTemplate.Description))
                        sDisplay = sDisplay + " [" + quoteTemplate.Description + "]";

                    RadMenuItem radRibbonMenuItem = new RadMenuItem()
                    {
                        Header = sDisplay,
                        DataContext = quoteTemplate
                    };

                    // The clicked item carries its qtPackageResource in DataContext;
                    // ribbonGenerate_Quote_Click reads the template Name from there.
                    radRibbonMenuItem.Click += ribbonGenerate_Quote_Click;

                    quotes_dropdownmenu.Items.Add(radRibbonMenuItem);
                }
                else
                {
                    // Categories are found by comparing Header text, so the first template of a
                    // category creates the submenu and later ones reuse it. The Cast holds
                    // because, after Clear, this loop adds nothing but RadMenuItem entries.
                    var categoryMenu = quotes_dropdownmenu.Items.Cast<RadMenuItem>().FirstOrDefault(m => m.Header.ToString() == category);

                    if (categoryMenu == null)
                    {
                        categoryMenu = new RadMenuItem() { Header = category };
                        quotes_dropdownmenu.Items.Add(categoryMenu);
                    }

                    string sDisplay = quoteTemplate.Name;
                    if (Global.CurrentSecurity.DevelopmentInterface && !string.IsNullOrWhiteSpace(quoteTemplate.Description))
                        sDisplay = sDisplay + " [" + quoteTemplate.Description + "]";

                    RadMenuItem radRibbonMenuItem = new RadMenuItem()
                    {
                        Header = sDisplay,
                        DataContext = quoteTemplate
                    };
                    radRibbonMenuItem.Click += ribbonGenerate_Quote_Click;
                    categoryMenu.Items.Add(radRibbonMenuItem);
                }
            }                         
        }

        /// <summary>
        /// Check if user has access to this template
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private bool UserHasAccessToTemplate(qtPackageResource template)
        {
            // Developer users always have access to every template
            if (Global.User?.Developer == true) return true;

            // UsersAccess is a comma-separated list of user IDs. Entries that don't parse become
            // -1 and are dropped, so "5,x,7" gives [5,7]. An empty or all-invalid list restricts
            // nobody; otherwise the session user's ID must be in the list.
            if (template.UsersAccess != null)
            {
                try
                {
                    int[] users = template.UsersAccess.Split(',')
                                   .Select(s => s.SafeToInt32(-1))
                                   .Where(i => i != -1)
                                   .ToArray();

                    if (users.Length > 0)
                    {
                        if (!users.Contains(Global.Session.UserID))
                        {
                            Logger.Trace("User {0} does not have access to template {1}", Global.Session.UserID, template.Name);
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn("Error checking user access for template {0}: {1}", template.Name, ex.Message);
                    // Any error during the check denies access rather than granting it; the same
                    // holds for the team check below.
                    return false;
                }
            }

            // The team check runs after the user check, and both must pass. For example, users "5"
            // and teams "2" show the template only to user 5, and only while that user's team is
            // 2.
            if (template.TeamsAccess != null)
            {
                try
                {
                    int[] teams = template.TeamsAccess.Split(',')
                                   .Select(s => s.SafeToInt32(-1))
                                   .Where(i => i != -1)
                                   .ToArray();

                    if (teams.Length > 0)
                    {

                        // The team comes from Global.APIClient's session, not Global.Session. If
                        // TeamMember is null, the resulting exception is caught below and access
                        // is denied.
                        if (!teams.Contains(Global.APIClient.Session.TeamMember.fidTeam))
                        {
                            Logger.Trace("User {0} does not have access to template {1}", Global.Session.UserID, template.Name);
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn("Error checking team access for template {0}: {1}", template.Name, ex.Message);
                    return false;
                }
            }

            // Reaching this point means neither list excluded the user, which includes the case
            // where both lists are null or empty.
            return true;
        }


        /// <summary>
        /// Works in two phases. First, on a thread-pool thread, it fetches the subscription
        /// catalogs and rebuilds the admin publish drop-down on the UI thread. Then it reloads the
        /// subscription names cache and, if any names exist, adds subscription grouping to the
        /// product view. Failures in either phase are only logged.
        /// </summary>
        internal async Task RepopulateSubscriptioPublishButton()
        {
            await Task.Run(async () =>
            {
                try
                {
                    Logger.Trace("Populating subscription publish button");
                    var catalogs = await Global.Session.GetSubscriptionCatalogs();

                    // Ribbon controls may only be touched on the dispatcher thread, so the whole
                    // rebuild is marshalled there from the background task.
                    await App.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // Drop down the publish button on the admin ribbon
                        var designerButton = ribbonAdminSubscriptionButton;
                        designerButton.DropDownContent = null; designerButton.UpdateLayout(); GC.Collect();

                        // With no catalogs, the button is hidden entirely. Otherwise there is one
                        // item per catalog, disabled when CanPublish is false, with the
                        // subscription identifier in Tag for OnPublishCatalogMenu_Click.
                        if (catalogs.Count() == 0)
                        {
                            designerButton.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            designerButton.Visibility = Visibility.Visible;
                            var rcm = new Telerik.Windows.Controls.RadContextMenu();
                            foreach (var sc in catalogs)
                            {
                                var rmi = new RadMenuItem() { Header = sc.Name, Tag = sc.SubscriptionIdentifier, IsEnabled = sc.CanPublish };
                                rmi.Click += new RadRoutedEventHandler(OnPublishCatalogMenu_Click);
                                rcm.Items.Add(rmi);
                            }
                            designerButton.DropDownContent = rcm;
                        }
                        designerButton.UpdateLayout();
                    });
                }
                catch(Exception ex) {  Logger.Debug("Subscription publish button failed to populate: {0}", ex.Message); }
            });

            // Load the subscription names cache and see if any need to be refreshed/added to the collection view
            try
            {
                await SubscriptionNamesCache.Reload();

                // Grouping is inserted only when the first group description is a
                // PropertyGroupDescription not already on FromSubscription, so repeated calls do
                // not stack a second subscription level. First() throws on an empty
                // GroupDescriptions, and the catch below turns that into a trace message.
                if (prodView.GroupDescriptions.First() is PropertyGroupDescription
                    && (prodView.GroupDescriptions[0] as PropertyGroupDescription).PropertyName != "FromSubscription")
                {
                    if (SubscriptionNamesCache.Names.Any())
                    {
                        // Index 0 makes subscription the outermost grouping, with group values
                        // passed through ProductSubscriptionNameConverter. Refresh re-applies
                        // grouping to the existing items.
                        prodView.GroupDescriptions.Insert(0, new PropertyGroupDescription("FromSubscription", new ProductSubscriptionNameConverter()));
                        prodView.Refresh();
                    }
                }
            }
            catch(Exception ex) { Logger.Trace("Subscription names cache failed to reload: {0}", ex.Message); }
        }
       
        /// <summary>
        /// Opens the catalog designer for the clicked catalog unless another user holds its lock.
        /// Offline mode stops here before any server call, and the alert is queued to the
        /// dispatcher.
        /// </summary>
        private void OnPublishCatalogMenu_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            if (Global.Session.OfflineMode)
            {
                App.Current.Dispatcher.BeginInvoke(() =>
                {
                    RadWindow.Alert(new DialogParameters() { Content = "Unable to publish catalogs in Offline Mode", CancelButtonContent = null });
                });
                return;
            }

            // Closes the publish drop-down before any dialog or designer appears.
            ribbonAdminSubscriptionButton.IsOpen = false;
            
            // Obtain the catalog identifier from the tag on the menu item
            string identifier = (sender as RadMenuItem)?.Tag?.ToString();

            #region Platform Subscription Catalog Stuff
            // The identifier is the SubscriptionIdentifier placed in Tag by
            // RepopulateSubscriptioPublishButton; an empty or missing Tag goes to the alert below.
            if (!string.IsNullOrEmpty(identifier))
            {
                // Runs on a thread-pool thread, so every UI step inside is queued to the
                // dispatcher. CatalogDesigner and MessageBox need the UI thread.
                async Task publish()
                {
                    try
                    {
                        SytaBex.Models.DesignerCatalogLockInfo lockInfo = null;
                        try
                        {
                            // If the lock lookup fails, lockInfo stays null and the catalog is
                            // treated as unlocked.
                            lockInfo = await Global.APIClient.Subscriptions.CatalogLockStatus(identifier);
                        }
                        catch (Exception ex)
                        {
                            // assume there was no status yet
                            lockInfo = null;
                        }

                        // The designer opens when there is no lock info, the catalog is not
                        // locked, or the lock is this user's own. IsLocked true with IsMyLock
                        // false shows LockMessage instead.
                        if (lockInfo == null || lockInfo.IsLocked == false || lockInfo.IsMyLock == true)
                        {
                            App.Current.Dispatcher.BeginInvoke(() =>
                            {
                                CatalogDesigner catalogDesigner = new CatalogDesigner();
                                catalogDesigner.Owner = Parent as Window;
                                var model = catalogDesigner.ViewModel;
                                // CatalogId is set before Show so the designer starts on this
                                // catalog. The identifier is also saved under
                                // model.CatalogSetting.
                                model.CatalogId = identifier;

                                // Ensure the ID of the catalog is stored for republishing next time this is run
                                try { Global.Session.UserSettings_Set(model.CatalogSetting, identifier); } catch { }

                                catalogDesigner.Show();
                            });
                        }
                        else
                        {
                            App.Current.Dispatcher.BeginInvoke(() =>
                            {
                                MessageBox.Show(lockInfo.LockMessage, "Catalog Locked", MessageBoxButton.OK, MessageBoxImage.Information);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Trace("Exception publishing subscription catalog: {0}", ex.Message);
                        App.Current.Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show("An unknown problem occured while preparing the designer.\n" + ex.Message, "Catalog Designer Unavailable", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                    }
                }

                // publish() is started without being awaited; its own try/catch is what reports
                // failures to the user.
                Task.Run(() => { publish(); });
            }
            #endregion
            else
            {
                RadWindow.Alert("Unable to determine a valid identifier for this catalog, please contact Support");
            }
        }

        private void lstProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            qtProduct selProd = null;
            // Only a single newly added item counts as the selection. Zero or several added items
            // set and publish null.
            if (e.AddedItems.Count == 1)
            {
                selProd = e.AddedItems[0] as qtProduct;
            }

            VM.SelectedProduct = selProd;
            Global.EventAggregator.GetEvent<ProductListSelectionChanged>().Publish(selProd);
        }

        private void lstRawProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            qtProduct selProd = null;
            if (e.AddedItems.Count == 1)
            {
                selProd = e.AddedItems[0] as qtProduct;
            }

            // Unlike lstProducts_SelectionChanged, this only publishes the product and leaves
            // VM.SelectedProduct unchanged.
            Global.EventAggregator.GetEvent<ProductListSelectionChanged>().Publish(selProd);
        }

        private void lstProducts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs at the preview stage, before the list updates its selection. A click on an
            // already-selected row, which raises no SelectionChanged, still republishes that
            // product.
            var listBoxItem = (sender as FrameworkElement).GetContainerAtPoint<ListViewItem>(e.GetPosition((sender as FrameworkElement)));

            // may be on container  that isn't selected
            if(listBoxItem != null)
            {
                var product = listBoxItem.DataContext as qtProduct;
                VM.SelectedProduct = product;
                Global.EventAggregator.GetEvent<ProductListSelectionChanged>().Publish(product);
            }
        }

        private void treeProducts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on tree nodes that are not ProductTreeLeaf, or on leaves without a Product,
            // change nothing.
            var item = (sender as FrameworkElement).GetDataContextTypeAtPoint<ProductTreeLeaf>(e.GetPosition((sender as FrameworkElement))) as ProductTreeLeaf;

            if (item != null && item.Product != null)
            {
                var product = item.Product;

                VM.SelectedProduct = product;
                Global.EventAggregator.GetEvent<ProductListSelectionChanged>().Publish(item.Product);
            }
        }

        private void lstRawProducts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listBoxItem = (sender as FrameworkElement).GetContainerAtPoint<ListViewItem>(e.GetPosition((sender as FrameworkElement)));

            
        }

        private void ribbonAdmin_Product_Add_Click(object sender, RoutedEventArgs e)
        {
            // A blank product is added only when the button itself was clicked; clicks arriving
            // from a RadMenuItem in its drop-down are ignored here.
            if ((e.OriginalSource as RadMenuItem) == null)
            {
                // Create another product, make sure NoModifyUnits is false (or it'll be locked)
                qtProduct newProd = new qtProduct("[new product]", "", 0) { NoModifyUnits = false };

                // Make sure we set the price lists for all products
                newProd.EnsurePriceListPrice();

                // Fixed properties from the package are added before the product joins
                // Global.ProductList, so it is complete when listeners receive the selection
                // event.
                Global.Package.EnsureFixedProperties(newProd);

                Global.ProductList.Add(newProd);

                // The new product becomes the selected product and is announced the same way a
                // list click would be.
                VM.SelectedProduct = newProd;
                Global.EventAggregator.GetEvent<ProductListSelectionChanged>().Publish(newProd);
            }
        }

        /// <summary>
        /// Copies the selected product and first resolves every lazily loaded product image in the
        /// copy's record tree. If any image fails, the copy is abandoned before it gets an ID or
        /// joins the list. Otherwise the copy gets a new product ID and prices copied from the
        /// source, then becomes the selected product.
        /// </summary>
        private async void ribbonAdmin_Product_Add_Copy_Click(object sender, RoutedEventArgs e)
        {
           
            qtProduct productToCopy = VM.SelectedProduct;

            if (productToCopy != null)
            {
                qtProduct p = new qtProduct(productToCopy);
                // The name gets a suffix, e.g. "Chair" becomes "Chair (copy)", and NoModifyUnits
                // is cleared so the copy's units stay editable.
                p.ProductName += " (copy)";
                p.NoModifyUnits = false;

                // nested property loading occurs in this resolution
                try
                {
                    // EnumerateRecords walks the copy and its nested records, so images of nested
                    // qtProduct entries are resolved as well. Already resolved images are skipped.
                    foreach (qtProduct copy in p.EnumerateRecords().OfType<qtProduct>())
                        if (!copy.ProductImage.Resolved) copy.ProductImage.SetValue(await copy.ProductImage.ResolveValueAsync());
                }
                catch(Exception ex)
                {
                    // images are lazy loaded, so copying fails if they cannot be resolved
                    Logger.Error(ex, "Unable to load the images of product {0} to copy it", productToCopy.idProduct);
                    RadWindow.Alert($"Unable to copy '{productToCopy.ProductName}' because its images could not be loaded: {ex.Message}");
                    return;
                }
                
                // And assign a new ID to it 
                p.SetNewProductId();
                // Prices are copied recursively from the original productToCopy, after the new ID
                // has been assigned.
                p.RecursiveCopyPrice(productToCopy);
                
                Global.ProductList.Add(p);
                VM.SelectedProduct = p;
                Global.EventAggregator.GetEvent<ProductListSelectionChanged>().Publish(p);
            }
        }

        private void ribbonAdmin_OnlineEditor(object sender, RoutedEventArgs e)
        {
            EditorWindow dlg = new EditorWindow();
            // The editor is modal and owned by the Window that hosts Global.TheMainWindow.
            dlg.Owner = Global.TheMainWindow.ParentOfType<Window>();  
            dlg.ShowDialog();
        }

        /// <summary>
        /// Generates the document for the active quote. It validates the quote, starts saving it to
        /// the server and picks a template. It then renders in the live PDF view while the save is
        /// still running, and writes an audit entry only after a successful save.
        /// </summary>
        private async void ribbonGenerate_Quote_Click(object sender, RoutedEventArgs e)
        {
            // Close the drop down when a menu item inside the split button was clicked
            RadRibbonSplitButton src = e.OriginalSource as RadRibbonSplitButton;
            if (src == null)
            {
                src = HelperFunctions.TryFindParent<RadRibbonSplitButton>(e.OriginalSource as DependencyObject);
                if (src != null) src.IsOpen = false;
            }

            // Without an active quote there is nothing to generate.
            if (Global.DocManager.ActiveQuote == null) return;

            if (Global.CompanyLicenseExpired)
            {
                MessageBox.Show("Your company license has expired - quote generation features disabled.", "License Expired",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var quote = Global.DocManager.ActiveQuote;

            // Check that the quote has the minimum requirements for its options and total values
            if (quote.FullValidation() > 0) return; // Report showstoppers and return

            // Make sure we /have/ the latest quote on the server before doing this, which may trigger id reassignment
            var quoteSavingTask = Global.Session.SaveQuoteToServer(quote, null, true);

            // sTemplate ends up as the chosen template's FilePath and stays empty if no template
            // matched.
            string sTemplate = string.Empty;
            string sMatchName = string.Empty;

            // Clicked on a template menu item rather than the main button
            if (!(e.OriginalSource is RadRibbonSplitButton))
            {
                var origin = e.OriginalSource;
                // For a template menu item, sMatchName is the clicked template's Name. For the
                // split button itself it stays empty.
                if (origin is RadMenuItem mi)
                    sMatchName = (mi.DataContext as qtPackageResource)?.Name;
            }

            // Find the ribbon menu button with a matching of the clicked one's name, make sure its the right type etc, 
            // scan the resources and then find us the template..

            string templateName = sMatchName;
            // A main-button click (empty sMatchName) takes the first accessible template in
            // Global.Package index order, not the Sort order used for the menu. A menu click takes
            // the accessible template with exactly that name.
            for (int i = 0; i < Global.Package.Count; i++)
            {
                var res = Global.Package.GetAt(i);
                if (res.Type == qtPackageResource.PackageResouceType.QuoteTemplate &&
                    (sMatchName.Length == 0 || sMatchName == res.Name) &&
                    UserHasAccessToTemplate(res) == true)
                {
                    sTemplate = res.FilePath;
                    templateName = res.Name;
                    break;
                }
            }

            // templateName is empty only when the main button was clicked and no accessible
            // QuoteTemplate exists. For a menu click it already holds the clicked name.
            if (string.IsNullOrEmpty(templateName))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.MessageBox.Show("You do not have access to any templates.", "No Templates Available", MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                });
                return;
            }

            
            // Refresh VAT percentage and stuff
            quote.CalcSummaries();

            // ensure open (new code with preloader is weird)
            EnsureLiveQuoteViewWindow(true);

            // generate the template 
            LivePDFViewWindow.Model.TemplateFilePath = sTemplate;
            // The model receives the template path, the name and the pending save task before
            // ChangeQuoteContext and RegenerateDocumentNow, so regeneration sees all three.
            LivePDFViewWindow.Model.TemplateName = templateName;
            LivePDFViewWindow.Model.quoteSavingTask = quoteSavingTask;
            LivePDFViewWindow.ChangeQuoteContext(quote);
            LivePDFViewWindow.RegenerateDocumentNow(false);
            
            // Awaiting the continuation keeps the handler running until the save finishes. The
            // audit entry is written only when the save returned true. A faulted save rethrows
            // through t.Result and is swallowed by the catch, as is any audit failure.
            await quoteSavingTask.ContinueWith(t => {
                try
                {
                    if (t.Result == true)
                    {
                        // If we managed to get to the server - log the quote generation
                        // This operation is done after the immediate requirement of the quote generation and
                        // is likely to be suspended, etc.. 
                        Global.Session.WriteAudit(new SytaBex.Models.AuditLog()
                        {
                            ActionType = SytaBex.Models.AuditLog.AuditActionType.GenerateQuoteDocument,
                            Description = $"Generated {templateName} for {quote.QuoteNumber}.{quote.Version}",
                            DataKey = quote.idQuote
                        });
                    }
                }
                catch 
                {
                    // intentionally blank
                }
            });
        }

        private void ribbonHelp_UserManual(object sender, RoutedEventArgs e)
        {
            try
            {
                // The manual is expected beside the executing assembly, in UserManual\User
                // Manual.pdf.
                string sPath = Assembly.GetExecutingAssembly().Location;
                sPath = System.IO.Path.GetDirectoryName(sPath);
                sPath = System.IO.Path.Combine(sPath, @"UserManual\User Manual.pdf");
                sPath.OpenFileInDefaultApp();
            }
            catch (Exception)
            {
                // Any failure, including a missing file, becomes a notification instead of an
                // exception; RemoveAfter(5) schedules its removal.
                Global.Session.AddNotification(new NotificationMessage("Error", "Failed opening user manual."))
                    .RemoveAfter(5);
                
            }
        }

        internal void ribbonHelp_Tutorials_CreateAQuote(object sender, RoutedEventArgs e)
        {
        }

        internal void ribbonHelp_Tutorials_QuoteOptions(object sender, RoutedEventArgs e)
        {
        }

        internal void ribbonHelp_Tutorials_CreateAProduct(object sender, RoutedEventArgs e)
        {
        }

        private void ribbonHelp_Tutorials_Reports(object sender, RoutedEventArgs e)
        {
        }

        private void ribbonHelp_Tutorials_Targets(object sender, RoutedEventArgs e)
        {
        }

        private void ribbonHelp_Tutorials_Dashboard(object sender, RoutedEventArgs e)
        {
        }

        private void ribbonHelp_Tutorials_Leads(object sender, RoutedEventArgs e)
        {
        }

        private void StartTutorial(Tutorial tutorial)
        {
        }

        private void ribbonTheme_Toggle(object sender, RoutedEventArgs e)
        {
            string theme = null;

            // Maps the button caption to the theme name used in the Telerik.Windows.Themes.{name}
            // assembly, e.g. "Office 2016 Touch" becomes "Office2016Touch". Unknown captions leave
            // theme null and change nothing.
            switch (((RadRibbonButton)e.Source).Content.SafeToString())
            {
                case "Windows 7":
                    theme = "Windows7";
                    break;

                case "Windows 8":
                    theme = "Windows8";
                    break;

                case "Windows 8 Touch":
                    theme = "Windows8Touch";
                    break;

                case "Office 2016":
                    theme = "Office2016";
                    break;

                case "Office 2016 Touch":
                    theme = "Office2016Touch";
                    break;
                
                case "Fluent":
                    theme = "Fluent";
                    break;

                case "Crystal":
                    theme = "Crystal";
                    break;

                case "Material":
                    theme = "Material";
                    break;
                    
            }

            if (theme != null)
            {
                // Applies the theme first, then stores its name in QuoterSettings.
                ChangeTheme(theme);
                SetAndSaveTheme(theme);
            }
        }

        /// <summary>
        /// Removes every merged dictionary whose Source mentions Telerik or System.Windows. It then
        /// merges the chosen theme's dictionary for each listed assembly and re-adds the app's own
        /// window styles. Because later merged dictionaries win key lookups, those styles override
        /// the theme.
        /// </summary>
        internal static void ChangeTheme(string theme)
        {
            try
            {
                // DisableProcessing suspends dispatcher processing during the swap, so no layout
                // or rendering runs against a half-replaced set of dictionaries. The main window
                // is disabled meanwhile and re-enabled in finally.
                using (Application.Current.Dispatcher.DisableProcessing())
                {
                    if (Application.Current.MainWindow != null) Application.Current.MainWindow.IsEnabled = false;
                    
                    try
                    {
                        // ToList takes a snapshot of the matching dictionaries so they can be
                        // removed from MergedDictionaries inside the loop.
                        foreach (var mergedDictionary in Application.Current.Resources.MergedDictionaries.Where(
                            d => d.Source.ToString().Contains("Telerik") ||
                            d.Source.ToString().Contains("System.Windows")).ToList())
                        {
                            Application.Current.Resources.MergedDictionaries.Remove(mergedDictionary);
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // this happens when you change themes really fast
                    }
                    catch (System.Windows.Markup.XamlParseException)
                    {

                    }

                    // System.Windows is merged first, so for any shared key the Telerik
                    // dictionaries merged after it take precedence.
                    MergeThemeResourceDictionary(theme, "System.Windows");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Documents");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.Input");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.Navigation");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.Chart");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.DataVisualization");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.RibbonView");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.Data");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.Diagrams");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.Diagrams.Extensions");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.Docking");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.FixedDocumentViewers");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.FixedDocumentViewersUI");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.GridView");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.ImageEditor");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.RichTextBox");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.Spreadsheet");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.ConversationalUI");
                    MergeThemeResourceDictionary(theme, "Telerik.Windows.Controls.SyntaxEditor");

                    // Added last so its styles override same-keyed styles from the theme
                    // dictionaries above.
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Styles/TelerikWindowStyles.xaml", UriKind.RelativeOrAbsolute) });
                }
            }
            finally
            {
                // Runs even if the swap throws, so the main window never stays disabled.
                if (Application.Current.MainWindow != null) Application.Current.MainWindow.IsEnabled = true;
            }
        }

        /// <summary>
        /// Loads one theme dictionary. For example, theme "Fluent" with assembly
        /// "Telerik.Windows.Controls.GridView" gives
        /// /Telerik.Windows.Themes.Fluent;component/Themes/Telerik.Windows.Controls.GridView.xaml.
        /// If that resource is missing or fails to parse, the exception is swallowed and the
        /// assembly gets no theme dictionary.
        /// </summary>
        private static void MergeThemeResourceDictionary(string theme, string assembly)
        {
            ResourceDictionary systemWindows = new ResourceDictionary();
            string uri = string.Format(@"/Telerik.Windows.Themes.{0};component/Themes/{1}.xaml", theme, assembly);

            try
            {
                // Setting Source loads the XAML at once, which is why the exceptions are caught
                // here rather than at merge time.
                systemWindows.Source = new Uri(uri, UriKind.RelativeOrAbsolute);
                Application.Current.Resources.MergedDictionaries.Add(systemWindows);
            }
            catch (System.Windows.Markup.XamlParseException)
            {
                
            }
            catch (NullReferenceException)
            {
                
            }
            catch (IOException)
            {

            }
        }

        private void SetAndSaveTheme(string themeName)
        {
            QuoterSettings.Settings.Theme = themeName;
        }

        /// <summary>
        /// Keeps the ribbon tab in step with the active document. It switches to the Quotes tab
        /// when a quote becomes active and back to the Dashboard tab when none is.
        /// </summary>
        private void OnActiveDocChange(object sender, EventArgs e)
        {
            if (Global.DocManager.ActiveQuote != null && !rbntabQuotes.IsSelected)
            {
                this.ribbonBar.SelectedItem = rbntabQuotes;
            }
            else if (Global.DocManager.ActiveQuote == null && rbntabQuotes.IsSelected)
            {
                this.ribbonBar.SelectedItem = rbntabDashboard;
            }

            if (Global.DocManager.ActiveQuote != null)
            {
                // Hooks each option of the now-active quote to option_AcceptanceChanged and
                // option_Calculated before the status checks and live update run.
                foreach (var opt in Global.DocManager.ActiveQuote.Options)
                {
                    opt.AcceptanceChanged += option_AcceptanceChanged;
                    opt.OptionCalculated += option_Calculated;
                }

                UpdateStatusChecks();
                UpdateLayout();

                // If nothing is selected, kludge to select the firest
                Global.DocManager.EnsureActiveOptionSelected();

                // reload the live update 
                TriggerLiveQuoteViewUpdate();
            }

            // Runs whether or not a quote is active, after the tab selection above may have
            // changed.
            NavigateToSelectedRibbonView();
        }
    }
}
