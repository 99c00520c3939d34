/*
 * Keeps an observable list of named views and shows one at a time. NavigateToView finds a view by
 * name, creating and adding it on first use. It then hides every other view by zeroing its opacity
 * and z-order and collapsing it, shows the chosen one and records it as ActiveView. The
 * constructor navigates to "DashboardTab", so a dashboard view exists and is active from the
 * start. RemoveView drops a view by name and leaves ActiveView unchanged.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Quoter
{
    public class MainWindowViewManager : ViewModel
    {
        private ObservableCollection<ViewItem> _Views;
        public ObservableCollection<ViewItem> Views
        {
            // The getter creates an empty collection on first read by assigning the field
            // directly, so no change notification is raised; a null set is replaced the same way
            // on the next read.
            get => _Views ?? (_Views = new ObservableCollection<ViewItem>());
            set => this.SetValue(ref _Views, value);
        }

        private ViewItem _ActiveView;
        public ViewItem ActiveView
        {
            get => _ActiveView;
            set => this.SetValue(ref _ActiveView, value);
        }

        public MainWindowViewManager()
        {
            this.NavigateToView("DashboardTab");
        }

        public void NavigateToView(string newView)
        {
            // Matching is exact and case-sensitive and takes the first view with that name, so
            // navigating to the same name twice reuses the existing item instead of adding
            // another.
            var viewToActivate = Views.FirstOrDefault(v => v.Name == newView);
            if (viewToActivate == null)
            {
                // add it
                viewToActivate = new ViewItem() { Name = newView };
                this.Views.Add(viewToActivate);
            }

            // After this loop only the activated view is left visible and on top; all the others
            // are collapsed at opacity 0 and z-index 0.
            foreach(var v in Views.Where(v => v != viewToActivate))
            {
                v.Opacity = 0;
                v.ZIndex = 0;
                v.ViewVisibility = Visibility.Collapsed;
            }

            viewToActivate.Opacity = 1;
            viewToActivate.ZIndex = 1;
            viewToActivate.ViewVisibility = Visibility.Visible;
            // ActiveView is assigned after the visibility changes, so listeners see the finished
            // state.
            ActiveView = viewToActivate;
        }

        public void RemoveView(string view)
        {
            // An unknown name does nothing; removing the active view leaves ActiveView referring
            // to the removed item.
            var viewToRemove = Views.FirstOrDefault(v => v.Name == view);
            if (viewToRemove != null)
                Views.Remove(viewToRemove);
        }

        public class ViewItem : ViewModel
        {
            private string _Name;
            public string Name
            {
                get => _Name;
                set => this.SetValueIfChanged(ref _Name, value);
            }

            // Using opacity directly since it seems to work better in respone to the sorting thats done in the client view.
            // The sorting causes a partial render leading to the rendering of the overlaid view items showing through to the underlying items.
            private double _Opacity = 1;
            public double Opacity
            {
                get => _Opacity;
                set => this.SetValueIfChanged(ref _Opacity, value);
            }

            /// <summary>
            /// A new item starts at opacity 1, z-index 0 and Visible (the enum's default), so it
            /// shows until NavigateToView sets these.
            /// </summary>
            private int _ZIndex;
            public int ZIndex
            {
                get => _ZIndex;
                set => this.SetValueIfChanged(ref _ZIndex, value);
            }

            private Visibility _ViewVisibility;
            public Visibility ViewVisibility
            {
                get => _ViewVisibility;
                set => this.SetValueIfChanged(ref _ViewVisibility, value);
            }
        }
    }
}
