// Stand-in for MomentSharp: relative ("5 minutes ago") and calendar ("Yesterday at 2:30 PM") text
// for a date against another, in US English, with moment.js's thresholds, plus the
// LongDateFormat patterns and EnUs language the program derives from.
using System;
using System.Globalization;

namespace MomentSharp.Globalization
{
    /// <summary>.NET format patterns for moment's LT, LTS, L, LL, LLL and LLLL tokens.</summary>
    public class LongDateFormat
    {
        public string Lt { get; set; }
        public string Lts { get; set; }
        public string L { get; set; }
        public string LL { get; set; }
        public string LLL { get; set; }
        public string LLLL { get; set; }
    }
}

namespace MomentSharp.Globalization.Languages
{
    using MomentSharp.Globalization;

    public class EnUs
    {
        public EnUs()
        {
            LongDateFormat = new LongDateFormat
            {
                Lt = "h:mm tt",
                Lts = "h:mm:ss tt",
                L = "MM/dd/yyyy",
                LL = "MMMM d, yyyy",
                LLL = "MMMM d, yyyy h:mm tt",
                LLLL = "dddd, MMMM d, yyyy h:mm tt",
            };
        }

        public LongDateFormat LongDateFormat { get; set; }

        public CultureInfo Culture { get; } = CultureInfo.GetCultureInfo("en-US");
    }
}

namespace MomentSharp
{
    using MomentSharp.Globalization.Languages;

    public static class Display
    {
        private static readonly EnUs Language = new EnUs();

        /// <summary>
        /// How far dateTime is from dateTime2 in words, e.g. "5 minutes ago" or "in 2 days";
        /// withoutSuffix drops "ago" / "in".
        /// </summary>
        public static string From(DateTime dateTime, DateTime dateTime2, bool withoutSuffix = false)
        {
            TimeSpan span = dateTime - dateTime2;
            bool future = span > TimeSpan.Zero;
            double seconds = Math.Abs(span.TotalSeconds);
            double minutes = seconds / 60, hours = minutes / 60, days = hours / 24;

            string text;
            if (seconds < 45) text = "a few seconds";
            else if (seconds < 90) text = "a minute";
            else if (minutes < 45) text = $"{Math.Round(minutes)} minutes";
            else if (minutes < 90) text = "an hour";
            else if (hours < 22) text = $"{Math.Round(hours)} hours";
            else if (hours < 36) text = "a day";
            else if (days < 26) text = $"{Math.Round(days)} days";
            else if (days < 45) text = "a month";
            else if (days < 320) text = $"{Math.Round(days / 30.4375)} months";
            else if (days < 548) text = "a year";
            else text = $"{Math.Round(days / 365.25)} years";

            if (withoutSuffix)
            {
                return text;
            }
            return future ? "in " + text : text + " ago";
        }

        /// <summary>
        /// dateTime as seen from dateTime2's day: "Today at 2:30 PM", "Yesterday at ...",
        /// "Tomorrow at ...", "Last Monday at ..." or "Friday at ..." within a week, else the date.
        /// </summary>
        public static string Calendar(DateTime dateTime, DateTime dateTime2)
        {
            var format = Language.LongDateFormat;
            var culture = Language.Culture;
            int dayDiff = (int)(dateTime.Date - dateTime2.Date).TotalDays;
            string time = dateTime.ToString(format.Lt, culture);

            if (dayDiff < -6) return dateTime.ToString(format.L, culture);
            if (dayDiff < -1) return "Last " + dateTime.ToString("dddd", culture) + " at " + time;
            if (dayDiff < 0) return "Yesterday at " + time;
            if (dayDiff < 1) return "Today at " + time;
            if (dayDiff < 2) return "Tomorrow at " + time;
            if (dayDiff < 7) return dateTime.ToString("dddd", culture) + " at " + time;
            return dateTime.ToString(format.L, culture);
        }
    }
}
