/*
 * Shows an application error message in a Telerik window and gives the user two ways to reach the
 * log file. The constructor fills in the message and path, and enables the log buttons only when a
 * path was supplied. One handler opens File Explorer with the log selected. The other places the
 * file on the clipboard. Each reports its outcome in ActionStatus and logs any failure through
 * NLog.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Telerik.Windows.Controls;
using NLog;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for UnhandledExceptionDialog.xaml
    /// </summary>
    public partial class UnhandledExceptionDialog : RadWindow
    {
        private readonly string _logFilePath;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public UnhandledExceptionDialog(string message, string logFilePath)
        {
            InitializeComponent();
            // Explorer's /select argument and the clipboard file list use this backslash form,
            // while the user sees the path as given; for example "C:/logs/app.log" becomes
            // "C:\logs\app.log".
            _logFilePath = logFilePath?.Replace('/', '\\');

            ErrorMessage.Text = message;
            LogFilePath.Text = logFilePath ?? "The log file path is unavailable.";
            // Both buttons stay disabled for a null, empty or whitespace path, so the handlers
            // below run only when the dialog received a non-blank path.
            OpenLogButton.IsEnabled = CopyLogButton.IsEnabled = !string.IsNullOrWhiteSpace(logFilePath);
            HelperFunctions.ShowInTaskbar(this, "Application Error");
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenLogFilePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The /select switch opens the containing folder with the file highlighted, and
                // the quotes keep a path with spaces as one argument.
                Process.Start(new ProcessStartInfo("explorer.exe")
                {
                    Arguments = $"/select,\"{_logFilePath}\"",
                    UseShellExecute = true
                });
                ActionStatus.Text = "The log file location has been opened in File Explorer.";
            }
            catch (Exception ex)
            {
                // Failures are logged and shown in the dialog instead of rethrown, so an error
                // here does not escape the error dialog.
                Logger.Error(ex, "Unable to open the log file location");
                ActionStatus.Text = $"Unable to open the log file location: {ex.Message}";
            }
        }

        private void CopyLogFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pending NLog writes are flushed first so the copied file holds the latest
                // entries.
                LogManager.Flush();
                if (!File.Exists(_logFilePath))
                {
                    ActionStatus.Text = "The log file could not be found.";
                    return;
                }

                var files = new StringCollection { _logFilePath };
                // This puts a reference to the file on the clipboard, not its text, so pasting
                // into a folder or message attaches the file itself.
                Clipboard.SetFileDropList(files);
                ActionStatus.Text = "The log file has been copied. Paste it into your support message or a folder.";
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to copy the log file to the clipboard");
                ActionStatus.Text = $"Unable to copy the log file: {ex.Message}";
            }
        }
    }
}
