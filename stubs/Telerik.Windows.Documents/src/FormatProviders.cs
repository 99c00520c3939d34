// Stand-in for Telerik UI for WPF: the rich-text format providers of
// Telerik.Windows.Documents.FormatProviders (XAML, HTML, PDF, DOCX), plain. XAML is read and written
// as sections, paragraphs, spans (their Text) and merge fields (a FieldRangeStart holding its field as
// an element of the field's CLR type, its string properties as attributes); HTML export writes a <p>
// per paragraph with its spans' text; PDF export writes each paragraph's text as a line through
// PdfPig (the paragraphs of table cells too). Formatting and images are not written, nor tables to
// XAML; DOCX is not available.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders
{
    public abstract class DocumentFormatProviderBase
    {
        public abstract string Name { get; }

        /// <summary>
        /// The base Import(Stream) and Export(RadDocument, Stream) throw in this stub for every
        /// provider that does not override them, whereas Telerik's providers read and write their
        /// formats through streams.
        /// </summary>
        public virtual RadDocument Import(Stream input)
        {
            throw StandIn.NotAvailable(this.Name + " import");
        }

        public virtual void Export(RadDocument document, Stream output)
        {
            throw StandIn.NotAvailable(this.Name + " export");
        }
    }

    /// <summary>A provider whose format is text, so it also imports from and exports to strings.</summary>
    public abstract class TextBasedFormatProvider : DocumentFormatProviderBase
    {
        public virtual RadDocument Import(string input)
        {
            throw StandIn.NotAvailable(this.Name + " import");
        }

        public virtual string Export(RadDocument document)
        {
            throw StandIn.NotAvailable(this.Name + " export");
        }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Xaml
{
    /// <summary>
    /// Only the string overloads are overridden here, so importing from or exporting to a stream
    /// throws in this stub, unlike Telerik's XamlFormatProvider, which also works with streams.
    /// </summary>
    public class XamlFormatProvider : TextBasedFormatProvider
    {
        private static readonly XNamespace ModelNamespace = "clr-namespace:Telerik.Windows.Documents.Model;assembly=Telerik.Windows.Documents";

        public override string Name
        {
            get { return "XamlFormatProvider"; }
        }

        /// <summary>Reads the elements by their local names, whatever their namespace; others are skipped.</summary>
        public override RadDocument Import(string input)
        {
            var document = new RadDocument();
            foreach (XElement xSection in XDocument.Parse(input).Root.Elements().Where(e => e.Name.LocalName == "Section"))
            {
                var section = new Section();
                foreach (XElement xParagraph in xSection.Elements().Where(e => e.Name.LocalName == "Paragraph"))
                {
                    var paragraph = new Paragraph();
                    foreach (XElement xInline in xParagraph.Elements())
                    {
                        if (xInline.Name.LocalName == "Span")
                        {
                            paragraph.Inlines.Add(new Span((string)xInline.Attribute("Text") ?? string.Empty));
                        }
                        else if (xInline.Name.LocalName == "FieldRangeStart" && ImportField(xInline.Elements().FirstOrDefault()) is Field field)
                        {
                            paragraph.Inlines.Add(new FieldRangeStart { Field = field });
                        }
                    }
                    section.Children.Add(paragraph);
                }
                document.Children.Add(section);
            }
            return document;
        }

        public override string Export(RadDocument document)
        {
            var root = new XElement(ModelNamespace + "RadDocument", new XAttribute(XNamespace.Xmlns + "t", ModelNamespace.NamespaceName));
            foreach (Section section in document.Sections)
            {
                var xSection = new XElement(ModelNamespace + "Section");
                foreach (Paragraph paragraph in section.Children.OfType<Paragraph>())
                {
                    var xParagraph = new XElement(ModelNamespace + "Paragraph");
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        if (inline is Span span && !string.IsNullOrEmpty(span.Text))
                        {
                            xParagraph.Add(new XElement(ModelNamespace + "Span", new XAttribute("Text", span.Text)));
                        }
                        else if (inline is FieldRangeStart fieldStart && fieldStart.Field != null)
                        {
                            xParagraph.Add(new XElement(ModelNamespace + "FieldRangeStart", ExportField(fieldStart.Field)));
                        }
                    }
                    xSection.Add(xParagraph);
                }
                root.Add(xSection);
            }
            return root.ToString();
        }

        /// <summary>The field of the element's CLR type (clr-namespace:NS;assembly=A), or null when there is none.</summary>
        private static Field ImportField(XElement xField)
        {
            string clrNamespace = xField?.Name.NamespaceName;
            if (clrNamespace == null || !clrNamespace.StartsWith("clr-namespace:"))
            {
                return null;
            }
            string[] parts = clrNamespace.Substring("clr-namespace:".Length).Split(new[] { ";assembly=" }, StringSplitOptions.None);
            Type type = Type.GetType(parts[0] + "." + xField.Name.LocalName + (parts.Length > 1 ? ", " + parts[1] : string.Empty));
            if (type == null || !typeof(Field).IsAssignableFrom(type))
            {
                return null;
            }
            var field = (Field)Activator.CreateInstance(type);
            foreach (XAttribute attribute in xField.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var property = type.GetProperty(attribute.Name.LocalName);
                if (property != null && property.CanWrite && property.PropertyType == typeof(string))
                {
                    property.SetValue(field, attribute.Value);
                }
            }
            return field;
        }

        private static XElement ExportField(Field field)
        {
            Type type = field.GetType();
            XNamespace ns = "clr-namespace:" + type.Namespace + ";assembly=" + type.Assembly.GetName().Name;
            return new XElement(ns + type.Name,
                type.GetProperties()
                    .Where(p => p.CanWrite && p.PropertyType == typeof(string) && p.GetValue(field) != null)
                    .Select(p => new XAttribute(p.Name, p.GetValue(field))));
        }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public enum ImageExportMode
    {
        None,
        AutomaticInline,
        ImageExportingEvent,
        InMemory,
    }

    public enum StylesExportMode
    {
        Classes,
        Inline,
    }

    public class ImageExportingEventArgs : EventArgs
    {
        public ImageExportingEventArgs(ImageInline image)
        {
            this.Image = image;
        }

        public ImageInline Image { get; private set; }

        /// <summary>The src attribute the exported img element gets.</summary>
        public string Src { get; set; }
    }

    public class HtmlExportSettings
    {
        public ImageExportMode ImageExportMode { get; set; }

        public StylesExportMode StylesExportMode { get; set; }

        public event EventHandler<ImageExportingEventArgs> ImageExporting;

        protected internal virtual void OnImageExporting(ImageExportingEventArgs args)
        {
            this.ImageExporting?.Invoke(this, args);
        }
    }

    public class HtmlFormatProvider : TextBasedFormatProvider
    {
        public override string Name
        {
            get { return "HtmlFormatProvider"; }
        }

        public HtmlExportSettings ExportSettings { get; set; } = new HtmlExportSettings();

        /// <summary>
        /// ExportSettings is never read in this stub: no styles are written and ImageExporting is
        /// never raised, whereas Telerik honours ImageExportMode and StylesExportMode and raises
        /// ImageExporting in the ImageExportingEvent mode. Import is not overridden, so importing
        /// HTML throws here, unlike Telerik's HtmlFormatProvider.
        /// </summary>
        public override string Export(RadDocument document)
        {
            var paragraphs = document.EnumerateDescendants().OfType<Paragraph>()
                .Select(p => "<p>" + WebUtility.HtmlEncode(string.Concat(p.Inlines.OfType<Span>().Select(s => s.Text))) + "</p>");
            return "<html><body>" + string.Join(Environment.NewLine, paragraphs) + "</body></html>";
        }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
    using UglyToad.PdfPig.Content;
    using UglyToad.PdfPig.Core;
    using UglyToad.PdfPig.Fonts;
    using UglyToad.PdfPig.Fonts.Encodings;
    using UglyToad.PdfPig.Fonts.Standard14Fonts;
    using UglyToad.PdfPig.Writer;

    public enum PdfImagesCompressionMode
    {
        None,
        Automatic,
    }

    public enum PdfContentsCompressionMode
    {
        None,
        Automatic,
    }

    public class PdfExportSettings
    {
        public PdfImagesCompressionMode ImagesCompressionMode { get; set; }

        public int ImagesDeflaterCompressionLevel { get; set; }

        public PdfContentsCompressionMode ContentsCompressionMode { get; set; }

        public int ContentsDeflaterCompressionLevel { get; set; }
    }

    public class PdfFormatProvider : DocumentFormatProviderBase
    {
        public override string Name
        {
            get { return "PdfFormatProvider"; }
        }

        /// <summary>
        /// Export never reads these settings in this stub, so the compression modes and levels have
        /// no effect, unlike Telerik, where they set how images and page contents are compressed.
        /// </summary>
        public PdfExportSettings ExportSettings { get; set; } = new PdfExportSettings();

        /// <summary>Each paragraph's text as a line, in a standard font (a character its StandardEncoding lacks is written as '?'), a new page when one is full.</summary>
        public override void Export(RadDocument document, Stream output)
        {
            const double margin = 50, fontSize = 11, lineHeight = 14;
            var builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            PdfPageBuilder page = builder.AddPage(PageSize.A4);
            double y = page.PageSize.Height - margin;
            foreach (Paragraph paragraph in document.EnumerateDescendants().OfType<Paragraph>())
            {
                if (y < margin)
                {
                    page = builder.AddPage(PageSize.A4);
                    y = page.PageSize.Height - margin;
                }
                string text = string.Concat(paragraph.Inlines.OfType<Span>().Select(s => s.Text));
                string writable = new string(text.Select(c => StandardCharacters.Contains(c) ? c : char.IsWhiteSpace(c) ? ' ' : '?').ToArray());
                page.AddText(writable, fontSize, new PdfPoint(margin, y), font);
                y -= lineHeight;
            }
            byte[] pdf = builder.Build();
            output.Write(pdf, 0, pdf.Length);
        }

        /// <summary>
        /// Each character the standard font's StandardEncoding holds: PdfPig writes these, passed as
        /// themselves, at their code; any other comes out as another glyph ("é" as the "Ø" at 0xE9)
        /// or is refused.
        /// </summary>
        private static readonly HashSet<char> StandardCharacters = StandardEncoding.Instance.CodeToNameMap.Values
            .Select(n => GlyphList.AdobeGlyphList.NameToUnicode(n)[0]).ToHashSet();
    }
}

namespace Telerik.Windows.Documents.FormatProviders.OpenXml.Docx
{
    /// <summary>
    /// Neither Import nor Export is overridden, so both throw in this stub, unlike Telerik's
    /// DocxFormatProvider, which reads and writes DOCX documents.
    /// </summary>
    public class DocxFormatProvider : DocumentFormatProviderBase
    {
        public override string Name
        {
            get { return "DocxFormatProvider"; }
        }
    }
}
