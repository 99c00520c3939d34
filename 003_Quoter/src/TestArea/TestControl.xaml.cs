using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quoter.TestArea
{
  /// <summary>
  /// Interaction logic for TestControl.xaml
  /// </summary>
  public partial class TestControl : UserControl
  {
    public TestControl()
    {
      // Loads the XAML, whose content is a single empty Grid.
      InitializeComponent();
    }
  }
}
