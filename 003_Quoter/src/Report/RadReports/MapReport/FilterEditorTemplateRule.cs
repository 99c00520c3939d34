/*
 * Pairs a property name with the editor template used when names match.
 */
using System.Windows;
using Telerik.Windows.Controls.Data.DataFilter;

namespace Quoter.Report.RadReports.MapReport;

class FilterEditorTemplateRule
{
    internal string PropertyName { get; set; }
    internal DataTemplate? Template { get; set; }
}
