/*
 * Dialog for entering a new product, with its fields bound to a fresh product object. Save passes
 * that object to the products database and closes, Cancel closes without storing it, and clicking
 * the image lets the user pick a file to load as the product picture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Quoter.Extensions;
using Telerik.Windows.Controls;

namespace Quoter
{
    public partial class EditProductWindow : RadWindow
    {
        qtProduct product = new qtProduct();
        public EditProductWindow()
        {
            InitializeComponent();
            
            // All bindings in the window edit this one instance directly, so Save stores whatever
            // the fields hold at that moment.
            DataContext = product;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // ask documents provider to add the product to the database
            Global.ProductsDatabase.AddProductToDatabase(product);

            // and close the window
            Close();
        }
 
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void productImage_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves to the next element before the file dialog opens.
            productImage.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as a chosen
            // file.
            if (openFileDialog.ShowDialog() == true)
            {
                // The current image is cleared before the new bitmap from the chosen path is
                // assigned.
                product.ProductImage.Value = null;
                product.ProductImage.Value = new Uri(openFileDialog.FileName).TrySafeCreateBitmapImage();
            }

        }

        
        private void btnAddExtra_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnDeleteExtra_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
