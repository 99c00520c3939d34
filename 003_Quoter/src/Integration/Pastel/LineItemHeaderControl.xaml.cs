/*
 * Code-behind for a XAML control; its constructor only calls InitializeComponent to build the UI
 * defined in markup.
 */
using Quoter.Extensions;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using SytaBex.Models;

namespace Quoter.Integration.Pastel
{
    public partial class LineItemHeaderControl
    {
        public LineItemHeaderControl()
        {
            InitializeComponent();
        }
    }
}
