using System.Windows;

namespace Quoter.PriceListUI;

/// <summary>
/// Interaction logic for PriceListWindow.xaml
/// </summary>
public partial class PriceListWindow : Window
{
    /// <summary>
    /// Holds no logic of its own; all content comes from the XAML loaded by InitializeComponent.
    /// </summary>
    public PriceListWindow()
    {
        InitializeComponent();
    }
}
