/*
 * Code-behind for a drag-drop adorner used when rearranging products; visuals come from XAML,
 * behaviour from DragDropAdornerBase.
 */
using Quoter.GenericDragDrop;
using System.Windows;

namespace Quoter.DragDropAdorners
{
    /// <summary>
    /// Interaction logic for OptionRearrangeProductDragDropAdorner.xaml
    /// </summary>
    public partial class OptionRearrangeProductDragDropAdorner : DragDropAdornerBase
    {
        public OptionRearrangeProductDragDropAdorner()
        {
            InitializeComponent();
        }
    }
}
