// Stand-in for Telerik Document Processing's WPF-flavour PDF model (Telerik.Windows.Documents.Fixed.*):
// a plain in-memory document model of pages, content elements, annotations and AcroForm fields, with
// only the members the callers use. Import keeps the PDF's bytes and one page per PDF page (counted
// with PdfPig), with no content read from them; Export writes those bytes back, so the fields the code
// adds stay in the model and are not drawn.
using System.Collections;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Fixed.Model.Annotations;
using Telerik.Windows.Documents.Fixed.Model.Common;
using Telerik.Windows.Documents.Fixed.Model.InteractiveForms;
using Telerik.Windows.Documents.Fixed.Model.Text;

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        /// <summary>Reads the whole PDF, from its start, whatever the stream's position.</summary>
        public Model.RadFixedDocument Import(System.IO.Stream input)
        {
            using var copy = new System.IO.MemoryStream();
            if (input.CanSeek)
                input.Position = 0;
            input.CopyTo(copy);
            var document = new Model.RadFixedDocument { PdfBytes = copy.ToArray() };
            // Only the page count is taken from the PDF. The pages get no size or annotations, and
            // AcroForm lists none of the file's existing fields, whereas Telerik's import reads
            // them.
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(document.PdfBytes))
            {
                for (int i = 0; i < pdf.NumberOfPages; i++)
                    document.Pages.Add(new Model.RadFixedPage());
            }
            return document;
        }

        public void Export(Model.RadFixedDocument document, System.IO.Stream output)
        {
            // A document made with new rather than by Import has null PdfBytes, so this call
            // throws instead of writing a new PDF from the model as Telerik does.
            output.Write(document.PdfBytes, 0, document.PdfBytes.Length);
        }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model
{
    public class RadFixedDocument
    {
        public List<RadFixedPage> Pages { get; } = new List<RadFixedPage>();

        public AcroForm AcroForm { get; } = new AcroForm();

        /// <summary>The imported PDF.</summary>
        internal byte[] PdfBytes { get; set; }
    }

    /// <summary>
    /// Unlike Telerik's page, this one has no Size property.
    /// </summary>
    public class RadFixedPage : IContentRootElement
    {
        public ContentElementCollection Content { get; } = new ContentElementCollection();

        public List<Annotation> Annotations { get; } = new List<Annotation>();
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Common
{
    /// <summary>Something content can be drawn into: a page or a form source.</summary>
    public interface IContentRootElement
    {
        ContentElementCollection Content { get; }
    }

    public abstract class ContentElementBase
    {
        public Data.MatrixPosition Position { get; } = new Data.MatrixPosition();

        public Clipping Clipping { get; set; }
    }

    public class ContentElementCollection : IEnumerable<ContentElementBase>
    {
        private readonly List<ContentElementBase> _elements = new List<ContentElementBase>();

        public void Add(ContentElementBase element) => _elements.Add(element);

        public TextFragment AddTextFragment(string text)
        {
            var fragment = new TextFragment { Text = text };
            _elements.Add(fragment);
            return fragment;
        }

        public IEnumerator<ContentElementBase> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Clipping
    {
        public Graphics.GeometryBase Clip { get; set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Data
{
    /// <summary>A position held as a transformation matrix.</summary>
    public class MatrixPosition
    {
        private Matrix _matrix = Matrix.Identity;

        public Matrix Matrix => _matrix;

        public void Translate(double offsetX, double offsetY) => _matrix.Translate(offsetX, offsetY);
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.ColorSpaces
{
    public abstract class ColorBase { }

    public class RgbColor : ColorBase
    {
        public RgbColor(byte r, byte g, byte b) : this(255, r, g, b) { }

        public RgbColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
    }

    public static class RgbColors
    {
        public static RgbColor Black { get; } = new RgbColor(0, 0, 0);
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Graphics
{
    public enum RenderingMode
    {
        Fill,
        Stroke,
        FillAndStroke,
        None
    }

    public enum LineCap
    {
        Flat,
        Round,
        Square
    }

    public enum LineJoin
    {
        Miter,
        Round,
        Bevel
    }

    public class GeometryBase
    {
        public Rect Bounds { get; set; }
    }

    public class Path : ContentElementBase
    {
        public GeometryBase Geometry { get; set; }
        public bool IsStroked { get; set; }
        public bool IsFilled { get; set; }
        public ColorSpaces.ColorBase Fill { get; set; }
        public ColorSpaces.ColorBase Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public IEnumerable<double> StrokeDashArray { get; set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Resources
{
    public class FontBase
    {
        public string Name { get; set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Text
{
    using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
    using Telerik.Windows.Documents.Fixed.Model.Graphics;

    public class TextFragment : ContentElementBase
    {
        public string Text { get; set; }
        public Resources.FontBase Font { get; set; }
        public double FontSize { get; set; }
        public ColorBase Fill { get; set; }
        public ColorBase Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public double MiterLimit { get; set; }
        public IEnumerable<double> StrokeDashArray { get; set; }
        public double StrokeDashOffset { get; set; }
        public LineCap StrokeLineCap { get; set; }
        public LineJoin StrokeLineJoin { get; set; }
        public RenderingMode RenderingMode { get; set; }
        public double? CharacterSpacing { get; set; }
        public double? WordSpacing { get; set; }
        public double? HorizontalScaling { get; set; }
        public double? TextRise { get; set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Objects
{
    /// <summary>Reusable content (a form XObject) with its own size.</summary>
    public class FormSource : IContentRootElement
    {
        public Size Size { get; set; }

        public ContentElementCollection Content { get; } = new ContentElementCollection();
    }

    public class Form : ContentElementBase
    {
        public FormSource FormSource { get; set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing.Flow
{
    public enum UnderlinePattern
    {
        None,
        Single
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing
{
    using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
    using Telerik.Windows.Documents.Fixed.Model.Graphics;
    using Telerik.Windows.Documents.Fixed.Model.Objects;

    /// <summary>Text settings for drawn or field text.</summary>
    public class TextProperties
    {
        public Resources.FontBase Font { get; set; }
        public double FontSize { get; set; }
        public ColorBase Fill { get; set; }
        public ColorBase Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public double MiterLimit { get; set; }
        public IEnumerable<double> StrokeDashArray { get; set; }
        public double StrokeDashOffset { get; set; }
        public LineCap StrokeLineCap { get; set; }
        public LineJoin StrokeLineJoin { get; set; }
        public RenderingMode RenderingMode { get; set; }
        public double? CharacterSpacing { get; set; }
        public double? WordSpacing { get; set; }
        public double? HorizontalScaling { get; set; }
        public double? TextRise { get; set; }
        public Flow.UnderlinePattern UnderlinePattern { get; set; }
    }

    public class GraphicProperties
    {
        public ColorBase FillColor { get; set; }
        public ColorBase StrokeColor { get; set; }
        public double StrokeThickness { get; set; }
    }

    /// <summary>Draws text and forms into a page or form source at its current position.</summary>
    public class FixedContentEditor
    {
        private readonly IContentRootElement _root;

        public FixedContentEditor(IContentRootElement root)
        {
            _root = root;
        }

        public TextProperties TextProperties { get; } = new TextProperties();

        public GraphicProperties GraphicProperties { get; } = new GraphicProperties();

        public Data.MatrixPosition Position { get; } = new Data.MatrixPosition();

        public void DrawText(string text)
        {
            // Only the translation of Position is used, so rotation and scale are dropped.
            // TextProperties members not copied below have no effect, while Telerik's editor draws
            // with the full matrix.
            TextFragment fragment = _root.Content.AddTextFragment(text);
            fragment.Font = TextProperties.Font;
            fragment.FontSize = TextProperties.FontSize;
            fragment.CharacterSpacing = TextProperties.CharacterSpacing;
            fragment.WordSpacing = TextProperties.WordSpacing;
            fragment.HorizontalScaling = TextProperties.HorizontalScaling;
            fragment.RenderingMode = TextProperties.RenderingMode;
            fragment.Fill = GraphicProperties.FillColor;
            fragment.Stroke = GraphicProperties.StrokeColor;
            fragment.StrokeThickness = GraphicProperties.StrokeThickness;
            fragment.Position.Translate(Position.Matrix.OffsetX, Position.Matrix.OffsetY);
        }

        public void DrawForm(FormSource source)
        {
            var form = new Form { FormSource = source };
            // Like DrawText, places the form by translation only.
            form.Position.Translate(Position.Matrix.OffsetX, Position.Matrix.OffsetY);
            _root.Content.Add(form);
        }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Annotations
{
    using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
    using Telerik.Windows.Documents.Fixed.Model.Editing;
    using Telerik.Windows.Documents.Fixed.Model.Objects;

    public enum AnnotationBorderStyle
    {
        Solid,
        Dashed,
        Beveled,
        Inset,
        Underline
    }

    public enum HighlightingMode
    {
        NoHighlighting,
        InvertContentOfAnnotationRectangle,
        InvertBorderOfAnnotationRectangle,
        PushAnnotationRectangle
    }

    public class AnnotationBorder
    {
        public double Width { get; set; } = 1;
        public AnnotationBorderStyle Style { get; set; }
        public IEnumerable<double> DashArray { get; set; }
    }

    public abstract class Annotation
    {
        public Rect Rect { get; set; }
        public bool IsPrintable { get; set; } = true;
        public AnnotationBorder Border { get; } = new AnnotationBorder();
    }

    public class AnnotationContentSource
    {
        public FormSource NormalContentSource { get; set; }
    }

    public class AppearanceCharacteristics
    {
        public ColorBase BorderColor { get; set; }
        public ColorBase Background { get; set; }
    }

    public class DynamicAppearanceCharacteristics : AppearanceCharacteristics { }

    public abstract class Widget : Annotation
    {
        public HighlightingMode HighlightingMode { get; set; }
        public AnnotationContentSource Content { get; } = new AnnotationContentSource();
    }

    public abstract class Widget<T> : Widget where T : AppearanceCharacteristics, new()
    {
        public T AppearanceCharacteristics { get; } = new T();
        public TextProperties TextProperties { get; } = new TextProperties();
    }

    /// <summary>A widget whose appearance is built from its field's value.</summary>
    public class VariableContentWidget : Widget<DynamicAppearanceCharacteristics>
    {
        internal Func<string> Value { get; set; }

        /// <summary>Rebuilds the normal appearance as the field value drawn with TextProperties.</summary>
        public void RecalculateContent()
        {
            // Draws just the value text at the form's origin, using the widget's font, size and
            // fill colour. It adds no border or background from AppearanceCharacteristics, which
            // Telerik's widget also draws. For a TextBoxField whose Value is "abc", the new source
            // has the size of Rect and one TextFragment "abc" at 0,0. A null value, or a widget
            // with no Value function, gives an empty fragment.
            var source = new FormSource { Size = Rect.Size };
            var editor = new FixedContentEditor(source);
            editor.TextProperties.Font = TextProperties.Font;
            editor.TextProperties.FontSize = TextProperties.FontSize;
            editor.GraphicProperties.FillColor = TextProperties.Fill;
            editor.DrawText(Value?.Invoke() ?? string.Empty);
            Content.NormalContentSource = source;
        }
    }

    public class SignatureWidget : Widget<DynamicAppearanceCharacteristics>
    {
        /// <summary>Keeps the appearance set in Content, or an empty one of the widget's size.</summary>
        public void RecalculateContent()
        {
            Content.NormalContentSource ??= new FormSource { Size = Rect.Size };
        }
    }

    public class TwoStatesButtonWidget : Widget<AppearanceCharacteristics>
    {
        internal Func<bool> IsOn { get; set; }

        /// <summary>The appearance state the widget shows: "On" or "Off".</summary>
        public string AppearanceState { get; private set; } = "Off";

        public void RecalculateContent()
        {
            AppearanceState = IsOn?.Invoke() == true ? "On" : "Off";
        }
    }

    public class RadioButtonWidget : TwoStatesButtonWidget
    {
        public InteractiveForms.RadioOption Option { get; internal set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.InteractiveForms
{
    public class AcroForm
    {
        public FormFieldCollection FormFields { get; } = new FormFieldCollection();
    }

    public class FormFieldCollection : IEnumerable<FormField>
    {
        private readonly List<FormField> _fields = new List<FormField>();

        public FormField this[string name] => _fields.FirstOrDefault(f => f.Name == name);

        public bool Contains(string name) => _fields.Any(f => f.Name == name);

        public void Add(FormField field)
        {
            if (Contains(field.Name))
                throw new ArgumentException($"A field named {field.Name} already exists");
            _fields.Add(field);
        }

        public IEnumerator<FormField> GetEnumerator() => _fields.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WidgetCollection<T> : IEnumerable<T> where T : Widget, new()
    {
        private readonly List<T> _widgets = new List<T>();
        private readonly Action<T> _attach;

        internal WidgetCollection(Action<T> attach) { _attach = attach; }

        public T AddWidget()
        {
            var widget = new T();
            _attach?.Invoke(widget);
            _widgets.Add(widget);
            return widget;
        }

        public IEnumerator<T> GetEnumerator() => _widgets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class FormField
    {
        protected FormField(string name) { Name = name; }

        public string Name { get; }
        public bool IsRequired { get; set; }
    }

    public class TextBoxField : FormField
    {
        public TextBoxField(string name) : base(name)
        {
            Widgets = new WidgetCollection<VariableContentWidget>(w => w.Value = () => Value);
        }

        public string Value { get; set; }
        public string DefaultValue { get; set; }
        public bool IsMultiline { get; set; }
        public WidgetCollection<VariableContentWidget> Widgets { get; }
    }

    public class CheckBoxField : FormField
    {
        public CheckBoxField(string name) : base(name)
        {
            Widgets = new WidgetCollection<TwoStatesButtonWidget>(w => w.IsOn = () => IsChecked);
        }

        public bool IsChecked { get; set; }
        public WidgetCollection<TwoStatesButtonWidget> Widgets { get; }
    }

    public class SignatureField : FormField
    {
        public SignatureField(string name) : base(name)
        {
            Widgets = new WidgetCollection<SignatureWidget>(null);
        }

        public WidgetCollection<SignatureWidget> Widgets { get; }
    }

    public class ChoiceOption
    {
        public ChoiceOption(string value) { Value = value; }

        public string Value { get; }
    }

    public class ComboBoxField : FormField
    {
        public ComboBoxField(string name) : base(name)
        {
            Widgets = new WidgetCollection<VariableContentWidget>(w => w.Value = () => Value?.Value);
        }

        public List<ChoiceOption> Options { get; } = new List<ChoiceOption>();
        public ChoiceOption Value { get; set; }
        public ChoiceOption DefaultValue { get; set; }
        public bool HasEditableTextBox { get; set; }
        public WidgetCollection<VariableContentWidget> Widgets { get; }
    }

    public class RadioOption
    {
        public RadioOption(string value) { Value = value; }

        public string Value { get; }
    }

    public class RadioButtonField : FormField
    {
        public RadioButtonField(string name) : base(name)
        {
            Widgets = new RadioButtonWidgetCollection(this);
        }

        public List<RadioOption> Options { get; } = new List<RadioOption>();
        public RadioOption Value { get; set; }
        public RadioButtonWidgetCollection Widgets { get; }
    }

    public class RadioButtonWidgetCollection : IEnumerable<RadioButtonWidget>
    {
        private readonly RadioButtonField _field;
        private readonly List<RadioButtonWidget> _widgets = new List<RadioButtonWidget>();

        internal RadioButtonWidgetCollection(RadioButtonField field) { _field = field; }

        /// <summary>Adds a widget that shows "On" while the field's value is its option.</summary>
        public RadioButtonWidget AddWidget(RadioOption option)
        {
            var widget = new RadioButtonWidget { Option = option };
            widget.IsOn = () => _field.Value == option;
            _widgets.Add(widget);
            return widget;
        }

        public IEnumerator<RadioButtonWidget> GetEnumerator() => _widgets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
