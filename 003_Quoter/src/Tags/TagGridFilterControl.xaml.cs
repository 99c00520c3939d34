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
        // filled and the column is set without waiting for it.
        Task.Run(async () =>
        {
            TagCache tagCache = new();

            IEnumerable<TagViewModel> tagVms = await tagCache.GetTagViewModelsAsync();

            // Tags is filled in place on the UI thread, so anything bound to it sees the new items.
            this.Dispatcher.Invoke(() =>
            {
                this.Tags.Clear();
                foreach (TagViewModel tagVm in tagVms)
                {
                    this.Tags.Add(tagVm);
                }
            });
        });
        column = columnToPrepare as GridViewBoundColumnBase;
    }
}
