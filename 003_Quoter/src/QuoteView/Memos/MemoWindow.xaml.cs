/*
 * Modal memo editor. Every constructor first runs the parameterless one, which loads the component
 * and binds the assignee combo box to a user list. It then sets the DataContext to an existing
 * view model, or to a new one seeded with a memo type, an optional reminder type and one context.
 * Saving goes through the view model's command.
 */
using System.Windows;
using SytaBex.Models;
using Quoter.ClientView;
using Quoter.Leads;
using Telerik.Windows.Controls;

namespace Quoter.QuoteView.Memos
{
	/// <summary>
	///     Interaction logic for MemoWindow.xaml
	/// </summary>
	public partial class MemoWindow : Window
	{
		LeadsToAssignUserList UserList;

		public MemoWindow()
		{
			InitializeComponent();
			UserList = new LeadsToAssignUserList(false, true, false);
			UserList.OnLoadedCallback = () =>
			{
			};

			assignComboBox.ItemsSource = UserList;
		}

		public MemoWindow(MemoViewModel viewModel) : this()
		{
			this.DataContext = viewModel;
		}

		public MemoWindow(MemoType memoType) : this()
		{
			this.DataContext = new MemoViewModel()
			{
				MemoType = memoType
			};
		}

		/// <summary>
		/// An omitted reminderType is the enum's zero value. The initializer sets MemoType before
		/// ReminderType; each setter refreshes the subtype properties.
		/// </summary>
		public MemoWindow(MemoType memoType, qtQuote quoteContext, ReminderType reminderType = default(ReminderType)) : this()
		{

			this.DataContext = new MemoViewModel()
			{
				MemoType = memoType,
				ReminderType = reminderType,
				QuoteContext = quoteContext
			};
		}

		public MemoWindow(MemoType memoType, ClientViewModel clientContext, ReminderType reminderType = default(ReminderType)) : this()
		{
			this.DataContext = new MemoViewModel()
			{
				MemoType = memoType,
				ReminderType = reminderType,
				ClientContext = clientContext
			};
		}

        public MemoWindow(MemoType memoType, LeadItemViewModel leadContext, ReminderType reminderType = default(ReminderType)) : this()
        {
            this.DataContext = new MemoViewModel()
            {
                MemoType = memoType,
                ReminderType = reminderType,
                LeadContext = leadContext
            };
        }

		private void OnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Signals cancel to the ShowDialog caller. Nothing here reverts values already written
			// into the view model's memo.
			this.DialogResult = false;
			this.Close();
		}
	}
}
