// Stand-in for Telerik UI for WPF's Telerik.Windows.Documents.Fixed.Print.PrintSettings
// (Telerik.Windows.Controls.FixedDocumentViewers): the options RadPdfViewer.Print takes.
using System.Windows;

namespace Telerik.Windows.Documents.Fixed.Print
{
    public class PrintSettings
    {
        public Thickness PageMargins { get; set; }

        public string DocumentName { get; set; }
    }
}
