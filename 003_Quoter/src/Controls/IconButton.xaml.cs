/*
 * RadButton that shows a FontAwesome icon next to its content and lets the icon colour be set
 * separately. OnApplyTemplate looks up the named parts PART_Icon, PART_Content and PART_Label. A
 * change to Icon or IconColor then passes through OnIconChanged to UpdateIcon, which copies the
 * glyph and brushes onto those parts. Until the template has been applied, _icon is null and
 * UpdateIcon does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Quoter.UtilityClasses.ThemeAwareColourBehavior;
using Telerik.Windows.Controls;

namespace Quoter.Controls
{
    /// <summary>
    /// Interaction logic for IconButton.xaml
    /// </summary>
    [TemplatePart(Name = "PART_Icon", Type = typeof(FontAwesome5.FontAwesome))]
    [TemplatePart(Name = "PART_Content", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_Label", Type = typeof(Label))]
    public partial class IconButton : RadButton
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon",
            typeof(FontAwesome5.EFontAwesomeIcon),
            typeof(IconButton),
            new PropertyMetadata(FontAwesome5.EFontAwesomeIcon.None, OnIconChanged));

        private FontAwesome5.FontAwesome _icon;
        private ContentPresenter _content;
        private Label _label;
        public FontAwesome5.EFontAwesomeIcon Icon
        {
            get
            {
                return (FontAwesome5.EFontAwesomeIcon)GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Registered as the change callback for both Icon and IconColor, so a change to either
            // one refreshes the visuals.
            IconButton btn = d as IconButton;

            btn.UpdateIcon();
        }

        public Brush IconColor
        {
            get
            {
                // Falls back to the button's Foreground when no IconColor is set, so this returns
                // null only when both are unset.
                return GetValue(IconColorProperty) as Brush ?? Foreground;
            }
            set
            {
                SetValue(IconColorProperty, value);
            }
        }

        public static readonly DependencyProperty IconColorProperty = DependencyProperty.Register("IconColor",
                typeof(Brush),
                typeof(IconButton),
                new PropertyMetadata(default(Brush), OnIconChanged));

        public IconButton()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template lacks a part or the part has another type, the `as` cast leaves that
            // field null instead of throwing.
            _icon = GetTemplateChild("PART_Icon") as FontAwesome5.FontAwesome;
            _content = GetTemplateChild("PART_Content") as ContentPresenter;
            _label = GetTemplateChild("PART_Label") as Label;
        }

        internal void UpdateIcon()
        {
            if (_icon != null)
            {
                _icon.Icon = Icon;
                var color = this.IconColor;
                if (color == null)
                {
                    // Only reached when neither IconColor nor Foreground supplies a brush; the
                    // theme's foreground brush is then requested from ThemeColourConverter.
                    var converter = new ThemeColourConverter(ThemeColourConverter.ThemeColourSelection.Foreground);
                    color = converter.Convert(ThemeColourConverter.ThemeColourSelection.Foreground, null, null, null) as Brush;
                }
                _icon.Foreground = IconColor;
                _label.Foreground = color;
            }
        }
    }
}
