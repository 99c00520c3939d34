/*
 * Lets the user edit one product's line discount in a dialog, with Cancel undoing the edit. When a
 * qtProduct becomes the DataContext, its discount type, percent and value are recorded. Cancel
 * writes those values back. Finished keeps the edits and, if either apply checkbox is ticked,
 * copies the type and percent down the whole child tree.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView
{
    /// <summary>
    /// Interaction logic for LineDiscountWindow.xaml
    /// </summary>
    public partial class LineDiscountWindow : Window
    {
        /// <summary>
        /// The product being edited. It is set only when a qtProduct becomes the DataContext, and
        /// both buttons act on it.
        /// </summary>
        qtProduct productContext;

        public LineDiscountWindow()
        {
            InitializeComponent();

        
        }

        /// <summary>
        /// Walks the tree depth-first, copying the parent's DiscountType and LineDiscountPercent to
        /// every descendant. LineDiscountValue is not copied.
        /// </summary>
        private void ApplyToChildren(qtProduct product)
        {
            foreach (qtProduct p in product.Children)
            {    
                p.DiscountType = product.DiscountType;
                p.LineDiscountPercent = product.LineDiscountPercent;
                ApplyToChildren(p);
            }
        }

        private void FinishedEdit_Click(object sender, RoutedEventArgs e)
        {
            
            // Ticking either checkbox runs the same recursive copy. An unset (null) checkbox
            // counts as unticked.
            if (checkApplyToChildren.IsChecked.GetValueOrDefault() || checkApplyNoneToChildren.IsChecked.GetValueOrDefault())
            {
                ApplyToChildren(productContext);
            }
            Close();
        }

        private void CancelEdit_Click(object sender, RoutedEventArgs e)
        {
            productContext.DiscountType = origDiscType;
            productContext.LineDiscountPercent = origPercent;
            productContext.LineDiscountValue = origAmount;
            Close();
        }

        double origAmount;
        double origPercent;
        LineDiscountType origDiscType;

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is qtProduct && e.NewValue != null)
            {
                productContext = e.NewValue as qtProduct;
                // The snapshot is taken before the type may be switched below, so Cancel restores
                // the type the product had on entry, even None.
                origAmount = productContext.LineDiscountValue;
                origPercent = productContext.LineDiscountPercent;
                origDiscType = productContext.DiscountType;

                // A product with no discount is opened in Percent mode with an empty, focused box,
                // ready for a number to be typed.
                if (productContext.DiscountType == LineDiscountType.None)
                {
                    productContext.DiscountType = LineDiscountType.Percent;

                    textboxDiscount.Text = "";
                    textboxDiscount.Focus();
                    
                }
            }
        }
    }
}
