/*
 * Grid column that shows, for each product row, the price one price list holds for that product,
 * where the list is fetched from ScrollController using this column's Offset. Setting
 * ScrollController subscribes the column to that controller's ScrollComplete event, and each
 * completed scroll queues a Refresh so cells are rebuilt against whatever list now sits at the
 * offset. Display and edit cells are PriceEditControl instances cached per price object, whose
 * DataContext is set to that price so their binding reads and writes its CostPrice. Clipboard copy
 * uses the same lookup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using SytaBex.ClientAPI;


namespace Quoter.PriceListUI
{
    public class PriceListColumn : GridViewBoundColumnBase
    {
        public static readonly DependencyProperty OffsetProperty;
        public static readonly DependencyProperty ScrollControllerProperty;
        public static readonly DependencyProperty IsScrollLeftColumnProperty;
        public static readonly DependencyProperty IsScrollRightColumnProperty;

        static PriceListColumn() {
            OffsetProperty = DependencyProperty.Register("Offset",
                typeof(int),
                typeof(PriceListColumn), new UIPropertyMetadata(0));

            ScrollControllerProperty = DependencyProperty.Register("ScrollController",
                typeof(PriceListScrollController),
                typeof(PriceListColumn), new UIPropertyMetadata(OnScrollScontrollerPropertyChanged));
            IsScrollLeftColumnProperty = DependencyProperty.Register("IsScrollLeftColumn",
                typeof(bool),
                typeof(PriceListColumn), new UIPropertyMetadata(false));
            IsScrollRightColumnProperty = DependencyProperty.Register("IsScrollRightColumn",
                typeof(bool),
                typeof(PriceListColumn), new UIPropertyMetadata(false));
        }

        public int Offset {
            get => (int) GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        public PriceListScrollController ScrollController {
            get => (PriceListScrollController) GetValue(ScrollControllerProperty);
            set => SetValue(ScrollControllerProperty, value);
        }

        /// <summary>
        /// Moves the ScrollComplete subscription from the old controller to the new one, so only
        /// the current controller triggers refreshes of this column; a null on either side is
        /// skipped.
        /// </summary>
        public static void OnScrollScontrollerPropertyChanged(DependencyObject target,
            DependencyPropertyChangedEventArgs args) {
            if (target is PriceListColumn column) {
                var newList = args.NewValue as PriceListScrollController;
                var oldList = args.OldValue as PriceListScrollController;
                if (oldList != null) { oldList.ScrollComplete -= column.OnScrollComplete; }
                if (newList != null) { newList.ScrollComplete += column.OnScrollComplete; }
            }
        }

        public bool IsScrollLeftColumn {
            get => (bool) GetValue(IsScrollLeftColumnProperty);
            set => SetValue(IsScrollLeftColumnProperty, value);
        }

        public bool IsScrollRightColumn {
            get => (bool) GetValue(IsScrollRightColumnProperty);
            set => SetValue(IsScrollRightColumnProperty, value);
        }

        /// <summary>
        /// Keyed by price object, so showing the same price again reuses its control instead of
        /// building a new one; entries are not removed anywhere in this class.
        /// </summary>
        readonly Dictionary<object, PriceEditControl> _cachedLabels = new Dictionary<object, PriceEditControl>();
        readonly Dictionary<object, PriceEditControl> _cachedEditControls = new Dictionary<object, PriceEditControl>();

        public PriceListColumn()
        {
            
        }

       

        protected override object GetCellContent(object item) {
            var price = PriceForCell(item as qtProduct);
            // A row with no product, no controller, no list or no price copies as 0.0.
            return price != null ? price.CostPrice : 0.0d;
        }

        public override object OnCopyingCellClipboardContent(object item) {
            return GetCellContent(item);
        }

        public override void OnPastingCellClipboardContent(object item, object value) {
            base.OnPastingCellClipboardContent(item, value);
        }

        /// <summary>
        /// Returns null when the product is null, no controller is set, or GetList yields no list
        /// for Offset.
        /// </summary>
        qtPriceListPrice PriceForCell(qtProduct product) {
            qtPriceListPrice result = null;
            if (product != null) {
                if (ScrollController != null) {
                    var priceList = ScrollController.GetList( Offset);
                    if (priceList != null) { result = priceList.PriceForProduct(product, true); }
                }
            }
            return result;
        }

        qtPriceListPrice ContextForCell(GridViewCell cell) {
            var grow = cell.ParentRow;
            // The product comes from the row's DataContext, not the dataItem argument; a row whose
            // DataContext is not a qtProduct gives null.
            var product = grow.DataContext as qtProduct;
            return PriceForCell(product);
        }

        /// <summary>
        /// A null key returns a fresh control that is not cached.
        /// </summary>
        PriceEditControl GetCachedLabel(object dataItem = null) {
            PriceEditControl result;
            if (dataItem != null) {
                if (!_cachedLabels.TryGetValue(dataItem, out result)) {
                    result = new PriceEditControl(false);
                    _cachedLabels[dataItem] = result;
                }
            }
            else {
                result = new PriceEditControl(false);
            }

            return result;
        }

        PriceEditControl GetCachedEdit(object dataItem = null) {
            PriceEditControl result;
            if (dataItem != null) {
                if (!_cachedEditControls.TryGetValue(dataItem, out result)) {
                    result = new PriceEditControl();
                    _cachedEditControls[dataItem] = result;
                }
            }
            else {
                result = new PriceEditControl(false);
            }

            return result;
        }

        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem) {
            dataItem = ContextForCell(cell);
            
            // When the row has no price the cell gets no element.
            if (dataItem == null)
                return null;
            var priceCell = GetCachedLabel(dataItem);
            // Reassigned on every call, because a cached control may be reused for a later cell.
            priceCell.DataContext = dataItem;

            return priceCell;
        }
        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem) {
            
            dataItem = ContextForCell(cell);
            var priceEditCell = GetCachedEdit(dataItem);
            priceEditCell.DataContext = dataItem;

            return priceEditCell;
        }
        public void OnScrollComplete(object sender, EventArgs e) {
            // BeginInvoke queues the refresh on the column's dispatcher, so it runs after the
            // handler returns and on the column's thread, whichever thread raised the event.
            Dispatcher.BeginInvoke(new Action(() => { this.Refresh(); }));
        }
    }
}
