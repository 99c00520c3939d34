// Stand-in for Telerik UI for WPF: the rich-text document tree of Telerik.Windows.Documents.Model
// (RadDocument, sections, paragraphs, spans, images, tables, fields). The tree holds its data; there
// is no layout (measuring leaves the document as it is), and the editor edits the tree plainly at
// the caret.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;

namespace Telerik.Windows.Documents.Model
{
    public abstract class DocumentElement
    {
        private DocumentElementCollection children;

        protected DocumentElement()
        {
            this.children = new DocumentElementCollection(this);
        }

        public DocumentElement Parent { get; internal set; }

        public DocumentElementCollection Children
        {
            get { return this.children; }
        }

        public virtual RadDocument Document
        {
            get
            {
                DocumentElement element = this;
                while (element.Parent != null)
                {
                    element = element.Parent;
                }
                return element as RadDocument;
            }
        }

        internal IEnumerable<DocumentElement> EnumerateDescendants()
        {
            foreach (var child in this.children)
            {
                yield return child;
                foreach (var descendant in child.EnumerateDescendants())
                {
                    yield return descendant;
                }
            }
        }

        public virtual DocumentElement CreateDeepCopy()
        {
            var copy = (DocumentElement)this.MemberwiseClone();
            copy.Parent = null;
            copy.children = new DocumentElementCollection(copy);
            foreach (var child in this.children)
            {
                copy.children.Add(child.CreateDeepCopy());
            }
            return copy;
        }
    }

    public class DocumentElementCollection : Collection<DocumentElement>
    {
        private readonly DocumentElement owner;

        internal DocumentElementCollection(DocumentElement owner)
        {
            this.owner = owner;
        }

        public DocumentElement First
        {
            get { return this.Count > 0 ? this[0] : null; }
        }

        public DocumentElement Last
        {
            get { return this.Count > 0 ? this[this.Count - 1] : null; }
        }

        protected override void InsertItem(int index, DocumentElement item)
        {
            item.Parent = this.owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, DocumentElement item)
        {
            this[index].Parent = null;
            item.Parent = this.owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Parent = null;
            }
            base.ClearItems();
        }
    }

    /// <summary>
    /// A typed view over the children of one element (sections of a document, rows of a table,
    /// cells of a row, inlines of a paragraph).
    /// </summary>
    public class DocumentElementView<T> : IEnumerable<T> where T : DocumentElement
    {
        private readonly DocumentElementCollection children;

        internal DocumentElementView(DocumentElementCollection children)
        {
            this.children = children;
        }

        public int Count
        {
            get { return this.children.OfType<T>().Count(); }
        }

        public T First
        {
            get { return this.children.OfType<T>().FirstOrDefault(); }
        }

        public T Last
        {
            get { return this.children.OfType<T>().LastOrDefault(); }
        }

        public void Add(T item)
        {
            this.children.Add(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.children.OfType<T>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class SectionCollection : DocumentElementView<Section>
    {
        internal SectionCollection(DocumentElementCollection children) : base(children) { }
    }

    public class TableRowCollection : DocumentElementView<TableRow>
    {
        internal TableRowCollection(DocumentElementCollection children) : base(children) { }
    }

    public class TableCellCollection : DocumentElementView<TableCell>
    {
        internal TableCellCollection(DocumentElementCollection children) : base(children) { }
    }

    public class InlineCollection : DocumentElementView<Inline>
    {
        internal InlineCollection(DocumentElementCollection children) : base(children) { }
    }

    public enum FieldDisplayMode
    {
        Code,
        DisplayName,
        Result,
    }

    public class RadDocument : DocumentElement
    {
        /// <summary>The size a document is measured in when no other size is given.</summary>
        public static readonly Size MAX_DOCUMENT_SIZE = new Size(double.PositiveInfinity, double.PositiveInfinity);

        public RadDocument()
        {
            this.Sections = new SectionCollection(this.Children);
            this.CaretPosition = new DocumentPosition(this);
            this.Selection = new DocumentSelection(this);
            this.MailMergeDataSource = new MailMergeDataSource();
        }

        public override RadDocument Document
        {
            get { return this; }
        }

        public SectionCollection Sections { get; private set; }

        public DocumentPosition CaretPosition { get; private set; }

        public DocumentSelection Selection { get; private set; }

        public MailMergeDataSource MailMergeDataSource { get; private set; }

        public FieldDisplayMode FieldsDisplayMode { get; set; }

        public Size DesiredSize { get; private set; }

        /// <summary>True when the document holds no inline content.</summary>
        public bool IsEmpty
        {
            get { return !this.EnumerateDescendants().OfType<Inline>().Any(); }
        }

        public override DocumentElement CreateDeepCopy()
        {
            var copy = (RadDocument)base.CreateDeepCopy();
            copy.Sections = new SectionCollection(copy.Children);
            copy.CaretPosition = new DocumentPosition(copy);
            copy.Selection = new DocumentSelection(copy);
            copy.MailMergeDataSource = new MailMergeDataSource();
            return copy;
        }

        /// <summary>
        /// Does nothing in this stub, so DesiredSize keeps its default, unlike Telerik, where
        /// measuring lays the document out and sets its desired size.
        /// </summary>
        public void Measure(Size availableSize)
        {
        }

        /// <summary>
        /// Does nothing in this stub, unlike Telerik, where this lays the document out in a default
        /// size.
        /// </summary>
        public void MeasureAndArrangeInDefaultSize()
        {
        }
    }

    public class Section : DocumentElement
    {
    }

    public abstract class Block : DocumentElement
    {
    }

    public class Paragraph : Block
    {
        public Paragraph()
        {
            this.Inlines = new InlineCollection(this.Children);
        }

        public InlineCollection Inlines { get; private set; }

        public double SpacingBefore { get; set; }

        public double SpacingAfter { get; set; }

        public bool AutomaticSpacingBefore { get; set; }

        public bool AutomaticSpacingAfter { get; set; }

        public double LeftIndent { get; set; }

        public RadTextAlignment TextAlignment { get; set; }

        public int ListId { get; set; } = -1;

        public override DocumentElement CreateDeepCopy()
        {
            var copy = (Paragraph)base.CreateDeepCopy();
            copy.Inlines = new InlineCollection(copy.Children);
            return copy;
        }
    }

    public abstract class Inline : DocumentElement
    {
        /// <summary>The start of the field this inline stands in, if any.</summary>
        public FieldRangeStart FieldStart { get; set; }
    }

    public class Span : Inline
    {
        public Span()
        {
        }

        public Span(string text)
        {
            this.Text = text;
        }

        public string Text { get; set; }

        public FontFamily FontFamily { get; set; }

        public FontWeight FontWeight { get; set; }

        public double FontSize { get; set; }

        public IUnderlineUIDecorationProvider UnderlineDecoration { get; set; }

        public Color ForeColor { get; set; }

        /// <summary>Returns a character style holding a copy of this span's properties.</summary>
        public StyleDefinition ExtractStyleFromProperties()
        {
            return new StyleDefinition((Span)this.CreateDeepCopy());
        }
    }

    public class ImageInline : Inline
    {
        private readonly byte[] imageBytes;

        public ImageInline()
        {
        }

        public ImageInline(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                this.imageBytes = memory.ToArray();
            }
        }

        public byte[] GetBytes()
        {
            return this.imageBytes;
        }
    }

    public class FieldRangeStart : Inline
    {
        public Field Field { get; set; }
    }

    public class Table : Block
    {
        private readonly List<TableWidthUnit> gridColumnWidths = new List<TableWidthUnit>();

        public Table()
        {
            this.Rows = new TableRowCollection(this.Children);
        }

        public Table(int rowCount, int columnCount) : this()
        {
            for (int r = 0; r < rowCount; r++)
            {
                this.Children.Add(NewRow(columnCount));
            }
        }

        public TableRowCollection Rows { get; private set; }

        public RadHorizontalAlignment HorizontalAlignment { get; set; }

        public TableWidthUnit PreferredWidth { get; set; }

        public void SetGridColumnWidth(int gridColumnIndex, TableWidthUnit width)
        {
            while (this.gridColumnWidths.Count <= gridColumnIndex)
            {
                this.gridColumnWidths.Add(new TableWidthUnit(TableWidthUnitType.Auto));
            }
            this.gridColumnWidths[gridColumnIndex] = width;
        }

        /// <summary>Inserts a new row with as many cells as the given row, right after it.</summary>
        public TableRow AddRowBelow(TableRow row)
        {
            var newRow = NewRow(row.Cells.Count);
            this.Children.Insert(this.Children.IndexOf(row) + 1, newRow);
            return newRow;
        }

        public override DocumentElement CreateDeepCopy()
        {
            var copy = (Table)base.CreateDeepCopy();
            copy.Rows = new TableRowCollection(copy.Children);
            return copy;
        }

        private static TableRow NewRow(int columnCount)
        {
            var row = new TableRow();
            for (int c = 0; c < columnCount; c++)
            {
                row.Children.Add(new TableCell());
            }
            return row;
        }
    }

    public class TableRow : DocumentElement
    {
        public TableRow()
        {
            this.Cells = new TableCellCollection(this.Children);
        }

        public TableCellCollection Cells { get; private set; }

        public override DocumentElement CreateDeepCopy()
        {
            var copy = (TableRow)base.CreateDeepCopy();
            copy.Cells = new TableCellCollection(copy.Children);
            return copy;
        }
    }

    public class TableCell : DocumentElement
    {
        public int RowSpan { get; set; } = 1;

        public RadTextAlignment TextAlignment { get; set; }
    }

    public enum TableWidthUnitType
    {
        Auto,
        Fixed,
        Percent,
    }

    public class TableWidthUnit
    {
        public TableWidthUnit(TableWidthUnitType type)
        {
            this.Type = type;
        }

        public TableWidthUnit(TableWidthUnitType type, double value) : this(type)
        {
            this.Value = value;
        }

        public TableWidthUnitType Type { get; private set; }

        public double Value { get; private set; }
    }

    /// <summary>
    /// Content cut out of a document for inserting into another. It holds a copy of the source's
    /// blocks.
    /// </summary>
    public class DocumentFragment
    {
        private readonly List<DocumentElement> blocks = new List<DocumentElement>();

        public DocumentFragment(RadDocument document)
        {
            foreach (var section in document.Sections)
            {
                foreach (var block in section.Children)
                {
                    this.blocks.Add(block.CreateDeepCopy());
                }
            }
        }

        internal DocumentFragment(IEnumerable<DocumentElement> blocks)
        {
            this.blocks.AddRange(blocks);
        }

        public IEnumerable<DocumentElement> Blocks
        {
            get { return this.blocks; }
        }

        public bool IsEmpty
        {
            get { return !this.blocks.Any(b => b is Inline || b.EnumerateDescendants().OfType<Inline>().Any()); }
        }
    }

    /// <summary>The records a mail merge walks through; CurrentItem is the record being merged.</summary>
    public class MailMergeDataSource
    {
        private IEnumerable itemsSource;
        private IEnumerator enumerator;

        public IEnumerable ItemsSource
        {
            get { return this.itemsSource; }
            set
            {
                this.itemsSource = value;
                this.enumerator = null;
                this.CurrentItem = null;
            }
        }

        public object CurrentItem { get; private set; }

        public bool MoveToFirst()
        {
            this.enumerator = this.itemsSource?.GetEnumerator();
            return this.MoveToNext();
        }

        public bool MoveToNext()
        {
            if (this.enumerator != null && this.enumerator.MoveNext())
            {
                this.CurrentItem = this.enumerator.Current;
                return true;
            }
            this.CurrentItem = null;
            return false;
        }
    }

    /// <summary>
    /// Edits a document at its caret, plainly: text goes into the caret's span, an inline into the
    /// caret's paragraph, and blocks (a fragment, a table, a line break's new paragraph) between the
    /// two halves of the paragraph cut at the caret, or after the last block at the end of the
    /// document.
    /// </summary>
    public class RadDocumentEditor
    {
        public RadDocumentEditor(RadDocument document)
        {
            this.Document = document;
        }

        public RadDocument Document { get; private set; }

        private DocumentPosition Caret
        {
            get { return this.Document.CaretPosition; }
        }

        private bool CaretAtDocumentEnd
        {
            get { return this.Caret.Inline == null && this.Caret.ParagraphEnd == null; }
        }

        public void MoveSelection(DocumentPosition position, bool moveToNextIfOutOfBox)
        {
            this.Caret.MoveToPosition(position);
            this.Document.Selection.Clear();
        }

        public void Insert(string text)
        {
            if (this.Caret.Inline is Span span)
            {
                span.Text = (span.Text ?? string.Empty).Insert(this.Caret.Offset, text);
                this.Caret.Set(span, this.Caret.Offset + text.Length, null);
                return;
            }

            bool atEnd = this.CaretAtDocumentEnd;
            var (paragraph, index) = this.CutAtCaret();
            var newSpan = new Span(text);
            paragraph.Children.Insert(index, newSpan);
            if (!atEnd)
            {
                this.Caret.Set(newSpan, text.Length, null);
            }
        }

        public void InsertFragment(DocumentFragment fragment)
        {
            this.InsertBlocks(fragment.Blocks.Select(b => b.CreateDeepCopy()).ToList());
        }

        public void InsertInline(Inline inline)
        {
            bool atEnd = this.CaretAtDocumentEnd;
            var (paragraph, index) = this.CutAtCaret();
            paragraph.Children.Insert(index, inline);
            if (!atEnd)
            {
                this.Caret.Set(inline, inline is Span span ? (span.Text ?? string.Empty).Length : 1, null);
            }
        }

        /// <summary>Ends the paragraph at the caret; what follows the caret goes on in a new paragraph.</summary>
        public void InsertLineBreak()
        {
            if (this.CaretAtDocumentEnd)
            {
                this.LastSection().Children.Add(new Paragraph());
                return;
            }

            var (paragraph, index) = this.CutAtCaret();
            Paragraph rest = SplitParagraph(paragraph, index);
            if (rest.Inlines.First != null)
            {
                this.Caret.Set(rest.Inlines.First, 0, null);
            }
            else
            {
                this.Caret.Set(null, 0, rest);
            }
        }

        public void InsertTable(Table table)
        {
            this.InsertBlocks(new DocumentElement[] { table });
        }

        /// <summary>Deletes the selected text (each range lies within one span, as the text search gives) and leaves the caret at its start.</summary>
        public void Delete(bool deletePreviousIfSelectionIsEmpty)
        {
            // deletePreviousIfSelectionIsEmpty is ignored in this stub, and with an empty
            // selection nothing is deleted, whereas Telerik's editor then deletes the character
            // before or after the caret.
            foreach (var range in this.Document.Selection.Ranges.ToList())
            {
                if (range.Item1.Inline is Span span && range.Item2.Inline == span)
                {
                    span.Text = span.Text.Remove(range.Item1.Offset, range.Item2.Offset - range.Item1.Offset);
                    this.Caret.MoveToPosition(range.Item1);
                }
            }
            this.Document.Selection.Clear();
        }

        /// <summary>
        /// The paragraph and the index among its inlines where the caret is, cutting the caret's
        /// span in two when the caret is inside it. At the end of the document that is the end of
        /// the last paragraph, which is added when the document does not end in one.
        /// </summary>
        private (Paragraph, int) CutAtCaret()
        {
            DocumentPosition caret = this.Caret;
            if (caret.Inline == null)
            {
                Paragraph paragraph = caret.ParagraphEnd;
                if (paragraph == null)
                {
                    DocumentElement section = this.LastSection();
                    paragraph = section.Children.Last as Paragraph;
                    if (paragraph == null)
                    {
                        paragraph = new Paragraph();
                        section.Children.Add(paragraph);
                    }
                }
                return (paragraph, paragraph.Children.Count);
            }

            var parent = (Paragraph)caret.Inline.Parent;
            int index = parent.Children.IndexOf(caret.Inline);
            if (caret.Offset == 0)
            {
                return (parent, index);
            }
            if (caret.Inline is Span span && caret.Offset < (span.Text ?? string.Empty).Length)
            {
                var tail = (Span)span.CreateDeepCopy();
                tail.Text = span.Text.Substring(caret.Offset);
                span.Text = span.Text.Substring(0, caret.Offset);
                parent.Children.Insert(index + 1, tail);
                caret.Set(tail, 0, null);
            }
            return (parent, index + 1);
        }

        /// <summary>
        /// Puts the blocks at the caret: after the last block at the end of the document, otherwise
        /// between the part of the caret's paragraph before the caret and a new paragraph holding
        /// the part after it (before the paragraph when the caret is at its start).
        /// </summary>
        private void InsertBlocks(IList<DocumentElement> blocks)
        {
            DocumentElement container;
            int at;
            if (this.CaretAtDocumentEnd)
            {
                container = this.LastSection();
                at = container.Children.Count;
            }
            else
            {
                var (paragraph, index) = this.CutAtCaret();
                container = paragraph.Parent;
                at = container.Children.IndexOf(paragraph);
                if (index > 0)
                {
                    at++;
                    if (index < paragraph.Children.Count)
                    {
                        SplitParagraph(paragraph, index);
                    }
                }
            }

            foreach (var block in blocks)
            {
                container.Children.Insert(at++, block);
            }
        }

        /// <summary>Moves the paragraph's inlines from index on into a new paragraph put right after it.</summary>
        private static Paragraph SplitParagraph(Paragraph paragraph, int index)
        {
            var rest = (Paragraph)paragraph.CreateDeepCopy();
            rest.Children.Clear();
            while (paragraph.Children.Count > index)
            {
                DocumentElement inline = paragraph.Children[index];
                paragraph.Children.RemoveAt(index);
                rest.Children.Add(inline);
            }
            DocumentElementCollection blocks = paragraph.Parent.Children;
            blocks.Insert(blocks.IndexOf(paragraph) + 1, rest);
            return rest;
        }

        private DocumentElement LastSection()
        {
            if (this.Document.Sections.Last == null)
            {
                this.Document.Children.Add(new Section());
            }
            return this.Document.Sections.Last;
        }
    }

    public class StreamFromUriResolvingEventArgs : EventArgs
    {
        public StreamFromUriResolvingEventArgs(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; private set; }

        public Stream Stream { get; set; }
    }

    public class MergeFieldToStringConvertingEventArgs : EventArgs
    {
        public MergeFieldToStringConvertingEventArgs(MergeField mergeField)
        {
            this.MergeField = mergeField;
        }

        public MergeField MergeField { get; private set; }

        public string ConvertedValue { get; set; }
    }
}
