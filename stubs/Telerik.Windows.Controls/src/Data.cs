// Stand-in for Telerik UI for WPF: Telerik.Windows.Data (QueryableCollectionView, sort/filter/group descriptors).
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    public class QueryableCollectionView : ListCollectionView
    {
        public QueryableCollectionView(IEnumerable sourceCollection)
            : base(sourceCollection as IList ?? sourceCollection.Cast<object>().ToList())
        {
        }

        /// <summary>
        /// The three descriptor collections are not connected to the view in this stub, so adding a
        /// sort, filter or group descriptor leaves the items unchanged, unlike Telerik, which
        /// reapplies them to the view.
        /// </summary>
        public SortDescriptorCollection SortDescriptors { get; } = new SortDescriptorCollection();
        public FilterDescriptorCollection FilterDescriptors { get; } = new FilterDescriptorCollection();
        public GroupDescriptorCollection GroupDescriptors { get; } = new GroupDescriptorCollection();
    }

    public enum FilterOperator
    {
        IsEqualTo,
        Contains,
    }

    public interface IFilterDescriptor : INotifyPropertyChanged
    {
    }

    public abstract class FilterDescriptorBase : IFilterDescriptor
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class FilterDescriptor : FilterDescriptorBase
    {
        public string Member { get; set; }
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }
    }

    public class FilterDescriptor<T> : FilterDescriptorBase
    {
        private Expression<Func<T, bool>> filteringExpression;

        public Expression<Func<T, bool>> FilteringExpression
        {
            get => filteringExpression;
            set { filteringExpression = value; OnPropertyChanged(nameof(FilteringExpression)); }
        }
    }

    /// <summary>
    /// Has no child descriptors or logical operator in this stub, unlike Telerik's, which combines
    /// its FilterDescriptors with And or Or.
    /// </summary>
    public class CompositeFilterDescriptor : FilterDescriptorBase
    {
    }

    public class ItemChangedEventArgs<T> : EventArgs
    {
        public ItemChangedEventArgs(T item, string propertyName)
        {
            Item = item;
            PropertyName = propertyName;
        }

        public T Item { get; }
        public string PropertyName { get; }
    }

    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
        public event EventHandler<ItemChangedEventArgs<IFilterDescriptor>> ItemChanged;

        /// <summary>Empties the collection.</summary>
        public void Reset() => Clear();

        protected override void InsertItem(int index, IFilterDescriptor item)
        {
            base.InsertItem(index, item);
            if (item != null) item.PropertyChanged += OnItemPropertyChanged;
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] != null) this[index].PropertyChanged -= OnItemPropertyChanged;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this) if (item != null) item.PropertyChanged -= OnItemPropertyChanged;
            base.ClearItems();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) =>
            ItemChanged?.Invoke(this, new ItemChangedEventArgs<IFilterDescriptor>((IFilterDescriptor)sender, e.PropertyName));
    }

    public interface ISortDescriptor
    {
    }

    public class SortDescriptor : ISortDescriptor
    {
        public string Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class SortDescriptorCollection : ObservableCollection<ISortDescriptor>
    {
    }

    public interface IGroupDescriptor
    {
    }

    public class GroupDescriptor : IGroupDescriptor
    {
        public string Member { get; set; }
        public object DisplayContent { get; set; }
        public ListSortDirection? SortDirection { get; set; }
    }

    public class GroupDescriptorCollection : ObservableCollection<IGroupDescriptor>
    {
    }
}
