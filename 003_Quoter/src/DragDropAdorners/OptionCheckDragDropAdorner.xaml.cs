using Quoter.GenericDragDrop;
using System.Windows;

namespace Quoter.DragDropAdorners
{
    /// <summary>
    /// Interaction logic for OptionCheckDragDropAdorner.xaml
    /// </summary>
    public partial class OptionCheckDragDropAdorner : DragDropAdornerBase
    {
        /// <summary>
        /// Creates the adorner and loads its XAML layout for dragging new yes/no items.
        /// </summary>
        public OptionCheckDragDropAdorner()
        {
            InitializeComponent();
        }
    }
}
