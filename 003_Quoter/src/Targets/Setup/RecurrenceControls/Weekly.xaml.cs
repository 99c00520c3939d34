/*
 * Weekly recurrence editor bound to a TargetRecurrenceSchedule through DataContext, offering a
 * single weekday chosen in comboDay. SaveSettings maps the combo index to one day flag and writes
 * the resulting pattern string to the schedule. DataContextChanged maps the stored day flags back
 * to an index.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Targets.Setup.RecurrenceControls
{
	/// <summary>
	/// Interaction logic for Weekly.xaml
	/// </summary>
	public partial class Weekly : UserControl, IReccurenceControl
	{
		public Weekly()
		{
			this.InitializeComponent();
		}

		public bool SaveSettings(DateTime dtStart)
		{
			TargetRecurrenceSchedule Schedule = this.DataContext as TargetRecurrenceSchedule;
			if (Schedule != null)
			{
				RecurrenceGenerator.WeeklyRecurrenceSettings Settings = new RecurrenceGenerator.WeeklyRecurrenceSettings(dtStart, 1560);
				RecurrenceGenerator.SelectedDayOfWeekValues DaysSelected = new RecurrenceGenerator.SelectedDayOfWeekValues();
				// Indexes run from Sunday = 0 to Saturday = 6; with no selection (-1), no day flag
				// is set.
				switch (this.comboDay.SelectedIndex)
				{
					case 0:
						DaysSelected.Sunday = true;
						break;
					case 1:
						DaysSelected.Monday = true;
						break;
					case 2:
						DaysSelected.Tuesday = true;
						break;
					case 3:
						DaysSelected.Wednesday = true;
						break;
					case 4:
						DaysSelected.Thursday = true;
						break;
					case 5:
						DaysSelected.Friday = true;
						break;
					case 6:
						DaysSelected.Saturday = true;
						break;
				}
				// The first argument is always 1; only the day flags change with the user's
				// choice.
				RecurrenceGenerator.RecurrenceValues Values = Settings.GetValues(1, DaysSelected);
				Schedule.PatternString = Values.GetSeriesInfo();
				Schedule.LoadInfo();
				return true;
			}
			return false;
		}
		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			TargetRecurrenceSchedule Schedule = this.DataContext as TargetRecurrenceSchedule;
			if (Schedule != null)
			{
				// Days are checked Sunday first, so if several are set only the earliest is shown;
				// for example, Monday and Friday show as Monday. If none are set, the combo keeps
				// its previous selection.
				if (Schedule.RecurrenceInfo.WeeklySelectedDays.Sunday)
					this.comboDay.SelectedIndex = 0;
				else if (Schedule.RecurrenceInfo.WeeklySelectedDays.Monday)
					this.comboDay.SelectedIndex = 1;
				else if (Schedule.RecurrenceInfo.WeeklySelectedDays.Tuesday)
					this.comboDay.SelectedIndex = 2;
				else if (Schedule.RecurrenceInfo.WeeklySelectedDays.Wednesday)
					this.comboDay.SelectedIndex = 3;
				else if (Schedule.RecurrenceInfo.WeeklySelectedDays.Thursday)
					this.comboDay.SelectedIndex = 4;
				else if (Schedule.RecurrenceInfo.WeeklySelectedDays.Friday)
					this.comboDay.SelectedIndex = 5;
				else if (Schedule.RecurrenceInfo.WeeklySelectedDays.Saturday)
					this.comboDay.SelectedIndex = 6;
			}
		}
	}
}
