/*
 * Holds a "how long before" setting as a count and a unit, and turns it into the date that many
 * units before a given date.
 */
using System;
using System.Collections.Generic;

namespace Quoter.UtilityClasses
{
    public class TimeBeforeSource : Quoter.ViewModel
    {
        private const string Days = "days";
        private const string Minutes = "minutes";
        private const string Hours = "hours";

        private int _Value = 0;
        private string _Interval = Minutes;

        /// <summary>
        /// The same unit names are the cases of CalculateRelativeDate.
        /// </summary>
        public IEnumerable<string> Intervals => new[] { Minutes, Hours, Days };

        public IEnumerable<int> Values => new[] { 0, 1, 2, 3, 4, 5, 6, 12, 15, 30, 45 };

        public int Value { get => _Value; set => SetValue(ref _Value, value); }

        public string Interval { get => _Interval; set => SetValue(ref _Interval, value); }

        /// <summary>
        /// Keeps only the largest whole unit and drops the remainder: 1 day 6 hours gives Days 1,
        /// and 90 minutes gives Hours 1. A span under one minute, or a negative span, ends in
        /// Minutes with ts.Minutes. The resulting count may be one that Values does not list, such
        /// as 7 days.
        /// </summary>
        public void FromTimeSpan(TimeSpan ts)
        {
            if (ts.TotalDays >= 1)
            {
                Interval = Days;
                Value = ts.Days;
            }
            else if (ts.TotalHours >= 1)
            {
                Interval = Hours;
                Value = ts.Hours;
            }
            else
            {
                Interval = Minutes;
                Value = ts.Minutes;
            }
        }

        /// <summary>
        /// Subtracts the count in the current unit. An Interval that is not one of the three units
        /// leaves the date unchanged.
        /// </summary>
        public DateTime CalculateRelativeDate(DateTime fromDate)
        {
            return Interval switch
            {
                Minutes => fromDate.AddMinutes(-1 * Value),
                Hours => fromDate.AddHours(-1 * Value),
                Days => fromDate.AddDays(-1 * Value),
                _ => fromDate,
            };
        }
    }
}
