using System.Windows.Controls;

namespace Quoter.Report.RadReports.PivotGridReport;

/// <summary>
/// Interaction logic for RadPivotGridReport.xaml
/// </summary>
public partial class RadPivotGridReport : UserControl {
    /// <summary>
    /// Builds the control from its XAML, which declares no child elements.
    /// </summary>
    public RadPivotGridReport() {
        InitializeComponent();
    }
}
