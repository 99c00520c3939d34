// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Navigation): maps the Telerik XAML namespace onto RadWindow's CLR namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
