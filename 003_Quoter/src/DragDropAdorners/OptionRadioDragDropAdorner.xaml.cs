using Quoter.GenericDragDrop;
using System.Windows;

namespace Quoter.DragDropAdorners
{
    /// <summary>
    /// Interaction logic for OptionRadioDragDropAdorner.xaml
    /// </summary>
    public partial class OptionRadioDragDropAdorner : DragDropAdornerBase
    {
        /// <summary>
        /// Creates the adorner and loads its XAML layout for dragging new option items.
        /// </summary>
        public OptionRadioDragDropAdorner()
        {
            InitializeComponent();
        }
    }
}
