/*
 * Holds a user's name and the brush for that user's legend entry.
 */
namespace Quoter.Report.RadReports.CheckInMapReport
{
    using System.Windows.Media;

    public class UserLegendItem
    {
        public string UserName { get; set; } = default!;
        public Brush MarkerBrush { get; set; }
    }
}
