/*
 * Monthly recurrence editor that reads and writes the TargetRecurrenceSchedule in its DataContext.
 * DataContextChanged copies the schedule's RecurrenceInfo into the radio buttons, combos and day
 * box. SaveSettings turns those controls plus Months into a new pattern string on the schedule.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Targets.Setup.RecurrenceControls
{
	/// <summary>
	/// Interaction logic for Monthly.xaml
	/// </summary>
	public partial class Monthly : UserControl, IReccurenceControl
	{
		public static readonly DependencyProperty MonthsProperty = DependencyProperty.Register("Months", typeof(int), typeof(Monthly), new UIPropertyMetadata(1));
		public int Months
		{
			get { return (int)GetValue(MonthsProperty); }
			set { SetValue(MonthsProperty, value); }
		}

		public Monthly()
		{
			this.InitializeComponent();
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			TargetRecurrenceSchedule Schedule = this.DataContext as TargetRecurrenceSchedule;
			if (Schedule != null)
			{
				this.comboPart1.SelectedIndex = (int)Schedule.RecurrenceInfo.MonthlySpecificDatePartOne;
				this.comboPart2.SelectedIndex = (int)Schedule.RecurrenceInfo.MonthlySpecificDatePartTwo;
				// The day box never shows less than 1, so a stored 0 appears as 1.
				this.textDay.Text = Math.Max(1, Schedule.RecurrenceInfo.MonthlyRegenerateOnSpecificDateDayValue).ToString();
				this.radioDay.IsChecked = Schedule.RecurrenceInfo.MonthlyRegenType == RecurrenceGenerator.MonthlyRegenType.SpecificDate;
				this.radioRelative.IsChecked = !this.radioDay.IsChecked;
			}

		}
		public bool SaveSettings(DateTime dtStart)
		{
			TargetRecurrenceSchedule Schedule = this.DataContext as TargetRecurrenceSchedule;
			if (Schedule != null)
			{
				RecurrenceGenerator.MonthlyRecurrenceSettings Settings = new RecurrenceGenerator.MonthlyRecurrenceSettings(dtStart, dtStart.AddYears(30));
				// Specific-date mode passes the typed day and Months, so "15" with Months 3
				// becomes GetValues(15, 3); int.Parse throws on non-numeric text, and
				// FinishedEdit_Click in RecurrenceEditControl catches that.
				if (this.radioDay.IsChecked.Value)
				{

					RecurrenceGenerator.RecurrenceValues Values = Settings.GetValues(int.Parse(this.textDay.Text), this.Months);
					Schedule.PatternString = Values.GetSeriesInfo();
				}
				else
				{
					Settings.AdjustmentValue = 0;
					// Combo indexes are cast straight to the part enums, so the item order in each
					// combo must match the enum order.
					RecurrenceGenerator.RecurrenceValues Values = Settings.GetValues((RecurrenceGenerator.MonthlySpecificDatePartOne)this.comboPart1.SelectedIndex, (RecurrenceGenerator.MonthlySpecificDatePartTwo)this.comboPart2.SelectedIndex, this.Months);
					Schedule.PatternString = Values.GetSeriesInfo();
				}
				Schedule.LoadInfo();
				return true;
			}
			return false;
		}
	}
}
