/*
 * Backs the main window with bindable state for browsing products: the chosen price list, the text
 * filter, the discontinued toggle, the tree sort order and the view style, plus report and
 * integrations frame models that are built on first use. Product and price list data live in
 * shared global objects, so the getters read Global.ProductList and Global.Package instead of
 * holding copies. Changing the price list pushes it into every product class while keeping each
 * record's dirty flag. It then refreshes the flat list view and rebuilds and refilters the
 * category tree. ProductListView and ProdTreeMaster are assigned from outside and may be null, so
 * each refresh path checks them first.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using NLog;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Quoter;
using System.Threading.Channels;
using System.Net.Http;
using Quoter.Plugins;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using Quoter.Report;
using System.Windows.Controls;

namespace Quoter
{
    public class MainWindowViewModel : ViewModel
    {
        private bool _ProductLoadBusy;
        public bool ProductLoadBusy { get { return _ProductLoadBusy; } set { SetValueIfChanged(ref _ProductLoadBusy, value); } }

        /// <summary>
        /// Starts at 1, so the second view style option is selected until a binding changes it.
        /// </summary>
        private int _ProductViewStyleSelectedIndex = 1;
        public int ProductViewStyleSelectedIndex { get { return _ProductViewStyleSelectedIndex; } set { SetValue(ref _ProductViewStyleSelectedIndex, value); } }

        private int _ProductTreeSortSelectedIndex;
        public int ProductTreeSortSelectedIndex
        {
            get { return _ProductTreeSortSelectedIndex; }
            set
            {
                // An index with no matching ProductTreeSortMode member falls back to 0; for
                // example 99 becomes 0, and if 0 is already selected the early return skips the
                // rebuild.
                int intValue = Enum.IsDefined(typeof(ProductTreeSortMode), value) ? value : 0;
                if (_ProductTreeSortSelectedIndex == intValue) { return; }
                SetValue(ref _ProductTreeSortSelectedIndex, intValue);

                // After the new sort mode is applied, the tree is rebuilt and the current filter
                // text and discontinued flag are reapplied. The filter is lowercased, with null
                // treated as empty, in the same order RefreshProductListView uses.
                if (ProdTreeMaster != null)
                {
                    ProdTreeMaster.SortMode = (ProductTreeSortMode)intValue;
                    ProdTreeMaster.LoadCategoryTree();
                    ProdTreeMaster.Filter((ProductFilter ?? string.Empty).ToLower(), ShowDiscontinued);
                }
            }
        }


        private bool _ShowDiscontinued;
        public bool ShowDiscontinued 
        { 
            get 
            { 
                return _ShowDiscontinued; 
            } 
            set 
            {
                SetValueIfChanged(ref _ShowDiscontinued, value); 
            } 
        }

        private string _ProductFilter = string.Empty;
        /// <summary>
        /// Each change refreshes the collection view so it re-evaluates its items against the new
        /// text; until ProductListView is assigned, only the field changes.
        /// </summary>
        public string ProductFilter { get { return _ProductFilter; } set { SetValueIfChanged(ref _ProductFilter, value); ProductListView?.Refresh(); } }

        private qtProduct? _SelectedProduct;
        public qtProduct? SelectedProduct { get { return _SelectedProduct; } set { SetValueIfChanged(ref _SelectedProduct, value); } }

        private string? _Title;
        public string? Title { get { return _Title; } set { SetValueIfChanged(ref _Title, value); } }


        private qtPriceList? _SelectedPriceList;
        public qtPriceList? SelectedPriceList  
        { 
            get { return _SelectedPriceList; } 
            // The callback stores the field and then runs RefreshProductListView, so every product
            // class is moved to the new price list.
            set {SetValueIfChanged(_SelectedPriceList, value, (qtPriceList v) => { _SelectedPriceList = v; RefreshProductListView(); }); } 
        }

        public MainWindowViewManager ViewManager { get; } = new MainWindowViewManager();
        public ObservableCollection<qtPriceList?> AvailablePriceLists { get { return Global.Package.PriceLists.AvailableToUser; } }
        public qtProductList ProductList { get { return Global.ProductList; } }

        private ICollectionView _ProductListView;

        public ICollectionView ProductListView
        {
            get => _ProductListView;
            set => SetValue(ref _ProductListView, value);
        }

        private ProductListTreeMaster? _ProdTreeMaster;
        public ProductListTreeMaster? ProdTreeMaster
        {
            get => _ProdTreeMaster;
            set => SetValue(ref _ProdTreeMaster, value);
        }

        private bool _ProductCategoryChanged;
        public bool ProductCategoryChanged { get { return _ProductCategoryChanged; } set { SetValueIfChanged(ref _ProductCategoryChanged, value); } }


        /// <summary>
        /// Raises a change notice for AvailablePriceLists so bindings call its getter again and
        /// pick up whatever collection the global package now returns.
        /// </summary>
        internal void RefreshPriceLists()
        {
            OnPropertyChanged(nameof(this.AvailablePriceLists));
        }

        internal void RefreshProductListView()
        {
            // If the app has multiple instances of MainWindow then 
            // the ProductList is static and shared by all instances. 
            // To avoid side-effects, each instance must set the currentPriceList
            // and replicate any other state we ever store on the instance
            // of the class that the time of the Product.  If we ever change
            // the product db to have component product entries then we probably
            // want to store something in cache along with anything else that is
            // instance "globally" shared.
            foreach (qtProduct productClass in Global.ProductList)
            {
                // Save dirty state, loading price list will set it for all instances in the cache
                var dirtyState = productClass.EnumerateRecords().OfType<qtProduct>().ToDictionary(product => product, product => product.IsDirty);

                // The snapshot is keyed by record instance through ToDictionary, which throws if
                // EnumerateRecords yields the same qtProduct twice. Records that are not qtProduct
                // are left out of both the snapshot and the restore.
                productClass.CurrentPriceListChanged(this.SelectedPriceList);

                // Restore dirty state
                foreach (var entry in dirtyState)
                {
                    entry.Key.IsDirty = entry.Value;
                }
            }
            // The view is refreshed only after every product class has the new price list, and the
            // tree is then rebuilt and refiltered the same way the sort setter does it.
            ProductListView?.Refresh();
            if (ProdTreeMaster != null)
            {
                ProdTreeMaster.LoadCategoryTree();
                ProdTreeMaster.Filter((ProductFilter ?? string.Empty).ToLower(), ShowDiscontinued);
            }
        }

        public DocumentManager? DocManager { get { return Global.DocManager; } }

        private Quoter.Report.ReportFrameViewModel? _ReportFrameVM;

        public Quoter.Report.ReportFrameViewModel ReporFrameVM
        {
            // Created on first read, so a binding to this property gets an instance even if
            // nothing was ever set; the setter can swap in a different one.
            get { return _ReportFrameVM ??= new Quoter.Report.ReportFrameViewModel(); }
            set { SetValue(ref _ReportFrameVM, value); }
        }

        private Quoter.Plugins.IntegrationsFrameViewModel _IntegrationsFrameViewModel;
        public Quoter.Plugins.IntegrationsFrameViewModel IntegrationsFrameViewModel
        {
            // Built lazily on first read, the same way as ReporFrameVM.
            get { return _IntegrationsFrameViewModel ??= new Quoter.Plugins.IntegrationsFrameViewModel(); }
            set { SetValue(ref _IntegrationsFrameViewModel, value); }
        }


    }

}
