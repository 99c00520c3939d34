/*
 * Yearly recurrence editor for the TargetRecurrenceSchedule in its DataContext, with a fixed
 * day-and-month mode and a relative mode built from three combos. DataContextChanged loads
 * RecurrenceInfo into the controls, and SaveSettings writes a new pattern string back before
 * calling LoadInfo.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Targets.Setup.RecurrenceControls
{
	/// <summary>
	/// Interaction logic for Yearly.xaml
	/// </summary>
	public partial class Yearly : UserControl, IReccurenceControl
	{
		public Yearly()
		{
			this.InitializeComponent();
		}

		public bool SaveSettings(DateTime dtStart)
		{
			TargetRecurrenceSchedule Schedule = this.DataContext as TargetRecurrenceSchedule;
			if (Schedule != null)
			{
				RecurrenceGenerator.YearlyRecurrenceSettings Settings = new RecurrenceGenerator.YearlyRecurrenceSettings(dtStart, 30);
				if (this.radioDay.IsChecked.Value)
				{

					// Month combos are zero-based but months are passed one-based: index 0 becomes
					// 1 and index 11 becomes 12.
					RecurrenceGenerator.RecurrenceValues Values = Settings.GetValues(int.Parse(this.textDay.Text), this.comboFixedMonth.SelectedIndex + 1);
					Schedule.PatternString = Values.GetSeriesInfo();
				}
				else
				{
					// The cast applies to SelectedIndex before 1 is added, so index 2 becomes
					// part-three value 3.
					RecurrenceGenerator.RecurrenceValues Values = Settings.GetValues((RecurrenceGenerator.YearlySpecificDatePartOne)this.comboPart1.SelectedIndex, (RecurrenceGenerator.YearlySpecificDatePartTwo)this.comboPart2.SelectedIndex, (RecurrenceGenerator.YearlySpecificDatePartThree)this.comboRelativeMonth.SelectedIndex + 1);
					Schedule.PatternString = Values.GetSeriesInfo();
				}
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
				// Loading reverses the +1 and clamps at 0, so a stored month of 0 still selects
				// the first item; a stored day below 1 shows as 1.
				this.comboFixedMonth.SelectedIndex = Math.Max(Schedule.RecurrenceInfo.SpecificDateMonthValue - 1, 0);
				this.comboRelativeMonth.SelectedIndex = Math.Max((int)Schedule.RecurrenceInfo.YearlySpecificDatePartThree - 1, 0);
				this.comboPart1.SelectedIndex = Math.Max((int)Schedule.RecurrenceInfo.YearlySpecificDatePartOne, 0);
				this.comboPart2.SelectedIndex = Math.Max((int)Schedule.RecurrenceInfo.YearlySpecificDatePartTwo, 0);
				this.radioDay.IsChecked = Schedule.RecurrenceInfo.YearlyRegenType == RecurrenceGenerator.YearlyRegenType.SpecificDate;
				this.textDay.Text = Math.Max(1, Schedule.RecurrenceInfo.SpecificDateDayValue).ToString();
				this.radioRelative.IsChecked = !this.radioDay.IsChecked;
			}
		}
	}
}
