/*
 * Decides which pricing columns a product list shows, for XAML bindings to read. Each column
 * getter ANDs one master switch with one flag from the pricing settings passed to the constructor.
 * SetPricesVisible is the only way to change the master switch. It then raises a change
 * notification with an empty property name so the bound columns re-query their getters.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Telerik.Windows.Controls;

using Quoter.ProductEditing;


namespace Quoter
{
    namespace ProductEditing
    {
        public class ColumnVisibility : ViewModel
        {
            private RuntimeSettings.Pricing _pricingSettings;
            /// <summary>
            /// Starts true, so columns follow the pricing flags until SetPricesVisible(false) hides
            /// every pricing column at once.
            /// </summary>
            private bool _pricesVisible = true;

            public ColumnVisibility(RuntimeSettings.Pricing pricing)
            {
                _pricingSettings = pricing;
            }

            public bool PricesVisible
            {
                get { return _pricesVisible; }
                // The setter is private so that outside changes go through SetPricesVisible, which
                // also refreshes the bindings.
                private set { _pricesVisible = value; }
            }

            public RuntimeSettings.Pricing PriceSettings
            {
                // The visibility getters read these flags on every call, so a change here reaches
                // the UI only after a refresh.
                get { return _pricingSettings; }
            }

            //
            // Binding getters for XAML
            //
            // Note pricesVisible toggle whether we see 
            // any pricing columns or not
            //
            public bool MonthlyVisible { get { return PricesVisible && _pricingSettings.Monthly; } }
            public bool OnceOffVisible { get { return PricesVisible && _pricingSettings.OnceOff; } }
            public bool RetailVisible { get { return PricesVisible && _pricingSettings.Retail; } }
            public bool MonthlyRetailVisible { get { return PricesVisible && _pricingSettings.MonthlyRetail; } }
            public bool OnceOffRetailVisible { get { return PricesVisible && _pricingSettings.OnceOffRetail; } }
            public bool SourceCostVisible { get { return PricesVisible && _pricingSettings.SourceCost; } }
            public bool MonthlyCostVisible { get { return PricesVisible && _pricingSettings.MonthlyCost; } }
            public bool OnceOffCostVisible { get { return PricesVisible && _pricingSettings.OnceOffCost; } }

            private void RefreshPriceBindings()
            {
                // update UI bindings to column settings
                RaisePropertyChanged("");
            }

            public void SetPricesVisible(bool visible)
            {
                // The flag must be set before the refresh so that the re-queried getters return
                // the new value.
                PricesVisible = visible;
                RefreshPriceBindings();
            }
        }
    }
}
