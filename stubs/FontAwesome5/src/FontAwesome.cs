// Stand-in for FontAwesome5: the icon enum and the ImageAwesome, SvgAwesome and FontAwesome
// controls, as plain WPF shapes (they hold the icon and brush; they draw no glyph).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.fontawesome.com/icons/", "FontAwesome5")]
[assembly: XmlnsPrefix("http://schemas.fontawesome.com/icons/", "fa5")]

namespace FontAwesome5
{
    /// <summary>The icons the program names.</summary>
    public enum EFontAwesomeIcon
    {
        None = 0,
        Regular_Star,
        Solid_ArrowCircleDown,
        Solid_ArrowCircleUp,
        Solid_Bell,
        Solid_ChartBar,
        Solid_Check,
        Solid_ClipboardCheck,
        Solid_EllipsisV,
        Solid_Envelope,
        Solid_ExclamationCircle,
        Solid_ExclamationTriangle,
        Solid_Eye,
        Solid_EyeSlash,
        Solid_FileSignature,
        Solid_ListAlt,
        Solid_PaperPlane,
        Solid_Phone_Alt,
        Solid_Question,
        Solid_QuestionCircle,
        Solid_Reply,
        Solid_Star,
        Solid_Times,
        Solid_TimesCircle,
        Solid_Users,
    }

    /// <summary>
    /// Spin, Pulse, Rotation and FlipOrientation, which the FontAwesome5 controls offer, are
    /// missing from all three controls in this stub.
    /// </summary>
    public class ImageAwesome : Image
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(EFontAwesomeIcon), typeof(ImageAwesome), new PropertyMetadata(EFontAwesomeIcon.None));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register(nameof(Foreground), typeof(Brush), typeof(ImageAwesome), new PropertyMetadata(Brushes.Black));

        public EFontAwesomeIcon Icon
        {
            get { return (EFontAwesomeIcon)this.GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)this.GetValue(ForegroundProperty); }
            set { this.SetValue(ForegroundProperty, value); }
        }
    }

    public class SvgAwesome : Viewbox
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(EFontAwesomeIcon), typeof(SvgAwesome), new PropertyMetadata(EFontAwesomeIcon.None));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register(nameof(Foreground), typeof(Brush), typeof(SvgAwesome), new PropertyMetadata(Brushes.Black));

        public EFontAwesomeIcon Icon
        {
            get { return (EFontAwesomeIcon)this.GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)this.GetValue(ForegroundProperty); }
            set { this.SetValue(ForegroundProperty, value); }
        }
    }

    /// <summary>
    /// Here Icon sets no Text or FontFamily, so the TextBlock shows nothing. FontAwesome5's control
    /// sets both from the icon.
    /// </summary>
    public class FontAwesome : TextBlock
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(EFontAwesomeIcon), typeof(FontAwesome), new PropertyMetadata(EFontAwesomeIcon.None));

        public EFontAwesomeIcon Icon
        {
            get { return (EFontAwesomeIcon)this.GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }
    }
}
