// Stand-in for Telerik UI for WPF: RadGridView, its columns, rows, cells and event arguments.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Telerik's unit type also has SizeToCells and SizeToHeader, but this stub has only these
    /// three. A width such as "SizeToHeader" in XAML therefore reaches double.Parse in the
    /// converter and fails.
    /// </summary>
    public enum GridViewLengthUnitType
    {
        Auto,
        Pixel,
        Star,
    }

    [System.ComponentModel.TypeConverter(typeof(GridViewLengthConverter))]
    public struct GridViewLength
    {
        public GridViewLength(double value) : this(value, GridViewLengthUnitType.Pixel) { }

        public GridViewLength(double value, GridViewLengthUnitType type)
        {
            Value = value;
            UnitType = type;
        }

        public double Value { get; }
        public GridViewLengthUnitType UnitType { get; }
        public bool IsAuto => UnitType == GridViewLengthUnitType.Auto;

        /// <summary>The width the column is shown at (the stand-in lays nothing out, so the set value).</summary>
        public double DisplayValue => Value;

        public static implicit operator GridViewLength(double value) => new GridViewLength(value);
    }

    /// <summary>Reads "Auto", "*", "2*" or a number of pixels.</summary>
    public class GridViewLengthConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || sourceType == typeof(double) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is double d) return new GridViewLength(d);
            if (value is not string text) return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return new GridViewLength(1, GridViewLengthUnitType.Auto);
            // A star width takes the number before the star, so "2*" gives Star 2. A bare "*"
            // leaves an empty factor and gives Star 1. "Auto" gives Auto with Value 1, and "120"
            // falls through to Pixel 120.
            if (text.EndsWith("*"))
            {
                string factor = text.Substring(0, text.Length - 1);
                return new GridViewLength(factor.Length == 0 ? 1 : double.Parse(factor, System.Globalization.CultureInfo.InvariantCulture), GridViewLengthUnitType.Star);
            }
            return new GridViewLength(double.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    public class GridViewColumn : FrameworkContentElement, System.ComponentModel.INotifyPropertyChanged
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(GridViewColumn));
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(GridViewLength), typeof(GridViewColumn), new PropertyMetadata(new GridViewLength(0, GridViewLengthUnitType.Auto)));
        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(GridViewColumn));
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true));
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(GridViewColumn));
        public static readonly DependencyProperty FilteringControlProperty =
            DependencyProperty.Register(nameof(FilteringControl), typeof(IFilteringControl), typeof(GridViewColumn));
        public static readonly DependencyProperty UniqueNameProperty =
            DependencyProperty.Register(nameof(UniqueName), typeof(string), typeof(GridViewColumn));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public GridViewLength Width { get => (GridViewLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public IFilteringControl FilteringControl { get => (IFilteringControl)GetValue(FilteringControlProperty); set => SetValue(FilteringControlProperty, value); }
        public string UniqueName { get => (string)GetValue(UniqueNameProperty); set => SetValue(UniqueNameProperty, value); }

        /// <summary>The grid that holds the column.</summary>
        public GridViewDataControl DataControl { get; internal set; }

        /// <summary>The width the column is shown at (the stand-in lays nothing out, so the set width).</summary>
        public double ActualWidth => Width.Value;

        /// <summary>The column's position among the grid's columns.</summary>
        public int DisplayIndex { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(e.Property.Name));
        }

        public virtual FrameworkElement CreateCellElement(GridViewCell cell, object dataItem) => null;
        public virtual FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem) => null;
        /// <summary>
        /// GetCellContent returns null and no column type in this stub overrides it, so copying any
        /// cell yields null. Telerik copies the cell's bound value instead.
        /// </summary>
        public virtual object OnCopyingCellClipboardContent(object item) => GetCellContent(item);
        public virtual void OnPastingCellClipboardContent(object item, object value) { }
        protected virtual object GetCellContent(object item) => null;

        /// <summary>Asks the grid to rebuild the column's cells.</summary>
        public void Refresh() { }
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }

        public ColumnFilterDescriptor ColumnFilterDescriptor { get; } = new ColumnFilterDescriptor();
    }

    public class ColumnFilterDescriptor
    {
        public FieldFilterDescriptor FieldFilter { get; } = new FieldFilterDescriptor();
    }

    public class FieldFilterDescriptor
    {
        public FilterDescriptor Filter1 { get; } = new FilterDescriptor();
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
        public Binding IsReadOnlyBinding { get; set; }
        public Type DataType { get; set; }
        public Type FilterMemberType { get; set; }
        public string DataFormatString { get; set; }
    }

    public class GridViewCheckBoxColumn : GridViewBoundColumnBase
    {
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        private readonly GridViewDataControl owner;

        public GridViewColumnCollection(GridViewDataControl owner) { this.owner = owner; }

        protected override void InsertItem(int index, GridViewColumn item)
        {
            base.InsertItem(index, item);
            if (item != null) item.DataControl = owner;
            // DisplayIndex is renumbered only on insertion: inserting C at 0 into A, B gives C 0,
            // A 1, B 2. Removing or replacing a column neither renumbers the columns nor sets
            // DataControl.
            for (int i = 0; i < Count; i++) if (this[i] != null) this[i].DisplayIndex = i;
        }
    }

    public enum GridViewClipboardCopyMode
    {
        None,
        Cells,
    }

    public enum GridViewClipboardPasteMode
    {
        None,
        Cells,
    }

    public enum GridViewSelectionUnit
    {
        FullRow,
        Cell,
    }

    public class GridViewCellInfo
    {
        public GridViewCellInfo(object item, GridViewColumn column)
        {
            Item = item;
            Column = column;
        }

        public GridViewCellInfo(GridViewCell cell) : this(cell.ParentRow?.Item ?? cell.DataContext, cell.Column) { }

        public object Item { get; }
        public GridViewColumn Column { get; }
    }

    public class GridViewAutoGeneratingColumnEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
    }

    public class ColumnWidthChangingEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
    }

    public class ColumnWidthChangedEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
        public GridViewLength NewWidth { get; set; }
    }

    public class GridViewDataControl : System.Windows.Controls.Primitives.MultiSelector
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(GridViewDataControl));
        /// <summary>
        /// AutoGenerateColumns defaults to true, but this stub creates no columns from the items
        /// and never raises AutoGeneratingColumn. Telerik builds a column for each public property.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register(nameof(AutoGenerateColumns), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register(nameof(SelectionMode), typeof(SelectionMode), typeof(GridViewDataControl));
        public static readonly DependencyProperty SelectionUnitProperty =
            DependencyProperty.Register(nameof(SelectionUnit), typeof(GridViewSelectionUnit), typeof(GridViewDataControl));
        public static readonly DependencyProperty RowStyleProperty =
            DependencyProperty.Register(nameof(RowStyle), typeof(Style), typeof(GridViewDataControl));
        public static readonly DependencyProperty AlternateRowStyleProperty =
            DependencyProperty.Register(nameof(AlternateRowStyle), typeof(Style), typeof(GridViewDataControl));
        public static readonly DependencyProperty CanUserSortColumnsProperty =
            DependencyProperty.Register(nameof(CanUserSortColumns), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));
        public static readonly DependencyProperty ClipboardCopyModeProperty =
            DependencyProperty.Register(nameof(ClipboardCopyMode), typeof(GridViewClipboardCopyMode), typeof(GridViewDataControl));
        public static readonly DependencyProperty RowDetailsTemplateProperty =
            DependencyProperty.Register(nameof(RowDetailsTemplate), typeof(DataTemplate), typeof(GridViewDataControl));
        public static readonly DependencyProperty ClipboardPasteModeProperty =
            DependencyProperty.Register(nameof(ClipboardPasteMode), typeof(GridViewClipboardPasteMode), typeof(GridViewDataControl));

        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public GridViewSelectionUnit SelectionUnit { get => (GridViewSelectionUnit)GetValue(SelectionUnitProperty); set => SetValue(SelectionUnitProperty, value); }
        public DataTemplate RowDetailsTemplate { get => (DataTemplate)GetValue(RowDetailsTemplateProperty); set => SetValue(RowDetailsTemplateProperty, value); }
        public Style RowStyle { get => (Style)GetValue(RowStyleProperty); set => SetValue(RowStyleProperty, value); }
        public Style AlternateRowStyle { get => (Style)GetValue(AlternateRowStyleProperty); set => SetValue(AlternateRowStyleProperty, value); }
        public bool CanUserSortColumns { get => (bool)GetValue(CanUserSortColumnsProperty); set => SetValue(CanUserSortColumnsProperty, value); }
        public GridViewClipboardCopyMode ClipboardCopyMode { get => (GridViewClipboardCopyMode)GetValue(ClipboardCopyModeProperty); set => SetValue(ClipboardCopyModeProperty, value); }
        public GridViewClipboardPasteMode ClipboardPasteMode { get => (GridViewClipboardPasteMode)GetValue(ClipboardPasteModeProperty); set => SetValue(ClipboardPasteModeProperty, value); }

        public GridViewColumnCollection Columns { get; }

        public GridViewDataControl()
        {
            Columns = new GridViewColumnCollection(this);
            CanSelectMultipleItems = true;
        }
        /// <summary>
        /// Nothing in this stub fills SelectedCells, even when SelectionUnit is Cell. Only row
        /// selection through the base MultiSelector takes effect.
        /// </summary>
        public ObservableCollection<GridViewCellInfo> SelectedCells { get; } = new ObservableCollection<GridViewCellInfo>();
        /// <summary>
        /// These descriptor collections are only held here, so sorting, filtering and grouping are
        /// never applied to Items. Telerik reshapes the rows from them.
        /// </summary>
        public SortDescriptorCollection SortDescriptors { get; } = new SortDescriptorCollection();
        public FilterDescriptorCollection FilterDescriptors { get; } = new FilterDescriptorCollection();
        public GroupDescriptorCollection GroupDescriptors { get; } = new GroupDescriptorCollection();

        public GridViewCell CurrentCell { get; set; }

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(GridViewDataControl));

        /// <summary>The item of the row last clicked; it need not be the selected one.</summary>
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }

        /// <summary>Each item is shown in a GridViewRow whose DataContext is the item.</summary>
        protected override DependencyObject GetContainerForItemOverride() => new GridViewRow();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is GridViewRow;

        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Only a left click on a row sets CurrentItem here. Keyboard moves and selection
            // changes do not, as they do in Telerik.
            if (e.OriginalSource is DependencyObject source && ContainerFromElement(source) is GridViewRow row) CurrentItem = row.Item;
        }

        /// <summary>The row being edited, or null.</summary>
        public GridViewRow RowInEditMode { get; set; }

        public new event SelectionChangeEventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.RemovedItems.Cast<object>().ToList(), e.AddedItems.Cast<object>().ToList()));
        }
        /// <summary>
        /// None of these events, nor Pasted, is raised anywhere in this stub, so their handlers
        /// never run. Telerik raises them as rows load, cells are edited or pasted, and columns
        /// change.
        /// </summary>
        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;
        public event EventHandler<CellEventArgs> CellLoaded;
        public event EventHandler<RowLoadedEventArgs> RowLoaded;
        public event EventHandler<RowUnloadedEventArgs> RowUnloaded;
        public event EventHandler<GridViewCellClipboardEventArgs> PastingCellClipboardContent;
        public event EventHandler<GridViewPreparingCellForEditEventArgs> PreparedCellForEdit;
        public event EventHandler<GridViewAutoGeneratingColumnEventArgs> AutoGeneratingColumn;
        public event EventHandler<ColumnWidthChangingEventArgs> ColumnWidthChanging;
        public event EventHandler<ColumnWidthChangedEventArgs> ColumnWidthChanged;
        public event EventHandler<GridViewColumnEventArgs> ColumnReordered;

        public static readonly RoutedEvent PastedEvent =
            EventManager.RegisterRoutedEvent("Pasted", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(GridViewDataControl));

        public event RadRoutedEventHandler Pasted { add => AddHandler(PastedEvent, value); remove => RemoveHandler(PastedEvent, value); }

        public void Rebind() => Items.Refresh();

        public IDisposable DeferRefresh() => Items.DeferRefresh();

        public GridViewRow GetRowForItem(object item) => ItemContainerGenerator.ContainerFromItem(item) as GridViewRow;

        /// <summary>
        /// Neither scroll method moves anything here. ScrollIntoViewAsync also never calls
        /// scrollFinishedCallback, whereas Telerik calls it once the row is in view.
        /// </summary>
        public void ScrollIntoView(object dataItem) { }

        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback) { }

        /// <summary>
        /// BeginEdit only reports whether the grid is writable. It opens no editor and does not set
        /// RowInEditMode.
        /// </summary>
        public bool BeginEdit() => !IsReadOnly;
    }

    public class RadGridView : GridViewDataControl
    {
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register(nameof(ShowGroupPanel), typeof(bool), typeof(RadGridView), new PropertyMetadata(true));

        public bool ShowGroupPanel { get => (bool)GetValue(ShowGroupPanelProperty); set => SetValue(ShowGroupPanelProperty, value); }

        public bool AutoExpandGroups { get; set; }

        public event EventHandler<GroupRowCancelEventArgs> GroupRowIsExpandedChanging;
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewRowItem : ContentControl
    {
        public object Item => DataContext;
    }

    public class GridViewRow : GridViewRowItem
    {
        public static readonly DependencyProperty IsExpandableProperty =
            DependencyProperty.Register(nameof(IsExpandable), typeof(bool), typeof(GridViewRow));
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(GridViewRow));
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(GridViewRow));

        public bool IsExpandable { get => (bool)GetValue(IsExpandableProperty); set => SetValue(IsExpandableProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

        public static readonly DependencyProperty DetailsVisibilityProperty =
            DependencyProperty.Register(nameof(DetailsVisibility), typeof(Visibility?), typeof(GridViewRow));

        public Visibility? DetailsVisibility { get => (Visibility?)GetValue(DetailsVisibilityProperty); set => SetValue(DetailsVisibilityProperty, value); }

        /// <summary>
        /// Nothing here adds cells to a row, so Cells stays empty. In Telerik it lists the row's
        /// cells.
        /// </summary>
        public IList<GridViewCell> Cells { get; } = new List<GridViewCell>();

        public GridViewDataControl GridViewDataControl => this.ParentOfType<GridViewDataControl>();

        /// <summary>Ends the row's edit.</summary>
        public bool CommitEdit()
        {
            // CommitEdit always returns true and only clears RowInEditMode when this row holds it.
            // No edited values are written back.
            var grid = GridViewDataControl;
            if (grid != null && grid.RowInEditMode == this) grid.RowInEditMode = null;
            return true;
        }
    }

    public class GridViewCellBase : ContentControl
    {
        public GridViewColumn Column { get; set; }
    }

    public class GridViewCell : GridViewCellBase
    {
        public GridViewRow ParentRow => this.ParentOfType<GridViewRow>();
        public GridViewColumn DataColumn => Column;
        public object Value { get; set; }
        public bool IsInEditMode { get; set; }
        public bool IsSelected { get; set; }
        public bool IsCurrent { get; set; }
    }

    public class GridViewHeaderCell : GridViewCellBase
    {
    }

    public class GridViewDragDropState : Telerik.Windows.DragDrop.Behaviors.DragDropState
    {
    }

    public class GridViewDragDropBehavior : Telerik.Windows.DragDrop.Behaviors.DragDropBehavior<GridViewDragDropState>
    {
    }

    public class GridViewDragDropHelper
    {
    }

    public interface IFilteringControl
    {
        void Prepare(GridViewColumn column);
        bool IsActive { get; set; }
    }

    public class GridViewAddingNewEventArgs : EventArgs
    {
        public object NewObject { get; set; }
        public bool Cancel { get; set; }
        public GridViewDataControl OwnerGridViewItemsControl { get; set; }
    }

    public class GridViewCellEditEndedEventArgs : EventArgs
    {
        public GridViewCell Cell { get; set; }
    }

    public class CellEventArgs : EventArgs
    {
        public GridViewCellBase Cell { get; set; }
    }

    public class RowLoadedEventArgs : EventArgs
    {
        public GridViewRowItem Row { get; set; }
    }

    public class RowUnloadedEventArgs : EventArgs
    {
        public GridViewRowItem Row { get; set; }
    }

    public class GridViewCellClipboardEventArgs : EventArgs
    {
        public GridViewCellInfo Cell { get; set; }
        public object Value { get; set; }
    }

    public class GridViewPreparingCellForEditEventArgs : EventArgs
    {
        public FrameworkElement EditingElement { get; set; }
        public GridViewColumn Column { get; set; }
    }

    public class GridViewColumnEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
    }

    public class GroupRowCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
