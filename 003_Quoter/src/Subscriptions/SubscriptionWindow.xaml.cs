using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;
using Telerik.Windows.Controls.Navigation;

namespace Quoter.Subscriptions
{
    /// <summary>
    /// Interaction logic for SubscriptionWindow.xaml
    /// </summary>
    public partial class SubscriptionWindow : RadWindow
    {        
        /// <summary>
        /// Creates a new instance of the window.
        /// </summary>
        public SubscriptionWindow()
        {
            // These interop settings are applied before InitializeComponent builds the window
            // content.
            RadWindowInteropHelper.SetShowInTaskbar(this, true);
            RadWindowInteropHelper.SetAllowTransparency(this, false);

            InitializeComponent();
        }

        /// <summary>
        /// Generates a custom field editor for the catalogs.
        /// </summary>
        private void OnSubscriptionAutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // We'll invent a custom combo box to show the selection of the price list
            if (e.PropertyName == "PriceList")
            {
                e.DataField = new DataFormComboBoxField { DisplayMemberPath = "Name", DataMemberBinding = new Binding("PriceList") { Mode = BindingMode.TwoWay } };
                ((DataFormComboBoxField)e.DataField).Label = "Price List";
                ((DataFormComboBoxField)e.DataField).Description = "The price list to be updated when downloading this catalog";
                ((DataFormComboBoxField)e.DataField).SetBinding(DataFormComboBoxField.ItemsSourceProperty, new Binding("AvailablePriceLists"));
            }
        }
    }
}
