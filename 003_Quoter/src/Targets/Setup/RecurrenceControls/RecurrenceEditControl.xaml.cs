/*
 * Hosts a recurrence editor for a TargetRecurrenceSchedule and surrounds it with name, start date
 * and based-on fields. DataContextChanged places the schedule in contentEdit and fills those
 * fields. On Finish, the hosted editor saves the pattern first; only then are the name and
 * TargetBasedOn written and RecurrenceEditFinished raised. Cancel only raises
 * RecurrenceEditCanceled.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Targets.Setup.RecurrenceControls
{
	/// <summary>
	/// Interaction logic for RecurrenceEditControl.xaml
	/// </summary>
	public partial class RecurrenceEditControl : UserControl
	{
		public static readonly DependencyProperty StartDateVisibleProperty = DependencyProperty.Register("StartDateVisible", typeof(Visibility), typeof(RecurrenceEditControl), new UIPropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty NameVisibleProperty = DependencyProperty.Register("NameVisible", typeof(Visibility), typeof(RecurrenceEditControl), new UIPropertyMetadata(Visibility.Visible));

		internal class ReccurenceEditEventArgs : EventArgs
		{
			internal int BasedOn;
			internal ReccurenceEditEventArgs(int iBasedOn)
			{
				this.BasedOn = iBasedOn;
			}
		}

		internal event EventHandler RecurrenceEditFinished;
		internal event EventHandler RecurrenceEditCanceled;

		public Visibility StartDateVisible
		{
			get { return (Visibility)GetValue(StartDateVisibleProperty); }
			set { SetValue(StartDateVisibleProperty, value); }
		}

		public Visibility NameVisible
		{
			get { return (Visibility)GetValue(NameVisibleProperty); }
			set { SetValue(NameVisibleProperty, value); }
		}

		public RecurrenceEditControl()
		{
			this.InitializeComponent();
		}

		private void FinishedEdit_Click(object sender, RoutedEventArgs e)
		{
			// The name check applies only while the name field is visible; when NameVisible is not
			// Visible, a blank name is accepted.
			if (this.NameVisible == Visibility.Visible)
				if (string.IsNullOrWhiteSpace(this.textName.Text))
				{
					MessageBox.Show("Please provide a name for this Target Schedule", "No Name Provided");
					return;
				}
			// The editor is found through HelperFunctions.GetVisualChild in contentEdit's visual
			// tree; if no UserControl comes back, the click does nothing.
			UserControl Control = HelperFunctions.GetVisualChild<UserControl>(this.contentEdit);
			if (Control != null)
				try
				{
					// SelectedDate.Value throws when no start date is picked; that and any save
					// error go to the catch as a notification, before the name or basis is
					// written.
					if (((IReccurenceControl)Control).SaveSettings(this.startdate.SelectedDate.Value))
					{
						TargetRecurrenceSchedule Schedule = this.contentEdit.Content as TargetRecurrenceSchedule;
						Schedule.Name = this.textName.Text.Trim();
						Schedule.TargetBasedOn = (SytaBex.Models.Targets.TargetBasedOn)this.comboBasedOn.SelectedIndex;
						RecurrenceEditFinished?.Invoke(this, null);
					}
				}
				catch (Exception ex)
				{
					Global.Session.AddNotification(new NotificationMessage("Create Schedule", "Failed creating schedule: " + ex.Message));
				}
		}

		private void CancelEdit_Click(object sender, RoutedEventArgs e)
		{
			RecurrenceEditCanceled?.Invoke(this, null);
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			TargetRecurrenceSchedule Schedule = e.NewValue as TargetRecurrenceSchedule;
			if (Schedule != null)
			{
				// Setting Content hands this schedule to the hosted editor as its DataContext,
				// which that editor's own DataContextChanged then reads.
				this.contentEdit.Content = e.NewValue;
				this.textName.Text = Schedule.Name;
				this.startdate.SelectedDate = Schedule.StartDate;
				this.comboBasedOn.SelectedIndex = (int)Schedule.TargetBasedOn;
			}
		}
	}
}
