/*
 * Code-behind for a drag-drop adorner whose visuals are defined in XAML and whose behaviour comes
 * from DragDropAdornerBase.
 */
using Quoter.GenericDragDrop;
using System.Windows;

namespace Quoter.DragDropAdorners
{
    /// <summary>
    /// Interaction logic for OptionLabelDragDropAdorner.xaml
    /// </summary>
    public partial class OptionLabelDragDropAdorner : DragDropAdornerBase
    {
        public OptionLabelDragDropAdorner()
        {
            InitializeComponent();
        }
    }
}
