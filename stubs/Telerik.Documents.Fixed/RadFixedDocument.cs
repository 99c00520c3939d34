// Stand-in for Telerik.Documents.Fixed.Model.RadFixedDocument / RadFixedPage (Telerik Document
// Processing, Fixed): an imported PDF, kept as its bytes, with one page object per PDF page
// (read with PdfPig).
using System.Collections.Generic;

namespace Telerik.Documents.Fixed.Model
{
    public class RadFixedDocument
    {
        internal RadFixedDocument(byte[] pdfBytes, List<RadFixedPage> pages)
        {
            PdfBytes = pdfBytes;
            Pages = pages;
        }

        internal byte[] PdfBytes { get; }

        public List<RadFixedPage> Pages { get; }
    }

    public class RadFixedPage
    {
        internal RadFixedPage(string text)
        {
            Text = text;
        }

        /// <summary>The page's text in content order, as PdfPig reads it.</summary>
        internal string Text { get; }
    }
}
