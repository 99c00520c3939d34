/*
 * Code-behind for the currency update settings view; construction only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Plugins.AutoCurrencyUpdates
{
    public partial class AutoCurrencyUpdatesView : System.Windows.Controls.UserControl
    {
        public AutoCurrencyUpdatesView()
        {
            this.InitializeComponent();
        }
    }
}
