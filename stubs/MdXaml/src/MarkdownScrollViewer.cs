// Stand-in for MdXaml: MarkdownScrollViewer, a plain WPF shape that shows its Markdown text as
// unformatted text (the Markdown renderer is not rebuilt).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MdXaml
{
    public class MarkdownScrollViewer : FlowDocumentScrollViewer
    {
        public static readonly DependencyProperty MarkdownProperty =
            DependencyProperty.Register(nameof(Markdown), typeof(string), typeof(MarkdownScrollViewer),
                new PropertyMetadata(null, OnMarkdownChanged));

        public string Markdown
        {
            get { return (string)this.GetValue(MarkdownProperty); }
            set { this.SetValue(MarkdownProperty, value); }
        }

        private static void OnMarkdownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (MarkdownScrollViewer)d;
            viewer.Document = new FlowDocument(new Paragraph(new Run((string)e.NewValue ?? string.Empty)));
        }
    }
}
