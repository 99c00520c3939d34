/*
 * View model for one target recurrence schedule, built from a pattern string that
 * RecurrenceGenerator parses. The pattern constructor calls LoadInfo, which stores the parsed
 * info, maps it to a display type name and copies its start date. LoadInfo also builds a readable
 * summary and a tooltip listing upcoming dates. Setting PatternString later does not rerun
 * LoadInfo, so these derived values only refresh when LoadInfo is called again. NextDate,
 * PreviousDate and AllDates answer date queries from the same pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls;
using SytaBex.Models.Targets;
namespace Quoter.Targets
{
    public class TargetRecurrenceSchedule : ViewModelBase
    {
        String m_RecurrenceType;
        /// <summary>
        /// Display text such as "Monthly" or "Quarterly". RecurrenceConfiguratorTemplateSelector
        /// matches on these exact strings.
        /// </summary>
        public String RecurrenceType
        {
            get { return m_RecurrenceType; }
            set { if (m_RecurrenceType != value) { m_RecurrenceType = value; OnPropertyChanged("RecurrenceType"); } }
        }

        String m_RecurrenceSummary;
        public String RecurrenceSummary
        {
            get { return m_RecurrenceSummary; }
            set { if (m_RecurrenceSummary != value) { m_RecurrenceSummary = value; OnPropertyChanged("RecurrenceSummary"); } }
        }

        bool m_Selected;
        /// <summary>
        /// Bound to the configurator's radio buttons, and raises PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                if (m_Selected != value)
                {
                    m_Selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }

        String m_Name;
        public String Name
        {
            get { return m_Name; }
            set { if (m_Name != value) { m_Name = value; OnPropertyChanged("Name"); } }
        }

        /// <summary>
        /// Plain property that raises no change notification.
        /// </summary>
        public int idTargetSchedule { get; set; }

        DateTime m_StartDate;
        public DateTime StartDate
        {
            get { return m_StartDate; }
            set { if (m_StartDate != value) { m_StartDate = value; OnPropertyChanged("StartDate"); } }
        }

        TargetBasedOn m_TargetBasedOn;
        public TargetBasedOn TargetBasedOn
        {
            get { return m_TargetBasedOn; }
            set {
                if (m_TargetBasedOn != value) { m_TargetBasedOn = value; OnPropertyChanged("TargetBasedOn"); }
                // The text mapping runs on every set, even when the value is unchanged. A value
                // outside the four named members leaves the previous TargetBasedOnText in place.
                switch (m_TargetBasedOn)
                {
                    case TargetBasedOn.Sales:
                        TargetBasedOnText = "Sales";
                        break;
                    case TargetBasedOn.GP:
                        TargetBasedOnText = "Gross Profit";
                        break;
                    case TargetBasedOn.Units:
                        TargetBasedOnText = "Units";
                        break;
                    case TargetBasedOn.Monthly:
                        TargetBasedOnText = "Monthly";
                        break;
                    default:
                        break;
                }
            }
        }


        String m_TargetBasedOnText;
        public String TargetBasedOnText
        {
            get { return m_TargetBasedOnText; }
            set { if (m_TargetBasedOnText != value) { m_TargetBasedOnText = value; OnPropertyChanged("TargetBasedOnText"); } }
        }


       private String m_ToolTipString;
       public String ToolTipString
       {
           get { return m_ToolTipString; }
           set { if (m_ToolTipString != value) { m_ToolTipString = value; OnPropertyChanged("ToolTipString"); } }
       }
       /// <summary>
       /// Walks the pattern's generated dates, keeps those later than now, and lists up to six of
       /// them. For example, with eight future dates, the seventh raises count to 7 and stops the
       /// loop. With no future dates, the tooltip is just the heading line.
       /// </summary>
       private void UpdateToolTipString()
       {
           var values = RecurrenceGenerator.RecurrenceHelper.GetRecurrenceValues(PatternString);
           var futureDates = values.Values.Where(d => d > DateTime.Now);
           StringBuilder sbx = new StringBuilder("Next 6 dates in this schedule:");
           int count = 0;
           foreach (var item in futureDates)
           {
               count ++;
               if (count > 6)
                   break;
               sbx.Append("\r\n");
               // Day and month names follow the current culture.
               sbx.Append(item.ToString("dddd, dd MMMM yyyy"));
           }
           ToolTipString = sbx.ToString();

       }

        private String m_PatternString;
        public String PatternString
        {
            get { return m_PatternString; }
            set
            {
                if (m_PatternString != value)
                {
                    m_PatternString = value;
                    OnPropertyChanged("PatternString");
                }
            }
        }

        internal TargetRecurrenceSchedule()
        {
            // The default basis is Sales, set through the property so that TargetBasedOnText is
            // filled as well.
            TargetBasedOn = TargetBasedOn.Sales;
        }

        internal TargetRecurrenceSchedule(String sPattern)
            : this()
        {
            // PatternString must be set before LoadInfo, because LoadInfo parses it.
            PatternString = sPattern;
            LoadInfo();
        }


        internal RecurrenceGenerator.RecurrenceInfo RecurrenceInfo { get; set; }

        internal void LoadInfo()
        {
            RecurrenceInfo = RecurrenceGenerator.RecurrenceHelper.GetFriendlySeriesInfo(PatternString);

            // Monthly patterns are named by their month interval. An interval other than 1, 2, 3
            // or 6 leaves RecurrenceType unchanged, which is null on a new object, so the template
            // selector falls back to its default.
            switch (RecurrenceInfo.RecurrenceType)
            {
                case RecurrenceGenerator.RecurrenceType.Daily:
                    RecurrenceType = "Daily";
                    break;
                case RecurrenceGenerator.RecurrenceType.Monthly:
                    switch (RecurrenceInfo.MonthlyRegenEveryXMonths)
                    {
                        case 1:
                            RecurrenceType = "Monthly";
                            break;
                        case 2:
                            RecurrenceType = "Bi-Monthly";                                        
                            break;
                        case 3:
                            RecurrenceType = "Quarterly";                                        
                            break;
                        case 6:
                            RecurrenceType = "Semi-Annually";                                        
                            break;
                        default:
                            break;
                    }
                    break;
                case RecurrenceGenerator.RecurrenceType.Weekly:
                    RecurrenceType = "Weekly";
                    break;
                case RecurrenceGenerator.RecurrenceType.Yearly:
                    RecurrenceType = "Yearly";
                    break;
                default:
                    break;
            }

            // Overwrites any earlier StartDate with the parsed one.
            // RecurrenceConfigurator.Add_Click later replaces it with the user's chosen date.
            StartDate = RecurrenceInfo.StartDate;
            MakeFriendlySummary();
            UpdateToolTipString();
        }

        /// <summary>
        /// Adds the English ordinal suffix. Values 11 to 13 mod 100 take "th"; otherwise the last
        /// digit chooses "st", "nd", "rd" or "th". For example, 1 gives 1st, 12 gives 12th, 22
        /// gives 22nd and 113 gives 113th.
        /// </summary>
        String Dateth(Int32 day)
        {
            String sDay = day.ToString();
            sDay = sDay.Substring(sDay.Length - 1, 1);
            String sth = (day % 100 >= 11 && day % 100 <= 13) ? "th" : sDay == "1" ? "st" : sDay == "2" ? "nd" : sDay == "3" ? "rd" : "th";
            return String.Format("{0}{1}", day, sth);
        }

        /// <summary>
        /// Example: a monthly pattern on specific date 15, repeating every 3 months, gives "On the
        /// 15th of every third month". Daily and any unhandled type produce an empty summary.
        /// </summary>
        private void MakeFriendlySummary()
        {
            StringBuilder sb = new StringBuilder();
            switch (RecurrenceInfo.RecurrenceType)
            {
                case RecurrenceGenerator.RecurrenceType.Monthly:
                    sb.Append("On the ");

                    switch (RecurrenceInfo.MonthlyRegenType)
                    {
                        case RecurrenceGenerator.MonthlyRegenType.SpecificDate:
                            sb.Append(Dateth(RecurrenceInfo.MonthlyRegenerateOnSpecificDateDayValue));
                            break;
                        case RecurrenceGenerator.MonthlyRegenType.SpecificDay:
                            sb.Append(RecurrenceInfo.MonthlySpecificDatePartOne.ToString().ToLower());
                            sb.Append(" ");
                            sb.Append(RecurrenceInfo.MonthlySpecificDatePartTwo.ToString());
                            break;
                        default:
                            break;
                    }
                    switch (RecurrenceInfo.MonthlyRegenEveryXMonths)
                    {
                        case 1:
                            sb.Append(" of every month");
                            break;
                        case 2:
                            sb.Append(" of every second month");
                            break;
                        case 3:
                            sb.Append(" of every third month");
                            break;
                        case 6:
                            sb.Append(" of every sixth month");
                            break;
                    }
                    break;
                case RecurrenceGenerator.RecurrenceType.Weekly:
                    sb.Append("every ");
                    // Only the first selected weekday, checked from Sunday to Saturday, is named.
                    // With none selected, the summary is just "every ".
                    if (RecurrenceInfo.WeeklySelectedDays.Sunday)
                        sb.Append("Sunday");
                    else if (RecurrenceInfo.WeeklySelectedDays.Monday)
                        sb.Append("Monday");
                    else if (RecurrenceInfo.WeeklySelectedDays.Tuesday)
                        sb.Append("Tuesday");
                    else if (RecurrenceInfo.WeeklySelectedDays.Wednesday)
                        sb.Append("Wednesday");
                    else if (RecurrenceInfo.WeeklySelectedDays.Thursday)
                        sb.Append("Thursday");
                    else if (RecurrenceInfo.WeeklySelectedDays.Friday)
                        sb.Append("Friday");
                    else if (RecurrenceInfo.WeeklySelectedDays.Saturday)
                        sb.Append("Saturday");
                    else
                        break;

                    break;
                case RecurrenceGenerator.RecurrenceType.Yearly:
                    sb.Append("On the ");
                    switch (RecurrenceInfo.YearlyRegenType)
                    {
                        case RecurrenceGenerator.YearlyRegenType.SpecificDate:
                            sb.Append(Dateth(RecurrenceInfo.SpecificDateDayValue));
                            sb.Append(" of ");
                            // The year 2000 and day 1 only serve to format the month number as its
                            // name. SpecificDateMonthValue must be 1 to 12, or the DateTime
                            // constructor throws.
                            sb.Append(new DateTime(2000, RecurrenceInfo.SpecificDateMonthValue, 1).ToString("MMMM"));
                            break;
                        case RecurrenceGenerator.YearlyRegenType.SpecificDay:
                            sb.Append(RecurrenceInfo.YearlySpecificDatePartOne.ToString().ToLower());
                            sb.Append(" ");
                            sb.Append(RecurrenceInfo.YearlySpecificDatePartTwo.ToString());
                            sb.Append(" of ");
                            sb.Append(RecurrenceInfo.YearlySpecificDatePartThree.ToString());
                            break;
                        default:
                            break;
                    }
                    switch (RecurrenceInfo.MonthlyRegenEveryXMonths)
                    {
                        case 1:
                            sb.Append( " of every month");
                            break;
                        case 2:
                            sb.Append( " of every second month");
                            break;
                        case 3:
                            sb.Append( " of every third month");
                            break;
                        case 6:
                            sb.Append( " of every sixth month");
                            break;
                    }
                    break;
                default:
                    break;
            }
            RecurrenceSummary = sb.ToString();
        }

        internal DateTime NextDate(DateTime dtFromDate)
        {
            // Delegates entirely to RecurrenceGenerator, using the current PatternString.
            return RecurrenceGenerator.RecurrenceHelper.GetNextDate(dtFromDate, PatternString);
        }

        /// <summary>
        /// Returns the latest generated date strictly before dtFromDate, or StartDate when no date
        /// is earlier. For sorted dates d1, d2, d3: a dtFromDate between d2 and d3 returns d2, a
        /// dtFromDate equal to d2 returns d1, and one after d3 returns d3.
        /// </summary>
        internal DateTime PreviousDate(DateTime dtFromDate)
        {
            List<DateTime> dts = AllDates();
            dts.Sort(); //chronological here is equivalent 
            DateTime ret = StartDate;

            foreach (var item in dts)
            {
                if (dtFromDate <= item)
                    return ret;
                ret = item;
            }
            return ret;
        }

        internal List<DateTime> AllDates()
        {
            // Regenerates the full date list from PatternString on each call.
            var results = RecurrenceGenerator.RecurrenceHelper.GetRecurrenceValues(PatternString);
            return results.Values;
        }

        /// <summary>
        /// Each instance gets its own new GUID string when it is constructed.
        /// </summary>
        internal String TransferId = Guid.NewGuid().ToString();

    }//EOC
}//EON
