/*
 * Picks a pie slice style from the application-wide "RadPieSliceStyleCollection" resource, cycling
 * through it by slice index. Once an animation placeholder is set, it wraps the chosen style so
 * the slice's opacity follows the placeholder's opacity. Setting AnimationPlaceholder rebuilds the
 * single setter that every later derived style reuses.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Charting;

namespace Quoter.Report.RadReports
{
    public class PieSliceStyleSelector : StyleSelector
    {
        Setter AnimationBindingSetter;

        /// <summary>
        /// For a positive max, a non-negative index is wrapped into 0..max-1 by repeated
        /// subtraction; for example index 7 with max 3 gives 4, then 1.
        /// </summary>
        int ValidIndex(int index, int max)
        {
            if (index >= max)
            {
                return ValidIndex(index - max, max);
            }
            else
            {
                return index;
            }
        }

        public UIElement AnimationPlaceholder
        {
            get { return _AnimationPlaceholder; }
            set
            {
                _AnimationPlaceholder = value;
                CreateAnimationSetter();
            }
        }

        private UIElement _AnimationPlaceholder;

        void CreateAnimationSetter()
        {
            AnimationBindingSetter = null;
            // The binding's source is the placeholder element itself, so each slice's opacity
            // tracks the placeholder's Opacity.
            AnimationBindingSetter = new Setter(UIElement.OpacityProperty, new System.Windows.Data.Binding()
            {
                Source = AnimationPlaceholder,
                Path = new PropertyPath("Opacity")
            });
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            PieDataPoint d = item as PieDataPoint;
            StyleObservableCollection col = Application.Current.Resources["RadPieSliceStyleCollection"] as StyleObservableCollection;
            var s = col[ValidIndex(d.Index, col.Count)];
            if (AnimationBindingSetter == null)
                return s;
            // The styles are shared application resources, so each slice gets a derived style
            // that carries this selector's setter and leaves the shared style untouched.
            var styled = new Style(s.TargetType) { BasedOn = s };
            styled.Setters.Add(AnimationBindingSetter);
            return styled;
        }
    }
}
