using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Map;

namespace Quoter.Report.RadReports.MapReport;

public class QuoteItem : ViewModelBase
{
    [Display(ShortName = "Sales Value")]
    public double SalesValue { get; set; }

    [Display(ShortName = "GP Value")]
    public double GPValue { get; set; }

    public string Status { get; set; }
    public string Client { get; set; }

    [Display(ShortName = "Quote Number")]
    public string QuoteNumber { get; set; }

    [Display(ShortName = "User")]
    public string UserName { get; set; }

    [Display(ShortName = "Team")]
    public string TeamName { get; set; }

    [Display(AutoGenerateFilter = false)]
    public int UserID { get; set; }

    [Display(AutoGenerateFilter =false)]
    public int QuoteID { get; set; }
    
    private Location m_Coordinates;
    [Display(AutoGenerateFilter = false)]
    public Location Coordinates { 
        get { return m_Coordinates; }
        set
        {
            // Assigning the value already held skips both the store and the notification.
            if (m_Coordinates != value)
            {
                m_Coordinates = value;
                OnPropertyChanged(nameof(Coordinates));
            }
        } }

    private double m_BaseZoomLevel;
    [Display(AutoGenerateFilter = false)]
    public double BaseZoomLevel { 
        get { return m_BaseZoomLevel; }
        set
        {
            // The double comparison is exact, so setting 3.0 twice raises one notification but 3.0
            // then 3.0000001 raises two.
            if (m_BaseZoomLevel != value)
            {
                m_BaseZoomLevel = value;
                OnPropertyChanged(nameof(BaseZoomLevel));
            }
        } }

    private ZoomRange m_ZoomRange;
    [Display(AutoGenerateFilter = false)]
    public ZoomRange ZoomRange
    {
        get { return m_ZoomRange; }
        set
        {
            if (m_ZoomRange != value)
            {
                m_ZoomRange = value;
                OnPropertyChanged(nameof(ZoomRange));
            }
        }
    }

    private double m_Radius;
    [Display(AutoGenerateFilter = false)]
    public double Radius
    {
        get { return m_Radius; }
        set
        {
            if (m_Radius != value)
            {
                m_Radius = value;
                OnPropertyChanged(nameof(Radius));
            }
        }
    }

    /// <summary>
    /// Starts at 5 and raises no change notification when set, unlike Radius.
    /// </summary>
    public double PointRadius { get; set; } = 5;
}
