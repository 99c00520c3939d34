/*
 * Shows accumulated text output in a window. Both AddContent overloads marshal through
 * Dispatcher.Invoke, which blocks the caller until the UI thread has appended the text and
 * scrolled to the end. Closing the window clears MainWindow.TemplateDebugWindow.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.TemplateDebugging
{
  /// <summary>
  /// Interaction logic for TemplateOutputWindow.xaml
  /// </summary>
  public partial class TemplateOutputWindow : Window
  {
    public TemplateOutputWindow()
    {
      InitializeComponent();
    }

    private void OnClearClick(object sender, RoutedEventArgs e)
    {
      this.textOutput.Clear();
    }

    internal void AddContent(StringBuilder stringBuilder)
    {
      this.Dispatcher.Invoke(new Action(() =>
      {
        // Inserting the existing text at the front modifies the caller's builder, which afterwards
        // holds the entire log.
        stringBuilder.Insert(0, this.textOutput.Text);
        this.textOutput.Text = stringBuilder.ToString();
        this.textOutput.ScrollToEnd();
      }));
    }

    internal void AddContent(string content)
    {
      this.Dispatcher.Invoke(new Action(() =>
      {
        this.textOutput.Text = this.textOutput.Text + content;
        this.textOutput.ScrollToEnd();
      }));
    }

    protected override void OnClosed(EventArgs e)
    {
      MainWindow.TemplateDebugWindow = null;
    }
  }
}
