// Stand-in for CronExpressionDescriptor, written from the program's call: describes a cron
// expression (5 fields: minute hour day-of-month month day-of-week; 6 with seconds first; 7 with
// a year last) in English, e.g. "0 23 * * *" gives "At 11:00 PM". Each field may be *, ?, a
// value, a range a-b, a step */n or a-b/n, or a comma list of these; months and days of the week
// may be named (JAN, MON).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CronExpressionDescriptor
{
    public class Options
    {
        /// <summary>When true a bad expression throws FormatException; otherwise its message is returned.</summary>
        public bool ThrowExceptionOnParseError { get; set; } = true;

        public bool Use24HourTimeFormat { get; set; }
    }

    public static class ExpressionDescriptor
    {
        private static readonly string[] MonthNames = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames.Take(12).ToArray();
        private static readonly string[] DayNames = CultureInfo.InvariantCulture.DateTimeFormat.DayNames;

        public static string GetDescription(string expression)
        {
            return GetDescription(expression, new Options());
        }

        public static string GetDescription(string expression, Options options)
        {
            options ??= new Options();
            try
            {
                return Describe(expression, options);
            }
            catch (FormatException ex)
            {
                if (options.ThrowExceptionOnParseError)
                {
                    throw;
                }
                return ex.Message;
            }
        }

        private sealed class Field
        {
            public string Text;
            public bool IsAny => Text == "*" || Text == "?";
            public bool IsSingle => int.TryParse(Text, NumberStyles.None, CultureInfo.InvariantCulture, out _);
            public int Single => int.Parse(Text, CultureInfo.InvariantCulture);
        }

        private static string Describe(string expression, Options options)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                throw new FormatException("The cron expression is empty.");
            }
            string[] parts = expression.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 5 || parts.Length > 7)
            {
                throw new FormatException($"Expression has {parts.Length} parts; exactly 5, 6, or 7 parts are allowed.");
            }
            if (parts.Length == 5)
            {
                parts = new[] { "0" }.Concat(parts).ToArray();
            }

            var seconds = Parse(parts[0], 0, 59, null, "seconds");
            var minutes = Parse(parts[1], 0, 59, null, "minutes");
            var hours = Parse(parts[2], 0, 23, null, "hours");
            var dayOfMonth = Parse(parts[3], 1, 31, null, "day of month");
            var month = Parse(parts[4], 1, 12, new[] { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" }, "month");
            var dayOfWeek = Parse(parts[5], 0, 7, new[] { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" }, "day of week");
            var year = parts.Length == 7 ? Parse(parts[6], 1970, 2099, null, "year") : new Field { Text = "*" };

            var segments = new List<string>();
            string Time(int h, int m, int s) => FormatTime(h, m, s, options.Use24HourTimeFormat);

            if (seconds.IsSingle && minutes.IsSingle && hours.IsSingle)
            {
                segments.Add("At " + Time(hours.Single, minutes.Single, seconds.Single));
            }
            else
            {
                if (!(seconds.IsSingle && seconds.Single == 0))
                {
                    segments.Add(DescribeUnit(seconds, "second", v => v.ToString(CultureInfo.InvariantCulture), "past the minute"));
                }
                if (!(minutes.IsAny && !hours.IsAny && seconds.IsSingle))
                {
                    segments.Add(DescribeUnit(minutes, "minute", v => v.ToString(CultureInfo.InvariantCulture), "past the hour"));
                }
                if (!hours.IsAny)
                {
                    segments.Add(DescribeUnit(hours, "hour", v => Time(v, 0, 0), null));
                }
            }

            if (!dayOfMonth.IsAny)
            {
                segments.Add(DescribeUnit(dayOfMonth, "day", v => v.ToString(CultureInfo.InvariantCulture), "of the month").Replace("at day", "on day"));
            }
            if (!dayOfWeek.IsAny)
            {
                segments.Add(DescribeNamed(dayOfWeek, v => DayNames[v % 7], "day of the week"));
            }
            if (!month.IsAny)
            {
                segments.Add(DescribeNamed(month, v => MonthNames[v - 1], "month"));
            }
            if (!year.IsAny)
            {
                segments.Add(DescribeNamed(year, v => v.ToString(CultureInfo.InvariantCulture), "year"));
            }

            string text = string.Join(", ", segments.Where(s => s.Length > 0));
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        private static Field Parse(string text, int min, int max, string[] names, string fieldName)
        {
            string normalized = text.ToUpperInvariant();
            if (names != null)
            {
                for (int i = 0; i < names.Length; i++)
                {
                    normalized = normalized.Replace(names[i], (i + min).ToString(CultureInfo.InvariantCulture));
                }
            }
            if (normalized != "*" && normalized != "?")
            {
                foreach (string item in normalized.Split(','))
                {
                    string[] stepParts = item.Split('/');
                    if (stepParts.Length > 2 || (stepParts.Length == 2 && !IsNumber(stepParts[1], 1, int.MaxValue)))
                    {
                        throw new FormatException($"'{text}' is not a valid {fieldName} field.");
                    }
                    string range = stepParts[0];
                    if (range == "*")
                    {
                        continue;
                    }
                    string[] bounds = range.Split('-');
                    // A day field with L, W or # (such as "L" or "5#3") fails here with
                    // FormatException, unlike CronExpressionDescriptor, which describes these as
                    // the last day, the nearest weekday or the nth weekday of the month.
                    if (bounds.Length > 2 || bounds.Any(b => !IsNumber(b, min, max)))
                    {
                        throw new FormatException($"'{text}' is not a valid {fieldName} field; values must be from {min} to {max}.");
                    }
                }
            }
            return new Field { Text = normalized };
        }

        private static bool IsNumber(string text, int min, int max)
        {
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int value) && value >= min && value <= max;
        }

        /// <summary>Seconds, minutes, hours or days of the month: "every minute", "every 5 minutes",
        /// "minutes 0 through 30 past the hour", "at 5 and 10 minutes past the hour".</summary>
        private static string DescribeUnit(Field field, string unit, Func<int, string> format, string suffix)
        {
            string tail = suffix == null ? "" : " " + suffix;
            if (field.IsAny)
            {
                return "every " + unit;
            }
            if (field.Text.StartsWith("*/", StringComparison.Ordinal))
            {
                return $"every {field.Text.Substring(2)} {unit}s";
            }
            var items = field.Text.Split(',').Select(item => DescribeItem(item, unit, format, suffix != null)).ToList();
            if (suffix == null)
            {
                return string.Join(", ", items.Take(items.Count - 1)) + (items.Count > 1 ? " and " : "") + items.Last();
            }
            if (field.IsSingle)
            {
                return unit == "day" ? $"at day {field.Text}{tail}" : $"at {field.Text} {unit}s{tail}";
            }
            return string.Join(", ", items.Take(items.Count - 1)) + (items.Count > 1 ? " and " : "") + items.Last() + tail;
        }

        private static string DescribeItem(string item, string unit, Func<int, string> format, bool numeric)
        {
            string[] stepParts = item.Split('/');
            string[] bounds = stepParts[0].Split('-');
            string text;
            if (bounds.Length == 2)
            {
                text = numeric ? $"{unit}s {format(int.Parse(bounds[0]))} through {format(int.Parse(bounds[1]))}"
                               : $"between {format(int.Parse(bounds[0]))} and {format(int.Parse(bounds[1]))}";
            }
            else if (bounds[0] == "*")
            {
                text = "every " + unit;
            }
            else
            {
                text = numeric ? $"{unit} {format(int.Parse(bounds[0]))}" : "at " + format(int.Parse(bounds[0]));
            }
            return stepParts.Length == 2 ? $"every {stepParts[1]} {unit}s, {text}" : text;
        }

        /// <summary>Days of the week, months and years: "only on Monday", "Monday through Friday".</summary>
        private static string DescribeNamed(Field field, Func<int, string> name, string unitName)
        {
            if (field.Text.StartsWith("*/", StringComparison.Ordinal))
            {
                return $"every {field.Text.Substring(2)} {unitName}s";
            }
            var items = field.Text.Split(',').Select(item =>
            {
                string[] stepParts = item.Split('/');
                string[] bounds = stepParts[0].Split('-');
                string text = bounds.Length == 2 ? $"{name(int.Parse(bounds[0]))} through {name(int.Parse(bounds[1]))}" : name(int.Parse(bounds[0]));
                return stepParts.Length == 2 ? $"every {stepParts[1]} {unitName}s, {text}" : text;
            }).ToList();
            string joined = string.Join(", ", items.Take(items.Count - 1)) + (items.Count > 1 ? " and " : "") + items.Last();
            return (unitName == "day of the week" ? "only on " : "only in ") + joined;
        }

        private static string FormatTime(int hour, int minute, int second, bool use24Hour)
        {
            var time = new DateTime(2000, 1, 1, hour, minute, second);
            string pattern = use24Hour ? (second == 0 ? "HH:mm" : "HH:mm:ss") : (second == 0 ? "hh:mm tt" : "hh:mm:ss tt");
            return time.ToString(pattern, CultureInfo.InvariantCulture);
        }
    }
}
