// Stand-in for Telerik.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider (Telerik Document
// Processing, Fixed): Import reads a PDF with PdfPig; Export writes the document's PDF back out.
using System;
using System.IO;
using System.Linq;
using Telerik.Documents.Fixed.Model;
using UglyToad.PdfPig;

namespace Telerik.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        public RadFixedDocument Import(Stream input, TimeSpan? timeout = null)
        {
            using var copy = new MemoryStream();
            input.CopyTo(copy);
            var bytes = copy.ToArray();
            using var pdf = PdfDocument.Open(bytes);
            var pages = pdf.GetPages()
                .Select(p => new RadFixedPage(string.Concat(p.Letters.Select(l => l.Value))))
                .ToList();
            return new RadFixedDocument(bytes, pages);
        }

        public void Export(RadFixedDocument document, Stream output, TimeSpan? timeout = null)
        {
            output.Write(document.PdfBytes, 0, document.PdfBytes.Length);
        }
    }
}
