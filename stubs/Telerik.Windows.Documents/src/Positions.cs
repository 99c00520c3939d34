// Stand-in for Telerik UI for WPF: DocumentPosition and DocumentSelection of
// Telerik.Windows.Documents. A position is plain, with no layout: an offset in an inline (a span's
// text; 0 before and 1 after any other inline), the end of a paragraph, or the end of the document.
using System;
using System.Collections.Generic;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents
{
    public class DocumentPosition : IDisposable
    {
        public DocumentPosition(RadDocument document)
        {
            this.Document = document;
        }

        public DocumentPosition(DocumentPosition position, bool trackDocumentChanges)
            : this(position.Document)
        {
            this.TrackDocumentChanges = trackDocumentChanges;
            this.MoveToPosition(position);
        }

        internal DocumentPosition(RadDocument document, Inline inline, int offset)
            : this(document)
        {
            this.Set(inline, offset, null);
        }

        public RadDocument Document { get; private set; }

        public bool TrackDocumentChanges { get; private set; }

        /// <summary>The inline the position is in; null at the end of a paragraph or of the document.</summary>
        internal Inline Inline { get; private set; }

        internal int Offset { get; private set; }

        /// <summary>The paragraph whose end the position is at, when it is in no inline.</summary>
        internal Paragraph ParagraphEnd { get; private set; }

        internal void Set(Inline inline, int offset, Paragraph paragraphEnd)
        {
            this.Inline = inline;
            this.Offset = offset;
            this.ParagraphEnd = paragraphEnd;
        }

        public void MoveToLastPositionInDocument()
        {
            this.Set(null, 0, null);
        }

        public void MoveToPosition(DocumentPosition position)
        {
            this.Set(position.Inline, position.Offset, position.ParagraphEnd);
        }

        public Inline GetCurrentInline()
        {
            return this.Inline;
        }

        public SpanLayoutBox GetCurrentSpanBox()
        {
            return this.Inline is Span span ? new SpanLayoutBox(span) : null;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The selected ranges of a document, each from a start to an end position.</summary>
    public class DocumentSelection
    {
        private readonly List<Tuple<DocumentPosition, DocumentPosition>> ranges = new List<Tuple<DocumentPosition, DocumentPosition>>();
        private DocumentPosition pendingStart;

        public DocumentSelection(RadDocument document)
        {
            this.Document = document;
        }

        public RadDocument Document { get; private set; }

        internal IEnumerable<Tuple<DocumentPosition, DocumentPosition>> Ranges
        {
            get { return this.ranges; }
        }

        public void AddSelectionStart(DocumentPosition position)
        {
            this.pendingStart = position;
        }

        public void AddSelectionEnd(DocumentPosition position)
        {
            this.ranges.Add(Tuple.Create(this.pendingStart ?? position, position));
            this.pendingStart = null;
        }

        public void Clear()
        {
            this.ranges.Clear();
            this.pendingStart = null;
        }
    }
}
