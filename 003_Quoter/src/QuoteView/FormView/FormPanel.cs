using System.Windows.Controls;

namespace Quoter.QuoteView.FormView
{
    /// <summary>
    /// A panel laying out a form's labels and controls; it is the sender an IFormPanelCoordinator
    /// is told about when one of them changes size.
    /// </summary>
    public class FormPanel : Grid
    {
    }
}
