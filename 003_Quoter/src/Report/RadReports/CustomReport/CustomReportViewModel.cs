/*
 * Grid report view model built from a given report definition, stored after the default
 * constructor sets up empty rows.
 */
namespace Quoter.Report.RadReports.CustomReport
{
   internal class CustomReportViewModel : Quoter.Report.RadReports.GridReport.ViewModel
   {
      public CustomReportViewModel() : base() { }
      public CustomReportViewModel(SytaBex.Models.Reports.ReportDefinition definition) : this()
      {
         this.Definition = definition;
      }
   }
}
