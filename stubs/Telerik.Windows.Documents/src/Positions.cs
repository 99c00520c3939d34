// Stand-in for Telerik UI for WPF: DocumentPosition and DocumentSelection of
// Telerik.Windows.Documents. Moving a position needs Telerik's layout engine, which is not rebuilt.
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
        }

        public RadDocument Document { get; private set; }

        public bool TrackDocumentChanges { get; private set; }

        public void MoveToLastPositionInDocument()
        {
            throw StandIn.NotAvailable("DocumentPosition.MoveToLastPositionInDocument");
        }

        public void MoveToPosition(DocumentPosition position)
        {
            throw StandIn.NotAvailable("DocumentPosition.MoveToPosition");
        }

        public Inline GetCurrentInline()
        {
            throw StandIn.NotAvailable("DocumentPosition.GetCurrentInline");
        }

        public SpanLayoutBox GetCurrentSpanBox()
        {
            throw StandIn.NotAvailable("DocumentPosition.GetCurrentSpanBox");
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
