/*
 * Follows the mouse over a RadRating and writes the hovered position into the control's Tag. The
 * position is scaled to a value from 0 to 100 and rounded up to the next multiple of ten.
 * Attaching subscribes to MouseMove and detaching unsubscribes, and the fixed maximum is the only
 * state kept.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses
{
    public class HoverValueTooltipBehaviour : Behavior<RadRating>
    {
        private double _maxValue;

        protected override void OnAttached()
        {
            base.OnAttached();
            _maxValue = 100;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            var point = e.GetPosition(AssociatedObject);
            var value = PixelsToValue(point.X, 0, _maxValue, AssociatedObject.ActualWidth);
            // Dividing by ten, taking the ceiling and multiplying back rounds up to tens. Example:
            // on a 200-pixel-wide control, X = 57 maps to 28.5, which becomes 2.85, then 3, then
            // 30. X = 80 maps to exactly 40 and stays 40.
            value /= 10;
            value = Math.Ceiling(value);
            value *= 10;
            AssociatedObject.Tag = value;
        }

        private double PixelsToValue(double pixels, double minValue, double maxValue, double width)
        {
            var range = maxValue - minValue;
            var relativePercent = (pixels / width) * 100;
            var absPercent = (relativePercent / 100);
            var relativeValue = (absPercent * range) + minValue;
            return relativeValue;
        }
    }
}
