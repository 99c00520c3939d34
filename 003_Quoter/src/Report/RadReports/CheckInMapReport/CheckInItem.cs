/*
 * Describes one check-in that is shown as a map marker and as a filterable record: who checked in,
 * when, for which client or quote, where, and how its marker is drawn.
 */
namespace Quoter.Report.RadReports.CheckInMapReport
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Globalization;
    using System.Windows.Media;
    using System.Xml.Serialization;

    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Map;

    public class CheckInItem : ViewModelBase
    {
        /// <summary>
        /// AutoGenerateFilter = false keeps a property out of the automatically generated filter
        /// fields, and the ShortName values on the other properties supply their labels.
        /// </summary>
        [Display(AutoGenerateFilter = false)]
        public int MemoID { get; set; }

        public string? Title { get; set; }

        [Display(AutoGenerateFilter = false)]
        public string Notes { get; set;  } = default!;

        [Display(ShortName = "Check-in Date")]
        public DateTime CheckInDate { get; set; }

        [Display(ShortName = "User")]
        public string UserName { get; set; } = default!;

        [Display(AutoGenerateFilter = false)]
        public int UserID { get; set; }

        [Display(ShortName = "Team")]
        public string TeamName { get; set; } = default!;

        [Display(ShortName = "Client")]
        public string? ClientName { get; set; }

        [Display(ShortName = "Parent Company")]
        public string? ParentCompany { get; set; }

        [Display(ShortName = "Quote Number")]
        public string? QuoteNumber { get; set; }

        /// <summary>
        /// Starts as a new Location so that CoordinateDisplay can read Latitude and Longitude
        /// before any value is assigned.
        /// </summary>
        [Display(AutoGenerateFilter = false)]
        public Location Coordinates { get; set; } = new Location();

        [Display(AutoGenerateFilter = false)]
        public double BaseZoomLevel { get; set; }
        [Display(AutoGenerateFilter = false)]
        public ZoomRange ZoomRange { get; set; } = new ZoomRange();
        [Display(AutoGenerateFilter = false)]
        public Brush MarkerBrush { get; set; } = default!;

        [Display(AutoGenerateFilter = false)]
        public Brush MarkerFillBrush { get; set; } = default!;

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator in every locale, so latitude 51.5
        /// and longitude -0.12 give "51.500000, -0.120000".
        /// </summary>
        [Display(AutoGenerateFilter = false)]
        public string CoordinateDisplay => String.Format(CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000}", this.Coordinates.Latitude, this.Coordinates.Longitude);

    }
}
