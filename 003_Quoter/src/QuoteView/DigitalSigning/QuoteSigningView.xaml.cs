/*
 * Code-behind for the quote signing view; its constructor only builds the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView.DigitalSigning
{
    /// <summary>
    /// Interaction logic for QuoteSigningView.xaml
    /// </summary>
    public partial class QuoteSigningView: UserControl
    {
        public QuoteSigningView()
        {
            InitializeComponent();
        }
    }
}
