// Stand-in for Telerik UI for WPF: Telerik.Windows.Documents.TextSearch (DocumentTextSearch,
// TextRange). Searching needs Telerik's document positions, which are not rebuilt.
using System.Collections.Generic;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.TextSearch
{
    public class TextRange
    {
        public TextRange(DocumentPosition startPosition, DocumentPosition endPosition)
        {
            this.StartPosition = startPosition;
            this.EndPosition = endPosition;
        }

        public DocumentPosition StartPosition { get; private set; }

        public DocumentPosition EndPosition { get; private set; }

        /// <summary>Makes this range the selection of the document.</summary>
        public void SetSelection(RadDocument document)
        {
            document.Selection.Clear();
            document.Selection.AddSelectionStart(this.StartPosition);
            document.Selection.AddSelectionEnd(this.EndPosition);
        }
    }

    public class DocumentTextSearch
    {
        private readonly RadDocument document;

        public DocumentTextSearch(RadDocument document)
        {
            this.document = document;
        }

        /// <summary>Every range whose text matches the regular expression.</summary>
        public IEnumerable<TextRange> FindAll(string regex)
        {
            throw StandIn.NotAvailable("DocumentTextSearch.FindAll");
        }
    }
}
