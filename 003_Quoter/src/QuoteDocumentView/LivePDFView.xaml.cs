/*
 * Shows a quote's PDF in a window and keeps the reader's place when the document is regenerated.
 * Before the view model swaps the PDF source it raises PDFSourceChanging, and
 * StorePositionInformation copies the viewer's page, zoom and scroll offsets into the model. When
 * the viewer raises DocumentChanged, OnDocument_Changed applies those saved values to the new
 * document. Closing the window unhooks both handlers, clears the viewer's source and disposes the
 * model. The internal methods pass the next quote and regeneration requests through to the model.
 */
using System.Drawing.Printing;
using System.Windows;
using SytaBex.Models;
using Prism.Events;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Fixed;

namespace Quoter.QuoteDocumentView
{
    public partial class LivePDFView : Window
    {
        public LivePDFViewModel Model { get; private set; }

        public LivePDFView()
        {
            InitializeComponent();
            Closed += LivePDFView_Closed;
            Model = DataContext as LivePDFViewModel; // assumes there is always a valid view model after intialisiation
            Model.PDFSourceChanging += StorePositionInformation;
        }

        void LivePDFView_Closed(object sender, EventArgs e)
        {
            Closed -= LivePDFView_Closed;
            pdfViewer.DocumentChanged -= OnDocument_Changed;
            // The viewer lets go of its document before the model is disposed.
            pdfViewer.DocumentSource = null;
            if (Model != null)
            {
                Model.PDFSourceChanging -= StorePositionInformation;
                Model.Dispose();
                // With Model null, OnDocument_Changed skips restoring if the viewer raises
                // DocumentChanged after close.
                Model = null;
            }
        }
        
        void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        void StorePositionInformation(object sender, EventArgs args)
        {
            // if there is a doc loaded:
            if (pdfViewer.CurrentPageNumber > 0)
            {
                // If no page is shown, nothing is written here and the values saved last time stay
                // in the model.
                Model.RestorePage = pdfViewer.CurrentPageNumber;
                Model.RestoreZoom = pdfViewer.ScaleFactor;
                Model.RestoreVerticalScroll = pdfViewer.VerticalScrollOffset;
                Model.RestoreHorizontalScroll = pdfViewer.HorizontalScrollOffset;
            }
        }

        void OnDocument_Changed(object sender, DocumentChangedEventArgs e)
        {
            // A RestorePage of 0 means no position was ever saved, so the new document keeps the
            // viewer's defaults.
            if (Model != null && Model.RestorePage > 0)
            {
                // check if new document has enough pages, reset page
                if (pdfViewer.PagesCount >= Model.RestorePage) pdfViewer.GoToPage(Model.RestorePage);
                // Zoom is set before the offsets because the offsets were captured at that zoom.
                pdfViewer.ScaleFactor = Model.RestoreZoom;
                pdfViewer.ScrollToHorizontalOffset(Model.RestoreHorizontalScroll);
                pdfViewer.ScrollToVerticalOffset(Model.RestoreVerticalScroll);
            }

        }

        internal void ChangeQuoteContext(qtQuote quote)
        {
            Model.NextQuoteContext = quote;
        }

        internal void RequestDocumentRegeneration()
        {
            // This only marks the document as needing an update, while RegenerateDocumentNow also
            // generates it at once.
            Model.SetUpdateRequired(true);
        }
        
        internal void RegenerateDocumentNow(bool suppressForm)
        {
            Model.SetUpdateRequired(true);
            Model.GenerateQuoteAndUpdate(suppressForm);
        }
    }
}
