/*
 * Picks the row template for a product grid from the item's runtime type: check, radio, label, or
 * main product for both qtProduct and qtProductCustom. The four templates are plain settable
 * properties, and the tests run in order, so the first type that matches wins.
 */
using System.Windows;
using Quoter.Extensions;
using System.Windows.Controls;

namespace Quoter
{
    class ProductGridTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RadioTemplate { get; set; }
        public DataTemplate CheckTemplate { get; set; }
        public DataTemplate LabelTemplate { get; set; }
        public DataTemplate MainProductTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if(item is qtProductCheck)
            {
                return CheckTemplate;
            }
            else if(item is qtProductRadio)
            {
                return RadioTemplate;
            }
            else if(item is qtProductLabel)
            {
                return LabelTemplate;
            }
            else if (item is qtProduct || item is qtProductCustom)
            {
                return MainProductTemplate;
            }
            else 
            {
                // Any other item falls back to the base selector, so no template from this class
                // is used.
                return base.SelectTemplate(item, container);
            }
        }
    }

}
