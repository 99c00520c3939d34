/*
 * A Telerik RadButton whose content is a horizontal StackPanel holding an Image followed by a
 * TextBlock. Five dependency properties (Image, Text, ImageWidth, ImageHeight and InternalPadding)
 * pass each change through a static callback to an internal setter, which updates the matching
 * child element. Change callbacks do not run for default values, so the SizeChanged handler
 * reapplies the size and padding values whenever the button is resized.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
namespace Quoter
{
    public class ImageButton: Telerik.Windows.Controls.RadButton
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register
            ("Image", typeof(ImageSource), typeof(ImageButton), new UIPropertyMetadata(null, Image_PropertyChanged));
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
        private static void Image_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            (dobj as ImageButton).SetImage(e.NewValue as ImageSource);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register
            ("Text", typeof(string), typeof(ImageButton), new UIPropertyMetadata(null, Text_PropertyChanged));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        private static void Text_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            (dobj as ImageButton).SetText(e.NewValue as string);
        }

        /// <summary>
        /// Defaults to 16; this default first reaches the Image through the SizeChanged handler,
        /// because a default raises no change callback.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register
            ("ImageWidth", typeof(double), typeof(ImageButton), new UIPropertyMetadata(16.0, ImageWidth_PropertyChanged));
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }
        private static void ImageWidth_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            (dobj as ImageButton).SetImageWidth((double)e.NewValue);
        }

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register
            ("ImageHeight", typeof(double), typeof(ImageButton), new UIPropertyMetadata(16.0, ImageHeight_PropertyChanged));
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        private static void ImageHeight_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            (dobj as ImageButton).SetImageHeight((double)e.NewValue);
        }

        /// <summary>
        /// Defaults to 1.0, while the constructor starts the panel margin at 5 from _padding.
        /// Example: with InternalPadding left unset, the margin is 5 until the first SizeChanged,
        /// then 1.
        /// </summary>
        public static readonly DependencyProperty InternalPaddingProperty = DependencyProperty.Register
            ("InternalPadding", typeof(double), typeof(ImageButton), new UIPropertyMetadata(1.0, InternalPadding_PropertyChanged));
        public double InternalPadding
        {
            get { return (double)GetValue(InternalPaddingProperty); }
            set { SetValue(InternalPaddingProperty, value); }
        }
        private static void InternalPadding_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            (dobj as ImageButton).SetInternalPadding((double)e.NewValue);
        }

        Image _image = null;
        TextBlock _textBlock = null;
        /// <summary>
        /// Starting padding used for the panel margin and for the gap to the right of the image.
        /// SetInternalPadding later updates the panel margin but not that gap.
        /// </summary>
        double _padding = 5.0;

        StackPanel _panel = null;

        public ImageButton() : base()
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            panel.Margin = new Thickness(_padding);
            _image = new Image();
            _image.Margin = new Thickness(0, 0, _padding, 0);
            panel.Children.Add(_image);
            _textBlock = new TextBlock();
            _textBlock.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(_textBlock);
            Content = panel;
            this.SizeChanged += new SizeChangedEventHandler(ImageButton_SizeChanged);
            _panel = panel;
        }

        /// <summary>
        /// Reapplies the current property values so that defaults, which raise no change callbacks,
        /// reach the child elements.
        /// </summary>
        void ImageButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetImageHeight(this.ImageHeight);
            SetImageWidth(ImageWidth);
            SetInternalPadding(InternalPadding);
        }

        internal void SetImage(ImageSource img)
        {
            _image.Source = img;
        }
        internal void SetText(string text)
        {
            _textBlock.Text = text;
        }
        internal void SetImageWidth(double width)
        {
            _image.Width = width;
        }
        internal void SetImageHeight(double height)
        {
            _image.Height = height;
        }
        internal void SetInternalPadding(double padding)
        {
            _padding = padding;
            if (_panel != null)
                _panel.Margin = new Thickness(padding);
        }
    }
}
