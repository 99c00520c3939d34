/*
 * Call-sheet code-behind: when a rating changes from an earlier value, it runs the closure-percent
 * command of the PipelineQuoteViewModel behind the sender; a change from no value runs nothing.
 */
using System.Windows.Controls;
using System.Windows; 

using Quoter.DashBoard.Widgets;
using Quoter.Extensions;

namespace Quoter.CallSheet
{
    /// <summary>
    /// Interaction logic for CallSheetControl.xaml
    /// </summary>
    public partial class CallSheetControl : UserControl
    {

        public CallSheetControl()
        {
            InitializeComponent();
        }

        private void OnRating_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e )
        {
            var sourceQuote = sender.GetDataContextObject<PipelineQuoteViewModel>();
            if (sourceQuote != null && e.OldValue.HasValue ) sourceQuote.SetClosurePercentCommand.Execute( null);
        }
    }
}
