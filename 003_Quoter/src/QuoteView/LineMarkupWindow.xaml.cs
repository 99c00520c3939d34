/*
 * Lets the user edit one product's markup in a dialog whose DataContext is the qtProduct, with
 * Cancel reverting the edit. The markup type, percent and value are recorded when the product is
 * assigned. Cancel writes them back. Finished keeps the edits and, when either apply checkbox is
 * ticked, pushes all three fields to every descendant.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView
{
    /// <summary>
    /// Interaction logic for LineMarkupWindow.xaml
    /// </summary>
    public partial class LineMarkupWindow : Window
    {
        qtProduct productContext;

        public LineMarkupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies percent, value and type recursively, so each grandchild gets the same markup as
        /// the edited product.
        /// </summary>
        private void ApplyToChildren(qtProduct product)
        {
            foreach (qtProduct p in product.Children)
            {    
               p.MarkupPercent = product.MarkupPercent;
               p.MarkupValue = product.MarkupValue;
               p.MarkupType = product.MarkupType;
               ApplyToChildren(p);
            }
        }

        private void FinishedEdit_Click(object sender, RoutedEventArgs e)
        {
            
            // Either ticked checkbox runs the same propagation. A null IsChecked counts as
            // unticked.
            if (checkApplyToChildren.IsChecked.GetValueOrDefault() || checkApplyNoneToChildren.IsChecked.GetValueOrDefault())
            {
                ApplyToChildren(productContext);
            }
            Close();
        }

        private void CancelEdit_Click(object sender, RoutedEventArgs e)
        {
            productContext.MarkupType = origMarkupType;
            productContext.MarkupPercent = origPercent;
            productContext.MarkupValue = origAmount;
            Close();
        }

        /// <summary>
        /// These are nullable because MarkupValue and MarkupPercent are, so an empty markup is
        /// restored as null and not as zero.
        /// </summary>
        double? origAmount;
        double? origPercent;
        LineDiscountType origMarkupType;

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is qtProduct && e.NewValue != null)
            {
                productContext = e.NewValue as qtProduct;
                origAmount = productContext.MarkupValue;
                origPercent = productContext.MarkupPercent;
                origMarkupType = productContext.MarkupType;

                // A None markup is switched to Percent with a cleared, focused box. The snapshot
                // above still holds None for Cancel.
                if (productContext.MarkupType == LineDiscountType.None)
                {
                    productContext.MarkupType = LineDiscountType.Percent;

                    textboxMarkup.Text = "";
                    textboxMarkup.Focus();
                    
                }

            }
        }
    }
}
