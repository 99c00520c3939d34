using System.Windows.Controls;

namespace Quoter.Controls
{
    /// <summary>
    /// Interaction logic for VerticalDragHandle.xaml
    /// </summary>
    public partial class VerticalDragHandle : UserControl
    {
        /// <summary>
        /// Adds no behaviour in code beyond loading its XAML markup.
        /// </summary>
        public VerticalDragHandle()
        {
            InitializeComponent();
        }
    }
}
