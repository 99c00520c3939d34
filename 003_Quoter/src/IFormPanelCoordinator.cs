/*
 * Lets a FormPanel report to its coordinator that its control or label size changed.
 */
using Quoter.QuoteView.FormView;
using System.Windows;
using System.Windows.Controls;

namespace Quoter
{
    public interface IFormPanelCoordinator
    {
        void ControlOrLabelSizeChanged(FormPanel sender);
    }
}
