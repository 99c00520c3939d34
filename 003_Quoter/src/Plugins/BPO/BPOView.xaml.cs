/*
 * Code-behind for the BPO settings view that copies the password box's value into the bound
 * integration item on every change.
 */
using System.Windows.Controls;

namespace Quoter.Plugins.BPO;

#pragma warning disable CS8618

public partial class BPOView : UserControl
{
    public BPOView()
    {
        InitializeComponent();
    }

    private void RadPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        var viewModel = DataContext as BPOIntegrationItem;
        viewModel.Password = (sender as Telerik.Windows.Controls.RadPasswordBox).Password;
    }
}
