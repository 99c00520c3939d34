/*
 * Edits the custom properties of the product held in the control's DataContext. The add and remove
 * buttons change the product's list through AddCustomProperty and RemoveCustomProperty. The copy
 * and paste menu items pass the list through the internal clipboard under the key
 * custom_properties_list, and paste appends new properties built from the stored ones after those
 * the product already has.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using Telerik.Windows.Controls.GridView;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for productcustompropertiesframe.xaml
    /// </summary>
    public partial class ProductCustomPropertiesFrame : UserControl
    {
        public ProductCustomPropertiesFrame()
        {
            InitializeComponent();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            qtProduct o = this.DataContext as qtProduct;
            if (o != null)
            {
                qtCustomProductProperty p = new qtCustomProductProperty();
                o.AddCustomProperty(p);
            }
        }

        private void RemoveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The property to remove is the item bound to the clicked button; nothing happens
            // unless both it and the product are found.
            qtCustomProductProperty o = HelperFunctions.ObjectFromSource<qtCustomProductProperty, Button>(sender);
            if (o != null)
            {
                qtProduct product = this.DataContext as qtProduct;
                if (product != null)
                {
                    product.RemoveCustomProperty(o);
                }
            }
        }

        private void menuCopy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                qtProduct product = this.DataContext as qtProduct;
                if (product != null)
                {
                    // The clipboard gets a new collection holding the same property objects, so
                    // later adds or removes on the product's list leave the copied set unchanged.
                    Collection<qtCustomProductProperty> properties = new Collection<qtCustomProductProperty>();
                    foreach (qtCustomProductProperty cpp in product.CustomProperties)
                    {
                        properties.Add(cpp);
                    }

                    Global.InternalClipboard.SetValue("custom_properties_list", properties);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred copying to the clipboard.");
            }
        }

        private void menuPaste_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                qtProduct product = this.DataContext as qtProduct;
                if (product != null)
                {
                    // The as cast gives null for a missing entry or one of another type, and paste
                    // then does nothing.
                    Collection<qtCustomProductProperty> copiedProperties = Global.InternalClipboard.GetValue("custom_properties_list") as Collection<qtCustomProductProperty>;
                    if (copiedProperties != null)
                    {
                        foreach (qtCustomProductProperty o in copiedProperties)
                        { 
                            // Each pasted property is a new instance built from the stored one, so
                            // pasting twice adds two separate sets.
                            product.AddCustomProperty(new qtCustomProductProperty(o));
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred pasting from the clipboard.");
            }
        }
    }
}
