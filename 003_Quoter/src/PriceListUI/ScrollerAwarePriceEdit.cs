/*
 * Edits a product's price in whichever price list the scroll controller reports through
 * GetList(0). SourceDataContext holds the product and ScrollController supplies the list. A change
 * to either property, or a ScrollComplete event from the controller, calls ResetBinding, which
 * looks up the matching price and sets it as DataContext. With no controller set, the product's
 * own PriceListPrice is used instead.
 */
using System.Windows;
using System.Windows.Controls;
using DataObjects;
using System;
using System.Windows.Markup;

namespace Quoter.PriceListUI
{
    public class ScrollerAwarePriceEdit : PriceEditControl
    {
        public PriceListScrollController ScrollController
        {
            get => (PriceListScrollController) GetValue(ScrollControllerProperty);
            set => SetValue(ScrollControllerProperty, value);
        }

        /// <summary>
        /// The change callback moves the ScrollComplete subscription from the old controller to the
        /// new one and rebinds.
        /// </summary>
        public static readonly DependencyProperty ScrollControllerProperty =
            DependencyProperty.Register("ScrollController", typeof(PriceListScrollController), typeof(ScrollerAwarePriceEdit), new UIPropertyMetadata(OnScrollControllerPropertyChanged));

        public static void OnScrollControllerPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            ScrollerAwarePriceEdit self = target as ScrollerAwarePriceEdit;
            PriceListScrollController NewValue = args.NewValue as PriceListScrollController;
            PriceListScrollController OldValue = args.OldValue as PriceListScrollController;
            if (self != null)
            {
                // Unsubscribing first stops a replaced controller from still triggering rebinds on
                // this control.
                if (OldValue != null)
                    OldValue.ScrollComplete -= self.OnScrollComplete;
                if (NewValue != null)
                    NewValue.ScrollComplete += self.OnScrollComplete;
                self.ResetBinding();
            }
        }

        public object SourceDataContext
        {
            get => GetValue(SourceDataContextProperty);
            set => SetValue(SourceDataContextProperty, value);
        }

        public static readonly DependencyProperty SourceDataContextProperty =
            DependencyProperty.Register("SourceDataContext", typeof(Object), typeof(ScrollerAwarePriceEdit), new UIPropertyMetadata(OnSourceDataContextPropertyChanged));

        public static void OnSourceDataContextPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            var self = target as ScrollerAwarePriceEdit;
            if (self != null)
            {
                self.ResetBinding();
            }
        }

        public ScrollerAwarePriceEdit() : base()
        {
            // this is a stand alone control.
            StandAlone = true;
            ChooseEditStyle();
        }

        public void OnScrollComplete(object sender, EventArgs e)
        {
            // The rebind is queued on the control's dispatcher rather than run inside the
            // ScrollComplete handler itself.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ResetBinding();
            }));
        }

        public void ResetBinding()
        {
            // DataContext becomes null when SourceDataContext is not a qtProduct or no price is
            // found.
            qtPriceListPrice newSelection = PriceForEditor(SourceDataContext as qtProduct);
            DataContext = newSelection;
        }

        private qtPriceListPrice PriceForEditor(qtProduct product)
        {
            qtPriceListPrice plp = null;
            if (product != null)
            {
                if (ScrollController != null)
                {
                    // find the visible plp for this product..
                    qtPriceList visibleList = ScrollController.GetList(0);
                    // If the controller has no list, plp stays null and the editor is unbound.
                    if (visibleList != null)
                    {
                        plp = visibleList.PriceForProduct(product, true);
                    }
                }
                else 
                {
                    // no scroller
                    return product.PriceListPrice;
                }
            }
            // This is null for a missing product or when a controller is set but no price was
            // found.
            return plp;
        }

    }
}
