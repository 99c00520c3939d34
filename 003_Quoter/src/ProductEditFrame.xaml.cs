using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using System.Windows.Media;
using System.IO;
using System.Threading.Tasks;
using static Quoter.HelperFunctions;
using Quoter.ProductEditing;
using System.Runtime.CompilerServices;

namespace Quoter
{
    /// <summary>
    /// This user control handles the editing/creating of single products/option groups, including all sub-products
    /// </summary>
    public partial class ProductEditFrame : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The list bound to lstOptions in Init. Its Parent is set only in SelectedProductChanging,
        /// and the structural edits in this class end with RearrangeItems on it, through
        /// ReorderArray or directly.
        /// </summary>
        public ProductAccessoriesCollection AccessoriesCollection => _accessoriesCollection;
        private ProductAccessoriesCollection _accessoriesCollection = new ProductAccessoriesCollection();

        /// <summary>
        /// Dependency property wrapper, so XAML bindings and styles can drive the value. The
        /// default is false, as registered on OptionsExpandedProperty.
        /// </summary>
        public bool OptionsExpanded
        {
            get { return (bool)GetValue(OptionsExpandedProperty); }
            set { SetValue(OptionsExpandedProperty, value); }
        }

        public bool ImagesShown
        {
            get { return (bool)GetValue(ImagesShownProperty); }
            set { SetValue(ImagesShownProperty, value); }
        }

        /// <summary>
        /// The setter updates ColumnVisibility itself, but bindings and styles write through
        /// SetValue without calling this setter. OnPricesShownChanged covers that path, so a value
        /// set here reaches SetPricesVisible twice with the same value.
        /// </summary>
        public bool PricesShown
        {
            get { return (bool)GetValue(PricesShownProperty); }
            set
            {
                SetValue(PricesShownProperty, value);
                ColumnVisibility.SetPricesVisible(value);
            }
        }

        /// <summary>
        /// Runs on every change of PricesShownProperty, from any source. The registered default of
        /// true does not raise it, so ColumnVisibility keeps the state its constructor gave it
        /// until the first real change.
        /// </summary>
        private static void OnPricesShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as ProductEditFrame;
            if (instance != null)
            {
                instance.ColumnVisibility.SetPricesVisible((bool)e.NewValue);
            }
        }

        // Use using a DependencyProperty as the backing store for OptionsExpanded. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OptionsExpandedProperty =
                DependencyProperty.Register("OptionsExpanded", typeof(bool), typeof(ProductEditFrame), new UIPropertyMetadata(false));
        /// <summary>
        /// Registered with a default of false and no change callback.
        /// </summary>
        public static readonly DependencyProperty ImagesShownProperty =
                DependencyProperty.Register("ImagesShown", typeof(bool), typeof(ProductEditFrame), new UIPropertyMetadata(false));
        /// <summary>
        /// The only one of the three properties with a change callback. It starts as true, so
        /// prices show unless something sets it to false.
        /// </summary>
        public static readonly DependencyProperty PricesShownProperty =
                DependencyProperty.Register("PricesShown", typeof(bool), typeof(ProductEditFrame),
                new UIPropertyMetadata(true, new PropertyChangedCallback(OnPricesShownChanged)));

        /// <summary>
        /// Built from the global pricing options when the field is initialised, before Init runs.
        /// PricesShown later toggles only price visibility on this instance.
        /// </summary>
        public ColumnVisibility ColumnVisibility { get; private set; } = new ColumnVisibility(Global.RuntimeSettings.PricingOptions);

        /// <summary>
        /// Within this class this list is filled only by LoadDesignProducts, for the designer.
        /// </summary>
        internal ObservableCollection<qtProduct> mainproductarray = new ObservableCollection<qtProduct>();

        /// <summary>
        /// Set to true by OnProductPropertyChanged when Category or TreeCategory changes on the
        /// edited product. Nothing in this class sets it back to false.
        /// </summary>
        internal bool categoryChanged = false;

        /// <summary>
        /// Together with m_refreshCancelEvent, this coordinates overlapping ReloadGridAsync calls.
        /// "Running" marks a refresh as in progress, and "cancel" is raised when a newer refresh
        /// wants to start.
        /// </summary>
        private ManualResetEvent m_refreshRunningEvent = new ManualResetEvent(false);
        private ManualResetEvent m_refreshCancelEvent = new ManualResetEvent(false);

        /// <summary>
        /// All initialisation is deferred. Until Init runs at ApplicationIdle priority,
        /// InitializeComponent has not been called, so lstOptions, productImage and the other named
        /// controls are still null, and no handlers or subscriptions are attached.
        /// </summary>
        public ProductEditFrame()
        {
            // For some strange reason we wait until all other product editing frames have been constructed...
            // otherwise these late ones do not bind items sources to the right lists
            Application.Current.Dispatcher.BeginInvoke((Action)Init, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Loads the XAML, wires drag and drop, adds editing hooks when the user may edit products,
        /// and subscribes to the global product selection event. It must run once, through the
        /// dispatcher call queued in the constructor.
        /// </summary>
        private void Init()
        {
            InitializeComponent();
            this.AllowDrop = true; // needed for the Product Image

            // Binds the grid to the accessories collection before any product is assigned. The
            // collection's Parent is filled in later by SelectedProductChanging.
            lstOptions.ItemsSource = _accessoriesCollection;

            // Feedback and completion handlers are attached to the grid itself. Per-row drag start
            // and drag over handlers are added in OnRowLoaded as each row loads.
            DragDropManager.AddGiveFeedbackHandler(lstOptions, OnGiveFeedback);
            DragDropManager.AddDragDropCompletedHandler(lstOptions, OnDragCompleted);

            // drop in TV control
            DragDropManager.AddDropHandler(lstOptions, OnDrop);

            // These thresholds are static on DragDropManager, so they are not per control. A drag
            // starts only after vertical movement of three times the system minimum, and an
            // infinite horizontal distance means sideways movement alone never starts one.
            // OnRow_PreviewMouseLeftButtonDown later overwrites the vertical value with the
            // pressed row's height.
            DragDropManager.MinimumVerticalDragDistance = SystemParameters.MinimumVerticalDragDistance * 3;
            DragDropManager.MinimumHorizontalDragDistance = Double.PositiveInfinity;

            // The true argument asks for drop and drag-over events on the image even when a child
            // element has already marked them handled.
            DragDropManager.AddDropHandler(productImage, OnDropProductImage, true);
            DragDropManager.AddDragOverHandler(productImage, OnDragOverProductImage, true);
            // The three template items share one handler, which tells them apart by comparing
            // sender with each field and cancels the drag for any other sender.
            DragDropManager.AddDragInitializeHandler(newLabelItem, OnDragNewItemStart);
            DragDropManager.AddDragInitializeHandler(newRadioItem, OnDragNewItemStart);
            DragDropManager.AddDragInitializeHandler(newCheckItem, OnDragNewItemStart);

            // In the designer, sample products replace real data, and the grid is bound again to
            // the same collection instance.
            if (Extensions.MyExtensions.IsInDesignMode(this))
            {
                LoadDesignProducts();
                lstOptions.ItemsSource = _accessoriesCollection;
            }
            else
            {
                // Users without EditProducts get no DataContextChanged hook and no Ctrl+arrow
                // shortcuts. The event subscription below still runs for them, so selection
                // through the product list still switches the edited product.
                if (Global.CurrentSecurity.EditProducts)
                {
                    DataContextChanged += OnDataContextChanged;

                    AddProductMovementShortcuts();
                }
            }
            // Subscribed for every user, in and out of design mode. Each published selection goes
            // through SelectedProductChanging, which returns early when the product is already the
            // one being edited.
            Global.EventAggregator.GetEvent<Events.ProductListSelectionChanged>().Subscribe(p => SelectedProductChanging(p));
        }

        /// <summary>
        /// Each shortcut is a new RoutedCommand bound only in lstOptions.CommandBindings, so
        /// Ctrl+Up, Down, Left or Right acts only while keyboard focus is inside the grid.
        /// </summary>
        private void AddProductMovementShortcuts()
        {
            var moveUp = new System.Windows.Input.RoutedCommand();
            moveUp.InputGestures.Add(new KeyGesture(Key.Up, ModifierKeys.Control));
            lstOptions.CommandBindings.Add(new CommandBinding(moveUp, OnUpCommand_Executed));
            var moveDown = new System.Windows.Input.RoutedCommand();
            moveDown.InputGestures.Add(new KeyGesture(Key.Down, ModifierKeys.Control));
            lstOptions.CommandBindings.Add(new CommandBinding(moveDown, OnDownCommand_Executed));
            var moveRight = new System.Windows.Input.RoutedCommand();
            moveRight.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Control));
            lstOptions.CommandBindings.Add(new CommandBinding(moveRight, OnRightCommand_Executed));
            var moveLeft = new System.Windows.Input.RoutedCommand();
            moveLeft.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Control));
            lstOptions.CommandBindings.Add(new CommandBinding(moveLeft, OnLeftCommand_Executed));
        }

        private void OnUpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Up, Right and Left handle the selection top to bottom. Only Down asks for reverse
            // order, and the passed true flag goes to the collection's move methods, unlike the
            // toolbar buttons in OnMoveUpClick and OnMoveDownClick.
            ApplyAccessoryMovementToSelection(item => AccessoriesCollection.MoveUp(item, true), false);
        }
        private void OnDownCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ApplyAccessoryMovementToSelection(item => AccessoriesCollection.MoveDown(item, true), true);
        }
        private void OnRightCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ApplyAccessoryMovementToSelection(item => AccessoriesCollection.MoveRight(item, true), false);
        }
        private void OnLeftCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ApplyAccessoryMovementToSelection(item => AccessoriesCollection.MoveLeft(item, true), false);
        }

        /// <summary>
        /// Applies one move to every selected row as a block, then restores the selection and
        /// focus. Items are gathered in the collection's display order, not the order they were
        /// selected in. For a downward move the list is reversed, so with rows 2 and 3 selected,
        /// row 3 moves first and row 2 then follows it, instead of row 2 being moved into the place
        /// that row 3 still holds.
        /// </summary>
        private void ApplyAccessoryMovementToSelection(Action<qtProduct> movementFunction, bool reverseOrder)
        {
            List<qtProduct> items = new List<qtProduct>();
            foreach (qtProduct p in AccessoriesCollection)
            {
                if (lstOptions.SelectedItems.Contains(p))
                    items.Add(p);
            }
            if (reverseOrder)
                items.Reverse();
            // DeferRefresh holds back the grid's view refresh until the using block ends, so
            // several moves plus RearrangeItems cause one refresh instead of one per item.
            using (lstOptions.DeferRefresh())
            {
                foreach (qtProduct p in items)
                {
                    if (p != null)
                        movementFunction(p);
                }
                AccessoriesCollection.RearrangeItems();
            }
            // The selection is rebuilt from the gathered list, so the same group stays selected
            // and the next Ctrl+arrow press moves it again.
            lstOptions.SelectedItems.Clear();
            foreach (var p in items)
            {
                lstOptions.SelectedItems.Add(p);
            }
            // Focus goes back to the grid, because the shortcuts live in its CommandBindings and
            // would not be routed there if focus stayed elsewhere.
            lstOptions.Focus();
            if (items.Any())
                lstOptions.ScrollIntoViewAsync(items[0], null);
        }

        /// <summary>
        /// Design-time only. It sets a sample main product as DataContext and fills
        /// mainproductarray with two top-level items, the first of which has two children.
        /// </summary>
        private void LoadDesignProducts()
        {
            DataContext = new qtProduct() { ProductName = "Main Product", Description = "Product description goes here", PartNumber = "MAIN001", BasePrice = 5556, Category = "Products" };


            mainproductarray.Add(new qtProductCheck() { ProductName = "Test Product", Description = "This is the product description", PartNumber = "PART001", BasePrice = 1234.56 });
            mainproductarray[0].Children.Add(new qtProductCheck() { ProductName = "Child Product", Description = "This is the product description", PartNumber = "PART002", BasePrice = 1234.56 });
            mainproductarray[0].Children.Add(new qtProductRadio() { ProductName = "Child Product", Description = "This is the product description", PartNumber = "PART004", BasePrice = 100 });
            mainproductarray.Add(new qtProductCheck() { ProductName = "Test Product 2", Description = "This is the product description", PartNumber = "PART003", BasePrice = 123552.22 });
        }

        private void AutoComplete_Warehouse_Loaded(object sender, RoutedEventArgs e)
        {
            var autocomp = sender as Telerik.Windows.Controls.RadAutoCompleteBox;
            if (autocomp != null)
            {

            }
        }

        /// <summary>
        /// Copies the "Code" column of the chosen warehouse row onto the product of the box's data
        /// context. Only the first added item is used, and rows that are not a FormattingDataRow
        /// are ignored.
        /// </summary>
        private void Autocomplete_Warehouse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var dr = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
                if (dr != null && e.AddedItems[0] is Integration.FormattingDataRow)
                {
                    dr.Warehouse = Extensions.MyExtensions.SafeToString(((Integration.FormattingDataRow)e.AddedItems[0])["Code"]);
                }
            }
        }

        /// <summary>
        /// This method is called when a new value is selected in the TabWise Inventory search drop-down
        /// </summary>
        private void Autocomplete_PartNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection has no added items and changes nothing.
            if (e.AddedItems.Count > 0)
            {
                var p = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
                if (p != null && e.AddedItems[0] is Integration.FormattingDataRow)
                {
                    var dr = (Integration.FormattingDataRow)e.AddedItems[0];
                    var code = Extensions.MyExtensions.SafeToString(dr["PartNumber"]);
                    // The update depends on the integration style. With None, the part number is
                    // always taken, the name and description only fill blanks, and cost prices are
                    // seeded. With IntegrationType.Pastel, the part number comes from "ItemId" and
                    // the warehouse flag from "bWarehouseItem". Any other style leaves the product
                    // unchanged.
                    if (Global.IntegrationManager.IntegrationStyle == Integration.IntegrationType.None)
                    {
                        p.PartNumber = Extensions.MyExtensions.SafeToString(dr["PartNumber"]);
                        if (Extensions.MyExtensions.IsNullOrWhiteSpace(p.ProductName))
                            p.ProductName = Extensions.MyExtensions.SafeToString(dr["Name"]);
                        if (Extensions.MyExtensions.IsNullOrWhiteSpace(p.Description))
                            p.Description = Extensions.MyExtensions.SafeToString(dr["Description"]);
                        // Each price list is asked for this product's entry with false as the
                        // second argument, and the default cost is copied only into entries whose
                        // cost is 0 and which are not disabled. For example, an entry with cost
                        // 12.5 keeps it, while an entry with cost 0 takes the row's
                        // DefaultCostPrice.
                        foreach (var l in Global.Package.PriceLists)
                        {
                            var entry = l.PriceForProduct(p, false);
                            if (entry.CostPrice == 0 && !entry.Disabled)
                            {
                                entry.CostPrice = Extensions.MyExtensions.SafeToDouble(dr["DefaultCostPrice"]);
                            }
                        }
                    }
                    else if (Global.IntegrationManager.IntegrationStyle == Integration.IntegrationType.Pastel)
                    {
                        p.PartNumber = Extensions.MyExtensions.SafeToString(dr["ItemId"]);
                        p.IsWarehouseItem = Extensions.MyExtensions.SafeToBool(dr["bWarehouseItem"]);
                    }

                }
            }
        }

        private void productImage_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a product DataContext, so the file dialog never opens for an
            // empty editor.
            var self = base.DataContext as qtProduct;
            if (self == null) return;
            productImage.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            Microsoft.Win32.OpenFileDialog fileDiag = new Microsoft.Win32.OpenFileDialog();
            if (fileDiag.ShowDialog() == true)
            {
                var img = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(fileDiag.FileName));
                // When the runtime setting is on, the image is passed through ClampBitmapImage
                // with 2048 as both bounds before it is stored. Otherwise the loaded image is
                // stored as is.
                if (Global.RuntimeSettings.ImageResolutionOptimisation)
                    img = HelperFunctions.ClampBitmapImage(img, 2048, 2048);
                self.SetProductImage(img);
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A data context that is not a qtProduct comes through as null, which clears the
            // collection's Parent and unhooks the previous product.
            SelectedProductChanging(e.NewValue as qtProduct);
        }

        /// <summary>
        /// The single entry point for switching the edited product, shared by DataContextChanged
        /// and the global selection event. Parent is assigned before DataContext, so the
        /// DataContextChanged raised by the last line re-enters here, finds Parent already equal to
        /// product and stops. The subscription therefore never doubles.
        /// </summary>
        private void SelectedProductChanging(qtProduct product)
        {
            if (_accessoriesCollection.Parent != product)
            {
                // Switching products always turns the workbook preview off, so a preview never
                // carries over to a different product.
                checkPreview.IsChecked = false;
                var oldProd = _accessoriesCollection.Parent;
                var newProd = product;
                _accessoriesCollection.Parent = product;
                // Moving the handler from the old product to the new one means only the currently
                // edited product can set the category-changed flags.
                if (oldProd != null)
                    oldProd.PropertyChanged -= OnProductPropertyChanged;
                if (newProd != null)
                    newProd.PropertyChanged += OnProductPropertyChanged;

                base.DataContext = product;
            }
        }

        private void OnProductPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names are compared case-insensitively, and only the two category properties
            // count. Any other property change is ignored.
            if (e.PropertyName.Equals("Category", StringComparison.OrdinalIgnoreCase)
                || e.PropertyName.Equals("TreeCategory", StringComparison.OrdinalIgnoreCase))
            {
                // The main window's view model is told as well, when its DataContext is a
                // MainWindowViewModel. The local categoryChanged field is set either way.
                MainWindowViewModel data = Global.TheMainWindow.DataContext as MainWindowViewModel;
                if (data != null)
                {
                    data.ProductCategoryChanged = true;
                }
                categoryChanged = true;
            }
        }

        /// <summary>
        /// Repopulate the combo box itemsource, which (for some reason) can be out of date
        /// </summary>
        /// <param name="newContext"></param>
        private void RepopulateCategoryCombo(object newContext)
        {
            // A null context returns before the combo is touched, so the previous list stays in
            // place. Otherwise the list is rebuilt from every product's Category, keeping the
            // first occurrence of each in list order and skipping null or empty values. For
            // example, "A", "B", "A", "" gives ["A", "B"]. The HashSet uses the default
            // case-sensitive comparer, so "a" and "A" are both kept.
            if (newContext == null || Extensions.MyExtensions.IsInDesignMode(this))
                return;
            txtCategory.ItemsSource = null;

            var unique = new HashSet<string>();
            var sel = new List<string>(); // use distinct list as imports from lightswitch may be faulty
            foreach (var c in Global.ProductList)
            {
                if (!string.IsNullOrEmpty(c.Category))
                {
                    if (unique.Add(c.Category))
                        sel.Add(c.Category);
                }
            }
            txtCategory.ItemsSource = sel;
        }

        /// <summary>
        /// Same rebuild as RepopulateCategoryCombo, applied to TreeCategory and txtTreeCategory.
        /// </summary>
        private void RepopulateTreeCategoryCombo(object newContext)
        {
            if (newContext == null || Extensions.MyExtensions.IsInDesignMode(this))
                return;
            txtTreeCategory.ItemsSource = null;
            var unique = new HashSet<string>();
            var sel = new List<string>(); // use distinct list as imports from lightswitch may be faulty
            foreach (var c in Global.ProductList)
            {
                if (!string.IsNullOrEmpty(c.TreeCategory))
                {
                    if (unique.Add(c.TreeCategory))
                        sel.Add(c.TreeCategory);
                }
            }
            txtTreeCategory.ItemsSource = sel;
        }

        /// <summary>
        /// Queues a grid reorder from a background worker. If a previous refresh is still marked
        /// running, the worker raises cancel and polls every 10 ms until that refresh's
        /// RunWorkerCompleted resets the running event. It then marks itself running and posts
        /// ReorderArray(true) to the UI thread.
        /// </summary>
        internal void ReloadGridAsync()
        {
            var bg = new BackgroundWorker();
            bg.DoWork += delegate (object o, DoWorkEventArgs a)
            {
                // WaitOne(0) only tests the event, without blocking.
                if (m_refreshRunningEvent.WaitOne(0))
                {
                    m_refreshCancelEvent.Set();
                    while (m_refreshRunningEvent.WaitOne(10))
                    {

                    }
                }
                m_refreshCancelEvent.Reset();

                m_refreshRunningEvent.Set();
                try
                {
                    // BeginInvoke only posts the reorder and returns at once, so the worker can
                    // finish, and clear both events in RunWorkerCompleted, before the reorder runs
                    // on the UI thread. The reorder has to run there because it touches the
                    // collection bound to the grid.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() => ReorderArray(true)));
                }
                catch (Exception)
                {
                    // If posting to the dispatcher throws, both events are cleared so a later call
                    // does not wait on a refresh that never started.
                    m_refreshRunningEvent.Reset();
                    m_refreshCancelEvent.Reset();
                }
            };

            bg.RunWorkerCompleted += delegate (object s, RunWorkerCompletedEventArgs e)
            {
                m_refreshRunningEvent.Reset();
                m_refreshCancelEvent.Reset();
            };

            bg.RunWorkerAsync();
        }

        /// <summary>
        /// The common end of every structural edit: the flattened grid order is rebuilt from the
        /// product tree, and then the grid is asked to scroll ensureVisible into view.
        /// </summary>
        private void ReorderArray(bool andClear, qtProduct ensureVisible = null)
        {
            _accessoriesCollection.RearrangeItems();
            lstOptions.ScrollIntoViewAsync(ensureVisible, null);
        }

        /// <summary>
        /// Depth-first, parent before its children. For P with children A (which has child A1) and
        /// B, calling it on P appends A, A1, B.
        /// </summary>
        private void AddChildrenArray(qtProduct p, ref List<qtProduct> targetList)
        {
            foreach (var child in p.Children)
            {
                targetList.Add(child);

                AddChildrenArray(child, ref targetList);
            }
        }

        private void DragDropHelper_ItemDropped(object sender, GenericDragDrop.DragDropEventArgs e)
        {
            // Only two exact tag strings are handled: a new item dragged in from the setup
            // options, or an existing item dragged from the product tree.
            if (e.DragTag != "product setup option" && e.DragTag != "Product Tree Item") return;
            bool isTreeItem = e.DragTag == "Product Tree Item";

            var self = base.DataContext as qtProduct;
            if (self == null) return;
            qtProduct addProduct = null;
            if (isTreeItem)
            {
                // existing product being dragged here...move it from its old place
                addProduct = e.Content as qtProduct;

                // check to see if our tree item were previously dragged from the lstOptions list, in which case
                // we are dragging ONTO itself, which is unsensible...we have to simply not allow that. so we check
                // for a row item under the mouse and go up its parent chain to see if it is the current item being dragged
                bool allowDrag = true;
                // Finds the grid row under the mouse and walks its product's Parent chain. If the
                // dragged product is that row's product or one of its ancestors, the drop is
                // refused, since it would make a product its own descendant. For example, dragging
                // A onto grandchild A1a finds A on the chain A1a, A1, A and returns.
                var ri = GetItemAt(ref lstOptions, Mouse.GetPosition(lstOptions));
                if (ri != null)
                {
                    var p = ri.Content as qtProduct;
                    if (p != null)
                    {
                        qtProduct par = p.Parent;
                        while (par != null && allowDrag)
                        {
                            if (par == addProduct)
                                allowDrag = false;
                            else
                                par = par.Parent;
                        }
                    }
                    if (p == addProduct)
                        allowDrag = false;
                }
                if (!allowDrag)
                    return;
                // The old parent is marked dirty before the product is detached, so the removal is
                // recorded on it.
                if (addProduct.Parent != null)
                {
                    addProduct.Parent.IsDirty = true;
                    addProduct.Parent.RemoveChild(addProduct);
                }
            }
            else
            {
                // new product being dragged in from templates
                // check the sender, add product obviously corresponds to this
                if (sender is DragDropAdorners.OptionCheckDragDropAdorner)
                {
                    addProduct = new qtProductCheck("[new yes/no item]", "", 0);
                }
                else if (sender is DragDropAdorners.OptionRadioDragDropAdorner)
                {
                    addProduct = new qtProductRadio("[new option item]", "", 0);
                }
                else if (!(sender is DragDropAdorners.OptionComboDragDropAdorner) && sender is DragDropAdorners.OptionLabelDragDropAdorner)
                {
                    addProduct = new qtProductLabel("[new label item]", "", 0);
                }
                if (addProduct != null)
                    addProduct.Quantity = 1;
            }
            if (addProduct != null)
            {
                // The product of the row under the mouse becomes the new parent. Empty grid space,
                // or a row without a product, falls back to the edited product.
                var ri = GetItemAt(ref lstOptions, Mouse.GetPosition(lstOptions));
                if (ri != null)
                {
                    var p = ri.DataContext as qtProduct;
                    if (p != null)
                        p.AddChild(addProduct);
                    else
                        self.AddChild(addProduct);
                }
                else
                    self.AddChild(addProduct);

                ReorderArray(false, addProduct);

                // UpdateLayout forces the grid to generate containers for the rearranged items, so
                // the container lookup below can find the new item's row and put focus in its
                // "txtName" box for immediate renaming.
                lstOptions.UpdateLayout();

                var r = lstOptions.ItemContainerGenerator.ContainerFromItem(addProduct);
                var lvi = lstOptions.ItemContainerGenerator.ContainerFromItem(addProduct) as ListViewItem;
                if (lvi != null)
                {
                    var textbox = GetDescendantByName(lvi, "txtName") as TextBox;
                    if (textbox != null)
                    {
                        textbox.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first element whose Name matches,
        /// or null. ApplyTemplate is called on each FrameworkElement first, so children defined by
        /// a not-yet-applied template are created and can be searched.
        /// </summary>
        public static Visual GetDescendantByName(Visual element, string name)
        {
            if (element == null)
                return null;
            if (element is FrameworkElement && (element as FrameworkElement).Name == name)
                return element;
            Visual foundElement = null;
            if (element is FrameworkElement)
                (element as FrameworkElement).ApplyTemplate();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByName(visual, name);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }

        /// <summary>
        /// Hit-tests the grid at a point relative to it and climbs visual parents to the nearest
        /// GridViewRow. It returns null when nothing is hit or the hit is outside any row, for
        /// example in a header or empty space.
        /// </summary>
        public GridViewRow GetItemAt(ref Telerik.Windows.Controls.RadGridView listView, Point clientRelativePosition)
        {
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(listView, clientRelativePosition);
            if (hitTestResult == null)
                return null;

            DependencyObject result = hitTestResult.VisualHit;
            while (result != null)
            {
                if (result is GridViewRow)
                {
                    break;
                }
                result = VisualTreeHelper.GetParent(result);
            }

            return result != null ? (GridViewRow)result : null;
        }

        /// <summary>
        /// Only products that have a parent are deleted, so the edited product itself cannot be
        /// removed from its own grid. The product and its whole subtree go, and the grid is then
        /// reordered.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            Button s = sender as Button;
            qtProduct product = s.DataContext as qtProduct;
            if (product != null && product.Parent != null)
            {
                product.DeleteProductAndChildren();
                ReorderArray(false);
            }
        }

        /// <summary>
        /// Add new child of a certain product type to the base product
        /// </summary>
        private void AddChildToBase(qtProduct p)
        {
            // The new child gets a price-list price before it joins the tree. When there is no
            // product DataContext, nothing is added, but the reorder and scroll still run.
            var self = base.DataContext as qtProduct;
            if (self != null)
            {
                p.EnsurePriceListPrice();
                self.AddChild(p);
            }
            ReorderArray(false, p);
        }

        /// <summary>
        /// Double-clicking a template item adds a new item of that type, with its placeholder name,
        /// directly under the edited product rather than under a selected row.
        /// </summary>
        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AddChildToBase(new qtProductLabel("[new label item]", "", 0));
        }
        private void RadioButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AddChildToBase(new qtProductRadio("[new option item]", "", 0));
        }
        private void CheckBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AddChildToBase(new qtProductCheck("[new yes/no item]", "", 0));
        }

        /// <summary>
        /// Assigns the chosen style only when it differs from the current one. The comparison is by
        /// reference, because the added item is typed as object. A selection with no added item
        /// clears the product's style to null.
        /// </summary>
        private void comboProductStyle_Selection_Changed(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                var prod = cb.DataContext as qtProduct;
                if (e.AddedItems.Count > 0)
                {
                    if (prod.ProductStyle != e.AddedItems[0]) prod.ProductStyle = e.AddedItems[0] as qtProductStyle;
                }
                else
                {
                    prod.ProductStyle = null;
                }
            }
        }

        /// <summary>
        /// Keeps the combo showing the style of the product it is bound to when its data context
        /// changes.
        /// </summary>
        private void comboProductStyle_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                var prod = cb.DataContext as qtProduct;
                if (prod != null)
                {
                    cb.SelectedItem = prod.ProductStyle;
                }
            }
        }

        /// <summary>
        /// Handles a combo whose DataContext was already set before it loaded, so
        /// DataContextChanged did not fire for it.
        /// </summary>
        private void comboProductStyle_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                var prod = cb.DataContext as qtProduct;
                if (prod != null)
                {
                    cb.SelectedItem = prod.ProductStyle;
                }
            }
        }

        /// <summary>
        /// Adds an extra image under the placeholder key "[new key]". Any exception from loading,
        /// clamping or adding is shown in a message box, and no image is added.
        /// </summary>
        private void btnAddAttachedImage_Click(object sender, RoutedEventArgs e)
        {
            var self = base.DataContext as qtProduct;
            if (self != null)
            {
                Microsoft.Win32.OpenFileDialog fileDiag = new Microsoft.Win32.OpenFileDialog();
                if (fileDiag.ShowDialog() == true)
                {
                    try
                    {
                        var newImg = new qtProductImage();
                        var bi = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(fileDiag.FileName));
                        // The raw image is stored first, and the clamped copy is made from
                        // Image.Value and replaces it when optimisation is enabled.
                        newImg.Image.SetValue(bi);
                        if (Global.RuntimeSettings.ImageResolutionOptimisation)
                        {
                            newImg.Image.SetValue(HelperFunctions.ClampBitmapImage(newImg.Image.Value, 2048, 2048));
                        }
                        newImg.Key = "[new key]";
                        self.AddAttachedImage(newImg);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        private void RemoveAttachedProductImage_Click(object sender, RoutedEventArgs e)
        {
            Button s = sender as Button;
            if (s != null)
            {
                // Removes the attached image bound to the clicked button from the edited product.
                var att = s.DataContext as qtProductImage;
                if (att != null)
                {
                    qtProduct self = base.DataContext as qtProduct;
                    self.RemoveAttachedImage(att);
                }
            }
        }

        /// <summary>
        /// Before the grid handles the press, its DataContext is set to the item under the mouse,
        /// or to null when the press lands outside an item, so bindings that use lstOptions'
        /// DataContext follow the pressed row.
        /// </summary>
        private void lstOptions_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem lvi = ExtMethod.GetContainerAtPoint<ListViewItem>(lstOptions, e.GetPosition(lstOptions));
            if (lvi != null)
            {
                lstOptions.DataContext = lvi.DataContext;
            }
            else
            {
                lstOptions.DataContext = null;
            }
        }

        private void MenuItem_Combo_Click(object sender, RoutedEventArgs e)
        {
            // The four type menu items act only on SelectedItem. With several rows selected, only
            // that one row changes type.
            if (lstOptions.SelectedItem != null)
            {
                qtProduct oldp = lstOptions.SelectedItem as qtProduct;
                ChangeType(oldp, ProductType.Combo);
            }
        }

        private void MenuItem_Check_Click(object sender, RoutedEventArgs e)
        {
            if (lstOptions.SelectedItem != null)
            {
                qtProduct oldp = lstOptions.SelectedItem as qtProduct;
                ChangeType(oldp, ProductType.Check);
            }
        }

        private void MenuItem_Option_Click(object sender, RoutedEventArgs e)
        {
            if (lstOptions.SelectedItem != null)
            {
                qtProduct oldp = lstOptions.SelectedItem as qtProduct;
                ChangeType(oldp, ProductType.Radio);
            }
        }

        private void MenuItem_Label_Click(object sender, RoutedEventArgs e)
        {
            if (lstOptions.SelectedItem != null)
            {
                qtProduct oldp = lstOptions.SelectedItem as qtProduct;
                ChangeType(oldp, ProductType.Label);
            }
        }

        /// <summary>
        /// Replaces a product in its parent with a clone of another type. The original's price-list
        /// price object moves to the clone and is pointed back at it through AssociatedProduct, so
        /// the edited price keeps following the product. Every descendant then gets a price-list
        /// price if it lacks one, and the grid scrolls to the new product.
        /// </summary>
        private void ChangeType(qtProduct pSource, ProductType newType)
        {
            var newProduct = pSource.CloneAsNewType(newType);
            pSource.ReplaceInParentWith(newProduct);
            newProduct.PriceListPrice = pSource.PriceListPrice;
            newProduct.PriceListPrice.AssociatedProduct = newProduct;
            newProduct.PriceToEdit = newProduct.PriceListPrice;
            foreach (var c in newProduct.EnumerateRecords().Where(c => c is qtProduct && c != newProduct))
            {
                var q = (qtProduct)c;
                q.EnsurePriceListPrice();
            }

            ReorderArray(false, newProduct);
        }

        private void MenuItem_Product_Copy_Click(object sender, RoutedEventArgs e)
        {
            // Builds the list of products to copy, leaving out any product whose ancestor is
            // already in the list, because the ancestor's copy brings its subtree along. Only
            // ancestors added earlier in SelectedItems order are checked. For example, parent P
            // selected before its child C gives [P].
            List<qtProduct> s = new List<qtProduct>();
            foreach (qtProduct p in lstOptions.SelectedItems)
            {
                if (s.Contains(p))
                    continue;
                bool hasParentPresent = false;
                var par = p.Parent;
                if (par != null)
                {
                    while (par != null)
                    {
                        if (s.Contains(par))
                        {
                            hasParentPresent = true;
                            break;
                        }
                        par = par.Parent;
                    }
                }
                if (hasParentPresent)
                    continue;
                s.Add(p);
            }
            // Only references are stored. The copies are made at paste time, so the same clipboard
            // entry can be pasted many times.
            Global.InternalClipboard.SetValue("copied products", s);
        }

        private void MenuItem_Product_Paste_Click(object sender, RoutedEventArgs e)
        {
            // Pasted items always go under the edited product, not under a selected row.
            var p = DataContext as qtProduct;
            if (p == null)
                return;
            System.Collections.IList products = Global.InternalClipboard.GetValue("copied products") as System.Collections.IList;

            if (products != null)
            {
                foreach (var product in products)
                {
                    qtProduct p1 = null;
                    // Each entry is copy-constructed by its concrete type. A qtProduct of any
                    // other type is cloned as a label.
                    if (product is qtProductCheck)
                        p1 = new qtProductCheck(product as qtProductCheck);
                    if (product is qtProductCombo)
                        p1 = new qtProductCombo(product as qtProductCombo);
                    if (product is qtProductLabel)
                        p1 = new qtProductLabel(product as qtProductLabel);
                    if (product is qtProductRadio)
                        p1 = new qtProductRadio(product as qtProductRadio);
                    if (p1 == null)
                    {
                        if (product is qtProduct)
                        {
                            p1 = (product as qtProduct).CloneAsNewType(ProductType.Label);
                        }
                    }
                    // The copy gets a fresh product id so it does not share identity with the
                    // source. Prices are copied recursively after the copy has joined the tree.
                    p1.SetNewProductId();
                    p.AddChild(p1);
                    p1.RecursiveCopyPrice(product as qtProduct);
                }
            }
            ReorderArray(false);
        }

        private void OnCategoryContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RepopulateCategoryCombo(e.NewValue);
        }

        private void OnTreeCategoryContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RepopulateTreeCategoryCombo(e.NewValue);
        }

        /// <summary>
        /// With IntegrationType.Pastel and a bound product, the selected item's text is used as an
        /// item code for a cache lookup. In all other cases, including a missing product, the
        /// generic part-number handler runs instead.
        /// </summary>
        private void OnProductPartNumber_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var p = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
            if (p != null && Global.IntegrationManager.IntegrationStyle == Integration.IntegrationType.Pastel)
            {
                if (e.AddedItems == null || e.AddedItems.Count == 0)
                    return;
                UpdateProductFromPastelCache(p, Extensions.MyExtensions.SafeToString(e.AddedItems[0]));
            }
            else
            {
                Autocomplete_PartNumber_SelectionChanged(sender, e);
            }
        }

        // grabs the product details from the cache, based on the item code selected from the tabwise search for part number
        private void UpdateProductFromPastelCache(qtProduct product, string itemCode)
        {
            // Any failure is swallowed. A product name already set before the failure stays, so a
            // partial update is possible.
            try
            {
                // Single quotes in the code are doubled to fit inside the SQL literal. For
                // example, O'Neil becomes 'O''Neil', and a null code becomes ItemId = ''.
                var dr = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("products", "ItemId = '" + itemCode?.Replace("'", "''") + $"'", true);
                if (dr != null)
                {
                    var desc = Extensions.MyExtensions.SafeToString(dr["Description"]);
                    // A blank description in the cache leaves the current name.
                    if (!string.IsNullOrWhiteSpace(desc)) product.ProductName = desc;
                    int iid = Extensions.MyExtensions.SafeToInt32(dr["iItemId"]);
                    if (iid != 0)
                    {
                        product.IntegrationProductID = iid;
                        // The item's integer id is used to read its price from price list 1. A
                        // price of 0 counts as no price, so the current base price is kept.
                        dr = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("pricelistprices", $"iPriceList = 1 AND iItemID = {iid}", true);
                        if (dr != null)
                        {
                            double basePrice = Extensions.MyExtensions.SafeToDouble(dr["dExclPrice"]);
                            if (basePrice != 0)
                            {
                                product.BasePrice = basePrice;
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
        /// Makes radio items exclusive among siblings: checking one deselects every other
        /// qtProductRadio under the same parent. Check and label siblings are left alone.
        /// </summary>
        private void OnRadioChecked(object sender, RoutedEventArgs e)
        {
            var product = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
            if (product != null)
            {
                IEnumerable<qtProduct> otherProds = product.Parent.Children.Where(s => s != product && s is qtProductRadio);
                foreach (var o in otherProds)
                {
                    o.Selected = false;
                }
            }

        }

        /// <summary>
        /// Marking an item mandatory also selects it.
        /// </summary>
        private void OnMandatoryChecked(object sender, RoutedEventArgs e)
        {
            var product = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
            if (product != null)
            {
                product.Selected = true;
            }
        }

        /// <summary>
        /// Swaps a product with its neighbour among its siblings. LINQ Reverse gives a reversed
        /// sequence for the downward case without changing the collection. The loop leaves
        /// newParent as the sibling just before the product in that order. For children [A, B, C],
        /// moving B up gives Move(1, 0) and [B, A, C], moving B down gives Move(1, 2) and [A, C,
        /// B], and moving A up finds no neighbour and does nothing.
        /// </summary>
        private void MoveProduct(qtProduct product, bool down)
        {
            if (product != null)
            {
                var arr = !down ? product.Parent.Children : product.Parent.Children.Reverse();
                qtProduct newParent = null;
                foreach (var p in arr)
                {
                    if (p != product)
                        newParent = p;
                    else
                        break;
                }
                if (newParent != null)
                {
                    var collection = product.Parent.Children;
                    if (collection != null)
                    {
                        collection.Move(collection.IndexOf(product), collection.IndexOf(newParent));
                    }
                    ReorderArray(false);
                    // After a swap, the product's ancestors are marked dirty so the change is
                    // saved.
                    product.SetEventualParentDirty(null);
                }
            }
        }

        private void OnMoveUpClick(object sender, RoutedEventArgs e)
        {
            // The row buttons call MoveUp and MoveDown without the true argument that the keyboard
            // shortcuts pass.
            qtProduct product = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
            AccessoriesCollection.MoveUp(product);
        }

        private void OnMoveDownClick(object sender, RoutedEventArgs e)
        {
            qtProduct product = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
            AccessoriesCollection.MoveDown(product);
        }

        /// <summary>
        /// Adding stores an empty message rather than null, with a red base colour. Removing sets
        /// both message and colour back to null and drops the notification Add created.
        /// </summary>
        private void OnAddStockNotification_Click(object sender, RoutedEventArgs e)
        {
            var p = base.DataContext as qtProduct;
            // Nothing happens without a product DataContext.
            if (p == null) return;

            p.StockLevelMessage = string.Empty;
            p.AddStockNotification().BaseColour = System.Windows.Media.Colors.Red;
        }

        private void OnRemoveStockNotification_Click(object sender, RoutedEventArgs e)
        {
            var p = base.DataContext as qtProduct;
            if (p == null) return;

            // All three stock fields are cleared, as the summary above describes.
            p.StockLevelMessage = null;
            p.StockLevelColour = null;
            p.StockNotification = null;
        }

        private void OnColorPickerMoreColors_Click(object sender, RoutedEventArgs e)
        {
            // Setting IsOpen to false first means a click while the popup is already open still
            // goes through a fresh open.
            colorEditorPopup.IsOpen = false;
            colorEditorPopup.IsOpen = true;
        }

        /// <summary>
        /// Only price-list columns with a scroll controller get a DataContext: the list that the
        /// controller holds at the column's offset. Other header cells are left alone.
        /// </summary>
        private void BindHeaderCellGridToPriceList(GridViewHeaderCell cell, Grid grid)
        {
            if (cell.Column is PriceListUI.PriceListColumn && (cell.Column as PriceListUI.PriceListColumn).ScrollController != null)
            {
                grid.DataContext = (cell.Column as PriceListUI.PriceListColumn).ScrollController.GetList((cell.Column as PriceListUI.PriceListColumn).Offset);
                grid.UpdateLayout();
            }
        }

        private void PriceHeaderCell_Loaded(object sender, RoutedEventArgs e)
        {
            Grid theGrid = sender as Grid;
            // The grid sits inside a header cell's template. It is bound once when it loads, and
            // again after each ScrollComplete of the shared controller resource, so the header
            // follows the price list shown at its offset after scrolling.
            GridViewHeaderCell parentHeader = HelperFunctions.TryFindParent<GridViewHeaderCell>(theGrid);
            if (parentHeader != null)
            {
                BindHeaderCellGridToPriceList(parentHeader, theGrid);

                var controller = FindResource("PriceListScrollController") as PriceListUI.PriceListScrollController;
                if (controller != null)
                {
                    controller.ScrollComplete += (sc, args) =>
                    {
                        BindHeaderCellGridToPriceList(parentHeader, theGrid);
                    };
                }
            }
        }

        /// <summary>
        /// Hands pending price edits to the scroll controller resource. Nothing is saved when the
        /// resource is not a PriceListScrollController.
        /// </summary>
        internal void SavePriceChanges()
        {
            var psc = FindResource("PriceListScrollController") as PriceListUI.PriceListScrollController;
            if (psc != null)
            {
                psc.SaveChanges();
            }
        }

        /// <summary>
        /// Handler for the older drag-and-drop events. When a drop completes on a RadGridView, the
        /// row under the drop point is found the same way GetItemAt does, and the payload product
        /// is added under that row's product.
        /// </summary>
        private void lstOptions_DropInfo(object sender, DragDropEventArgs e)
        {
            Telerik.Windows.Controls.RadGridView dest = e.Options.Destination as Telerik.Windows.Controls.RadGridView;
            if (e.Options.Status == DragStatus.DropComplete && dest != null)
            {
                qtProduct dropProduct = e.Options.Payload as qtProduct;
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(dest, e.Options.RelativeDragPoint);
                if (hitTestResult != null && hitTestResult.VisualHit != null)
                {
                    DependencyObject result = hitTestResult.VisualHit;
                    while (result != null)
                    {
                        if (result is GridViewRow)
                        {
                            break;
                        }
                        result = VisualTreeHelper.GetParent(result);
                    }

                    if (result != null)
                    {
                        GridViewRow gvr = result as GridViewRow;
                        qtProduct toProduct = gvr.DataContext as qtProduct;
                        if (toProduct != null)
                        {
                            toProduct.AddChild(dropProduct);
                            ReorderArray(false);
                        }
                    }
                }
            }
        }

        private void lstOptions_DropQuery(object sender, DragDropQueryEventArgs e)
        {
            GridViewRow sourceElement = e.Options.Source as GridViewRow;
            Telerik.Windows.Controls.RadGridView dragDest = e.Options.Destination as Telerik.Windows.Controls.RadGridView;
            qtProduct sourceProduct = sourceElement?.DataContext as qtProduct;

            // A drop is accepted only when the source is a grid row that belongs to a grid and the
            // destination is a RadGridView.
            e.QueryResult = sourceElement != null && sourceElement.GridViewDataControl != null && dragDest != null;
        }

        /// <summary>
        /// The source half of the older drag: when the drag completes, the payload product is
        /// detached from its old parent.
        /// </summary>
        private void lstOptions_DragInfo(object sender, DragDropEventArgs e)
        {
            GridViewRow sourceElement = e.Options.Source as GridViewRow;

            if (e.Options.Status == DragStatus.DragComplete && sourceElement != null)
            {
                qtProduct droppedProduct = e.Options.Payload as qtProduct;
                if (droppedProduct != null)
                {
                    if (droppedProduct.Parent != null)
                    {
                        droppedProduct.Parent.RemoveChild(droppedProduct);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a drag from a grid row. "DragData" holds the row's item, and "DragDataRows" holds
        /// the selection with every item removed that lies inside another selected item. For
        /// example, selecting P and its child C puts only P in the list, since C moves with P.
        /// </summary>
        private void OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            var payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData("DragData", ((FrameworkElement)args.OriginalSource).DataContext);

            GridViewRow row = args.OriginalSource as GridViewRow;
            Telerik.Windows.Controls.RadGridView gv = row.GridViewDataControl as Telerik.Windows.Controls.RadGridView;
            List<qtProduct> selectedProducts = new List<qtProduct>(gv.SelectedItems.Cast<qtProduct>());
            List<qtProduct> secondarySelectedProducts = new List<qtProduct>(gv.SelectedItems.Cast<qtProduct>());
            foreach (qtProduct secondary in selectedProducts)
            {
                foreach (var primary in selectedProducts)
                {
                    if (secondary.ContainsEventualChild(primary))
                        secondarySelectedProducts.Remove(primary);
                }
            }
            payload.SetData("DragDataRows", secondarySelectedProducts);

            args.Data = payload;
            var obj = payload.GetData("DragData");
            // The drag visual uses the row template for the item's type. Checks and any other type
            // fall back to "CheckTemplate".
            string template = "CheckTemplate";
            if (obj is qtProductRadio) template = "RadioTemplate";
            if (obj is qtProductLabel) template = "LabelTemplate";
            args.DragVisual = new ContentControl()
            {
                Content = obj,
                ContentTemplate = gridMain.Resources[template] as DataTemplate,
                Background = new SolidColorBrush(Colors.White)
                {
                    Opacity = 1
                }
            };
            // The visual is offset by the press point, so it stays where the item was grabbed.
            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Each drag creates a new product, so dropping twice gives two distinct items. Its price
        /// comes from the global edit price list when there is one, and is null otherwise.
        /// </summary>
        private void OnDragNewItemStart(object sender, DragInitializeEventArgs args)
        {
            // sender is control being dragged i.e the source of data here.
            qtProduct prod = null;
            if (sender == newLabelItem)
                prod = new qtProductLabel("[new label item]", null, 0);
            else if (sender == newCheckItem)
                prod = new qtProductCheck("[new yes/no item]", null, 0);
            else if (sender == newRadioItem)
                prod = new qtProductRadio("[new option item]", null, 0);
            else
            {
                args.Cancel = true;
                return;
            }
            prod.PriceListPrice = Global.EditPriceList?.PriceForProduct(prod, true);
            prod.PriceToEdit = prod.PriceListPrice;
            args.AllowedEffects = DragDropEffects.All;

            var payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData("DragData", prod); // <-- this data goes to receiving object (ondrop)

            args.Data = payload;
            var obj = payload.GetData("DragData");
            string template = "CheckTemplate";
            if (obj is qtProductRadio) template = "RadioTemplate";
            if (obj is qtProductLabel) template = "LabelTemplate";
            args.DragVisual = new ContentControl()
            {
                Content = obj,
                ContentTemplate = gridMain.Resources[template] as DataTemplate,
                Background = new SolidColorBrush(Colors.White)
                {
                    Opacity = 1
                }
            };
            args.DragVisualOffset = args.RelativeStartPoint;
        }

        private void OnDragCompleted(object sender, DragDropCompletedEventArgs args)
        {
            if (args.Effects != DragDropEffects.Scroll && args.Effects != DragDropEffects.Move)
            {
                var dragObject = DragDropPayloadManager.GetDataFromObject(args.Data, "DragData");
            }
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs args)
        {
        }

        /// <summary>
        /// Handles drops on the grid. The target is the product of the row under the drop point, or
        /// the grid's own DataContext (the edited product) when the drop lands outside a row.
        /// Nothing happens without a target.
        /// </summary>
        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var sender2 = sender as Telerik.Windows.Controls.RadGridView;

            var dragOptionsRows = DragDropPayloadManager.GetDataFromObject(args.Data, "DragDataRows");

            var dragProduct = DragDropPayloadManager.GetDataFromObject(args.Data, "DragData");

            qtProduct gridProduct = null;

            DependencyObject originalSource = args.OriginalSource as DependencyObject;
            if (originalSource != null)
            {
                FrameworkElement sourceElement = null;
                GridViewRow gvr = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<GridViewRow>(originalSource);
                if (gvr != null)
                {
                    sourceElement = gvr;
                }
                else
                {
                    Telerik.Windows.Controls.RadGridView rgv = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<Telerik.Windows.Controls.RadGridView>(originalSource);
                    if (rgv != null)
                    {
                        sourceElement = rgv;
                    }
                }
                if (sourceElement != null)
                {
                    gridProduct = sourceElement.DataContext as qtProduct;
                }
            }

            if (gridProduct == null) return;
            // A product payload is moved under the target. When "DragData" holds a product, the
            // list is replaced by just that product, so in that case the "DragDataRows" list from
            // OnDragInitialize is not what gets moved.
            if (((dragOptionsRows != null) || dragProduct is qtProduct) && args.Effects != DragDropEffects.None)
            {
                if (dragProduct is qtProduct)
                {
                    dragOptionsRows = new List<qtProduct>(new qtProduct[] { dragProduct as qtProduct });
                }
                foreach (var product in dragOptionsRows as List<qtProduct>)
                {
                    // Dropping a product on itself is skipped. Each other product is detached from
                    // its old parent, given a price-list price, and added under the target.
                    if (gridProduct != null && gridProduct != product)
                    {
                        if (product.Parent != null) product.Parent.RemoveChild(product);
                        product.EnsurePriceListPrice();
                        gridProduct.AddChild(product);
                    }
                }
                ReorderArray(false, (dragOptionsRows as List<qtProduct>)[0]);
                lstOptions.InvalidateVisual();
            }
            else // a new product image?
            {
                var image = Extensions.MyExtensions.GetDroppedBitmapImage(args);
                if (image != null)
                {
                    gridProduct.SetProductImage(image);
                    gridProduct.SetEventualParentDirty(null);
                }
            }
        }

        /// <summary>
        /// Image drop on the main product image. The product is captured at drop time, so the image
        /// goes to that product even if the editor has switched by the time it is ready. A
        /// background task checks IsDownloading on the UI thread, because the image belongs to that
        /// thread, every 100 ms for at most 20000 ms, about 200 checks, and then clamps and stores
        /// the image on the UI thread whether or not downloading has finished.
        /// </summary>
        private void OnDropProductImage(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            if (sender == productImage)
            {
                var image = Extensions.MyExtensions.GetDroppedBitmapImage(args);
                if (image != null)
                {
                    Func<bool> isDownloading = () => image.IsDownloading;
                    var product = base.DataContext as qtProduct;
                    if (product == null)
                        return;
                    Task.Run(() =>
                    {
                        int timeOut = 20000;
                        var isStillDownloading = true;
                        while (timeOut > 0 && isStillDownloading)
                        {
                            isStillDownloading = Application.Current.Dispatcher.Invoke(isDownloading);
                            timeOut -= 100;
                            System.Threading.Thread.Sleep(100);
                        }
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var img = image;
                            if (Global.RuntimeSettings.ImageResolutionOptimisation)
                                img = HelperFunctions.ClampBitmapImage(image, 2048, 2048);
                            product.SetProductImage(img);
                        });
                    });
                }
            }
        }

        private void OnDragOverProductImage(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            string[] strArray = DragDropPayloadManager.GetFormats(e.Data);
            var val = DragDropPayloadManager.GetDataFromObject(e.Data, DataFormats.FileDrop);
            // Every drag over the image is allowed, so any data can be dropped on it, and
            // OnDropProductImage then decides whether it holds an image.
            e.Effects = DragDropEffects.All;
        }

        /// <summary>
        /// Validates drags over grid rows. Dropping onto the dragged product or onto any of its
        /// descendants shows no effect, and a valid target shows all effects. When no row or grid
        /// container is found, or either product is missing, the effects are left as they are and
        /// the event is not marked handled.
        /// </summary>
        private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!(e.OriginalSource is FrameworkElement))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            var sourceElement = (FrameworkElement)e.OriginalSource;
            if (sourceElement != null)
            {
                FrameworkElement containerElement = null;
                GridViewRow gvr = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<GridViewRow>(sourceElement);
                if (gvr != null)
                {
                    containerElement = gvr;
                }
                else
                {
                    Telerik.Windows.Controls.RadGridView rgv = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<Telerik.Windows.Controls.RadGridView>(sourceElement);
                    if (rgv != null)
                    {
                        containerElement = rgv;
                    }
                }
                if (containerElement != null)
                {
                    var dragProduct = DragDropPayloadManager.GetDataFromObject(e.Data, "DragData") as qtProduct;
                    var destProd = containerElement.DataContext as qtProduct;
                    if (destProd != null && dragProduct != null)
                    {
                        // prevent dropping on our own or children of self.
                        if (dragProduct == destProd || dragProduct.ContainsEventualChild(destProd))
                        {
                            e.Effects = DragDropEffects.None;
                            e.Handled = true;
                        }
                        else
                        {
                            e.Effects = DragDropEffects.All;
                            e.Handled = true;
                        }
                    }
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void OnRowLoaded(object sender, RoutedEventArgs e)
        {
            GridViewRow gvr = sender as GridViewRow;
            if (gvr != null)
            {
                // Row drag handlers are attached as each row loads, rather than once for the grid.
                // The drag-over handler also receives events already marked handled.
                DragDropManager.AddDragInitializeHandler(gvr, OnDragInitialize);
                DragDropManager.AddDragOverHandler(gvr, OnDragOver, true);
                gvr.PreviewMouseLeftButtonDown += OnRow_PreviewMouseLeftButtonDown;
            }
        }

        private void OnRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GridViewRow gvr = sender as GridViewRow;
            if (gvr != null)
            {
                // The shared vertical drag threshold becomes the pressed row's height, replacing
                // the value set in Init, so a row drag starts only after moving about one row.
                DragDropManager.MinimumVerticalDragDistance = gvr.ActualHeight;
            }

        }

        /// <summary>
        /// Standard WPF file drop: each dropped path becomes a new tile, headed by the path, when
        /// the event source is a RadTileView. Any other source shows a message.
        /// </summary>
        private void OnProductImageDrop(object sender, System.Windows.DragEventArgs e)
        {
            DataObject theObject = e.Data as DataObject;
            if (theObject != null && theObject.ContainsFileDropList())
            {
                //list gets all file drop paths into a list
                var fileDrops = theObject.GetFileDropList();

                var source = e.Source as Telerik.Windows.Controls.RadTileView;
                if (source != null)
                {
                    foreach (var item in fileDrops)
                    {
                        source.Items.Add(new Telerik.Windows.Controls.RadTileViewItem() { Header = item.ToString() });
                    }
                }
                else
                {
                    MessageBox.Show("Drop only in RadTileView");
                }
            }
        }

        private void OnProductImageDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // DragEnter does the same as the drop handler above, including adding tiles and
            // showing the message.
            e.Effects = DragDropEffects.All;
            DataObject theObject = e.Data as DataObject;
            if (theObject != null && theObject.ContainsFileDropList())
            {
                //list gets all file drop paths into a list
                var fileDrops = theObject.GetFileDropList();

                var source = e.Source as Telerik.Windows.Controls.RadTileView;
                if (source != null)
                {
                    foreach (var item in fileDrops)
                    {
                        source.Items.Add(new Telerik.Windows.Controls.RadTileViewItem() { Header = item.ToString() });
                    }
                }
                else
                {
                    MessageBox.Show("Drop only in RadTileView");
                }
            }
        }

        private void OnProductImageDragLeave(object sender, System.Windows.DragEventArgs e)
        {
            // Leaving the image area shows no drop effect.
            e.Effects = DragDropEffects.None;
        }

        private void OnProductCalculation_Click(object sender, RoutedEventArgs e)
        {
            var product = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
            if (product != null)
            {
                // With workbooks defined, the calculation setup dialog opens modally for the
                // clicked product. Otherwise the user is offered the workbook manager.
                if (Global.Package.CalculationWorkbooks.Any())
                {
                    AdvancedCalculation.UI.ProductCalculationSetupDialog setup = new AdvancedCalculation.UI.ProductCalculationSetupDialog()
                    {
                        Owner = Application.Current.MainWindow
                    };
                    setup.DataContext = product;
                    setup.ShowDialog();
                }
                else
                {
                    if (MessageBox.Show("There are no calculation workbooks defined. Would you like to create one?",
                        "No Workbooks", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        AdvancedCalculation.UI.WorkbookManagerWindow setup = new AdvancedCalculation.UI.WorkbookManagerWindow()
                        {
                            Owner = Application.Current.MainWindow
                        };
                        setup.ShowDialog();
                    }
                }
            }
        }

        private void expandViewButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void On_BrowseForExcel_Click(object sender, RoutedEventArgs e)
        {
            qtProduct pContext = base.DataContext as qtProduct;

            Microsoft.Win32.OpenFileDialog fileDiag = new Microsoft.Win32.OpenFileDialog()
            {
                DefaultExt = ".xlsx",
                Filter = "Microsoft Excel Files|*.xlsx;*.xlsm"
            };

            var result = fileDiag.ShowDialog();
            if (result == true)
            {
                byte[] arr = null;
                try
                {
                    // FileShare.ReadWrite lets the file be read while another program holds it
                    // open for writing. The whole file is read into memory, and the int cast
                    // limits it to files under 2 GB.
                    using (FileStream fs = System.IO.File.Open(fileDiag.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (BinaryReader br = new BinaryReader(fs))
                        arr = br.ReadBytes((int)fs.Length);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Unable to read Excel file: {ex.Message}", "Unable to Open File");
                    return;
                }

                // The previous workbook is removed and queued for deletion only if it was an
                // external one. A workbook chosen from the shared list stays in the package.
                var old = pContext.ConfigurationWorkbook;
                if (old != null && old.OpenExternal)
                {
                    Global.Package.CalculationWorkbooks.Remove(old);
                    Global.Package.AddRecordForDeletion(old);
                }
                // The new workbook keeps the file name and the file's bytes, is marked external,
                // and is loaded before it is added to the package and linked to the product. The
                // full path is kept separately in ConfigExcelPath.
                var cw = new AdvancedCalculation.CalculationWorkbook();
                cw.Name = System.IO.Path.GetFileName(fileDiag.FileName);
                cw.OpenExternal = true;
                cw.WorkbookContent.SetValue(arr);
                cw.LoadWorkbook();

                Global.Package.CalculationWorkbooks.Add(cw);
                pContext.ConfigurationWorkbook = cw;

                pContext.ConfigExcelPath = fileDiag.FileName;
            }
        }

        private void ConfigWorkbook_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The product is taken from this control's DataContext, not from the combo. An
                // item that is not a CalculationWorkbook sets the product's workbook to null.
                var pContext = Extensions.MyExtensions.GetDataContextObject<qtProduct>(this);
                if (pContext != null)
                    pContext.ConfigurationWorkbook = e.AddedItems[0] as AdvancedCalculation.CalculationWorkbook;
            }
        }

        private void On_RemoveExcel_Click(object sender, RoutedEventArgs e)
        {
            qtProduct pContext = base.DataContext as qtProduct;

            // Only an external workbook is unlinked and queued for deletion. A shared workbook
            // stays linked.
            var old = pContext.ConfigurationWorkbook;
            if (old != null && old.OpenExternal)
            {
                pContext.ConfigurationWorkbook = null;
                Global.Package.CalculationWorkbooks.Remove(old);
                Global.Package.AddRecordForDeletion(old);
            }
        }

        private void OnRadioConfigNone_Checked(object sender, RoutedEventArgs e)
        {
            qtProduct pContext = base.DataContext as qtProduct;

            // The "none" option unlinks the workbook but leaves it in the package.
            if (pContext is not null)
                pContext.ConfigurationWorkbook = null;
        }

        /// <summary>
        /// Loads the product's workbook when preview is turned on. Any exception during loading is
        /// swallowed, and the preview stays checked.
        /// </summary>
        private async void OnPreview_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                qtProduct pContext = this.DataContext as qtProduct;
                if (pContext is not null)
                    await pContext.ConfigurationWorkbook?.LoadWorkbook();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sets the image of the clicked row's product, not the edited product. The same 2048 clamp
        /// applies when optimisation is on, ancestors are marked dirty, and any failure, including
        /// in the file dialog, is swallowed.
        /// </summary>
        private void buttonClick_AddAccessoryImage(object sender, RoutedEventArgs e)
        {
            var self = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
            if (self != null)
            {
                try
                {
                    Microsoft.Win32.OpenFileDialog fileDiag = new Microsoft.Win32.OpenFileDialog();
                    if (fileDiag.ShowDialog() == true)
                    {
                        var img = Extensions.MyExtensions.TrySafeCreateBitmapImage(new Uri(fileDiag.FileName));
                        if (Global.RuntimeSettings.ImageResolutionOptimisation)
                            img = HelperFunctions.ClampBitmapImage(img, 2048, 2048);
                        self.SetProductImage(img);
                        self.SetEventualParentDirty(null);
                    }
                }
                catch (Exception) { }
            }
        }

        private void buttonClick_RemoveAccessoryImage(object sender, RoutedEventArgs e)
        {
            var self = Extensions.MyExtensions.GetDataContextObject<qtProduct>(sender);
            if (self != null)
            {
                // Clearing an item's image marks its ancestors dirty, so the removal is saved.
                self.SetProductImage(null);
                self.SetEventualParentDirty(null);
            }
        }

        private void productClearImage_Click(object sender, RoutedEventArgs e)
        {
            // Clears the main product's image. SetEventualParentDirty is called on the product
            // itself to record the change.
            var self = base.DataContext as qtProduct;
            if (self == null) return;
            self.SetProductImage(null);
            self.SetEventualParentDirty(null);
        }
    }
}
