using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Quoter.Tags;

/// <summary>
/// Interaction logic for TagGridFilterControl.xaml
/// </summary>
public partial class TagGridFilterControl : UserControl, IFilteringControl
{
    public ObservableCollection<TagViewModel> Tags { get; set; } = [];

    private List<TagViewModel> selectedTags = [];
    private GridViewBoundColumnBase column;
    private CompositeFilterDescriptor compositeFilter;

    public TagGridFilterControl()
    {
        this.InitializeComponent();
    }

    public bool IsActive
    {
        get { return (bool)GetValue(IsActiveProperty); }
        set { SetValue(IsActiveProperty, value); }
    }

    public static readonly DependencyProperty IsActiveProperty =
        DependencyProperty.Register("IsActive", typeof(bool), typeof(TagGridFilterControl), new PropertyMetadata(false));

    public void Prepare(Telerik.Windows.Controls.GridViewColumn columnToPrepare)
    {
        // The tag load runs on a pool thread and is not awaited, so Prepare returns before Tags is
        // replaced and the column is set without waiting for it.
        Task.Run(async () =>
        {
            TagCache tagCache = new();

            IEnumerable<TagViewModel> tagVms = await tagCache.GetTagViewModelsAsync();

            // Tags is replaced rather than filled, so anything bound to the old collection keeps
            // the old, empty one.
            this.Tags = new ObservableCollection<TagViewModel>(tagVms);
        });
        column = columnToPrepare as GridViewBoundColumnBase;
    }
}
