using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Quoter.Extensions;

namespace Quoter
{
    /// <summary>
    /// Collection of all of the currencies that we have defined to allow
    /// users to create quotes in many flavours of currency.
    /// </summary>
    public class qtCurrencyCollection : ObservableCollection<qtCurrency>,
        System.Collections.Generic.IEqualityComparer<qtCurrency>
    {
        /// <summary>
        /// Dispatcher object - required as currencies are loaded from the background thread upon startup.
        /// Ugly, but required due to the highly ObservableCollection...
        /// </summary>
        private Dispatcher m_dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Design mode is skipped so the designer never adds the default base currency to a
        /// design-time collection.
        /// </summary>
        public qtCurrencyCollection()
        {
            if(!this.InDesignMode()) EnsureBaseCurrency();
        }

        /// <summary>
        /// Pull back the base currency.
        /// </summary>
        /// <returns>Returns the currency marked as the base currency, or null if no base currency has been set.</returns>
        public qtCurrency GetBaseCurrency()
        {
            // Only the first currency with IsBase set counts; if several are flagged, the rest are
            // ignored here.
            return this.FirstOrDefault(c => c.IsBase);
        }

        /// <summary>
        /// Called at construct time and when an existing configuration is detected as being loaded to 
        /// ensure we ALWAYS have a base currency.
        /// </summary>
        public void EnsureBaseCurrency()
        {
            //first of all, do we have a base rate already?
            if (this.GetBaseCurrency() == null)
            {
                //nope - look for a currency wiht a 1.0000 rate...
                foreach(qtCurrency c in this)
                {
                    // Exact double comparison: only a rate of exactly 1.0 is promoted, and only
                    // the first such currency in list order.
                    if(c.Rate == 1.0)
                    {
                        c.IsBase = true;
                        break;
                    }
                }
            }
            //do we STILL not have a base currency? If not add one - we REALLY need a base currency...
            if (this.GetBaseCurrency() == null)
            {
                // Goes through the overriding Add, so it is skipped if a currency with this Code
                // is already present, and the base check after it can still find none.
                Add(new qtCurrency() { Code = "ZAR", Rate = 1.0, Symbol = "R", IsBase = true });
            }
        }

        /// <summary>
        /// Add the given qtCurrency object to the collection, but only if it's not already contained within the collection.
        /// </summary>
        /// <param name="c">qtCurrency object to add.</param>
        public new void Add(qtCurrency c)
        {
            // Duplicates are judged by Code via this class's own Equals; a second currency with
            // the same Code is silently dropped.
            if (!this.Contains(c, this))
            {
                //is this on the correct thread?
                m_dispatcher.Invoke(() => {
                    //then add the item.
                    base.Add(c);
                });
            }
        }

        /// <summary>
        /// Compare qtCurrencty objects by Code property
        /// </summary>
        /// <param name="x">qtCurrency object 1.</param>
        /// <param name="y">qtCurrency object 2.</param>
        /// <returns>True if both objects are equivalent</returns>
        public bool Equals(qtCurrency x, qtCurrency y)
        {
            // Reference check first, so two nulls or the same instance always match.
            if (x == y) return true;
            // A null x with a different y would throw here; a null Code never matches unless both
            // references are the same.
            if (x.Code != null && x.Code.Equals(y.Code)) return true;
            //default
            return false;
        }

        /// <summary>
        /// Return a HashCode for the passed in qtCurrency object via the qtCurrency.Symbol string's GetHashCode() method
        /// </summary>
        /// <param name="obj">qtCurrency to get hash code from.</param>
        /// <returns>Int object</returns>
        public int GetHashCode(qtCurrency obj)
        {
            // Hashes Symbol, not Code, so two currencies with equal Codes but different Symbols
            // can hash differently and hash-based lookups may miss them; a null Symbol throws.
            return obj.Symbol.GetHashCode();
        }
    }
}
