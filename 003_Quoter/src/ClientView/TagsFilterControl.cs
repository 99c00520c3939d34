/*
 * Filters a grid of ClientViewModel rows by tags. Prepare loads every tag once through TagCache,
 * sorted by name, and makes the list the DataContext. A click toggles a tag, and the clear button
 * deselects all tags. Prepare and every handler call RefreshFilter, which swaps in one
 * FilterDescriptor: a row passes if it carries every selected tag, or when none is selected.
 * RefreshFilter also sets IsActive.
 */
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Quoter.Extensions;

namespace Quoter.ClientView
{
    public partial class TagsFilterControl : UserControl, IFilteringControl
    {
        /// <summary>
        /// Set by Prepare; its DataControl holds the descriptors this control adds and removes.
        /// </summary>
        Telerik.Windows.Controls.GridViewBoundColumnBase column;

        /// <summary>
        /// Filled once, then shared by the DataContext, the filter expression and the click
        /// handlers.
        /// </summary>
        List<Tags.TagViewModel> Tags = new List<Tags.TagViewModel>();
        string dataMember;
        /// <summary>
        /// The descriptor currently on the grid, kept so RefreshFilter can remove it before adding
        /// a new one.
        /// </summary>
        FilterDescriptor<ClientViewModel> filterDescriptor;
        public TagsFilterControl()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(TagsFilterControl), new PropertyMetadata(false));
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { this.SetValue(IsActiveProperty, value); }
        }

        public void Prepare(Telerik.Windows.Controls.GridViewColumn columnToPrepare)
        {
            this.column = columnToPrepare as Telerik.Windows.Controls.GridViewBoundColumnBase;
            if (this.column == null)
                return;
            // Tags load only on the first Prepare. Invoke returns once the async lambda reaches
            // its await, so RefreshFilter below may run on an empty list, which lets every row
            // through.
            if (Tags.Count == 0)
            {
                //bypass widget not having a full UnityContainer...
                Application.Current.Dispatcher.Invoke(async () =>
                {
                     Tags.TagCache tagCache = new Tags.TagCache();
                    List<Tags.TagViewModel> tempList = new List<Tags.TagViewModel>();
                    await tagCache.LoadViewModelsIntoCollectionAsync(tempList);
                    Tags.AddRange(tempList.OrderBy(t => t.Name));
                    this.DataContext = Tags;
                });
            }
            RefreshFilter();
        }

        private void RefreshFilter()
        {
            // A deferred query over Tags, so the filter reads the Selected flags each time it
            // runs. Example: with VIP and Export selected, a client tagged only VIP is hidden, and
            // one tagged VIP, Export and Local is shown.
            IEnumerable<string> selectedNames = Tags.Where(t => t.Selected).Select(t => t.Name);
            if (this.filterDescriptor != null)
                this.column.DataControl.FilterDescriptors.Remove(this.filterDescriptor);
            this.filterDescriptor = new FilterDescriptor<ClientViewModel>();
            this.filterDescriptor.FilteringExpression =
                e => (!selectedNames.Any()) || selectedNames.All(tag => e.Tags.Any(ct => ct.Name == tag));

            // The previous descriptor from this control is removed before this one is added, so
            // repeated refreshes never stack filters and other columns' filters stay.
            this.column.DataControl.FilterDescriptors.Add(this.filterDescriptor);
            // True while any tag is selected; ClearFilterButton_Click and deselecting the last tag
            // set it back to false.
            this.IsActive = Tags.Any(t => t.Selected);
        }

        private void OnCardTag_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tag = sender.GetDataContextObject<Tags.TagViewModel>();
            if (tag != null) tag.Selected = !tag.Selected;
            RefreshFilter();
        }

        private void OnSourceUpdated(object? sender, DataTransferEventArgs e)
        {
            RefreshFilter();
        }

        private void ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (var tag in Tags)
            {
                if (tag.Selected)
                    tag.Selected = false;
            }
            RefreshFilter();
        }
    }
}
