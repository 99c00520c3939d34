/*
 * Lists server quotes through a ServerQuoteBrowserViewModel whose scope, own, team or all users,
 * is fixed by the QuotesToList constructor, which also starts the first refresh. The Open button
 * or a double-click on a selected row raises OnOpenQuote, and the owner then reads SelectedQuoteID
 * and SelectedQuoteNumber. The deleted checkbox and date-range combo change filters and refresh;
 * on load the window is widened to its screen.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using SytaBex;
using Quoter.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;

namespace Quoter.ServerQuoteBrowser
{
  /// <summary>
  /// Interaction logic for ServerQuoteBrowserWindow.xaml
  /// </summary>
  public partial class ServerQuoteBrowserWindow : RadWindow
  {

    /// <summary>
    /// Exists for the designer only; at runtime it throws after InitializeComponent, so callers
    /// must pass a QuotesToList.
    /// </summary>
    public ServerQuoteBrowserWindow()
    {
      this.SetShowInTaskbar(true);
      this.SetAllowTransparency(false);
      InitializeComponent();
      if (!this.InDesignMode())
      {
        throw new InvalidOperationException("Runtime call to ServerQuoteBrowser must use boolean constructor.");
      }
    }

    internal QuotesToList OpenType = QuotesToList.Person;
    
    public enum QuotesToList
    {
      Person,
      Team,
      All
    }

    public ServerQuoteBrowserWindow(QuotesToList type)
    {
      OpenType = type;
      InitializeComponent();
      if (!this.InDesignMode())
      {
        _viewModel = new ServerQuoteBrowserViewModel();
        switch (type)
        {
          case QuotesToList.All:
            _viewModel.AllUsers = true;
            break;
          case QuotesToList.Team:
            _viewModel.TeamUsers = true;
            break;
        }
        this.DataContext = _viewModel;
        _viewModel.StartRefresh(false);
      }
    }

    /// <summary>
    /// 0 when nothing is selected; the Open check also tests the number, so a selection with id 0
    /// but a number still opens.
    /// </summary>
    internal int SelectedQuoteID => _viewModel?.SelectedQuote?.Quote?.idQuote ?? 0;

    internal string SelectedQuoteNumber => _viewModel?.SelectedQuote?.Quote?.QuoteNumber;

    internal event EventHandler<EventArgs> OnOpenQuote;
    public bool AllQuotes = false;
    private ServerQuoteBrowserViewModel _viewModel;




    private void btnOpen_Click(object sender, RoutedEventArgs e)
    {
      if (this.SelectedQuoteID == 0 && this.SelectedQuoteNumber == null)
      {
        MessageBox.Show("Please select a quote to open.", "Select a Quote", MessageBoxButton.OK, MessageBoxImage.Information);
        return;
      }

      OnOpenQuote?.Invoke(this, null);
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    private void browserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if(_viewModel.SelectedQuote != null)
        this.btnOpen_Click(this, new RoutedEventArgs());
    }

    private void chkDeleted_Checked(object sender, RoutedEventArgs e)
    {
      _viewModel.ShowDeleted = true;
      _viewModel.StartRefresh(false);
    }

    private void chkDeleted_UnChecked(object sender, RoutedEventArgs e)
    {
      _viewModel.ShowDeleted = false;
      _viewModel.StartRefresh(false);
    }

    protected override bool OnClosing()
    {
      return base.OnClosing();
    }

    /// <summary>
    /// M11 is the horizontal device scale, for example 1.5 at 144 DPI; before the window has a
    /// presentation source it falls back to 1.0.
    /// </summary>
    double GetScalingFactor()
    {
      var source = PresentationSource.FromVisual(this);
      if (source != null)
      {
        return source.CompositionTarget.TransformToDevice.M11;
      }
      else
      {
        return 1.0;
      }
    }

    /// <summary>
    /// Working areas are in device pixels and are divided by the scale: a 1920-pixel area at 1.5
    /// gives 1280 units, so Width becomes 1260 and Left 10 for a screen at 0. Height is unchanged,
    /// as is everything when no screen overlaps the window.
    /// </summary>
    private void RadWindow_Loaded(object sender, RoutedEventArgs e)
    {
      var windowRect = new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height); ;
      var padding = 10;
      var screen = System.Windows.Forms.Screen.AllScreens.Where(s => s.WorkingArea.IntersectsWith(windowRect)).FirstOrDefault();
      var scalingFactor = GetScalingFactor();
      if (screen != null)
      {
        this.Width = (screen.WorkingArea.Width / scalingFactor) - (padding * 2);
        this.Left = (screen.WorkingArea.Left / scalingFactor) + padding;
      }

    }

    private void LastDate_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      RadComboBoxItem item = null;
      // _viewModel is created after InitializeComponent, so a selection change raised while the
      // XAML loads finds it null and is ignored.
      if (_viewModel != null && (item = e.AddedItems[0] as RadComboBoxItem) != null)
      {
        //Save last selection in view model;
        string s = item.Tag?.ToString();
        // The Tag holds a day count; a non-numeric tag changes nothing. 0 removes the lower bound,
        // while 7 runs from the start of the day seven days back to the end of today.
        if (int.TryParse(s, out var result))
        {
          if (result == 0)
          {
            _viewModel.DateFrom = null;
            _viewModel.DateTo = DateTime.Now.EndOfDay();
            _viewModel.StartRefresh(true);
          }
          else
          {
            _viewModel.DateFrom = DateTime.Now.AddDays(-result).BeginningOfDay();
            _viewModel.DateTo = DateTime.Now.EndOfDay();
            _viewModel.StartRefresh(true);
          }
        }
      }
    }
  }
}
