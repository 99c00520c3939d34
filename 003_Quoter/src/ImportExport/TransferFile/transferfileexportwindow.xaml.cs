/*
 * Lets the user pick products from Global.ProductList and write them as indented JSON to a .qtf
 * transfer file. The constructor builds one TransferProduct row per product, all ticked, and the
 * window is its own DataContext so the grid binds to Rows. Export_Click asks for a path and builds
 * a new qtProduct from each ticked product. Based on the checkboxes, it resolves lazy images,
 * zeroes record IDs, sets the price list, and strips images, custom properties or stock settings.
 * It then serializes the list. On success it sets DialogResult to true, and on error it reports
 * the message and stays open.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quoter.ImportExport.TransferFile
{
    /// <summary>
    /// Interaction logic for TransferFileExportWindow.xaml
    /// </summary>
    public partial class TransferFileExportWindow : Window
    {
        public ObservableCollection<TransferProduct> Rows { get; set; } = new ObservableCollection<TransferProduct>();
        public TransferFileExportWindow()
        {
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this window's Rows.
            DataContext = this;
            InitializeComponent();

            // Every product starts ticked for export. Rows is bound by the grid, so it is filled
            // here on the UI thread.
            foreach (var item in Global.ProductList)
                Rows.Add(new TransferProduct { ExportThis = true, ProductId = item.idProduct, PartNumber = item.PartNumber, ProductName = item.ProductName, Category = item.Category });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private async void Export_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor is reset on cancel or error; on success the window closes instead.
            this.Cursor = Cursors.Wait;

            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Title = "Save Transfer File As";
            saveDlg.AddExtension = true;
            saveDlg.DefaultExt = ".QTF";
            saveDlg.Filter = "SytaBex Transfer File|*.qtf";

            if (saveDlg.ShowDialog() == true)
            {
                try
                {
                    // FileMode.Create overwrites any existing file, and FileShare.Read lets other
                    // readers open it while it is written.
                    using (var fs = new FileStream(saveDlg.FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    using (StreamWriter file = new StreamWriter(fs))
                    {
                        // A product is exported only if some row with the same ProductId is
                        // ticked, and the order follows Global.ProductList.
                        IEnumerable<qtProduct> productsToExport = Global.ProductList.Where(p => Rows.Any(r => r.ProductId == p.idProduct && r.ExportThis));
                        // Each selected product becomes a new qtProduct, and the loop below
                        // changes these objects before they are serialized.
                        List<qtProduct> productList = productsToExport.Select(p => new qtProduct(p)).ToList();

                        JsonSerializer serializer = new JsonSerializer();
                        serializer.Formatting = Formatting.Indented;

                        // resolve all of the lazy properties
                        foreach (qtProduct product in productList)
                        {
                            // IsChecked is a nullable bool, so images are resolved only when the
                            // box is definitely ticked.
                            if(checkImages.IsChecked == true)
                            {
                                // The image is fetched when it is unresolved or resolved to null,
                                // so the serializer writes actual data instead of an unloaded
                                // value.
                                if (!product.ProductImage.Resolved || product.ProductImage.ValueIsNull()) product.ProductImage.SetValue(await product.ProductImage.ResolveValueAsync());
                                if(product.AttachedImages != null && product.AttachedImages.Any())
                                {
                                    foreach(qtProductImage img in product.AttachedImages)
                                    {
                                        if(!img.Image.Resolved || img.Image.ValueIsNull()) img.Image.SetValue(await img.Image.ResolveValueAsync());
                                    }
                                }
                            }

                            // clear all of the ids - because the product into this package will not know about itself (that it existed in the other package - it is effectively a new record in this system)
                            foreach (Quoter.Integration.ServerSync.SyncedRecord child in product.EnumerateRecords().Where(r => typeof(qtProduct).IsAssignableFrom(r.GetType())))
                                child.ID = 0;

                            // Only an explicit false drops prices; an indeterminate (null)
                            // checkbox goes to the else branch and exports the latest or current
                            // price list.
                            if (checkPrices.IsChecked == false)
                            {
                                // An empty price list is set so the product carries no prices from
                                // this package.
                                product.CurrentPriceListChanged(new qtPriceList());
                            }
                            else
                            {
                                product.CurrentPriceListChanged(Global.Package.PriceLists.LatestOrCurrent());
                            }

                            // As with prices, a null checkbox state keeps the images.
                            if (checkImages.IsChecked == false)
                            {
                                product.ProductImage = null;
                                product.AttachedImages.Clear();

                            }

                            if (checkProperties.IsChecked == false)
                            {
                                product.CustomProperties.Clear();
                            }

                            if (checkStock.IsChecked == false)
                            {
                                // A fresh ProductStockNotificationModel replaces the product's
                                // stock notification settings.
                                product.StockNotification = new ProductStockNotificationModel();
                            }
                        }

                        // The whole list is written as one JSON array after every product has been
                        // changed.
                        serializer.Serialize(file, productList);
                    }

                    DialogResult = true;
                    Close();
                }
                catch(Exception ex)
                {
                    // The window stays open after an error so the user can try another path or
                    // different options.
                    this.Cursor = Cursors.Arrow;
                    MessageBox.Show("An error occurred exporting to the transfer file: " + ex.Message);
                }
            }
            else
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged, so every row checkbox in the grid updates.
        /// </summary>
        private void OnAcceptAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.Rows)
            {
                item.ExportThis = true;
            }
        }

        private void OnAcceptAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.Rows)
            {
                item.ExportThis = false;
            }
        }
    }

    /// <summary>
    /// Row model for the export grid. Only ExportThis raises change notification; the other values
    /// are set once when the window fills Rows.
    /// </summary>
    public class TransferProduct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool m_ExportThis;
        public bool ExportThis
        {
            get => m_ExportThis;
            set
            {
                m_ExportThis = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExportThis)));
            }
        }

        public string ProductName { get; set; }
        public string PartNumber { get; set; }

        /// <summary>
        /// Export uses this value to match a row back to its product in Global.ProductList.
        /// </summary>
        public int ProductId { get; set; }

        public string Category { get; set; }
    }
}
