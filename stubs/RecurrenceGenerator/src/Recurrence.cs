// Stand-in for RecurrenceGenerator, written from the program's calls: weekly, monthly and yearly
// settings produce a series of dates; the series is stored as a series-info text
// (RecurrenceValues.GetSeriesInfo) from which RecurrenceHelper rebuilds the dates, the settings
// (RecurrenceInfo) and the next date. The text is this stand-in's own "key=value;" form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RecurrenceGenerator
{
    public enum RecurrenceType
    {
        NotSet,
        Daily,
        Weekly,
        Monthly,
        Yearly,
    }

    public enum MonthlyRegenType
    {
        NotSet,
        SpecificDate,
        SpecificDay,
    }

    public enum YearlyRegenType
    {
        NotSet,
        SpecificDate,
        SpecificDay,
    }

    /// <summary>Which occurrence in the month: first to fourth, or last.</summary>
    public enum MonthlySpecificDatePartOne
    {
        First,
        Second,
        Third,
        Fourth,
        Last,
    }

    /// <summary>What kind of day is counted: any day, a weekday, a weekend day, or one day of the week.</summary>
    public enum MonthlySpecificDatePartTwo
    {
        Day,
        Weekday,
        WeekendDay,
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
    }

    public enum YearlySpecificDatePartOne
    {
        First,
        Second,
        Third,
        Fourth,
        Last,
    }

    public enum YearlySpecificDatePartTwo
    {
        Day,
        Weekday,
        WeekendDay,
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
    }

    public enum YearlySpecificDatePartThree
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December,
    }

    public class SelectedDayOfWeekValues
    {
        public bool Sunday { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }

        internal bool IsSelected(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Sunday: return Sunday;
                case DayOfWeek.Monday: return Monday;
                case DayOfWeek.Tuesday: return Tuesday;
                case DayOfWeek.Wednesday: return Wednesday;
                case DayOfWeek.Thursday: return Thursday;
                case DayOfWeek.Friday: return Friday;
                default: return Saturday;
            }
        }

        internal bool Any()
        {
            return Sunday || Monday || Tuesday || Wednesday || Thursday || Friday || Saturday;
        }
    }

    /// <summary>The settings of a series, as read back from its series-info text.</summary>
    public class RecurrenceInfo
    {
        public RecurrenceType RecurrenceType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int NumberOfOccurrences { get; set; }
        public int AdjustmentValue { get; set; }

        public int WeeklyRegenEveryXWeeks { get; set; }
        public SelectedDayOfWeekValues WeeklySelectedDays { get; set; } = new SelectedDayOfWeekValues();

        public int MonthlyRegenEveryXMonths { get; set; }
        public MonthlyRegenType MonthlyRegenType { get; set; }
        public int MonthlyRegenerateOnSpecificDateDayValue { get; set; }
        public MonthlySpecificDatePartOne MonthlySpecificDatePartOne { get; set; }
        public MonthlySpecificDatePartTwo MonthlySpecificDatePartTwo { get; set; }

        public YearlyRegenType YearlyRegenType { get; set; }
        public int SpecificDateDayValue { get; set; }
        public int SpecificDateMonthValue { get; set; }
        public YearlySpecificDatePartOne YearlySpecificDatePartOne { get; set; }
        public YearlySpecificDatePartTwo YearlySpecificDatePartTwo { get; set; }
        public YearlySpecificDatePartThree YearlySpecificDatePartThree { get; set; }

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        internal string ToSeriesInfo()
        {
            var parts = new List<string>
            {
                "Type=" + RecurrenceType,
                "Start=" + StartDate.ToString("yyyy-MM-dd", Invariant),
            };
            if (EndDate.HasValue) parts.Add("End=" + EndDate.Value.ToString("yyyy-MM-dd", Invariant));
            if (NumberOfOccurrences > 0) parts.Add("Count=" + NumberOfOccurrences);
            if (AdjustmentValue != 0) parts.Add("Adjust=" + AdjustmentValue);
            switch (RecurrenceType)
            {
                case RecurrenceType.Weekly:
                    parts.Add("Every=" + WeeklyRegenEveryXWeeks);
                    parts.Add("Days=" + string.Join(",", Enum.GetValues<DayOfWeek>().Where(WeeklySelectedDays.IsSelected)));
                    break;
                case RecurrenceType.Monthly:
                    parts.Add("Every=" + MonthlyRegenEveryXMonths);
                    parts.Add("Regen=" + MonthlyRegenType);
                    parts.Add("Day=" + MonthlyRegenerateOnSpecificDateDayValue);
                    parts.Add("Part1=" + MonthlySpecificDatePartOne);
                    parts.Add("Part2=" + MonthlySpecificDatePartTwo);
                    break;
                case RecurrenceType.Yearly:
                    parts.Add("Regen=" + YearlyRegenType);
                    parts.Add("Day=" + SpecificDateDayValue);
                    parts.Add("Month=" + SpecificDateMonthValue);
                    parts.Add("Part1=" + YearlySpecificDatePartOne);
                    parts.Add("Part2=" + YearlySpecificDatePartTwo);
                    parts.Add("Part3=" + YearlySpecificDatePartThree);
                    break;
            }
            return string.Join(";", parts);
        }

        internal static RecurrenceInfo FromSeriesInfo(string seriesInfo)
        {
            if (string.IsNullOrWhiteSpace(seriesInfo))
            {
                throw new ArgumentException("The series info is empty.", nameof(seriesInfo));
            }
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in seriesInfo.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0)
                {
                    throw new ArgumentException("The series info is not in the expected form: " + seriesInfo, nameof(seriesInfo));
                }
                values[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            if (!values.ContainsKey("Type") || !values.ContainsKey("Start"))
            {
                throw new ArgumentException("The series info has no type or start date: " + seriesInfo, nameof(seriesInfo));
            }

            string Get(string key) => values.TryGetValue(key, out var v) ? v : null;
            int GetInt(string key) => Get(key) == null ? 0 : int.Parse(Get(key), Invariant);
            T GetEnum<T>(string key) where T : struct, Enum => Get(key) == null ? default : Enum.Parse<T>(Get(key));
            DateTime GetDate(string key) => DateTime.ParseExact(Get(key), "yyyy-MM-dd", Invariant);

            var info = new RecurrenceInfo
            {
                RecurrenceType = GetEnum<RecurrenceType>("Type"),
                StartDate = GetDate("Start"),
                EndDate = Get("End") == null ? null : GetDate("End"),
                NumberOfOccurrences = GetInt("Count"),
                AdjustmentValue = GetInt("Adjust"),
            };
            switch (info.RecurrenceType)
            {
                case RecurrenceType.Weekly:
                    info.WeeklyRegenEveryXWeeks = GetInt("Every");
                    foreach (var day in (Get("Days") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                    {
                        typeof(SelectedDayOfWeekValues).GetProperty(Enum.Parse<DayOfWeek>(day).ToString()).SetValue(info.WeeklySelectedDays, true);
                    }
                    break;
                case RecurrenceType.Monthly:
                    info.MonthlyRegenEveryXMonths = GetInt("Every");
                    info.MonthlyRegenType = GetEnum<MonthlyRegenType>("Regen");
                    info.MonthlyRegenerateOnSpecificDateDayValue = GetInt("Day");
                    info.MonthlySpecificDatePartOne = GetEnum<MonthlySpecificDatePartOne>("Part1");
                    info.MonthlySpecificDatePartTwo = GetEnum<MonthlySpecificDatePartTwo>("Part2");
                    break;
                case RecurrenceType.Yearly:
                    info.YearlyRegenType = GetEnum<YearlyRegenType>("Regen");
                    info.SpecificDateDayValue = GetInt("Day");
                    info.SpecificDateMonthValue = GetInt("Month");
                    info.YearlySpecificDatePartOne = GetEnum<YearlySpecificDatePartOne>("Part1");
                    info.YearlySpecificDatePartTwo = GetEnum<YearlySpecificDatePartTwo>("Part2");
                    info.YearlySpecificDatePartThree = GetEnum<YearlySpecificDatePartThree>("Part3");
                    break;
            }
            return info;
        }

        /// <summary>Every date of the series, in order.</summary>
        internal List<DateTime> GenerateDates()
        {
            var dates = new List<DateTime>();
            DateTime start = StartDate.Date;
            // Daily has no case here, so a series-info text with Type=Daily rebuilds to an empty
            // list of dates in this stub, while RecurrenceGenerator generates daily series.
            switch (RecurrenceType)
            {
                case RecurrenceType.Weekly:
                    if (!WeeklySelectedDays.Any() || NumberOfOccurrences <= 0) break;
                    int everyWeeks = Math.Max(1, WeeklyRegenEveryXWeeks);
                    for (DateTime weekStart = start.AddDays(-(int)start.DayOfWeek); dates.Count < NumberOfOccurrences; weekStart = weekStart.AddDays(7 * everyWeeks))
                    {
                        for (int d = 0; d < 7 && dates.Count < NumberOfOccurrences; d++)
                        {
                            DateTime day = weekStart.AddDays(d);
                            if (day >= start && WeeklySelectedDays.IsSelected(day.DayOfWeek)) dates.Add(day);
                        }
                    }
                    break;
                case RecurrenceType.Monthly:
                    int everyMonths = Math.Max(1, MonthlyRegenEveryXMonths);
                    DateTime end = EndDate ?? start.AddYears(30);
                    for (DateTime month = new DateTime(start.Year, start.Month, 1); month <= end; month = month.AddMonths(everyMonths))
                    {
                        DateTime day = MonthlyRegenType == MonthlyRegenType.SpecificDay
                            ? NthDayInMonth(month.Year, month.Month, (int)MonthlySpecificDatePartOne, (int)MonthlySpecificDatePartTwo)
                            : ClampedDate(month.Year, month.Month, MonthlyRegenerateOnSpecificDateDayValue);
                        day = day.AddDays(AdjustmentValue);
                        if (day >= start && day <= end) dates.Add(day);
                    }
                    break;
                case RecurrenceType.Yearly:
                    if (NumberOfOccurrences <= 0) break;
                    for (int year = start.Year; dates.Count < NumberOfOccurrences; year++)
                    {
                        DateTime day = YearlyRegenType == YearlyRegenType.SpecificDay
                            ? NthDayInMonth(year, (int)YearlySpecificDatePartThree, (int)YearlySpecificDatePartOne, (int)YearlySpecificDatePartTwo)
                            : ClampedDate(year, SpecificDateMonthValue, SpecificDateDayValue);
                        day = day.AddDays(AdjustmentValue);
                        if (day >= start) dates.Add(day);
                    }
                    break;
            }
            return dates;
        }

        private static DateTime ClampedDate(int year, int month, int day)
        {
            return new DateTime(year, month, Math.Min(Math.Max(1, day), DateTime.DaysInMonth(year, month)));
        }

        /// <summary>
        /// The first to fourth (partOne 0-3) or last (4) day of a kind in the month; the kind is
        /// any day (0), a weekday (1), a weekend day (2) or Sunday to Saturday (3-9).
        /// </summary>
        private static DateTime NthDayInMonth(int year, int month, int partOne, int partTwo)
        {
            bool Matches(DateTime d)
            {
                switch (partTwo)
                {
                    case 0: return true;
                    case 1: return d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday;
                    case 2: return d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday;
                    default: return (int)d.DayOfWeek == partTwo - 3;
                }
            }
            var matching = Enumerable.Range(1, DateTime.DaysInMonth(year, month))
                .Select(d => new DateTime(year, month, d))
                .Where(Matches)
                .ToList();
            return partOne >= 4 ? matching.Last() : matching[partOne];
        }
    }

    /// <summary>A generated series: its dates and the settings that made it.</summary>
    public class RecurrenceValues
    {
        private readonly RecurrenceInfo info;

        internal RecurrenceValues(RecurrenceInfo info)
        {
            this.info = info;
            this.Values = info.GenerateDates();
        }

        public List<DateTime> Values { get; }

        public DateTime StartDate => info.StartDate;

        public DateTime EndDate => Values.Count > 0 ? Values[Values.Count - 1] : info.StartDate;

        /// <summary>The text RecurrenceHelper reads the series back from.</summary>
        public string GetSeriesInfo()
        {
            return info.ToSeriesInfo();
        }
    }

    public class WeeklyRecurrenceSettings
    {
        private readonly DateTime startDate;
        private readonly int numberOfOccurrences;

        public WeeklyRecurrenceSettings(DateTime startDate, int numberOfOccurrences)
        {
            this.startDate = startDate;
            this.numberOfOccurrences = numberOfOccurrences;
        }

        public RecurrenceValues GetValues(int regenEveryXWeeks, SelectedDayOfWeekValues selectedDays)
        {
            return new RecurrenceValues(new RecurrenceInfo
            {
                RecurrenceType = RecurrenceType.Weekly,
                StartDate = startDate,
                NumberOfOccurrences = numberOfOccurrences,
                WeeklyRegenEveryXWeeks = regenEveryXWeeks,
                WeeklySelectedDays = selectedDays,
            });
        }
    }

    public class MonthlyRecurrenceSettings
    {
        private readonly DateTime startDate;
        private readonly DateTime endDate;

        public MonthlyRecurrenceSettings(DateTime startDate, DateTime endDate)
        {
            this.startDate = startDate;
            this.endDate = endDate;
        }

        /// <summary>Days added to (or, negative, taken from) each generated date.</summary>
        public int AdjustmentValue { get; set; }

        public RecurrenceValues GetValues(int dayOfMonth, int regenEveryXMonths)
        {
            return new RecurrenceValues(new RecurrenceInfo
            {
                RecurrenceType = RecurrenceType.Monthly,
                StartDate = startDate,
                EndDate = endDate,
                AdjustmentValue = AdjustmentValue,
                MonthlyRegenType = MonthlyRegenType.SpecificDate,
                MonthlyRegenerateOnSpecificDateDayValue = dayOfMonth,
                MonthlyRegenEveryXMonths = regenEveryXMonths,
            });
        }

        public RecurrenceValues GetValues(MonthlySpecificDatePartOne partOne, MonthlySpecificDatePartTwo partTwo, int regenEveryXMonths)
        {
            return new RecurrenceValues(new RecurrenceInfo
            {
                RecurrenceType = RecurrenceType.Monthly,
                StartDate = startDate,
                EndDate = endDate,
                AdjustmentValue = AdjustmentValue,
                MonthlyRegenType = MonthlyRegenType.SpecificDay,
                MonthlySpecificDatePartOne = partOne,
                MonthlySpecificDatePartTwo = partTwo,
                MonthlyRegenEveryXMonths = regenEveryXMonths,
            });
        }
    }

    public class YearlyRecurrenceSettings
    {
        private readonly DateTime startDate;
        private readonly int numberOfOccurrences;

        public YearlyRecurrenceSettings(DateTime startDate, int numberOfOccurrences)
        {
            this.startDate = startDate;
            this.numberOfOccurrences = numberOfOccurrences;
        }

        public RecurrenceValues GetValues(int specificDateDayValue, int specificDateMonthValue)
        {
            return new RecurrenceValues(new RecurrenceInfo
            {
                RecurrenceType = RecurrenceType.Yearly,
                StartDate = startDate,
                NumberOfOccurrences = numberOfOccurrences,
                YearlyRegenType = YearlyRegenType.SpecificDate,
                SpecificDateDayValue = specificDateDayValue,
                SpecificDateMonthValue = specificDateMonthValue,
            });
        }

        public RecurrenceValues GetValues(YearlySpecificDatePartOne partOne, YearlySpecificDatePartTwo partTwo, YearlySpecificDatePartThree partThree)
        {
            return new RecurrenceValues(new RecurrenceInfo
            {
                RecurrenceType = RecurrenceType.Yearly,
                StartDate = startDate,
                NumberOfOccurrences = numberOfOccurrences,
                YearlyRegenType = YearlyRegenType.SpecificDay,
                YearlySpecificDatePartOne = partOne,
                YearlySpecificDatePartTwo = partTwo,
                YearlySpecificDatePartThree = partThree,
            });
        }
    }

    public static class RecurrenceHelper
    {
        /// <summary>Rebuilds the series of dates from its series-info text.</summary>
        public static RecurrenceValues GetRecurrenceValues(string seriesInfo)
        {
            return new RecurrenceValues(RecurrenceInfo.FromSeriesInfo(seriesInfo));
        }

        /// <summary>Reads the settings of a series from its series-info text.</summary>
        public static RecurrenceInfo GetFriendlySeriesInfo(string seriesInfo)
        {
            return RecurrenceInfo.FromSeriesInfo(seriesInfo);
        }

        /// <summary>The first date of the series after the given date; DateTime.MaxValue when the series has ended.</summary>
        public static DateTime GetNextDate(DateTime fromDate, string seriesInfo)
        {
            foreach (var date in GetRecurrenceValues(seriesInfo).Values)
            {
                if (date > fromDate)
                {
                    return date;
                }
            }
            return DateTime.MaxValue;
        }
    }
}
