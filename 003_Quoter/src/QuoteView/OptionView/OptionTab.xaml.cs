/*
 * Code-behind for a WPF user control that shows one quote option, held as a qtOption in
 * DataContext, and edits the products in its list. Products dragged in from elsewhere are copied
 * into the option at the position picked by the pointer, and a drop indicator line follows the
 * pointer while the list scrolls itself near its edges. Most other handlers find the qtProduct
 * behind the clicked element and either change it directly or open a dialog, menu or Excel
 * configuration for it. Accepting an option changes the quote's status and then, on a background
 * task, confirms with the user, saves the quote and moves it to a stage, undoing the change on
 * cancel, failure or a refused move. Newly added products are scrolled into view after layout
 * through the _allowScrollIntoView flag, which otherwise blocks bring-into-view requests from list
 * items.
 */
using SytaBex.Models;
using Quoter.AdvancedCalculation.Configurators;
using Quoter.Extensions;
using Quoter.GenericDragDrop;
using Quoter.Integration;
using Quoter.Services;
using Quoter.UtilityClasses;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.DragDrop;
using LazyCache;
using LazyCache.Providers;

namespace Quoter.QuoteView.OptionView
{
    /// <summary>
    /// Interaction logic for OptionTab.xaml
    /// </summary>
    public partial class OptionTab : UserControl
    {
        #region Constructors

        public OptionTab()
        {
            // A failure while building the control is shown in a message box with the inner
            // exception's message, and the constructor then returns normally.
            try
            {
                InitializeComponent();

                this.AllowDrop = true;
                // The last argument registers the drop and drag-over handlers for events already
                // marked handled, so they still run when an inner element has handled the drag
                // first.
                DragDropManager.AddDropHandler(productListOption, OnDrop, true);
                DragDropManager.AddDragOverHandler(productListOption, OnDragOver, true);
                DragDropManager.AddDragDropCompletedHandler(this, OnDragCompleted);

                // These limits are set through the type, not this instance, so they hold for every
                // drag the manager starts. An infinite horizontal distance means only vertical
                // movement, here three times the system distance, can start a drag.
                DragDropManager.MinimumVerticalDragDistance = SystemParameters.MinimumVerticalDragDistance * 3;
                DragDropManager.MinimumHorizontalDragDistance = Double.PositiveInfinity;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + "\r" + ex.InnerException?.Message);
            }
        }

        #endregion

        /// <summary>
        /// Created on first access and kept in m_CopyMenuLoadedCommandEvent, so bindings always
        /// receive the same command instance.
        /// </summary>
        public DelegateCommand CopyMenuLoadedCommandEvent
        {
            get
            {
                if (m_CopyMenuLoadedCommandEvent == null)
                    m_CopyMenuLoadedCommandEvent = new DelegateCommand(CopyMenuLoadedCommandEvent_Execute);
                return m_CopyMenuLoadedCommandEvent;
            }
        }

        private void CopyMenuLoadedCommandEvent_Execute(object commandParameter)
        {
            MenuItem masterMenuItem = commandParameter as MenuItem;
            // Forcing the ItemsSource binding to read its source again rebuilds the submenu items
            // from the current data each time the menu loads.
            BindingExpressionBase itemsSourceBindingExpression = BindingOperations.GetBindingExpressionBase(masterMenuItem, ItemsControl.ItemsSourceProperty);
            itemsSourceBindingExpression.UpdateTarget();
        }

        private DelegateCommand m_CopyMenuLoadedCommandEvent = null;

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {

            Quoter.UtilityClasses.ProductDragDropContext context = this.GetProductDragDropContext(args.Data);
            qtOption option = this.DataContext as qtOption;

            // The context object travels with the drag payload, so once one run of this handler
            // has added the product, a later run for the same drop only tidies up and does not add
            // it again.
            if (context?.DropHandled == true)
            {
                args.Handled = true;
                this.HideProductDropIndicator();
                return;
            }

            if (option != null && context?.Product != null && option.CanAddProducts)
            {
                context.DropHandled = true;

                double indicatorY;
                // The index is worked out from the same midpoint rule the indicator uses, so the
                // product lands where the line was drawn.
                int insertIndex = this.GetProductDropIndex(args.GetPosition(this.productListOption), out indicatorY);
                // A new qtProduct is built from the dragged one, so the option never holds the
                // object that is being dragged.
                qtProduct productToAdd = new qtProduct(context.Product);
                option.AddProduct(productToAdd, context.PriceList, insertIndex);
                args.Handled = true;
            }

            // Reached for drops that add nothing too, so the indicator never stays on screen after
            // a drop.
            this.HideProductDropIndicator();
        }

        public void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {

            //args.Effects provides visual feedback to the cursor when the item is hovering over the drop area
            //To set a drop effect you need to use provided values in the args.Effects and in the end mark the event as handled.  
            qtOption option = this.DataContext as qtOption;
            Quoter.UtilityClasses.ProductDragDropContext context = this.GetProductDragDropContext(args.Data);

            // With no option, no product in the payload, or an option that refuses products, no
            // Copy effect is set and the indicator is hidden.
            if (option == null || context?.Product == null || !option.CanAddProducts)
            {
                this.HideProductDropIndicator();
                return;
            }

            args.Effects = System.Windows.DragDropEffects.Copy;

            this.UpdateProductDropIndicator(args.GetPosition(this.productListOption));

            args.Handled = true;
        }

        /// <summary>
        /// Registered on the control itself, so the indicator is cleared even when the drag ends
        /// outside the list or is cancelled.
        /// </summary>
        public void OnDragCompleted(object sender, DragDropCompletedEventArgs args)
        {
            //Executed when any kind of Drag ends. Hide the drop indicator.
            this.HideProductDropIndicator();
            args.Handled = true;

        }

        /// <summary>
        /// Scrolls the list while a drag hovers within 50 pixels of its top or bottom edge, faster
        /// the closer the pointer is. For example, with the pointer at Y = 20 the distance is 30,
        /// so the list scrolls up by 10 pixels on this event.
        /// </summary>
        private void ItemsList_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            ListBox list = sender as ListBox;
            ScrollViewer scrollViewer = FindVisualChild<ScrollViewer>(this.productListOption);
            if (list == null || scrollViewer == null)
                return;

            double scrollMargin = 50.0;
            double mouseY = e.GetPosition(list).Y;
            double scrollSpeed = 4;
            bool didAutoScroll = false;
            if (mouseY < scrollMargin)
            {
                double distance = (scrollMargin - mouseY);
                scrollSpeed = distance / 3;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - scrollSpeed);
                didAutoScroll = true;
            }
            else if (mouseY > list.ActualHeight - scrollMargin)
            {
                double distance = mouseY - (list.ActualHeight - scrollMargin);
                scrollSpeed = distance / 3;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + scrollSpeed);
                didAutoScroll = true;
            }

            // The scroll moves the items, so the indicator is placed again at background priority,
            // after layout has caught up, using the pointer position read at that time.
            if (didAutoScroll && this.productDropIndicator.Visibility == Visibility.Visible)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.productDropIndicator.Visibility == Visibility.Visible && this.productListOption.IsMouseOver)
                        this.UpdateProductDropIndicator(Mouse.GetPosition(this.productListOption));
                }), System.Windows.Threading.DispatcherPriority.Background);
            }

            // Left unhandled so the Telerik drag-over handling further along still sees the event.
            e.Handled = false;
        }

        /// <summary>
        /// DragLeave also fires when the pointer crosses from one child element to another inside
        /// the list, so the indicator is hidden only when the position really lies outside the
        /// list's bounds.
        /// </summary>
        private void ItemsList_DragLeave(object sender, System.Windows.DragEventArgs e)
        {

            Point listPosition = e.GetPosition(productListOption);

            if (listPosition.X >= 0 && listPosition.Y >= 0 &&
                listPosition.X <= productListOption.ActualWidth && listPosition.Y <= productListOption.ActualHeight)
            {
                return;
            }

            this.HideProductDropIndicator();
        }

        /// <summary>
        /// Returns null when the payload has no "DragData" entry or that entry is not a
        /// ProductDragDropContext, and callers treat this as "nothing to drop".
        /// </summary>
        private Quoter.UtilityClasses.ProductDragDropContext GetProductDragDropContext(object data)
        {
            return DragDropPayloadManager.GetDataFromObject(data, "DragData") as Quoter.UtilityClasses.ProductDragDropContext;
        }

        /// <summary>
        /// Only the indicator position is used here; the index GetProductDropIndex returns is
        /// discarded.
        /// </summary>
        private void UpdateProductDropIndicator(Point position)
        {
            double indicatorY;
            this.GetProductDropIndex(position, out indicatorY);

            productDropIndicator.Visibility = Visibility.Visible;

            TranslateTransform transform = productDropIndicator.RenderTransform as TranslateTransform;
            if (transform != null)
            {
                // Clamps the line into the drop surface. For example, with a surface 300 high, an
                // indicator 4 high and indicatorY 310, transform.Y becomes 296; a negative value
                // becomes 0.
                double maxY = Math.Max(0, productListDropSurface.ActualHeight - productDropIndicator.Height);
                transform.Y = Math.Max(0, Math.Min(indicatorY, maxY));
            }
        }

        /// <summary>
        /// Walks the realised items from the top and returns the first index whose vertical
        /// midpoint lies below the pointer, or the count when none does. Items 20 high at Y 0, 20
        /// and 40 with the pointer at Y 25: item 0's midpoint is 10, so the index moves to 1 and
        /// indicatorY to the bottom of item 0; item 1's midpoint is 30, so 1 is returned with
        /// indicatorY at item 1's top.
        /// </summary>
        private int GetProductDropIndex(Point position, out double indicatorY)
        {
            int itemCount = productListOption.Items.Count;
            int insertIndex = itemCount;
            // For an empty list the result is 0 and the indicator sits at the top of the list,
            // measured in drop-surface coordinates.
            indicatorY = productListOption.TranslatePoint(new Point(0, 0), productListDropSurface).Y;

            for (int i = 0; i < itemCount; i++)
            {
                ListBoxItem item = productListOption.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                // Items with no generated container or no height yet are skipped, so they never
                // decide the index.
                if (item == null || item.ActualHeight <= 0)
                    continue;

                // The pointer is compared in list coordinates, while the indicator's position is
                // taken in drop-surface coordinates, because that is the element the indicator
                // transform works in.
                Point itemPoint = item.TranslatePoint(new Point(0, 0), productListOption);
                Point indicatorPoint = item.TranslatePoint(new Point(0, 0), productListDropSurface);
                if (position.Y < itemPoint.Y + (item.ActualHeight / 2.0))
                {
                    indicatorY = indicatorPoint.Y;
                    return i;
                }

                insertIndex = i + 1;
                indicatorY = indicatorPoint.Y + item.ActualHeight;
            }

            return Math.Max(0, Math.Min(insertIndex, itemCount));
        }

        private void HideProductDropIndicator()
        {
            if (this.productDropIndicator != null)
                this.productDropIndicator.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Depth-first search that checks each child and then its whole subtree before moving to
        /// the next sibling, returning the first element of the requested type or null when none
        /// exists.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);

                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        /// <summary>
        /// Subscribes to ProductAdded on whichever qtOption becomes the data context, so products
        /// added to it are scrolled into view.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            qtOption option = this.DataContext as qtOption;
            if (option != null)
                option.ProductAdded += option_ProductAdded;
        }

        /// <summary>
        /// Only drags tagged "quote product" are accepted; the copy is appended at the end of the
        /// option rather than placed at a pointer position.
        /// </summary>
        private void DragDropHelper_ItemDropped(object sender, Quoter.GenericDragDrop.DragDropEventArgs e)
        {
            if (e.DragTag != "quote product")
                return; //Drop is not from product list in pricing view

            qtOption option = this.DataContext as qtOption;
            if (option != null && option.CanAddProducts)
            {
                qtProduct product = e.Content as qtProduct;
                qtProduct productToAdd = new qtProduct(product);
                option.AddProduct(productToAdd);
            }
        }

        private void btnRemoveProduct_Click(object sender, RoutedEventArgs e)
        {
            qtOption option = this.DataContext as qtOption;
            if (option != null)
            {
                // The product to remove is the data context of the button that raised the click.
                ImageButton button = (ImageButton)e.Source;

                qtProduct product = button.DataContext as qtProduct;
                if (product != null)
                {
                    option.RemoveProduct(product);
                }
            }
        }

        /// <summary>
        /// The sender is the added product. Waiting until ContextIdle lets the list generate the
        /// new item's container before MakeVisible looks it up.
        /// </summary>
        void option_ProductAdded(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MakeVisible(sender as qtProduct);
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);


        }

        /// <summary>
        /// Set only while MakeVisible runs its scroll calls; at every other time
        /// ListBoxItem_RequestBringIntoView swallows bring-into-view requests from list items.
        /// </summary>
        bool _allowScrollIntoView = false;

        /// <summary>
        /// Any exception, including one raised when no container has been generated for the
        /// product, ends the call with no message.
        /// </summary>
        internal void MakeVisible(qtProduct p)
        {
            if (p == null)
                return;

            try
            {
                var itemContainerGenerator = this.productListOption.ItemContainerGenerator;
                FrameworkElement frameworkElement = itemContainerGenerator.ContainerFromItem(p) as FrameworkElement;
                _allowScrollIntoView = true;
                frameworkElement.BringIntoView();
                productListOption.ScrollIntoView(p);
                _allowScrollIntoView = false;
            }
            catch (Exception)
            {
                return;
            }
        }

        private void btnOption_Accepted_Click(object sender, RoutedEventArgs e)
        {
            // The acceptance toggles: accepting marks the active option as the only accepted
            // option and sets status Accepted, while un-accepting clears every option and sets
            // status Draft. The previous status and accepted option are kept so they can be put
            // back.
            var quote = Global.DocManager.ActiveQuote;
            var oldStatus = quote.QuoteStatus;
            var oldAccepted = quote.Options.FirstOrDefault(o => o.OptionAccepted);
            bool isAccepted = !quote.ActiveOption.OptionAccepted;



            quote.QuoteStatus = isAccepted ? QuoteStatusEnum.Accepted : QuoteStatusEnum.Draft;

            foreach (qtOption option in quote.Options)
            {
                option.OptionAccepted = false;
            }

            quote.ActiveOption.OptionAccepted = isAccepted;

            // The work after this point runs on a pool thread and the click handler returns at
            // once; cursor changes and the error message are sent to the UI thread through the
            // dispatcher.
            Task.Run(async () =>
            {
                try
                {

                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var cursor = Cursors.AppStarting;
                        Mouse.OverrideCursor = cursor;
                        return cursor;
                    });


                    var quoteMover = new Quoter.UtilityClasses.QuoteStageMover();
                    var confirmationAnswer = await quoteMover.RequestConfirmationMovingToFirstStageInStatus(quote.idQuote,
                        quote.QuoteNumber, quote.QuoteStatus.ToString());

                    // On cancel the status and acceptance set above are put back. Returning here
                    // still runs the finally block, so the busy cursor is reset on cancel too.
                    if (confirmationAnswer == Quoter.UtilityClasses.QuoteStageMover.ConfirmationAnswer.No)
                    {
                        quote.QuoteStatus = oldStatus;
                        foreach (qtOption option in quote.Options)
                            option.OptionAccepted = option == oldAccepted;
                        return;
                    }

                    // The quote is saved before the stage lookup and move, so the server holds the
                    // new status when the quote moves.
                    await Global.Session.SaveQuoteToServer(Global.DocManager.ActiveQuote, null, true);

                    SytaBex.Models.Stage firstStageInNewStatus =
                        await quoteMover.FirstStageInStatus(quote.QuoteStatus.ToString());

                    // The second argument is true only when the user answered Yes to the
                    // confirmation.
                    bool moved = await quote.MoveToStage(new SytaBex.Models.QuoteStage() { Stage = firstStageInNewStatus },
                        confirmationAnswer == Quoter.UtilityClasses.QuoteStageMover.ConfirmationAnswer.Yes);

                    // When the move is refused the old status comes back, and acceptance is
                    // cleared on every option unless the quote was already Accepted, in which case
                    // the flags set above are left as they are.
                    if (!moved)
                    {
                        quote.QuoteStatus = oldStatus;
                        if (oldStatus != QuoteStatusEnum.Accepted)
                            foreach (qtOption option in quote.Options)
                            {
                                option.OptionAccepted = false;
                            }
                    }
                }
                catch (Exception ex)
                {
                    // Nothing awaits this task, so a failed save or move is shown here and the
                    // status and acceptance set above are put back, as on cancel.
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        quote.QuoteStatus = oldStatus;
                        foreach (qtOption option in quote.Options)
                            option.OptionAccepted = option == oldAccepted;
                        System.Windows.MessageBox.Show(ex.Message, "Failed changing status", MessageBoxButton.OK, MessageBoxImage.Warning);
                    });
                }
                finally
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        Mouse.OverrideCursor = null;
                        return (Cursor)null;
                    });
                }
            });
        }

        /// <summary>
        /// Loads a user-chosen image file as the picture of a custom product; clicks on other
        /// product types do nothing.
        /// </summary>
        private void btnCustomProductImage_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            qtProductCustom prodCustom = btn.DataContext as qtProductCustom;
            if (prodCustom != null)
            {
                // Focus moves on to the next element before the file dialog opens.
                btn.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                if (dlg.ShowDialog() == true)
                {
                    try
                    {
                        var bi = new BitmapImage();
                        bi.BeginInit();
                        // Decoding at a width of 512 keeps memory low for large photos, and OnLoad
                        // reads the whole file during EndInit so the file is not held open
                        // afterwards.
                        bi.DecodePixelWidth = 512;
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.UriSource = new Uri(dlg.FileName);
                        bi.EndInit();

                        if (Global.RuntimeSettings.ImageResolutionOptimisation)
                        {
                            bi = HelperFunctions.ClampBitmapImage(bi, 512, 512);
                        }

                        // A frozen bitmap cannot change and can be read from other threads.
                        if (bi.CanFreeze) bi.Freeze();

                        prodCustom.SetProductImage(bi);
                    }
                    catch (Exception)
                    {
                        // Any failure to decode, for example a file that is not an image, ends
                        // with this warning and the product image is left unchanged.
                        System.Windows.MessageBox.Show("An error occurred loading the product image. Please ensure that you have selected an image file.", "Invalid Image", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }

            }
        }

        private void btnCustomProductImageClear_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            qtProductCustom prodCustom = btn.DataContext as qtProductCustom;
            if (prodCustom != null)
            {
                // Both the full image and its thumbnail are reset so the two never disagree.
                prodCustom.ProductImage.Reset();
                prodCustom.ProductImageThumbnail.Reset();
            }
        }

        private void radioItems_Checked(object sender, RoutedEventArgs e)
        {
            var option = this.DataContext as qtOption;
            // Calculation is held back while the product and its sibling radios change, then a
            // single summary calculation runs at the end instead of one per change.
            option?.SuppressCalculation(true);

            RadioButton radioButton = sender as RadioButton;
            qtProduct product = radioButton.DataContext as qtProduct;
            // A radio that raised Checked is normally checked, so this selects the product;
            // UnselectSiblingRadios then deselects the products grouped with it.
            product.Selected = radioButton.IsChecked == true;

            product.UnselectSiblingRadios();

            option?.SuppressCalculation(false);
            option?.CalcSummary(false);
        }

        private void radioItems_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void AutoComplete_Warehouse_Loaded(object sender, RoutedEventArgs e)
        {

            RadAutoCompleteBox ac = sender as RadAutoCompleteBox;
            if (ac != null)
            {

            }
        }

        private void Autocomplete_Warehouse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly selected row is used; selections that only remove items change
            // nothing.
            if (e.AddedItems.Count > 0)
            {
                qtProduct product = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
                if (product != null)
                {
                    FormattingDataRow drItem = e.AddedItems[0] as FormattingDataRow;
                    if (drItem != null)
                    {
                        // The row's Code column becomes the product's warehouse, and under the
                        // Pastel integration the numeric iWarehouse value is also stored on the
                        // line item details.
                        product.Warehouse = drItem["Code"].SafeToString();
                        if (Global.IntegrationManager.IntegrationStyle == IntegrationType.Pastel)
                        {
                            product.LineItemDetails.WarehouseId = drItem["iWarehouse"].SafeTo<int>();
                        }

                    }
                }
            }
        }


        private void Autocomplete_PartNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                qtProduct product = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
                if (product != null)
                {
                    FormattingDataRow drItem = e.AddedItems[0] as FormattingDataRow;
                    if (drItem != null)
                    {
                        // Fills the part number from the ItemId column and whether the item is a
                        // warehouse item from bWarehouseItem.
                        product.PartNumber = drItem["ItemId"].SafeToString();
                        product.IsWarehouseItem = drItem["bWarehouseItem"].SafeTo<bool>();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only under the Pastel integration, looking up the first newly selected item's text
        /// in the local cache.
        /// </summary>
        private void OnProductPartNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            qtProduct selectedProduct = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
            if (selectedProduct != null)
            {
                if (Global.IntegrationManager.IntegrationStyle == IntegrationType.Pastel)
                {
                    if (e.AddedItems == null || e.AddedItems.Count == 0) return;
                    var code = e.AddedItems[0].SafeToString();

                    UpdateProductFromPastelCache(selectedProduct, code);
                }
            }
        }

        /// <summary>
        /// Fills a product's name, integration ID and base price from the local SQLite cache of
        /// Pastel data. Blank descriptions and zero IDs or prices are never copied over existing
        /// values.
        /// </summary>
        private void UpdateProductFromPastelCache(qtProduct product, string itemCode)
        {
            try
            {
                // Single quotes are doubled to fit the SQL string literal, so an item code O'Neil
                // is matched as 'O''Neil'; a null code is treated as empty.
                string escapedItemCode = (itemCode ?? String.Empty).Replace("'", "''");
                FormattingDataRow dr = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("products", "ItemId = '" + escapedItemCode + "'", true);
                if (dr != null)
                {
                    string description = dr["Description"].SafeToString();
                    if (!String.IsNullOrWhiteSpace(description))
                        product.ProductName = description;

                    int itemId = dr["iItemId"].SafeTo<int>();
                    if (itemId != 0)
                    {
                        product.IntegrationProductID = itemId;

                        // Prices are read only from price list 1, using the numeric item ID found
                        // in the first lookup.
                        dr = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("pricelistprices", "iPriceList = 1 AND iItemID = " + itemId.ToString(), true);
                        if (dr != null)
                        {
                            var newPrice = dr["dExclPrice"].SafeTo<double>();
                            if (newPrice != 0)
                            {
                                product.BasePrice = newPrice;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same rebinding as CopyMenuLoadedCommandEvent_Execute, for a menu that raises a Loaded
        /// event instead of running the command.
        /// </summary>
        private void OnContextMenuCopyTo_Loaded(object sender, RoutedEventArgs e)
        {
            MenuItem masterMenuItem = sender as MenuItem;

            BindingExpressionBase itemsSourceBindingExpression = BindingOperations.GetBindingExpressionBase(masterMenuItem, ItemsControl.ItemsSourceProperty);
            itemsSourceBindingExpression.UpdateTarget();
        }


        private void OnProductTasks_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // A context menu sits outside the visual tree, so its placement target and data
            // context are set here by hand so that its items act on this button's product.
            ContextMenu cm = btn.FindResource("DuplicateProductMenu") as ContextMenu;
            if (cm != null)
            {
                cm.PlacementTarget = btn;
                cm.DataContext = btn.DataContext;
                cm.Placement = PlacementMode.Bottom;
                cm.IsOpen = true;
            }
        }

        private void OnOptionTab_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void OnProductConfigure_Click(object sender, RoutedEventArgs e)
        {
            qtProduct product = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
            if (product == null) return;

            // A product with a temporary configuration file or one marked for external
            // configuration is configured in Excel; any other product uses the modal ConfigDialog.
            if (ExternalExcelConfiguration.TempConfigFileExists(product) || product.UsesExternalConfig)
            {
                ExternalExcelConfiguration extConfig = new ExternalExcelConfiguration(product);
                extConfig.OpenExcelConfig();
            }
            else
            {
                ConfigDialog config = new ConfigDialog();
                // The dialog is owned by the window holding the main window, so it stays above
                // that window while open.
                config.Owner = Global.TheMainWindow.ParentOfType<Window>();
                config.SetProduct(product);
                config.ShowDialog();
            }
        }

        private void CurrentVsProposed_Click(object sender, RoutedEventArgs e)
        {
            qtProduct product = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
            if (product == null) return;
            // Modal viewer bound to the product itself.
            CurrentVsProposed viewer = new CurrentVsProposed();
            viewer.Owner = Global.TheMainWindow.ParentOfType<Window>();
            viewer.DataContext = product;
            viewer.ShowDialog();
        }

        /// <summary>
        /// The grid's own new row is cancelled and a "[New Item]" accessory priced at zero is added
        /// through the product's AddChild, so the new row shows up through the product's children
        /// rather than the grid.
        /// </summary>
        private void OnAddAccessoryRow(object sender, GridViewAddingNewEventArgs e)
        {
            qtProduct prod = e.OwnerGridViewItemsControl.DataContext as qtProduct;
            if (prod != null)
            {
                qtProductCheck chk = new qtProductCheck("[New Item]", String.Empty, 0.0);
                chk.Selected = true;
                chk.PriceListPrice = new qtPriceListPrice();
                prod.AddChild(chk);
                e.Cancel = true;
            }

        }

        /// <summary>
        /// Adds a selected, blank accessory that can be fully edited and is not mandatory, unlike
        /// rows added through the grid, which leave those flags at their defaults.
        /// </summary>
        private void OnAddAccessory_Click(object sender, RoutedEventArgs e)
        {
            qtProduct prod = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
            if (prod != null)
            {
                qtProductCheck chk = new qtProductCheck("[New Item]", String.Empty, 0.0);
                chk.Selected = true;
                chk.PriceListPrice = new qtPriceListPrice();
                chk.NoModifyUnits = false;
                chk.EditableDetails = true;
                chk.EditablePrices = true;
                chk.ControlEnabled = true;
                chk.Mandatory = false;
                prod.AddChild(chk);
            }
        }

        /// <summary>
        /// The menu takes the data context of the grid row that was right-clicked, so
        /// OnLineDiscount_Click and OnLineMarkup_Click find that row's product.
        /// </summary>
        private void OnPriceOverrideContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var cm = sender as RadContextMenu;
            var rowElement = cm?.GetClickedElement<GridViewRow>();
            if (rowElement != null)
                cm.DataContext = rowElement.DataContext;
        }

        private void OnLineDiscount_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            qtProduct prod = sender.GetDataContextObject<qtProduct>();
            if (prod == null) return;
            LineDiscountWindow window = new LineDiscountWindow();
            window.Owner = Global.TheMainWindow.ParentOfType<Window>();
            window.DataContext = prod;
            window.ShowDialog();
        }

        private void OnLineMarkup_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            qtProduct prod = sender.GetDataContextObject<qtProduct>();
            if (prod == null) return;
            LineMarkupWindow window = new LineMarkupWindow();
            window.Owner = Global.TheMainWindow.ParentOfType<Window>();
            window.DataContext = prod;
            window.ShowDialog();
        }

        private void OnCustomFieldsClicked(object sender, RoutedEventArgs e)
        {
            qtProduct prod = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
            if (prod == null) return;

            var toggleButton = sender as RadToggleButton;
            // The row of the grid the product sits in, if it sits in one; a line of the option's
            // list shows its fields through ShowCustomFields alone.
            GridViewRow row = toggleButton.ParentOfType<GridViewRow>();
            // The row details show while either custom fields or calculation notes are turned on,
            // so turning one off keeps the details open for the other.
            prod.ShowCustomFields = toggleButton.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            if (row != null)
                row.DetailsVisibility = (prod.ShowCustomFields == Visibility.Visible || prod.ShowCalculationNotes) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnAccessoriesClicked(object sender, RoutedEventArgs e)
        {
            qtProduct prod = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
            if (prod == null) return;

            var toggleButton = sender as RadToggleButton;
            // A toggle in its undetermined state counts as on, since only false hides the
            // accessories.
            prod.ShowAccessories = toggleButton.IsChecked != false;

            // The setting is copied to every product below this one; FlattenedChildren is checked
            // against prod because it may contain the product itself.
            foreach (qtProduct p in prod.FlattenedChildren)
            {
                if (p != prod)
                {
                    p.ShowAccessories = toggleButton.IsChecked != false;
                }
            }
        }

        /// <summary>
        /// Marking the request handled stops the list scrolling an item into view on its own, for
        /// example when an item takes focus; only requests made during MakeVisible pass through.
        /// </summary>
        private void ListBoxItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (!_allowScrollIntoView)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        private void OnCalculationNotesClicked(object sender, RoutedEventArgs e)
        {
            qtProduct prod = ((FrameworkElement)sender).GetDataContextObject<qtProduct>();
            if (prod == null) return;

            var toggleButton = sender as RadToggleButton;
            // As with accessories, only a toggle that is plainly off hides the notes, and the row
            // details follow the same either-or rule used for custom fields.
            prod.ShowCalculationNotes = toggleButton.IsChecked != false;
            GridViewRow row = toggleButton.ParentOfType<GridViewRow>();
            if (row != null)
                row.DetailsVisibility = (prod.ShowCustomFields == Visibility.Visible || prod.ShowCalculationNotes) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
