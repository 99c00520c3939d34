/*
 * Keeps the DataContext as the current tutorial when it is a Tutorial, and hides the control when
 * its close control is clicked.
 */
using Quoter.Tutor.Tutorials;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quoter.Tutor
{
  /// <summary>
  /// Interaction logic for TutorFrame.xaml
  /// </summary>
  public partial class TutorFrame : UserControl
  {
    Tutorial tutorial = null;

    public TutorFrame()
    {
      InitializeComponent();
    }

    private void onClose_Click(object sender, RoutedEventArgs e)
    {
      // Collapsing rather than removing keeps the frame in the tree, so setting Visibility again
      // shows it.
      this.Visibility = Visibility.Collapsed;
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // A DataContext that is not a Tutorial leaves the previously stored tutorial in place.
      if (e.NewValue is Tutorial)
      {
        tutorial = e.NewValue as Tutorial;
      }
    }

    private void PreviousLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (tutorial != null)
      {
      }
    }

    private void NextLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (tutorial != null)
      {
      }
    }
  }
}
