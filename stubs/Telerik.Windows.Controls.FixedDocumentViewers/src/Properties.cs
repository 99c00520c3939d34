// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.FixedDocumentViewers): maps the Telerik XAML namespace onto the CLR namespaces of RadPdfViewer and PdfDocumentSourceValueConverter.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Documents.Fixed")]
