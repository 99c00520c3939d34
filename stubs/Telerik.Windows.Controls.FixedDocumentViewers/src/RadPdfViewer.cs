// Stand-in for Telerik UI for WPF's RadPdfViewer (Telerik.Windows.Controls.FixedDocumentViewers): a plain control
// that imports the PDF of its DocumentSource (through the Telerik.Documents.Fixed stand-in), counts its pages and
// keeps the page, zoom and scroll position it is given. It draws no pages; Print returns without printing (a
// printer is a device).
using System.Windows;
using System.Windows.Controls;
using Telerik.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.Print;

namespace Telerik.Windows.Controls
{
    public class RadPdfViewer : Control
    {
        public static readonly DependencyProperty DocumentSourceProperty =
            DependencyProperty.Register(nameof(DocumentSource), typeof(PdfDocumentSource), typeof(RadPdfViewer),
                new PropertyMetadata(null, (d, e) => ((RadPdfViewer)d).LoadDocument((PdfDocumentSource)e.NewValue)));

        public PdfDocumentSource DocumentSource { get => (PdfDocumentSource)GetValue(DocumentSourceProperty); set => SetValue(DocumentSourceProperty, value); }

        /// <summary>The document imported from DocumentSource; null while there is none.</summary>
        public RadFixedDocument Document { get; private set; }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        /// <summary>1-based number of the page shown; 0 while no page is shown.</summary>
        public int CurrentPageNumber { get; private set; }

        public int PagesCount => Document?.Pages.Count ?? 0;

        public double ScaleFactor { get; set; } = 1.0;

        public double HorizontalScrollOffset { get; private set; }

        public double VerticalScrollOffset { get; private set; }

        private void LoadDocument(PdfDocumentSource source)
        {
            Document = source == null ? null : new PdfFormatProvider().Import(source.Stream);
            CurrentPageNumber = PagesCount > 0 ? 1 : 0;
            HorizontalScrollOffset = 0;
            VerticalScrollOffset = 0;
            DocumentChanged?.Invoke(this, new DocumentChangedEventArgs());
        }

        public void GoToPage(int pageNumber)
        {
            if (pageNumber >= 1 && pageNumber <= PagesCount)
                CurrentPageNumber = pageNumber;
        }

        public void ScrollToHorizontalOffset(double offset) => HorizontalScrollOffset = offset;

        public void ScrollToVerticalOffset(double offset) => VerticalScrollOffset = offset;

        public void Print(PrintSettings settings)
        {
        }
    }
}
