/*
 * Dialog that collects a prompt's title, text and description. The full constructor builds a
 * SavedPrompt from its arguments, turning nulls into empty strings, and binds it as DataContext so
 * the form edits that object directly. Save checks the title and text before closing with a true
 * result; Cancel closes with false.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Quoter.CloudiaAssistant
{
    public partial class SavePromptDialog : Window
    {
        public SavedPrompt SavedPrompt { get; private set; }
        public bool IsSaved { get; private set; }

        /// <summary>
        /// Used alone, this leaves SavedPrompt null, so Save stops at the title alert every time.
        /// </summary>
        public SavePromptDialog()
        {
            InitializeComponent();
        }

        public SavePromptDialog(string title, string promptText, string description = "", string reportName = "") : this()
        {
            SavedPrompt = new SavedPrompt
            {
                Title = title ?? string.Empty,
                PromptText = promptText ?? string.Empty,
                Description = description ?? string.Empty,
                ReportName = reportName ?? string.Empty
            };

            DataContext = SavedPrompt;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Validate inputs
            if (string.IsNullOrWhiteSpace(SavedPrompt?.Title))
            {
                // The dialog stays open and focus moves to the field that failed.
                RadWindow.Alert("Please enter a title for this prompt.");
                TitleTextBox.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(SavedPrompt?.PromptText))
            {
                RadWindow.Alert("The prompt text cannot be empty.");
                PromptTextBox.Focus();
                return;
            }

            // Mark as saved and close dialog
            IsSaved = true;
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsSaved = false;
            DialogResult = false;
            Close();
        }
    }
}
