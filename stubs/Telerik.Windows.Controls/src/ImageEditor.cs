// Stand-in for Telerik UI for WPF: RadImageEditorUI, RadBitmap and the PNG format provider (Telerik.Windows.Media.Imaging).
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Media.Imaging;
using Telerik.Windows.Media.Imaging.Tools;

namespace Telerik.Windows.Media.Imaging
{
    /// <summary>A bitmap the image editor works on, decoded from a stream.</summary>
    public class RadBitmap
    {
        public RadBitmap(Stream stream)
        {
            var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            Bitmap = decoder.Frames[0];
        }

        public RadBitmap(BitmapSource bitmap) { Bitmap = bitmap; }

        public BitmapSource Bitmap { get; }
        public int Width => Bitmap.PixelWidth;
        public int Height => Bitmap.PixelHeight;
    }

    public class RadImageEditor : Control
    {
        public RadBitmap Image { get; set; }
        /// <summary>
        /// CommitTool only sets this back to null. In this stub no tool changes are applied to
        /// Image, as Telerik applies them on commit.
        /// </summary>
        public ITool ExecutingTool { get; set; }

        /// <summary>Ends the running tool.</summary>
        public void CommitTool() => ExecutingTool = null;
    }
}

namespace Telerik.Windows.Media.Imaging.Tools
{
    public interface ITool
    {
    }

    public class CanvasResizeTool : ITool
    {
    }
}

namespace Telerik.Windows.Media.Imaging.FormatProviders
{
    public class PngFormatProvider
    {
        public void Export(RadBitmap image, Stream output)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image.Bitmap));
            encoder.Save(output);
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadImageEditorUI : Control
    {
        public RadImageEditor ImageEditor { get; } = new RadImageEditor();

        public RadBitmap Image
        {
            get => ImageEditor.Image;
            set => ImageEditor.Image = value;
        }
    }
}
