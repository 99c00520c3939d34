/*
 * Holds one row of a price import: a part number and the new values entered for it, plus the
 * products that match it and their current prices in a chosen price list. Setting the part number
 * looks up matching products and wraps each one in a PriceImportMatch that points back at this
 * row. Any change to a new value, to the price list or to the comparison type runs Recalc. Recalc
 * pushes the list and comparison type into each match, recomputes each match's increase and
 * rebuilds the multi-line display strings. ApplyChange writes this row's values into each match's
 * price entry and recalculates.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Quoter.ImportExport.Prices
{
	/// <summary>
	/// Change notification comes from ViewModelBase. Each setter raises PropertyChanged only when
	/// the value actually differs, so assigning the same value again does not re-run Recalc.
	/// </summary>
	public class PriceImportItem : Telerik.Windows.Controls.ViewModelBase
    {
        /// <summary>
        /// Backing fields for the new values entered for this part number. Each one is compared
        /// against the same-named field of a product's existing price-list entry, and ApplyChange
        /// copies it there.
        /// </summary>
        private double m_Price;
        private double m_OnceOff;
        private double m_Monthly;
        private string m_PartNumber;
        private qtPriceList m_ActivePriceList;
        private bool m_Accepted;
        /// <summary>
        /// Backing fields for display text built by UpdateStrings. Each holds one line per matching
        /// product, in MatchingProducts order, giving that product's current value in the active
        /// price list.
        /// </summary>
        private string m_ProductNames;
        private string m_ProductPrices;
        private string m_ProductOnceOffs;
        private string m_ProductMonthlies;
        private string m_ProductSourceCosts;
        private string m_ProductRetailPrices;
        private string m_ProductMonthlyCosts;
        private string m_ProductOnceOffCosts;
        private string m_ProductMonthlyRetails;
        private string m_ProductOnceOffRetails;
        private double m_SourceCost;
        private double m_RetailPrice;
        private double m_MonthlyCost;
        private double m_OnceOffCost;
        private double m_MonthlyRetail;
        private double m_OnceOffRetail;
        private string m_ProductPriceIncreases;
        private string m_ProductPriceIncreasePercentages;
        private string m_ComparePriceType;

		/// <summary>
		/// Setting any of the new values re-runs Recalc, so every match's increase and the display
		/// strings follow the edit at once. Under the base price comparison, and under any
		/// unrecognised type, this value is compared with the entry's CostPrice, and ApplyChange
		/// writes it there.
		/// </summary>
		public double Price
		{
			get { return m_Price; }
			set
			{
				if (m_Price != value)
				{
					m_Price = value;
					OnPropertyChanged(nameof(Price));
                    Recalc();
				}
			}
		}

		public double OnceOff
		{
			get { return m_OnceOff; }
			set
			{
				if (m_OnceOff != value)
				{
					m_OnceOff = value;
					OnPropertyChanged(nameof(OnceOff));
                    Recalc();
				}
			}
		}

		public double Monthly
		{
			get { return m_Monthly; }
			set
			{
				if (m_Monthly != value)
				{
					m_Monthly = value;
					OnPropertyChanged(nameof(Monthly));
                    Recalc();
                }
			}
		}

		/// <summary>
		/// Changing the part number rebuilds MatchingProducts from scratch and then recalculates,
		/// so the display strings show the products for the new number.
		/// </summary>
		public string PartNumber
		{
			get { return m_PartNumber; }
			set
			{
				if (m_PartNumber != value)
				{
					m_PartNumber = value;
					OnPropertyChanged(nameof(PartNumber));
					FindMatchingProducts();
				}
			}
		}

		/// <summary>
		/// Products whose part number or item code equals PartNumber. Recalc, UpdateStrings and
		/// ApplyChange all iterate this collection.
		/// </summary>
		public ObservableCollection<PriceImportMatch> MatchingProducts
		{
			get { return m_MatchingProducts; }
			set
			{
				if (m_MatchingProducts != value)
				{
					m_MatchingProducts = value;
					OnPropertyChanged(nameof(MatchingProducts));
				}
			}
		}
        /// <summary>
        /// Initialised here so FindMatchingProducts and Recalc can run on a blank row without a
        /// null check.
        /// </summary>
        private ObservableCollection<PriceImportMatch> m_MatchingProducts = new ObservableCollection<PriceImportMatch>();

		/// <summary>
		/// The price list whose entries are compared and overwritten. The view model assigns it
		/// through SetPriceListAndRecalc, and Recalc copies it into each match.
		/// </summary>
		public qtPriceList ActivePriceList
		{
			get { return m_ActivePriceList; }
			set
			{
				if (m_ActivePriceList != value)
				{
					m_ActivePriceList = value;
					OnPropertyChanged(nameof(ActivePriceList));
					Recalc();
				}
			}
		}

        /// <summary>
        /// Set by the user or by the view model's AcceptAll, and the view model applies only
        /// accepted rows. Changing it triggers no recalculation.
        /// </summary>
        public bool Accepted
        {
            get { return m_Accepted; }
            set
            {
                if (m_Accepted != value)
                {
                    m_Accepted = value;
                    OnPropertyChanged(nameof(Accepted));
                }
            }
        }

        /// <summary>
        /// This and the other Product... string properties are written by UpdateStrings. Anything
        /// assigned from outside is replaced by the next Recalc.
        /// </summary>
        public string ProductNames
        {
            get { return m_ProductNames; }
            set
            {
                if (m_ProductNames != value)
                {
                    m_ProductNames = value;
                    OnPropertyChanged(nameof(ProductNames));
                }
            }
        }

        public string ProductPrices
        {
            get { return m_ProductPrices; }
            set
            {
                if (m_ProductPrices != value)
                {
                    m_ProductPrices = value;
                    OnPropertyChanged(nameof(ProductPrices));
                }
            }
        }

        public string ProductOnceOffs
        {
            get { return m_ProductOnceOffs; }
            set
            {
                if (m_ProductOnceOffs != value)
                {
                    m_ProductOnceOffs = value;
                    OnPropertyChanged(nameof(ProductOnceOffs));
                }
            }
        }

        public string ProductMonthlies
        {
            get { return m_ProductMonthlies; }
            set
            {
                if (m_ProductMonthlies != value)
                {
                    m_ProductMonthlies = value;
                    OnPropertyChanged(nameof(ProductMonthlies));
                }
            }
        }

        public string ProductSourceCosts
        {
            get { return m_ProductSourceCosts; }
            set
            {
                if (m_ProductSourceCosts != value)
                {
                    m_ProductSourceCosts = value;
                    OnPropertyChanged(nameof(ProductSourceCosts));
                }
            }
        }

        public string ProductRetailPrices
        {
            get { return m_ProductRetailPrices; }
            set
            {
                if (m_ProductRetailPrices != value)
                {
                    m_ProductRetailPrices = value;
                    OnPropertyChanged(nameof(ProductRetailPrices));
                }
            }
        }

        public string ProductMonthlyCosts
        {
            get { return m_ProductMonthlyCosts; }
            set
            {
                if (m_ProductMonthlyCosts != value)
                {
                    m_ProductMonthlyCosts = value;
                    OnPropertyChanged(nameof(ProductMonthlyCosts));
                }
            }
        }

        public string ProductOnceOffCosts
        {
            get { return m_ProductOnceOffCosts; }
            set
            {
                if (m_ProductOnceOffCosts != value)
                {
                    m_ProductOnceOffCosts = value;
                    OnPropertyChanged(nameof(ProductOnceOffCosts));
                }
            }
        }

        public string ProductMonthlyRetails
        {
            get { return m_ProductMonthlyRetails; }
            set
            {
                if (m_ProductMonthlyRetails != value)
                {
                    m_ProductMonthlyRetails = value;
                    OnPropertyChanged(nameof(ProductMonthlyRetails));
                }
            }
        }

        public string ProductOnceOffRetails
        {
            get { return m_ProductOnceOffRetails; }
            set
            {
                if (m_ProductOnceOffRetails != value)
                {
                    m_ProductOnceOffRetails = value;
                    OnPropertyChanged(nameof(ProductOnceOffRetails));
                }
            }
        }

        /// <summary>
        /// SourceCost, MonthlyCost, OnceOffCost, MonthlyRetail and OnceOffRetail each have a
        /// comparison type of their own in PriceImportMatch, selected by name through
        /// ComparePriceType.
        /// </summary>
        public double SourceCost
        {
            get { return m_SourceCost; }
            set
            {
                if (m_SourceCost != value)
                {
                    m_SourceCost = value;
                    OnPropertyChanged(nameof(SourceCost));
                    Recalc();
                }
            }
        }

        /// <summary>
        /// No comparison type reads RetailPrice, so it never drives the increase columns, but
        /// ApplyChange still writes it into each entry.
        /// </summary>
        public double RetailPrice
        {
            get { return m_RetailPrice; }
            set
            {
                if (m_RetailPrice != value)
                {
                    m_RetailPrice = value;
                    OnPropertyChanged(nameof(RetailPrice));
                    Recalc();
                }
            }
        }

        public double MonthlyCost
        {
            get { return m_MonthlyCost; }
            set
            {
                if (m_MonthlyCost != value)
                {
                    m_MonthlyCost = value;
                    OnPropertyChanged(nameof(MonthlyCost));
                    Recalc();
                }
            }
        }

        public double OnceOffCost
        {
            get { return m_OnceOffCost; }
            set
            {
                if (m_OnceOffCost != value)
                {
                    m_OnceOffCost = value;
                    OnPropertyChanged(nameof(OnceOffCost));
                    Recalc();
                }
            }
        }

        public double MonthlyRetail            
        {
            get { return m_MonthlyRetail; }
            set
            {
                if (m_MonthlyRetail != value)
                {
                    m_MonthlyRetail = value;
                    OnPropertyChanged(nameof(MonthlyRetail));
                    Recalc();
                }
            }
        }

        public double OnceOffRetail
        {
            get { return m_OnceOffRetail; }
            set
            {
                if (m_OnceOffRetail != value)
                {
                    m_OnceOffRetail = value;
                    OnPropertyChanged(nameof(OnceOffRetail));
                    Recalc();
                }
            }
        }

        /// <summary>
        /// Each line is the match's Increase for the current comparison type. The percentage
        /// version appends a percent sign, for example 25.00%.
        /// </summary>
        public string ProductPriceIncreases
        {
            get { return m_ProductPriceIncreases; }
            set
            {
                if (m_ProductPriceIncreases != value)
                {
                    m_ProductPriceIncreases = value;
                    OnPropertyChanged(nameof(ProductPriceIncreases));
                }
            }
        }

        public string ProductPriceIncreasePercentages
        {
            get { return m_ProductPriceIncreasePercentages; }
            set
            {
                if (m_ProductPriceIncreasePercentages != value)
                {
                    m_ProductPriceIncreasePercentages = value;
                    OnPropertyChanged(nameof(ProductPriceIncreasePercentages));
                }
            }
        }

        /// <summary>
        /// Chooses which pair of values the matches compare, by a name such as Monthly or Source
        /// Cost. A null or unknown name falls back to the base price comparison in
        /// PriceImportMatch.
        /// </summary>
        public string ComparePriceType
        {
            get { return m_ComparePriceType; }
            set
            {
                if (m_ComparePriceType != value)
                {
                    m_ComparePriceType = value;
                    OnPropertyChanged(nameof(ComparePriceType));
                    Recalc();
                }
            }
        }

        /// <summary>
        /// Each assignment recalculates only when its value changes. The final Recalc makes sure
        /// the matches are refreshed even when both the list and the comparison type were already
        /// set to these values.
        /// </summary>
        internal void SetPriceListAndRecalc(qtPriceList priceList, string comparePriceType)
        {
            ActivePriceList = priceList;
            ComparePriceType = comparePriceType;
			Recalc();
        }

		// Update comparison and recalculate
		internal void SetComparePriceTypeAndRecalc(string comparePriceType)
		{
			// The explicit Recalc covers the case where the type is unchanged. When the type does
			// change, the setter has already recalculated once.
			this.ComparePriceType = comparePriceType;
            Recalc();
        }

		#region Private Stuff ###########

		#region Finding products that match this part number

		/// <summary>
		/// Clearing first drops the matches for the previous part number. A product matches when
		/// its PartNumber or its ItemCode equals this row's part number, ignoring case. A null part
		/// number matches nothing, because Equals with a null argument returns false.
		/// </summary>
		private void FindMatchingProducts()
		{
            MatchingProducts.Clear();

            var matches = Global.LocateProductsInList(f => (f.PartNumber != null && f.PartNumber.Equals(PartNumber, StringComparison.OrdinalIgnoreCase)) || 
                (f.ItemCode != null && f.ItemCode.Equals(PartNumber, StringComparison.OrdinalIgnoreCase)));
            foreach (var p in matches)
            {
                // Each match points back at this row through NewPrice, which is where it reads the
                // new values it compares.
                var match = new PriceImportMatch
                {
                    Product = p,
                    NewPrice = this
                };
                MatchingProducts.Add(match);
            }

            // The new matches have no price list yet. Recalc hands them the active list and
            // comparison type, so their prices and the display strings get filled in.
            Recalc();
        }

		#endregion

		/// <summary>
		/// Recalculate each item
		/// </summary>
		private void Recalc()
		{
            // The list is assigned first because, when it differs from the match's current list,
            // the match's setter looks up the product's entry in it. UpdateValues then compares
            // against that entry. The match's comparison type setter does not recompute, which is
            // why UpdateValues is called explicitly afterwards.
            foreach (var m in MatchingProducts)
            {
                m.ActivePriceList = ActivePriceList;
                m.ComparePriceType = ComparePriceType;
                m.UpdateValues();
            }

            // The strings are rebuilt only after every match is updated, so they show the fresh
            // increases.
            UpdateStrings();
		}

        /// <summary>
        /// Builds twelve parallel strings with one line per match, so a single grid row can show
        /// several products. Line breaks are inserted between entries whenever the names builder
        /// already holds text. A match with no entry in the active list formats its null prices as
        /// empty text, while its increase columns show 0.00. Example: match A with cost 80 and
        /// match B with no entry give ProductNames "A", newline, "B" and ProductPrices "80.00",
        /// newline, empty.
        /// </summary>
        private void UpdateStrings()
        {
            StringBuilder names = new StringBuilder();
            StringBuilder prices = new StringBuilder();
            StringBuilder onceOffs = new StringBuilder();
            StringBuilder monthlies = new StringBuilder();
            StringBuilder increases = new StringBuilder();
            StringBuilder increasesPercentages = new StringBuilder();
            StringBuilder sourceCosts = new StringBuilder();
            StringBuilder retailPrices = new StringBuilder();
            StringBuilder monthlyCosts = new StringBuilder();
            StringBuilder onceOffCosts = new StringBuilder();
            StringBuilder monthlyRetails = new StringBuilder();
            StringBuilder onceOffRetails = new StringBuilder();

            foreach (var m in MatchingProducts)
            {
                if (names.Length > 0)
                {
                    names.AppendLine();
                    prices.AppendLine();
                    increases.AppendLine();
                    increasesPercentages.AppendLine();
                    onceOffs.AppendLine();
                    monthlies.AppendLine();
                    sourceCosts.AppendLine();
                    retailPrices.AppendLine();
                    monthlyCosts.AppendLine();
                    onceOffCosts.AppendLine();
                    monthlyRetails.AppendLine();
                    onceOffRetails.AppendLine();
                }
                names.Append(m.Product.ProductName);
                prices.AppendFormat("{0:F2}", m.PriceListPrice?.CostPrice);
                increases.AppendFormat("{0:F2}", m.Increase);
                increasesPercentages.AppendFormat("{0:F2}%", m.PercentageIncrease);
                onceOffs.AppendFormat("{0:F2}", m.PriceListPrice?.OnceOff);
                monthlies.AppendFormat("{0:F2}", m.PriceListPrice?.Monthly);
                sourceCosts.AppendFormat("{0:F2}", m.PriceListPrice?.SourceCost);
                retailPrices.AppendFormat("{0:F2}", m.PriceListPrice?.RetailPrice);
                monthlyCosts.AppendFormat("{0:F2}", m.PriceListPrice?.MonthlyCost);
                onceOffCosts.AppendFormat("{0:F2}", m.PriceListPrice?.OnceOffCost);
                monthlyRetails.AppendFormat("{0:F2}", m.PriceListPrice?.MonthlyRetail);
                onceOffRetails.AppendFormat("{0:F2}", m.PriceListPrice?.OnceOffRetail);
            }
            // Assigning through the properties raises change notifications only for strings that
            // actually differ.
            this.ProductNames = names.ToString();
            this.ProductPrices = prices.ToString();
            this.ProductPriceIncreases = increases.ToString();
            this.ProductPriceIncreasePercentages = increasesPercentages.ToString();
            this.ProductOnceOffs = onceOffs.ToString();
            this.ProductMonthlies = monthlies.ToString();
            this.ProductSourceCosts = sourceCosts.ToString();
            this.ProductRetailPrices = retailPrices.ToString();
            this.ProductMonthlyCosts = monthlyCosts.ToString();
            this.ProductOnceOffCosts = onceOffCosts.ToString();
            this.ProductMonthlyRetails = monthlyRetails.ToString();
            this.ProductOnceOffRetails = onceOffRetails.ToString();
        }

        /// <summary>
        /// Copies all nine new values into each match's price entry, whatever the comparison type.
        /// Matches with no entry in their active list are skipped. The values land in the entry
        /// each match found in its ActivePriceList, which the view model keeps in step with its
        /// selected list.
        /// </summary>
        internal void ApplyChange()
        {
            foreach (var m in MatchingProducts)
            {
                if (m.PriceListPrice != null)
                {
                    m.PriceListPrice.CostPrice = Price;
                    m.PriceListPrice.Monthly = Monthly;
                    m.PriceListPrice.OnceOff = OnceOff;
                    m.PriceListPrice.SourceCost = SourceCost;
                    m.PriceListPrice.RetailPrice = RetailPrice;
                    m.PriceListPrice.MonthlyCost = MonthlyCost;
                    m.PriceListPrice.OnceOffCost = OnceOffCost;
                    m.PriceListPrice.MonthlyRetail = MonthlyRetail;
                    m.PriceListPrice.OnceOffRetail = OnceOffRetail;
                }
            }
            // After the write, the compared old and new values are equal. Recalc therefore brings
            // every applied match's increase and percentage to 0.00 and refreshes the displayed
            // prices.
            Recalc();
        }
        #endregion Private Stuff
    }
}
