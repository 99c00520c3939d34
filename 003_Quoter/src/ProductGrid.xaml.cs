/*
 * Hosts a product grid whose rows are read from the control's DataContext when the grid loads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for ProductGrid.xaml
    /// </summary>
    public partial class ProductGrid : UserControl
    {
        public ProductGrid()
        {
            InitializeComponent();
        }

        private void gridProductEditing_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataContext that is not a sequence of qtProduct makes the cast give null, leaving
            // the grid empty.
            gridProductEditing.ItemsSource = DataContext as IEnumerable<qtProduct>;
        }
    }
}
