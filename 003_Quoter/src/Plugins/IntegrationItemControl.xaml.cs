/*
 * Code-behind for the integration item user control; it only loads its XAML-defined layout.
 */
using Microsoft.Extensions.Logging;

using Prism.Commands;


using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;

namespace Quoter.Plugins
{
	public partial class IntegrationItemControl : UserControl
	{
		public IntegrationItemControl()
		{
			InitializeComponent();
		}
	}
}
