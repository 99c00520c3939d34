/*
 * Defines plain data holders for a target report: owner and schedule options that each carry an
 * IsAll flag, per-target summaries with derived percentages, per-period tier portions with an
 * actual value, and per-schedule achievement rows. It also defines a user control whose
 * constructor only loads its markup. None of these types calls the others.
 */
using Quoter.Report;
using Telerik.Windows.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Report.RadReports.TargetReport
{
    public class ChartOwnerOption
    {
        public string TargetType { get; set; }
        public string TargetOwner { get; set; }
        public string DisplayName { get; set; }
        public bool IsAll { get; set; }
    }

    public class ChartScheduleOption
    {
        public int TargetScheduleID { get; set; }
        public string TargetName { get; set; }
        public string DisplayName { get; set; }
        public bool IsAll { get; set; }
    }

    public class TargetSummaryItem
    {
        public string Name { get; set; }
        public double TargetGoal { get; set; }
        public double TargetValue { get; set; }
        /// <summary>
        /// Computed on every read as value over goal times 100, rounded to two decimals. For
        /// example, goal 800 and value 300 give 37.5. A goal of zero or below yields 0, so there is
        /// no division by zero.
        /// </summary>
        public double TargetPercent { get => TargetGoal > 0 ? Math.Round((TargetValue / TargetGoal) * 100, 2) : 0; }
        /// <summary>
        /// Caps over-achievement for display, so a goal of 200 with a value of 250 reads 125 here
        /// but 100 in this property. Values below 100 pass through unchanged.
        /// </summary>
        public double CappedTargetPercent { get => Math.Min(TargetPercent, 100); }
        public int AcceptedQuotes { get; set; }
        public int NumberOfQuotes { get; set; }
        public int Periods { get; set; }
    }

    public class PeriodTargetItem
    {
        public string PeriodLabel { get; set; }
        public double BronzePortion { get; set; }
        public double SilverPortion { get; set; }
        public double GoldPortion { get; set; }
        public double PlatinumPortion { get; set; }
        public double ActualValue { get; set; }
    }

    public class TargetAchievementItem
    {
        public string TargetType { get; set; }
        public string TargetOwner { get; set; }
        public int TargetScheduleID { get; set; }
        public string TargetName { get; set; }
        public string BasedOn { get; set; }
        public DateTime? PeriodStartDate { get; set; }
        public DateTime? PeriodEndDate { get; set; }
        public double Bronze { get; set; }
        public double Silver { get; set; }
        public double Gold { get; set; }
        public double Platinum { get; set; }
        public double TargetGoal { get; set; }
        public double TargetValue { get; set; }
        /// <summary>
        /// Unlike the summary item, the percentage here is stored as assigned rather than derived
        /// from goal and value, so the two can disagree.
        /// </summary>
        public double TargetPercent { get; set; }
        public double CappedTargetPercent => Math.Min(TargetPercent, 100);
        public string TierReached { get; set; }
        public int AcceptedQuotes { get; set; }
        public int NumberOfQuotes { get; set; }
    }

    public partial class TargetReport : UserControl
    {
        public TargetReport()
        {
            // Loads the XAML; named elements from the markup are null until this has run.
            InitializeComponent();
        }
    }
}
