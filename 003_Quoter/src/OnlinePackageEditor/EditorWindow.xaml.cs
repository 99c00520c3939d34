/*
 * A Telerik RadWindow that loads its XAML layout and keeps an observable, initially empty list of
 * online package items.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Telerik.Windows.Controls;

namespace Quoter.OnlinePackageEditor;

public partial class EditorWindow : RadWindow
{
    /// <summary>
    /// ObservableCollection raises change notifications, so bound controls update as items are
    /// added or removed.
    /// </summary>
    internal ObservableCollection<OnlinePackageItem> PackageItems = [];

    public EditorWindow() => InitializeComponent();

    void On_PackageItemSave(object sender, System.EventArgs e)
    {
    }
}
