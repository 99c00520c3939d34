/*
 * Applies a markup to a product and, recursively, to each of its children, setting every product's
 * sales prices from its base prices.
 */
using SytaBex.Models;

namespace Quoter
{
    public class SalesCalculator
    {
        internal enum MarkupStyleEnum
        {
            Percent,
            Value
        }

        internal double Markup;
        internal MarkupStyleEnum MarkupStyle;

        public SalesCalculator()
        {
        }

        /// <summary>
        /// Percent example: Markup 10, BasePrice 50 and BasePriceWithChildren 80 give markups of 5
        /// and 8, so SalesPrice is 55 and SalesPriceWithChildren is 88.
        /// </summary>
        private double CalcSalesPrice(qtProduct product)
        {
            double markupDlrs = 0, markupDlrs_OnProd = 0;

            switch (MarkupStyle)
            {
                case MarkupStyleEnum.Percent:
                    markupDlrs = product.BasePriceWithChildren * Markup / 100;
                    markupDlrs_OnProd = product.BasePrice * Markup / 100;
                    break;
                case MarkupStyleEnum.Value:
                    // A fixed value is added to both totals and again to every child.
                    markupDlrs = Markup;
                    markupDlrs_OnProd = Markup;
                    break;
            }

            product.SalesPriceWithChildren = product.BasePriceWithChildren + markupDlrs;
            product.SalesPrice = product.BasePrice + markupDlrs_OnProd;

            foreach (qtProduct p in product.Children)
            {
                CalcSalesPrice(p);
            }

            // Returns only this product's own markup; the children's results are discarded.
            return markupDlrs_OnProd;
        }
    }
}
