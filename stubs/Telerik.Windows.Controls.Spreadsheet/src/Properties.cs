// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Spreadsheet): maps the Telerik XAML namespace onto RadSpreadsheet's CLR namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
