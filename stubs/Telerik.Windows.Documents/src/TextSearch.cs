// Stand-in for Telerik UI for WPF: Telerik.Windows.Documents.TextSearch (DocumentTextSearch,
// TextRange). The search is plain: a match lies within one span's text.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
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

        /// <summary>
        /// Every range whose text matches the regular expression. Each match is cut out into a span
        /// of its own (a copy of its span), so that editing one range leaves the others in place.
        /// </summary>
        public IEnumerable<TextRange> FindAll(string regex)
        {
            var ranges = new List<TextRange>();
            foreach (Span span in this.document.EnumerateDescendants().OfType<Span>().ToList())
            {
                string text = span.Text ?? string.Empty;
                MatchCollection matches = Regex.Matches(text, regex);
                if (matches.Count == 0)
                {
                    continue;
                }

                DocumentElementCollection siblings = span.Parent.Children;
                int index = siblings.IndexOf(span);
                siblings.RemoveAt(index);
                int end = 0;
                foreach (Match match in matches)
                {
                    if (match.Index > end)
                    {
                        siblings.Insert(index++, Piece(span, text.Substring(end, match.Index - end)));
                    }
                    Span found = Piece(span, match.Value);
                    siblings.Insert(index++, found);
                    ranges.Add(new TextRange(new DocumentPosition(this.document, found, 0), new DocumentPosition(this.document, found, match.Length)));
                    end = match.Index + match.Length;
                }
                if (end < text.Length)
                {
                    siblings.Insert(index, Piece(span, text.Substring(end)));
                }
            }
            return ranges;
        }

        private static Span Piece(Span span, string text)
        {
            var piece = (Span)span.CreateDeepCopy();
            piece.Text = text;
            return piece;
        }
    }
}
