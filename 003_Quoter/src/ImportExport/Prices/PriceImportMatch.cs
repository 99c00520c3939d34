/*
 * Pairs one existing product with the import row whose part number matched it. It measures how far
 * the row's new value differs from the product's current entry in the active price list.
 * PriceImportItem sets ActivePriceList and ComparePriceType on each match and then calls
 * UpdateValues. Setting the list looks up the product's entry, and the comparison reads one named
 * field from the row and the same field from that entry.
 */
namespace Quoter.ImportExport.Prices
{
    public class PriceImportMatch : Telerik.Windows.Controls.ViewModelBase
    {
        public PriceImportItem NewPrice
        {
            get { return m_NewPrice; }
            set
            {
                if (m_NewPrice != value)
                {
                    m_NewPrice = value;
                    OnPropertyChanged(nameof(NewPrice));
                }
            }
        }
        private PriceImportItem m_NewPrice;

        /// <summary>
        /// Must be set before ActivePriceList, since the price lookup needs both. PriceImportItem
        /// sets it in the object initializer.
        /// </summary>
        public qtProduct Product { get; set; }

        public qtPriceList ActivePriceList
        {
            get { return m_ActivePriceList; }
            set
            {
                if (m_ActivePriceList != value)
                {
                    m_ActivePriceList = value;
                    OnPropertyChanged(nameof(ActivePriceList));
                    FindPriceListPrice();
                }
            }
        }
        private qtPriceList m_ActivePriceList;

        /// <summary>
        /// The product's entry in the active list, or null when none has been found. Setting it
        /// recomputes the increase straight away.
        /// </summary>
        public qtPriceListPrice PriceListPrice
        {
            get { return m_PriceListPrice; }
            set
            {
                if (m_PriceListPrice != value)
                {
                    m_PriceListPrice = value;
                    OnPropertyChanged(nameof(PriceListPrice));
                    UpdateValues();
                }
            }
        }
        private qtPriceListPrice m_PriceListPrice;

        /// <summary>
        /// The new value minus the old one for the current comparison type, so a positive number
        /// means a rise.
        /// </summary>
        public double Increase
        {
            get { return m_Increase; }
            set
            {
                if (m_Increase != value)
                {
                    m_Increase = value;
                    OnPropertyChanged(nameof(Increase));
                }
            }
        }
        private double m_Increase;

        public double PercentageIncrease
        {
            get { return m_PercentageIncrease; }
            set
            {
                if (m_PercentageIncrease != value)
                {
                    m_PercentageIncrease = value;
                    OnPropertyChanged(nameof(PercentageIncrease));
                }
            }
        }
        private double m_PercentageIncrease;

        /// <summary>
        /// Changing this does not recompute by itself; the caller runs UpdateValues after setting
        /// it.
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
                }
            }
        }
        private string m_ComparePriceType;

        #region Private Stuff ###########
        /// <summary>
        /// Leaves PriceListPrice untouched when either the list or the product is null.
        /// </summary>
        private void FindPriceListPrice()
        {
            if (ActivePriceList != null && Product != null)
                PriceListPrice = ActivePriceList.PriceForProduct(Product, true);
        }

        /// <summary>
        /// A missing entry is looked up again here. When that lookup finds one, the PriceListPrice
        /// setter runs this method once more, and then the outer call repeats the same calculation.
        /// </summary>
        internal void UpdateValues()
        {
            if (PriceListPrice == null)
                FindPriceListPrice();
            if (PriceListPrice != null)
            {
                double newPrice = GetNewPriceByType(ComparePriceType);
                double oldPrice = GetOldPriceByType(ComparePriceType);

                // Example: an old cost price of 80 and a new price of 100 give an increase of 20
                // and a percentage of 20 / 80 * 100 = 25. A zero old price would mean dividing by
                // zero, so the percentage is reported as 0 instead.
                Increase = newPrice - oldPrice;
                if (oldPrice != 0)
                    PercentageIncrease = (Increase / oldPrice) * 100.0;
                else
                    PercentageIncrease = 0.0;
            }
            else
            {
                Increase = PercentageIncrease = 0.0;
            }
        }

        /// <summary>
        /// Maps the comparison type name to a field on the import row. GetOldPriceByType must use
        /// the same set of names so both sides read matching fields. Base Price, null and any
        /// unlisted name use the row's Price, and a missing row counts as 0.
        /// </summary>
        private double GetNewPriceByType(string priceType)
        {
            if (NewPrice == null)
                return 0.0;

            switch (priceType)
            {
                case "Monthly":
                    return NewPrice.Monthly;
                case "Monthly Cost":
                    return NewPrice.MonthlyCost;
                case "Monthly Retail":
                    return NewPrice.MonthlyRetail;
                case "Once Off":
                    return NewPrice.OnceOff;
                case "Once Off Cost":
                    return NewPrice.OnceOffCost;
                case "Once Off Retail":
                    return NewPrice.OnceOffRetail;
                case "Source Cost":
                    return NewPrice.SourceCost;
                case "Base Price":
                default:
                    return NewPrice.Price;
            }
        }

        /// <summary>
        /// Base Price and the default compare against CostPrice, which is the field ApplyChange
        /// writes Price into.
        /// </summary>
        private double GetOldPriceByType(string priceType)
        {
            if (PriceListPrice == null)
                return 0.0;

            switch (priceType)
            {
                case "Monthly":
                    return PriceListPrice.Monthly;
                case "Monthly Cost":
                    return PriceListPrice.MonthlyCost;
                case "Monthly Retail":
                    return PriceListPrice.MonthlyRetail;
                case "Once Off":
                    return PriceListPrice.OnceOff;
                case "Once Off Cost":
                    return PriceListPrice.OnceOffCost;
                case "Once Off Retail":
                    return PriceListPrice.OnceOffRetail;
                case "Source Cost":
                    return PriceListPrice.SourceCost;
                case "Base Price" :
                default:
                    return PriceListPrice.CostPrice;
            }
        }
        #endregion
    }
}
