// Stand-in for Siberix.Report (the Siberix Report Writer, which lays out report XML and publishes
// it as PDF): a plain stand-in. Load reads the report XML; the layout renderer is not rebuilt, so
// Publish throws NotSupportedException.
using System.Xml.Linq;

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
            throw new NotSupportedException("The Siberix.Report stand-in does not render reports to " + format);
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
