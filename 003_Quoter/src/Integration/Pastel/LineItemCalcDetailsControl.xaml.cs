/*
 * Code-behind for a XAML control whose constructor only calls InitializeComponent.
 */
using SytaBex.Models;
using Quoter.Controls;
using Quoter.Extensions;

namespace Quoter.Integration.Pastel
{
    public partial class LineItemCalcDetailsControl
    {
        public LineItemCalcDetailsControl()
        {
            InitializeComponent();
        }
    }
}
