/*
 * Code-behind for the security setup control: whenever its data context becomes a
 * SecuritySetupViewModel, it asks that view model to reload from the server, so each newly
 * assigned view model is fetched afresh.
 */
using Quoter.Controls;
using Quoter.Extensions;
using System.Windows.Controls;
using System.Windows;
namespace Quoter.Security
{
  /// <summary>
  /// Interaction logic for SecuritySetupControl.xaml
  /// </summary>
  public partial class SecuritySetupControl : UserControl
  {
    private bool m_bFetchStarted = false;

    public SecuritySetupControl()
    {
      InitializeComponent();
    }

    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue is SecuritySetupViewModel vm)
      {
        vm.RefreshFromServer();
      }
    }
  }
}
