/*
 * Chooses a DataTemplate for a TargetRecurrenceSchedule from its RecurrenceType text, with one
 * settable template property for each recognised type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Targets.Setup
{
    public class RecurrenceConfiguratorTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MonthlyTemplate
        {
            get;
            set;
        }

        public DataTemplate BiMonthlyTemplate
        {
            get;
            set;
        }

        public DataTemplate YearlyTemplate
        {
            get;
            set;
        }

        public DataTemplate QuarterlyTemplate
        {
            get;
            set;
        }

        public DataTemplate SemiYearlyTemplate
        {
            get;
            set;
        }

        public DataTemplate WeeklyTemplate
        {
            get;
            set;
        }

        public DataTemplate DailyTemplate
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Matching uses the exact strings that TargetRecurrenceSchedule.LoadInfo assigns. A
            // non-schedule item, or a null or unrecognised type, falls back to the base selector.
            // A matched type whose template property was never set returns null.
            TargetRecurrenceSchedule ts = item as TargetRecurrenceSchedule;
            if (ts != null)
            {
                switch (ts.RecurrenceType)
                {
                    case "Daily":
                        return this.DailyTemplate;
                    case "Monthly":
                        return this.MonthlyTemplate;
                    case "Bi-Monthly":
                        return this.BiMonthlyTemplate;
                    case "Quarterly":
                        return this.QuarterlyTemplate;
                    case "Semi-Annually":
                        return this.SemiYearlyTemplate;
                    case "Weekly":
                        return this.WeeklyTemplate;
                    case "Yearly":
                        return this.YearlyTemplate;
                    default:
                        break;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
