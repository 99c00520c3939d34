/*
 * Code-behind for a drag-drop adorner; its look comes from XAML loaded by InitializeComponent, its
 * behaviour from DragDropAdornerBase.
 */
using Quoter.GenericDragDrop;
using System.Windows;

namespace Quoter.DragDropAdorners
{
    /// <summary>
    /// Interaction logic for OptionComboDragDropAdorner.xaml
    /// </summary>
    public partial class OptionComboDragDropAdorner : DragDropAdornerBase
    {
        public OptionComboDragDropAdorner()
        {
            InitializeComponent();
        }
    }
}
