namespace CommonExtensions
{
    public static class DateExtensions
    {
        public static DateTime BeginningOfDay(this DateTime dt)
        {
            return dt.Date;
        }

        /// <summary>
        /// The last tick of the day, so every time on that day falls at or before it.
        /// </summary>
        public static DateTime EndOfDay(this DateTime dt)
        {
            return dt.Date.AddDays(1).AddTicks(-1);
        }
    }
}
