/*
 * Pairs a display label with a day count; ToString returns the label so a list shows it directly.
 */
namespace Quoter.DashBoard.Widgets.Reminders
{
    public class ReminderRangeFilterItem
    {
        public string Display { get; set; }

        public int Days { get; set; }

        public override string ToString()
        {
            return Display;
        }
    }
}
