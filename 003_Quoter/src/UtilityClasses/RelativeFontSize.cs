/*
 * Adds a signed offset to an element's font size through an attached WPF property. When the value
 * changes, the callback adds the new value to the element's current FontSize and floors the result
 * at zero, for TextBlock, Label, Run, Span, IconButton and Expander; other element types are left
 * unchanged. The offset is added to whatever size is current at that moment, not to a stored base
 * size, so successive changes stack.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Quoter.Controls;
using Telerik.Windows.Controls;
using Quoter.Extensions;


namespace Quoter.UtilityClasses
{
    public sealed class RelativeFontSize
    {
        /// <summary>
        /// The default of 0.0 means setting the value to 0 on an element that has never had it set
        /// raises no change, so nothing is adjusted.
        /// </summary>
        public static readonly DependencyProperty RelativeFontSizeProperty =
            DependencyProperty.RegisterAttached("RelativeFontSize", typeof(double), typeof(RelativeFontSize), new PropertyMetadata(0.0, RelativeFontSizeChanged));

        public static double GetRelativeFontSize(DependencyObject d)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            return (double)d.GetValue(RelativeFontSizeProperty);
        }

        public static void SetRelativeFontSize(DependencyObject d, double value)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            d.SetValue(RelativeFontSizeProperty, value);
        }

        private static void RelativeFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property check keeps the callback from acting if it is ever attached to metadata
            // of another property.
            if (d == null || e.Property != RelativeFontSizeProperty)
            {
                return;
            }

            if (d is TextBlock textBlock)
            {
                // Example: FontSize 12 with a value of 2 becomes 14; changing the value to -3
                // afterwards gives 11, not 9, because the running size is used.
                textBlock.FontSize = Math.Max(textBlock.FontSize + (double)e.NewValue, 0.0);
            }
            else if (d is Label label)
            {
                label.FontSize = Math.Max(label.FontSize + (double)e.NewValue, 0.0);
            }
            else if (d is Run run)
            {
                run.FontSize = Math.Max(run.FontSize + (double)e.NewValue, 0.0);
            }
            else if (d is Span span)
            {
                span.FontSize = Math.Max(span.FontSize + (double)e.NewValue, 0.0);
            }
            else if(d is IconButton iconButton)
            {
                iconButton.FontSize = Math.Max(iconButton.FontSize + (double)e.NewValue, 0.0);
            }
            else if (d is Expander expander)
            {
                expander.FontSize = Math.Max(expander.FontSize + (double)e.NewValue, 0.0);
            }


        }
    }
}
