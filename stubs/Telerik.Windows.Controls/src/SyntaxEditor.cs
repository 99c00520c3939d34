// Stand-in for Telerik UI for WPF: RadSyntaxEditor, its text document and tagger registry.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace Telerik.Windows.SyntaxEditor.Core.Text
{
    public class TextSnapshot
    {
        private readonly string text;

        internal TextSnapshot(string text) { this.text = text ?? string.Empty; }

        public string GetText() => text;
    }

    public class TextDocument
    {
        public TextDocument() : this(string.Empty) { }

        /// <summary>
        /// Holds this one snapshot. Nothing here edits the text, while Telerik's document takes a
        /// new snapshot on each change.
        /// </summary>
        public TextDocument(string text) { CurrentSnapshot = new TextSnapshot(text); }

        public TextSnapshot CurrentSnapshot { get; private set; }
    }
}

namespace Telerik.Windows.SyntaxEditor.Core.Tagging
{
    public interface ITag
    {
    }

    public class FoldingRegionTag : ITag
    {
    }

    public interface ITagger<T> where T : ITag
    {
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor.Taggers
{
    public class BracketFoldingTagger : ITagger<FoldingRegionTag>
    {
        public BracketFoldingTagger(RadSyntaxEditor editor) { Editor = editor; }

        public RadSyntaxEditor Editor { get; }
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor
{
    public class SyntaxEditorMargins
    {
        public Collection<UIElement> ScrollableLeft { get; } = new Collection<UIElement>();
    }

    public class TaggersRegistry
    {
        private readonly List<object> taggers = new List<object>();

        /// <summary>
        /// Only stores the tagger. The editor never queries it, so no folding regions appear.
        /// </summary>
        public void RegisterTagger<T>(ITagger<T> tagger) where T : ITag => taggers.Add(tagger);
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.SyntaxEditor;

    public class RadSyntaxEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register(nameof(Document), typeof(TextDocument), typeof(RadSyntaxEditor));

        public TextDocument Document { get => (TextDocument)GetValue(DocumentProperty); set => SetValue(DocumentProperty, value); }
        public SyntaxEditorMargins Margins { get; } = new SyntaxEditorMargins();
        public TaggersRegistry TaggersRegistry { get; } = new TaggersRegistry();
    }
}
