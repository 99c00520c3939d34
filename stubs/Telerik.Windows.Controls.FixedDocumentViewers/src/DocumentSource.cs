// Stand-in for Telerik UI for WPF's PDF document source types (Telerik.Windows.Controls.FixedDocumentViewers,
// namespace Telerik.Windows.Documents.Fixed): the stream a RadPdfViewer shows, the converter that binds a stream
// to RadPdfViewer.DocumentSource, and the arguments of RadPdfViewer.DocumentChanged.
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Telerik.Windows.Documents.Fixed
{
    /// <summary>A PDF held as a readable stream; RadPdfViewer imports it when the source is set.</summary>
    public class PdfDocumentSource
    {
        public PdfDocumentSource(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }
    }

    /// <summary>Turns a bound PDF stream into a PdfDocumentSource for RadPdfViewer.DocumentSource.</summary>
    public class PdfDocumentSourceValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Stream stream ? new PdfDocumentSource(stream) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DocumentChangedEventArgs : EventArgs
    {
    }
}
