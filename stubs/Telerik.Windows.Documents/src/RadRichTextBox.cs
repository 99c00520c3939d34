// Stand-in for Telerik UI for WPF: RadRichTextBox (Telerik.Windows.Controls), its XAML data
// provider (Telerik.Windows.Documents.FormatProviders.Xaml.XamlDataProvider) and its ribbon
// (Telerik.Windows.Controls.RichTextBoxUI.RadRichTextBoxRibbonUI). Plain WPF shapes: they draw
// nothing; the box inserts text and merges its document plainly, and the data provider loads its
// XAML into the box.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Controls
{
    public class RadRichTextBox : Control
    {
        private RadDocument document = new RadDocument();

        public RadRichTextBox()
        {
            this.Commands = new RichTextBoxCommands(this);
        }

        public RadDocument Document
        {
            get { return this.document; }
            set
            {
                this.document = value;
            }
        }

        public bool IsSpellCheckingEnabled { get; set; }

        /// <summary>The commands a ribbon binds to.</summary>
        public RichTextBoxCommands Commands { get; private set; }

        public event EventHandler DocumentContentChanged;

        public event EventHandler<StreamFromUriResolvingEventArgs> StreamFromUriResolving;

        /// <summary>
        /// Returns a new document with each merge field replaced by the inlines of the result its
        /// field gives for the current record of this document's data source.
        /// </summary>
        public RadDocument MailMergeCurrentRecord()
        {
            var merged = (RadDocument)this.document.CreateDeepCopy();
            foreach (var fieldStart in merged.EnumerateDescendants().OfType<FieldRangeStart>().Where(f => f.Field is MergeField).ToList())
            {
                fieldStart.Field.Document = this.document;
                DocumentFragment result = fieldStart.Field.GetResult();
                DocumentElementCollection siblings = fieldStart.Parent.Children;
                int index = siblings.IndexOf(fieldStart);
                siblings.RemoveAt(index);
                foreach (var inline in (result?.Blocks ?? Enumerable.Empty<DocumentElement>()).SelectMany(b => b.Children).ToList())
                {
                    siblings.Insert(index++, inline.CreateDeepCopy());
                }
            }
            return merged;
        }

        /// <summary>Inserts text at the caret.</summary>
        public void Insert(string text)
        {
            new RadDocumentEditor(this.document).Insert(text);
            this.DocumentContentChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The command set of one rich-text box.</summary>
    public class RichTextBoxCommands
    {
        internal RichTextBoxCommands(RadRichTextBox owner)
        {
            this.Owner = owner;
        }

        public RadRichTextBox Owner { get; private set; }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Xaml
{
    /// <summary>Binds the XAML text of a document to a rich-text box: the XAML is imported into the box's document.</summary>
    public class XamlDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty RichTextBoxProperty =
            DependencyProperty.Register(nameof(RichTextBox), typeof(Telerik.Windows.Controls.RadRichTextBox), typeof(XamlDataProvider),
                new PropertyMetadata(null, (d, e) => ((XamlDataProvider)d).Load()));

        public static readonly DependencyProperty XamlProperty =
            DependencyProperty.Register(nameof(Xaml), typeof(string), typeof(XamlDataProvider),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((XamlDataProvider)d).Load()));

        public Telerik.Windows.Controls.RadRichTextBox RichTextBox
        {
            get { return (Telerik.Windows.Controls.RadRichTextBox)this.GetValue(RichTextBoxProperty); }
            set { this.SetValue(RichTextBoxProperty, value); }
        }

        public string Xaml
        {
            get { return (string)this.GetValue(XamlProperty); }
            set { this.SetValue(XamlProperty, value); }
        }

        private void Load()
        {
            if (this.RichTextBox != null && !string.IsNullOrEmpty(this.Xaml))
            {
                this.RichTextBox.Document = new XamlFormatProvider().Import(this.Xaml);
            }
        }
    }
}

namespace Telerik.Windows.Controls.RichTextBoxUI
{
    /// <summary>The ribbon of a rich-text box; its tabs are its items.</summary>
    public class RadRichTextBoxRibbonUI : ItemsControl
    {
        public static readonly DependencyProperty MinimizeButtonVisibilityProperty =
            DependencyProperty.Register(nameof(MinimizeButtonVisibility), typeof(Visibility), typeof(RadRichTextBoxRibbonUI),
                new PropertyMetadata(Visibility.Collapsed));

        public Collection<object> ContextualGroups { get; } = new Collection<object>();

        public Visibility MinimizeButtonVisibility
        {
            get { return (Visibility)this.GetValue(MinimizeButtonVisibilityProperty); }
            set { this.SetValue(MinimizeButtonVisibilityProperty, value); }
        }
    }
}
