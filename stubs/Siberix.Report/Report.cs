// Stand-in for Siberix.Report (the Siberix Report Writer, which lays out report XML and publishes
// it as PDF): a plain stand-in. Load reads the report XML; the layout renderer is not rebuilt:
// Publish writes a PDF (through PdfPig) holding the report's Text items in document order, a line
// each, with no layout, a new page when one is full, in a standard font (a character its
// StandardEncoding lacks is written as '?'). A "=Callback.name" content is the merge code the
// Callback answers.
using System.Xml.Linq;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts;
using UglyToad.PdfPig.Fonts.Encodings;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Siberix.Report
{
    public enum FileFormat
    {
        PDF
    }

    public class ReportInfo
    {
        public string Title { get; set; }
    }

    public class Report
    {
        public ICallback Callback { get; set; }

        public ReportInfo Info { get; } = new ReportInfo();

        internal XDocument Document { get; private set; }

        public void Load(Stream stream)
        {
            Document = XDocument.Load(stream);
        }

        public void Publish(Stream stream, FileFormat format)
        {
            if (Document == null)
                throw new InvalidOperationException("No report has been loaded");

            const double margin = 50, fontSize = 11, lineHeight = 14;
            var builder = new PdfDocumentBuilder();
            builder.DocumentInformation.Title = Info.Title;
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            PdfPageBuilder page = builder.AddPage(PageSize.A4);
            double y = page.PageSize.Height - margin;
            foreach (string line in TextItems().SelectMany(t => t.Split('\n')))
            {
                if (y < margin)
                {
                    page = builder.AddPage(PageSize.A4);
                    y = page.PageSize.Height - margin;
                }
                string writable = new string(line.TrimEnd('\r').Select(c => StandardCharacters.Contains(c) ? c : char.IsWhiteSpace(c) ? ' ' : '?').ToArray());
                page.AddText(writable, fontSize, new PdfPoint(margin, y), font);
                y -= lineHeight;
            }
            byte[] pdf = builder.Build();
            stream.Write(pdf, 0, pdf.Length);
        }

        /// <summary>
        /// Each character the standard font's StandardEncoding holds: PdfPig writes these, passed as
        /// themselves, at their code; any other comes out as another glyph ("é" as the "Ø" at 0xE9)
        /// or is refused.
        /// </summary>
        private static readonly HashSet<char> StandardCharacters = StandardEncoding.Instance.CodeToNameMap.Values
            .Select(n => GlyphList.AdobeGlyphList.NameToUnicode(n)[0]).ToHashSet();

        /// <summary>The content of each Text element that is not inside another, in document order.</summary>
        private IEnumerable<string> TextItems()
        {
            foreach (XElement text in Document.Descendants().Where(e => e.Name.LocalName == "Text" && !e.Ancestors().Any(a => a.Name.LocalName == "Text")))
            {
                string content = (string)text.Attribute("Content") ?? text.Value;
                if (content.StartsWith("=Callback.") && Callback != null)
                    content = Callback.OnMergeCode(content.Substring("=Callback.".Length)) ?? string.Empty;
                yield return content;
            }
        }
    }

    /// <summary>Merge codes, styles, fonts and images the report asks its host for.</summary>
    public interface ICallback
    {
        string ResolvePath(string path);
        string OnMergeCode(string name);
        void OnInjector(string name, Text.IText text, Text.Style style, Text.Hyperlink hyperlink);
        void OnInjector(string name, IGroup group);
        void OnInjector(string name, ISite site);
        void OnInjector(string name, ICanvas canvas);
        void OnInjector(string id, IElement element);
        Text.Style GetStyle(string name);
        Stream LoadFont(string path);
        IDrawing OnDrawing(string name);
        Stream LoadImage(string path);
        Stream LoadMetafile(string path);
        void OnLoadStart(IElement element);
        void OnLoadEnd(IElement element);
    }

    public interface IElement { }

    public interface IGroup : IElement { }

    public interface ISite : IElement { }

    public interface ICanvas { }

    public interface IDrawing { }
}

namespace Siberix.Report.Text
{
    public interface IText { }

    public class Style
    {
        public string Name { get; set; }
    }

    public class Hyperlink
    {
        public string Url { get; set; }
    }
}
