/*
 * A WPF user control that hosts a Telerik RadChat for the assistant and manages its saved-prompt
 * picker. The constructor creates a ChatManager and sets the chat author only when the current
 * security grants Assistant or PremiumAccess, then loads the user's avatar in the background.
 * Sending is forwarded to the SendMessageCommand of the ChatSessionViewModel in DataContext, so
 * the DataContext must be set before the user sends. Both Loaded and DataContextChanged copy the
 * view model's ReportName into the shared SavedPromptsManager, which also supplies the combo's
 * list and handles edits and deletions.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.ConversationalUI;

using Quoter.Security;
using CommonExtensions;
using Telerik.Windows.Controls;
using System.Net.Http;
using Newtonsoft.Json;
using Quoter.CloudiaAssistant;
using System.Windows.Media.Animation;
using System.Threading.Tasks;

namespace Quoter.CloudiaAssistant
{
    /// <summary>
    /// Interaction logic for ChatFrame.xaml
    /// </summary>
    public partial class ChatFrame : UserControl
    {

        /// <summary>
        /// Every constructor call overwrites this, so it refers to the most recently created
        /// ChatFrame.
        /// </summary>
        public static ChatFrame Instance { get; private set; }

        public ChatManager ChatManager { get; private set; }

        public ChatFrame()
        {
            this.InitializeComponent();
            Instance = this;

            // A null CurrentSecurity counts as no access, and ChatManager then stays null, so code
            // reading it must handle null.
            if ((Global.CurrentSecurity?.Assistant ?? false) || (Global.CurrentSecurity?.PremiumAccess ?? false))
            {
                ChatManager = new ChatManager();
                this.radChat.CurrentAuthor = new Author(Global.User.FirstName);
                // The image is fetched on a thread-pool thread, and the Avatar assignment is sent
                // back through the Dispatcher because CurrentAuthor belongs to the UI thread.
                _ = Task.Run(async () =>
                {
                    var currentUserImage = await ProfileImageCacheNew.UserImage(Global.User.idUser);
                    if (currentUserImage != null)
                        System.Windows.Application.Current.Dispatcher.Invoke(() => 
                        {
                            this.radChat.CurrentAuthor.Avatar = currentUserImage;
                        });
                });
            }

            this.Loaded += ChatFrame_Loaded;
        }

        private void ChatFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // FindName looks the combo up by its XAML name, and if no element has that name the
            // list is simply not bound.
            if (FindName("SavedPromptsComboBox") is Telerik.Windows.Controls.RadComboBox combo)
            {
                combo.ItemsSource = SavedPromptsManager.Instance.SavedPrompts;
            }

            RefreshSavedPromptsForCurrentReport();
        }

        private void RefreshSavedPromptsForCurrentReport()
        {
            if (DataContext is ChatSessionViewModel vm && !string.IsNullOrEmpty(vm.ReportName))
            {
                SavedPromptsManager.Instance.CurrentReportName = vm.ReportName;
            }
        }

        private void radChat_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element that was clicked, and its DataContext is the
            // chat message item it displays.
            if (e.OriginalSource is not FrameworkElement frameworkElement) return;
            if (frameworkElement.DataContext is FileMessageViewModel fileMessageViewModel)
                fileMessageViewModel.Open();
            else if (frameworkElement.DataContext is ImageCardMessage imageCardMessage
                     && imageCardMessage.ImageSource is BitmapImage bitmapImage)
            {
                byte[] imgBytes = HelperFunctions.BytesFromImage(bitmapImage);
                // The .jpg suffix makes the system open the image in the default JPEG viewer.
                var filePath = Path.GetTempFileName() + ".jpg";
                File.WriteAllBytes(filePath, imgBytes);
                filePath.OpenFileInDefaultApp();
                return;
            }
        }

        /// <summary>
        /// RadChat raises SendMessage when the user sends; the session's command takes its
        /// arguments. The event is left unhandled, so RadChat still adds the message to the chat.
        /// </summary>
        private void radChat_SendMessage(object sender, SendMessageEventArgs e)
        {
            // The command is read from the current DataContext on every send, so without a session
            // nothing is executed.
            var command = (DataContext as ChatSessionViewModel)?.Session?.SendMessageCommand;
            if (command != null && command.CanExecute(e))
                command.Execute(e);
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ChatSessionViewModel vm && !string.IsNullOrEmpty(vm.ReportName))
            {
                SavedPromptsManager.Instance.CurrentReportName = vm.ReportName;
            }
        }

        private void MarkdownScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Marking the event handled stops the inner viewer from taking the wheel, so scrolling
            // over a markdown message scrolls the enclosing list instead.
            e.Handled = true;

            // Forward the wheel event to the visual parent instead
            var parent = System.Windows.Media.VisualTreeHelper.GetParent((DependencyObject)sender);
            if (parent is UIElement parentElement)
            {
                // A new event is raised because the original args are already handled, and the new
                // args keep the same delta, for example 120 per notch.
                var newEvent = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent
                };
                parentElement.RaiseEvent(newEvent);
            }
        }

        private void SavedPromptsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Telerik.Windows.Controls.RadComboBox combo && combo.SelectedItem is SavedPrompt prompt)
            {
                var watermarkTextBox = radChat.FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>();
                if (watermarkTextBox != null)
                {
                    // This only fills the input box with the prompt text and does not send it.
                    watermarkTextBox.Text = prompt.PromptText;
                    watermarkTextBox.TextWrapping = TextWrapping.Wrap;
                    watermarkTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }

                // Clearing the selection lets the same prompt be picked again, and the
                // SelectionChanged this raises sees a null SelectedItem, so the pattern check
                // fails and nothing happens.
                combo.SelectedItem = null;
            }
        }

        private void DeleteSavedPrompt_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe && fe.Tag is SavedPrompt prompt)
            {
                // Confirm reports its answer through the callback, and the prompt is deleted only
                // when DialogResult is true, not when it is false or null.
                Telerik.Windows.Controls.RadWindow.Confirm($"Delete saved prompt \"{prompt.Title}\"?", (_, args) =>
                {
                    if (args.DialogResult == true)
                    {
                        SavedPromptsManager.Instance.DeletePrompt(prompt);
                    }
                });
                // Marking the click handled stops it from bubbling to parent elements.
                e.Handled = true;
            }
        }

        private void EditSavedPrompt_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe && fe.Tag is SavedPrompt prompt)
            {
                // The dialog is pre-filled with the prompt's current values.
                var dialog = new SavePromptDialog(prompt.Title, prompt.PromptText, prompt.Description, prompt.ReportName)
                {
                    Title = "Edit Saved Prompt",
                    Owner = Global.TheMainWindow.ParentOfType<Window>(),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                // ShowDialog is modal, so IsSaved is read only after the user closes the dialog.
                dialog.ShowDialog();

                if (dialog.IsSaved)
                {
                    // The update is keyed by the original Id, and LoadPrompts then reloads the
                    // list the combo is bound to.
                    SavedPromptsManager.Instance.UpdatePrompt(prompt.Id, dialog.SavedPrompt);
                    SavedPromptsManager.Instance.LoadPrompts();
                }

                e.Handled = true;
            }
        }
    }

}
