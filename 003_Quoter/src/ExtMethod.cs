/*
 * Maps a point inside a WPF element to what lies under it. Both methods hit-test at the point,
 * then climb the visual tree toward the root with VisualTreeHelper.GetParent. One stops at the
 * first element of a given container type; the other stops at the first element whose
 * GetDataContextObject<T> result is non-null. Neither method keeps state, and any exception during
 * the walk yields null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;
using Quoter.Extensions;
using Telerik.Windows.Controls.GridView;

namespace Quoter
{
    static class ExtMethod
    {
        public static ItemContainer GetContainerAtPoint<ItemContainer>(this FrameworkElement control, Point p)
            where ItemContainer : DependencyObject
        {
            DependencyObject hitTestResult = null;
            try
            {
                // When nothing is hit, HitTest returns null, so reading VisualHit throws and the
                // catch returns null.
                HitTestResult rv = VisualTreeHelper.HitTest(control, p);
                hitTestResult = rv.VisualHit;
                // If the root is reached without a match, the final as-cast yields null.
                while (VisualTreeHelper.GetParent(hitTestResult) != null && (hitTestResult is not ItemContainer))
                    hitTestResult = VisualTreeHelper.GetParent(hitTestResult);
            }
            catch (Exception) { return default; }
            return hitTestResult as ItemContainer;
        }

        public static T GetDataContextTypeAtPoint<T>(this FrameworkElement control, Point p) where T : class
        {
            DependencyObject hitTestResult = null;
            T contextObject = null;
            try
            {
                HitTestResult rv = VisualTreeHelper.HitTest(control, p);
                hitTestResult = rv.VisualHit;
                contextObject = hitTestResult.GetDataContextObject<T>();
                // The hit element is checked before this loop, so its own result wins over any
                // ancestor's.
                while (contextObject == null && VisualTreeHelper.GetParent(hitTestResult) != null)
                {
                    hitTestResult = VisualTreeHelper.GetParent(hitTestResult);
                    contextObject = hitTestResult.GetDataContextObject<T>();
                }
            }
            catch (Exception) { return default; }
            return contextObject;
        }
    }
}
