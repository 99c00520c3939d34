/*
 * Opens memo dialogs from a radial menu attached to a quote, client or lead. Each memo click
 * handler passes a memo type, and for reminders a reminder type, to ShowNewMemoDialog, which
 * closes the menu, picks the MemoWindow constructor that matches the DataContext and shows it
 * modally. The navigation handler instead hands the clicked item to the menu's command service,
 * and losing focus also closes the menu.
 */
using System.Windows;
using SytaBex.Models;
using Quoter.ClientView;
using Quoter.Leads;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RadialMenu;
using Telerik.Windows.Controls.RadialMenu.Commands;


namespace Quoter.QuoteView
{
	public partial class AttachmentRadialMenu
	{
		public AttachmentRadialMenu()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs the menu's built-in NavigateToView command with a context built from the clicked
		/// item, so the menu moves to that item's child items instead of opening a dialog.
		/// </summary>
		void RadRadialMenuItem_Click(object sender, RadRoutedEventArgs e)
		{
			var parameter = new NavigateContext(sender as RadRadialMenuItem);
			this.radialMenu.CommandService.ExecuteCommand(CommandId.NavigateToView, parameter);
		}

		private void OnNote_Click(object sender, RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Note);
            // This runs only after ShowDialog returns, because the dialog blocks. Marking the
            // click handled stops the routed event from bubbling on to ancestor handlers.
            e.Handled = true;
        }

		private void OnCall_Click(object sender, RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Call);
            e.Handled = true;
        }

        private void OnEmail_Click(object sender, RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Email);
            e.Handled = true;
        }

		/// <summary>
		/// reminderType defaults to None, so only the reminder handlers pass a specific kind.
		/// </summary>
		private void ShowNewMemoDialog(MemoType memoType, ReminderType reminderType = ReminderType.None)
        {
            // Closes the menu first so it is not left open behind the modal dialog.
            this.radialMenu.IsOpen = false;

            Window memoWindow = null;
            // The DataContext is tested as a quote, then a client view model, then a lead.
            // Anything else leaves memoWindow null, and no dialog appears. Each window is owned by
            // the Window that contains the main window.
            if (DataContext is qtQuote quote)
            {
                memoWindow = new Memos.MemoWindow(memoType, quote, reminderType) { Owner = Global.TheMainWindow.ParentOfType<Window>() };
            }
            else if (this.DataContext is ClientViewModel client)
            {
                memoWindow = new Memos.MemoWindow(memoType, client, reminderType) { Owner = Global.TheMainWindow.ParentOfType<Window>() };
            }
            else if (this.DataContext is LeadItemViewModel lead)
            {
                memoWindow = new Memos.MemoWindow(memoType, lead, reminderType) { Owner = Global.TheMainWindow.ParentOfType<Window>() };
            }
            // ShowDialog blocks until the memo window is closed.
            memoWindow?.ShowDialog();
        }

        private void OnRadialMenu_LostFocus(object sender, RoutedEventArgs e)
        {
            this.radialMenu.IsOpen = false;
        }

        private void OnMeeting_Click(object sender, RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Meeting);
            e.Handled = true;
        }

        private void OnCheckIn_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.CheckIn);
            e.Handled = true;
        }

        private void OnReminderCall_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // The reminder handlers all use MemoType.Reminder and differ only in the ReminderType
            // they pass.
            ShowNewMemoDialog(MemoType.Reminder, ReminderType.Call);
            e.Handled = true;
        }

        private void OnReminderEmail_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Reminder, ReminderType.Email);
            e.Handled = true;
        }


        private void OnReminderMeeting_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Reminder, ReminderType.Meeting);
            e.Handled = true;
        }

        private void OnReminderFollowup_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Reminder, ReminderType.Followup);
            e.Handled = true;
        }

        private void OnReminderContractReview_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Reminder, ReminderType.ContractReview);
            e.Handled = true;
        }

        private void OnAttachDocs_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Document);
            e.Handled = true;
        }

        private void OnAttachImages_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowNewMemoDialog(MemoType.Image);
            e.Handled = true;
        }

    }
}
