/*
 * Picks a WPF data template from the bound item's runtime type. PaymentOptionViewModel items get
 * FactorCellTemplate, and FactorLevelsRow items get FactorRowCellTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.PackageEditor.PaymentOptions
{
    public class PayOptionTemplateSelector : DataTemplateSelector
    {

        public DataTemplate FactorCellTemplate
        {
            get;
            set;
        }

        public DataTemplate FactorRowCellTemplate
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PaymentOptionViewModel)
            {
                return this.FactorCellTemplate;
            }
            else if (item is FactorLevelsRow)
            {
                return this.FactorRowCellTemplate;
            }

            // Any other item falls back to the base selector, which returns null.
            return base.SelectTemplate(item, container);
        }
    }
}
