using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;

using SytaBex.ClientAPI.Exceptions;

namespace Quoter.Report.RadReports.CustomReport
{
   /// <summary>
   /// Interaction logic for CreateEditCustomReport.xaml
   /// </summary>
   public partial class CreateEditCustomReport : Window
   {
      // Closing contract: OnClosing cancels any close while a save is in flight and has not yet
      // succeeded, closing is only permitted once "closeAfterSave" is set by a successful save,
      // and DialogResult is raised exactly once at that success point (never on cancel).
      private bool saving = false;
      private bool closeAfterSave = false;

      public string SaveErrorHeader { get; set; } = "Unable to save custom report";

      public CreateEditCustomReport()
      {
         InitializeComponent();
      }

      public Func<Task<bool>> SaveAsync { get; set; }

      private async void OnOK_Click(object sender, RoutedEventArgs e)
      {
         // Ignores repeat clicks while a save is awaited.
         if (saving)
            return;
         saving = true;
         editorContent.IsEnabled = false;
         cancelButton.IsEnabled = false;
         doneButton.IsEnabled = false;
         try
         {
            try
            {
               // A null SaveAsync counts as success. A false result keeps the dialog open without
               // any notification.
               if (SaveAsync == null || await SaveAsync())
               {
                  // Must be set before DialogResult, because that assignment closes the window and
                  // OnClosing runs while saving is still true.
                  closeAfterSave = true;
                  DialogResult = true;
               }
            }
            catch (APICommunicationException ex)
            {
               // The server's error text is preferred, with the exception message as fallback.
               string message = await ex.GetResponseErrorMessageAsync();
               Global.Session.AddNotification(new NotificationMessage(SaveErrorHeader, message ?? ex.Message, 10));
            }
            catch (Exception ex)
            {
               Global.Session.AddNotification(new NotificationMessage(SaveErrorHeader, ex.Message, 10));
            }
         }
         finally
         {
            // Runs after success too, so controls are re-enabled even when the window is already
            // closing.
            saving = false;
            editorContent.IsEnabled = true;
            cancelButton.IsEnabled = true;
            doneButton.IsEnabled = true;
         }
      }

      private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         // Allow the dialog to close when a save has succeeded or when closing due to cancel/user action
         if (saving && !closeAfterSave)
            e.Cancel = true;
      }

      private void OnInsertTag_Click(object sender, RoutedEventArgs e)
      {
         var button = sender as Button;
         // Inserts the button's caption at the caret. A null Text is treated as empty.
         textQueryInput.Text = (textQueryInput.Text ?? string.Empty).Insert(textQueryInput.CaretIndex, button.Content.ToString());
      }
   }
}
