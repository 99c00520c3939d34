using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// Creates a shard Column Group collection for sizing.
    /// </summary>
    internal class RadSharedSizeMap
    {
        /// <summary>
        /// Groups are keyed first by the scope element and then by name. The same name under
        /// different scopes gives separate groups, and the first request for a name creates an
        /// empty group.
        /// </summary>
        internal RadSharedSizeGroup GetColumnGroup(UIElement scope, string name)
        {
            if (_SharedSizeWidths.TryGetValue(scope, out var scopeGroups))
            {
                if (scopeGroups.TryGetValue(name, out var columnGroup))
                {
                    return columnGroup;
                }
                else
                {
                    scopeGroups[name] = new RadSharedSizeGroup() { GroupName = name };
                    return scopeGroups[name];
                }
            }
            else
            {
                _SharedSizeWidths[scope] = new Dictionary<string, RadSharedSizeGroup>();
                RadSharedSizeGroup newGroup = new RadSharedSizeGroup { GroupName = name };
                _SharedSizeWidths[scope][name] = newGroup;
                return newGroup;
            }
        }

        /// <summary>
        /// Scopes are held as strong dictionary keys, so entries for elements that have been
        /// removed stay in memory for as long as this map exists.
        /// </summary>
        private Dictionary<object, Dictionary<string, RadSharedSizeGroup>> _SharedSizeWidths = new Dictionary<object, Dictionary<string, RadSharedSizeGroup>>();
    }

    /// <summary>
    /// Simple class to store against the <see cref="RadSharedSizeMap"/>.
    /// </summary>
    internal class RadSharedSizeGroup
    {
        internal string GroupName;
        internal double Width;
        internal void AddColumn(GridViewColumn col)
        {
            // Duplicates are ignored because GroupFromColumn adds the column again on every width
            // event.
            if (!Columns.Contains(col)) Columns.Add(col);
        }
        internal List<GridViewColumn> Columns = new List<GridViewColumn>();
    }

    /// <summary>
    /// Sets the SharedSizeGroup Property
    /// </summary>
    public class RadGridSharedSize
    {
        public static string GetRadSharedSizeGroup(DependencyObject obj)
        {
            return (string)obj.GetValue(RadSharedSizeGroupProperty);
        }

        public static void SetRadSharedSizeGroup(DependencyObject obj, string value)
        {
            obj.SetValue(RadSharedSizeGroupProperty, value);
        }

        /// <summary>
        /// Handle the SharedSizeGroup changing.
        /// </summary>
        private static void OnSharedSizeGroupChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn col = d as GridViewColumn;
            // Only columns that belong to a RadGridView are handled. A group set before the
            // column is attached to a grid (as markup does) is handled again once the dispatcher
            // reaches Loaded priority, if the column is in a grid by then.
            if (col == null) return;
            RadGridView grid = col.DataControl as RadGridView;
            if (grid == null)
            {
                col.Dispatcher.BeginInvoke(new Action(() => { if (col.DataControl is RadGridView) OnSharedSizeGroupChange(d, e); }), System.Windows.Threading.DispatcherPriority.Loaded);
                return;
            }

            string newValue = GetRadSharedSizeGroup(d);
            // Clearing the group on any one column unhooks the handlers for the whole grid, which
            // also affects other columns in that grid that still have groups.
            if (string.IsNullOrWhiteSpace(newValue))
            {
                // Unregister on the grid set to null
                grid.ColumnWidthChanging -= Grid_ColumnWidthChanging;
                grid.ColumnWidthChanged -= Grid_ColumnWidthChanged;
            }
            else
            {
                // Synchronize widths with other columns in the same grid.
                RadSharedSizeGroup group = GroupFromColumn(grid, col);
                if (group != null)
                {
                    // Widths are aligned only when the group has another column. All members take
                    // the widest displayed width, because a GridViewLength built from a number is
                    // fixed, not Auto.
                    if (group.Columns.Any(c => !ReferenceEquals(c, col)))
                    {
                        foreach (var c in group.Columns)
                        {
                            c.Width = new GridViewLength(group.Columns.Max(c1 => c1.Width.DisplayValue));          // This cant be a GridLength.Auto 
                        }
                    }
                }

                // register on the grid. Removing the handlers first keeps repeated group
                // assignments, one for each grouped column, from attaching them more than once.
                grid.ColumnWidthChanging -= Grid_ColumnWidthChanging;
                grid.ColumnWidthChanging += Grid_ColumnWidthChanging;
                grid.ColumnWidthChanged -= Grid_ColumnWidthChanged;
                grid.ColumnWidthChanged += Grid_ColumnWidthChanged;
            }
        }

        /// <summary>
        /// Called when the user is changing the width.
        /// If the users action is going to cause an invalid width then cancel it
        /// Else do work to keep the columns in sync.
        /// </summary>
        private static void Grid_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Synchronize the columns width. (We cant do this after as all teh columns would have changed, we need to do this during the allow change so we can cancel it.)
            RadSharedSizeGroup group = GroupFromColumn(sender as UIElement, e.Column);
            if (group != null)
            {
                double newSize = e.Column.Width.DisplayValue;
                // The change is copied to the other columns while it is still in progress, so they
                // follow the column being dragged.
                foreach (var c in group.Columns.Where(c => !ReferenceEquals(c, e.Column) && c.Width.Value != newSize))
                {
                    c.Width = new GridViewLength(newSize);
                }
            }
        }

        /// <summary>
        /// After going to the requested width. Measure and shrink columns in the same group it necssary.
        /// (This allows gemrin gto slide, etc.)
        /// </summary>
        private static void Grid_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            RadSharedSizeGroup group = GroupFromColumn(sender as UIElement, e.Column);
            if (group != null)
            {
                double newSize = e.NewWidth.Value;
                // Set All the columns in the group to Auto and read back the max width  to get the largest preferred size
                if (e.NewWidth.IsAuto)
                {
                    foreach (var c in group.Columns)
                    {
                        // Every column is set to Auto and the layout is updated, so each column
                        // measures its preferred width. The largest of these becomes the shared
                        // width, which lets the group shrink as well as grow.
                        c.Width = new GridViewLength(1,GridViewLengthUnitType.Auto);            // conviently undefined = auto so we can shrind to our actual min size.
                    }
                    (sender as RadGridView)?.UpdateLayout();
                    // Pick the largest width of all columns, which should be our auto measured one native grid sizing and reset.
                    newSize = group.Columns.Max(c => c.Width.DisplayValue);
                }

                // Set all the same to the max width
                foreach (var c in group.Columns.Where(c => c.Width.Value != newSize))
                {
                    c.Width = new GridViewLength(newSize);
                }
            }
        }

        /// <summary>
        /// Get a RadSharedSizeGroup from the passed in Column, resolveing by the gird look off group
        /// </summary>
        private static RadSharedSizeGroup GroupFromColumn(UIElement source, GridViewColumn column)
        {

            string columnGroupName = GetRadSharedSizeGroup(column);
            if (columnGroupName == null) return null;
            // Use Grid.IsSharedSizeScope to find the closest parent scope
            UIElement scopeSource = source;
            // The scope is the element itself if it is a shared-size scope; otherwise it is the
            // nearest ancestor marked with Grid.IsSharedSizeScope.
            if (scopeSource != null && !Grid.GetIsSharedSizeScope(scopeSource))
            {
                // Walk parents to find the scope
                var parent = HelperFunctions.GetParentObject(scopeSource);
                do
                {
                    if (parent is UIElement && Grid.GetIsSharedSizeScope(parent as UIElement))
                    {
                        break;
                    }
                    parent = HelperFunctions.GetParentObject(parent);
                }
                while (parent != null);
                // If no ancestor is a scope, the loop ends with a null parent. The column then
                // gets no group and is not synchronised.
                scopeSource = parent as UIElement;
            }
            // Get the group from out map iwth the scope
            if (scopeSource != null)
            {
                var group = _Map.GetColumnGroup(scopeSource, columnGroupName);
                group.AddColumn(column);
                return group;
            }
            return null;
        }

        // To store sizes for scopes and group names.
        private static readonly RadSharedSizeMap _Map = new RadSharedSizeMap();

        ///////////////////////////////////////////////////////
        #region RadSharedSizeGroupProperty Attached Property
        public static readonly DependencyProperty RadSharedSizeGroupProperty =
            DependencyProperty.RegisterAttached("RadSharedSizeGroup", typeof(string),
                typeof(RadGridSharedSize), new PropertyMetadata(OnSharedSizeGroupChange));
        #endregion
        ///////////////////////////////////////////////////////


    }
}
