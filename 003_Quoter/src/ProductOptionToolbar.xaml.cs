/*
 * Lets the user choose an image file for the product in the DataContext and stores the loaded
 * bitmap in its ProductImage value.
 */
using Microsoft.Win32;
using Quoter.Extensions;
using System.Windows.Controls;

namespace Quoter;

/// <summary>
/// Interaction logic for ProductOptionToolbar.xaml
/// </summary>
public partial class ProductOptionToolbar : UserControl
{
    public ProductOptionToolbar()
    {
        InitializeComponent();
    }

    private void productImage_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var context = this.DataContext as qtProduct;
        // Without a qtProduct context the click does nothing.
        if (context != null)
        {
            productImage.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
            var ofd = new OpenFileDialog();
            // ShowDialog returns null or false on cancel, and GetValueOrDefault treats both as no
            // selection.
            if (ofd.ShowDialog().GetValueOrDefault())
            {
                context.ProductImage.Value = MyExtensions.TrySafeCreateBitmapImage(new System.Uri(ofd.FileName));
            }
        }
    }
}
