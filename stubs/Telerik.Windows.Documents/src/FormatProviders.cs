// Stand-in for Telerik UI for WPF: the rich-text format providers of
// Telerik.Windows.Documents.FormatProviders (XAML, HTML, PDF, DOCX). Importing and exporting need
// Telerik's engine, which is not rebuilt.
using System;
using System.IO;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders
{
    public abstract class DocumentFormatProviderBase
    {
        public abstract string Name { get; }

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
    public class XamlFormatProvider : TextBasedFormatProvider
    {
        public override string Name
        {
            get { return "XamlFormatProvider"; }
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
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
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

        public PdfExportSettings ExportSettings { get; set; } = new PdfExportSettings();
    }
}

namespace Telerik.Windows.Documents.FormatProviders.OpenXml.Docx
{
    public class DocxFormatProvider : DocumentFormatProviderBase
    {
        public override string Name
        {
            get { return "DocxFormatProvider"; }
        }
    }
}
