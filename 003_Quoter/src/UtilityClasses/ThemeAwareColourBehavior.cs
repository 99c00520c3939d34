/*
 * Lets XAML flag an element with boolean attached properties so that its background or foreground
 * brush is bound to a colour picked for the application's current theme. Setting any flag hooks
 * the element's Loaded event, guarded by the IsSubscribed attached property, and refreshes the
 * element at once if it is already loaded. On each refresh, OnElementLoaded reads the theme name
 * from the settings. It picks the brush property that fits the element's type and binds it to that
 * theme string through ThemeColourConverter, passing the element's current brush as the fallback.
 * The converter maps the lowercased theme name and a colour role to a brush.
 */
using CommonExtensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// Attached properties that bind an element's colours to the current theme
    /// </summary>
    public static class ThemeAwareColourBehavior
    {
        /// <summary>
        /// True binds the element's background to the theme's background colour.
        /// GetBackgroundProperty chooses the brush property by control type.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
                DependencyProperty.RegisterAttached("Background", typeof(bool), typeof(ThemeAwareColourBehavior), new PropertyMetadata(OnBackgroundPropertyChanged));

        /// <summary>
        /// True binds the background to the theme's accent colour. It targets the same property as
        /// Background and is applied after it, so when both are true the accent binding replaces
        /// the background one.
        /// </summary>
        public static readonly DependencyProperty BackgroundAccentProperty =
                DependencyProperty.RegisterAttached("BackgroundAccent", typeof(bool), typeof(ThemeAwareColourBehavior), new PropertyMetadata(OnBackgroundAccentPropertyChanged));

        /// <summary>
        /// True binds the foreground to the theme's text colour, or an IconButton's icon colour, as
        /// chosen by GetForegroundProperty.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
                DependencyProperty.RegisterAttached("Foreground", typeof(bool), typeof(ThemeAwareColourBehavior), new PropertyMetadata(OnForegroundPropertyChanged));

        /// <summary>
        /// Targets the same property as Foreground and is applied after it in OnElementLoaded, so
        /// it wins when both are true.
        /// </summary>
        public static readonly DependencyProperty ForegroundAccentProperty =
                DependencyProperty.RegisterAttached("ForegroundAccent", typeof(bool), typeof(ThemeAwareColourBehavior), new PropertyMetadata(OnForegroundAccentPropertyChanged));

        /// <summary>
        /// Applied last of the three foreground flags, so with Foreground, ForegroundAccent and
        /// ForegroundHeader all true, the header colour is the one left bound.
        /// </summary>
        public static readonly DependencyProperty ForegroundHeaderProperty =
                DependencyProperty.RegisterAttached("ForegroundHeader", typeof(bool), typeof(ThemeAwareColourBehavior), new PropertyMetadata(OnForegroundHeaderPropertyChanged));

        /// <summary>
        /// Records that OnElementLoaded is already hooked to this element's Loaded event, so
        /// setting a second colour flag to true does not add a second handler.
        /// </summary>
        public static readonly DependencyProperty IsSubscribedProperty =
                DependencyProperty.RegisterAttached("IsSubscribedProperty", typeof(bool), typeof(ThemeAwareColourBehavior), new PropertyMetadata(OnIsSubscribedPropertyChanged));

        public static bool GetBackground(DependencyObject obj)
        {
            return (bool)obj.GetValue(BackgroundProperty);
        }

        /// <summary>
        /// Example: setting Background to true on an element that is not yet subscribed adds the
        /// Loaded handler, marks the element subscribed, and then colours it now only if it is
        /// already loaded. A later BackgroundAccent=true sees IsSubscribed and skips the hook.
        /// Elements that are not FrameworkElements are ignored, because they have no Loaded event
        /// to hook here.
        /// </summary>
        private static void OnBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement uie = d as FrameworkElement;
            if (uie != null)
            {
                if (!GetIsSubscribed(d))
                {
                    uie.Loaded += OnElementLoaded;
                }
                if ((bool)args.NewValue)
                {
                    SetIsSubscribed(d, true);
                    RefreshColoursOnLoadedElement(d);
                }
                else
                {
                    // The refresh re-reads every flag, so setting this one to false still
                    // re-applies whichever other flags are true.
                    RefreshColoursOnLoadedElement(d);
                }
            }
        }

        public static void SetBackground(DependencyObject obj, bool value)
        {
            obj.SetValue(BackgroundProperty, value);
        }

        public static bool GetBackgroundAccent(DependencyObject obj)
        {
            return (bool)obj.GetValue(BackgroundAccentProperty);
        }

        /// <summary>
        /// Follows the same sequence as OnBackgroundPropertyChanged, for the accent background
        /// flag.
        /// </summary>
        private static void OnBackgroundAccentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement uie = d as FrameworkElement;
            if (uie != null)
            {
                if (!GetIsSubscribed(d))
                {
                    uie.Loaded += OnElementLoaded;
                }
                if ((bool)args.NewValue)
                {
                    SetIsSubscribed(d, true);
                    RefreshColoursOnLoadedElement(d);
                }
                else
                {
                    RefreshColoursOnLoadedElement(d);
                }
            }
        }

        public static void SetBackgroundAccent(DependencyObject obj, bool value)
        {
            obj.SetValue(BackgroundAccentProperty, value);
        }

        public static bool GetForeground(DependencyObject obj)
        {
            return (bool)obj.GetValue(ForegroundProperty);
        }

        private static void OnForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement uie = d as FrameworkElement;
            if (uie != null)
            {
                if (!GetIsSubscribed(d))
                {
                    uie.Loaded += OnElementLoaded;
                }
                if ((bool)args.NewValue)
                {
                    // Here the refresh runs before IsSubscribed is set. OnElementLoaded reads only
                    // the colour flags, so this order gives the same result as the other handlers.
                    RefreshColoursOnLoadedElement(d);
                    SetIsSubscribed(d, true);
                }
                else
                {
                    RefreshColoursOnLoadedElement(d);
                }
            }
        }

        public static void SetForeground(DependencyObject obj, bool value)
        {
            obj.SetValue(ForegroundProperty, value);
        }

        public static bool GetForegroundAccent(DependencyObject obj)
        {
            return (bool)obj.GetValue(ForegroundAccentProperty);
        }

        /// <summary>
        /// Follows the same sequence as OnBackgroundPropertyChanged, for the accent foreground
        /// flag.
        /// </summary>
        private static void OnForegroundAccentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement uie = d as FrameworkElement;
            if (uie != null)
            {
                if (!GetIsSubscribed(d))
                {
                    uie.Loaded += OnElementLoaded;
                }
                if ((bool)args.NewValue)
                {
                    SetIsSubscribed(d, true);
                    RefreshColoursOnLoadedElement(d);
                }
                else
                {
                    RefreshColoursOnLoadedElement(d);
                }
            }
        }

        public static void SetForegroundAccent(DependencyObject obj, bool value)
        {
            obj.SetValue(ForegroundAccentProperty, value);
        }

        public static bool GetForegroundHeader(DependencyObject obj)
        {
            return (bool)obj.GetValue(ForegroundHeaderProperty);
        }

        /// <summary>
        /// Follows the same sequence as OnBackgroundPropertyChanged, for the header foreground
        /// flag.
        /// </summary>
        private static void OnForegroundHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement uie = d as FrameworkElement;
            if (uie != null)
            {
                if (!GetIsSubscribed(d))
                {
                    uie.Loaded += OnElementLoaded;
                }
                if ((bool)args.NewValue)
                {
                    SetIsSubscribed(d, true);
                    RefreshColoursOnLoadedElement(d);
                }
                else
                {
                    RefreshColoursOnLoadedElement(d);
                }
            }
        }

        public static void SetForegroundHeader(DependencyObject obj, bool value)
        {
            obj.SetValue(ForegroundHeaderProperty, value);
        }

        public static bool GetIsSubscribed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSubscribedProperty);
        }

        private static void OnIsSubscribedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
        }

        public static void SetIsSubscribed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSubscribedProperty, value);
        }

        /// <summary>
        /// Applies colours now only when the element is already in a loaded tree; otherwise the
        /// Loaded handler applies them when the element loads. Passing null event args is fine,
        /// because OnElementLoaded never reads them.
        /// </summary>
        private static void RefreshColoursOnLoadedElement(DependencyObject d)

        {
            if (d != null && d is FrameworkElement)
            {
                FrameworkElement fe = d as FrameworkElement;
                if (fe.IsLoaded)
                    OnElementLoaded(d, null);
            }
        }

        /// <summary>
        /// Runs both from the Loaded event and from RefreshColoursOnLoadedElement. The theme is
        /// read once per call and used as a fixed binding source, so the binding does not follow
        /// later changes to the setting. A new theme is picked up when this method runs again, on
        /// the next Loaded event or flag change. The flag blocks run in a fixed order, and each
        /// later block on the same property replaces the earlier binding.
        /// </summary>
        private static void OnElementLoaded(object sender, RoutedEventArgs e)
        {
            DependencyObject d = sender as DependencyObject;
            // The setting's value is the converter's input; an empty name makes every binding keep
            // the element's original brush.
            string theme = Properties.QuoterSettings.Settings.Theme;

            // Set the Background
            if (BackgroundProperty != null && (d?.GetValue(BackgroundProperty).SafeToBool() ?? false))
            {
                // Returns null for element types with no known background property, and the flag
                // then has no effect.
                var property = GetBackgroundProperty(sender as DependencyObject);
                // The element's current brush is read before the new binding replaces it and is
                // passed as ConverterParameter, so a theme the converter does not know keeps that
                // brush.
                if (property != null)
                {
                    (sender as FrameworkElement)?.SetBinding(property, new Binding()
                    {
                        Source = theme,
                        Converter = new ThemeColourConverter(ThemeColourConverter.ThemeColourSelection.Background),
                        ConverterParameter = (Brush)d.GetValue(property)
                    });
                }
            }
            // Set the BackgroundAccent
            if (BackgroundAccentProperty != null && (d?.GetValue(BackgroundAccentProperty).SafeToBool() ?? false))
            {
                var property = GetBackgroundProperty(sender as DependencyObject);
                if (property != null)
                {
                    (sender as FrameworkElement)?.SetBinding(property, new Binding()
                    {
                        Source = theme,
                        Converter = new ThemeColourConverter(ThemeColourConverter.ThemeColourSelection.Accent),
                        ConverterParameter = (Brush)d.GetValue(property)
                    });
                }
            }
            // Set the Foreground
            if (ForegroundProperty != null && (d?.GetValue(ForegroundProperty).SafeToBool() ?? false))
            {
                // For an IconButton this is its icon colour, so the flag recolours the icon and
                // not any text.
                var property = GetForegroundProperty(sender as DependencyObject);

                if (property != null)
                {
                    (sender as FrameworkElement)?.SetBinding(property, new Binding()
                    {
                        Source = theme,
                        Converter = new ThemeColourConverter(ThemeColourConverter.ThemeColourSelection.Foreground),
                        ConverterParameter = (Brush)d.GetValue(property)
                    });
                }
            }
            // Set the ForegroundAccent
            if (ForegroundAccentProperty != null && (d?.GetValue(ForegroundAccentProperty).SafeToBool() ?? false))
            {
                // Uses the same accent role as BackgroundAccent, but on the foreground property,
                // so the accent colour is applied to text or icons.
                var property = GetForegroundProperty(sender as DependencyObject);
                if (property != null)
                {
                    (sender as FrameworkElement)?.SetBinding(property, new Binding()
                    {
                        Source = theme,
                        Converter = new ThemeColourConverter(ThemeColourConverter.ThemeColourSelection.Accent),
                        ConverterParameter = (Brush)d.GetValue(property)
                    });
                }
            }
            // Set the ForegroundHeader
            if (ForegroundHeaderProperty != null && (d?.GetValue(ForegroundHeaderProperty).SafeToBool() ?? false))
            {
                // The header role has its own colour table in the converter, separate from the
                // foreground table.
                var property = GetForegroundProperty(sender as DependencyObject);
                if (property != null)
                {
                    (sender as FrameworkElement)?.SetBinding(property, new Binding()
                    {
                        Source = theme,
                        Converter = new ThemeColourConverter(ThemeColourConverter.ThemeColourSelection.Header),
                        ConverterParameter = (Brush)d.GetValue(property)
                    });
                }
            }
        }

        /// <summary>
        /// The first matching type wins, so specific types come before the Control catch-all.
        /// IconButton is tested ahead of Control and therefore maps to IconColorProperty. Any type
        /// not listed returns null and is left uncoloured.
        /// </summary>
        private static DependencyProperty GetForegroundProperty(DependencyObject o)
        {
            if (o is TextBox) return TextBox.ForegroundProperty;
            else if (o is Controls.IconButton) return Controls.IconButton.IconColorProperty;
            else if (o is TextBlock) return TextBlock.ForegroundProperty;
            else if (o is Label) return Label.ForegroundProperty;
            else if (o is Control) return Control.ForegroundProperty;
            else if (o is FontAwesome5.ImageAwesome) return FontAwesome5.ImageAwesome.ForegroundProperty;
            else if (o is FontAwesome5.SvgAwesome) return FontAwesome5.SvgAwesome.ForegroundProperty;
            else if (o is TextElement) return TextElement.ForegroundProperty;
            else
                return null;
        }

        /// <summary>
        /// The first matching type wins. Border and Grid are not Controls, so they have their own
        /// entries. Any type not listed returns null and its background is left as it is.
        /// </summary>
        private static System.Windows.DependencyProperty GetBackgroundProperty(System.Windows.DependencyObject o)
        {
            if (o is System.Windows.Controls.TextBox) return System.Windows.Controls.Control.BackgroundProperty;
            else if (o is Controls.IconButton) return Control.BackgroundProperty;
            else if (o is System.Windows.Controls.TextBlock) return System.Windows.Controls.TextBlock.BackgroundProperty;
            else if (o is System.Windows.Controls.Label) return System.Windows.Controls.Control.BackgroundProperty;
            else if (o is System.Windows.Controls.Control) return System.Windows.Controls.Control.BackgroundProperty;
            else if (o is System.Windows.Controls.Border) return System.Windows.Controls.Border.BackgroundProperty;
            else if (o is System.Windows.Controls.Grid) return System.Windows.Controls.Grid.BackgroundProperty;
            else if (o is Telerik.Windows.Controls.RadPane) return System.Windows.Controls.Control.BackgroundProperty;
            else if (o is Telerik.Windows.Controls.RadTabItem) return System.Windows.Controls.Control.BackgroundProperty;
            else
                return null;
        }

        /// <summary>
        /// Turns the theme name that arrives as the binding value into a brush for one colour role,
        /// fixed when the converter is built. The target's original brush arrives as the converter
        /// parameter and serves as the fallback.
        /// </summary>
        internal class ThemeColourConverter : IValueConverter
        {
            internal enum ThemeColourSelection
            {
                Background,
                Foreground,
                Accent,
                Header,
            }

            private ThemeColourSelection _option;

            public ThemeColourConverter(ThemeColourSelection selection)
            {
                this._option = selection;
            }

            /// <summary>
            /// Matching is by substring on the lowercased name, so a name such as Office2016Touch
            /// matches office2016. In each role, the first test that matches decides the colour. An
            /// empty theme name returns the parameter unchanged.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                string theme = value.ToString();

                if (!string.IsNullOrEmpty(theme))
                {
                    theme = theme.ToLower();
                    // Starts as null, so a theme no branch matches falls back to the
                    // parameter.
                    string colorString = null;

                    switch (_option)
                    {
                        case ThemeColourSelection.Background:
                            // Example: the theme Expression_Dark lowercases to expression_dark,
                            // fails the first test, and gets #232323 as its background.
                            if (theme.Contains("windows8") || theme.Contains("office2016") || theme.Contains("windows7") || theme.Contains("material") || theme.Contains("office2016") || theme.Contains("fluent"))
                                colorString = "#FFFFFF";
                            else if (theme.Contains("expression_dark"))
                                colorString = "#232323";
                            else if (theme.Contains("visualstudio2013_dark"))
                                colorString = "#FF1E1E1E";
                            else if (theme.Contains("crystal"))
                            {
                                // The crystal background is a two-stop gradient returned directly,
                                // so it skips the solid-brush step below. With the brush's default
                                // start and end points, the gradient runs from the top-left corner
                                // to the bottom-right.
                                LinearGradientBrush gradientBrush = new LinearGradientBrush();
                                gradientBrush.GradientStops = new GradientStopCollection()
                                {
                                    new GradientStop() { Color = (Color)ColorConverter.ConvertFromString("#FFFFFF"), Offset = 0},
                                    new GradientStop() { Color = (Color)ColorConverter.ConvertFromString("#F3F3F3") , Offset = 1}
                                };
                                return gradientBrush;
                            }
                            break;

                        case ThemeColourSelection.Foreground:
                            // Fluent has no entry in this first test; it gets its own foreground
                            // colour in the last branch.
                            if (theme.Contains("windows8") || theme.Contains("office2016") || theme.Contains("windows7") || theme.Contains("material") || theme.Contains("office2016"))
                                colorString = "#FF020202";
                            else if (theme.Contains("expression_dark"))
                                colorString = "#FFF1F1F1";
                            else if (theme.Contains("visualstudio2013_dark"))
                                colorString = "#FFF1F1F1";
                            else if (theme.Contains("crystal"))
                                colorString = "#FF020202";
                            else if (theme.Contains("fluent"))
                                colorString = "#FF000000";
                            break;

                        case ThemeColourSelection.Accent:
                            // Each theme has its own accent colour, so the order of tests matters
                            // only for a name that contains more than one theme key; windows7 is
                            // tested first.
                            if (theme.Contains("windows7"))
                                colorString = "#1E395B";
                            else if (theme.Contains("material"))
                                colorString = "#FF1A237E";
                            else if (theme.Contains("office2016"))
                                colorString = "#FF2A579A";
                            else if (theme.Contains("windows8"))
                                colorString = "#FF25A0DA";
                            else if (theme.Contains("expression_dark"))
                                colorString = "#232323";
                            else if (theme.Contains("visualstudio2013_dark"))
                                colorString = "#FF1E1E1E";
                            else if (theme.Contains("crystal"))
                                colorString = "#FF087EFF";
                            else if (theme.Contains("fluent"))
                                colorString = "#FF0099BC";
                            break;

                        case ThemeColourSelection.Header:
                            // Header colours follow neither the background table nor the
                            // foreground table: several themes share one value, while windows7,
                            // crystal and expression_dark each get their own.
                            if (theme.Contains("windows8") || theme.Contains("office2016") || theme.Contains("material") || theme.Contains("office2016") || theme.Contains("visualstudio2013_dark") || theme.Contains("fluent"))
                                colorString = "#FFFFFFFF";
                            else if (theme.Contains("windows7"))
                                colorString = "#FF1E395B";
                            else if (theme.Contains("crystal"))
                                colorString = "#FF000000";
                            else if (theme.Contains("expression_dark"))
                                colorString = "#FFDDDDDD";
                            break;
                        default:
                            break;
                    }

                    // A theme no branch matched returns the original brush. With no original
                    // brush, UnsetValue makes the binding use its fallback value or the property's
                    // default.
                    if (colorString != null)
                    {
                        // ColorConverter accepts both #RRGGBB and #AARRGGBB, so the six-digit
                        // strings above give fully opaque colours.
                        return new SolidColorBrush() { Color = (Color)ColorConverter.ConvertFromString(colorString) };
                    }
                    else if (parameter != null)
                    {
                        return parameter;
                    }
                    else
                    {
                        return System.Windows.DependencyProperty.UnsetValue;
                    }
                }
                // Reached only when the theme name is empty.
                return parameter;
            }

            /// <summary>
            /// No reverse mapping is made; the brush is handed back as it is.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }
    }
}
