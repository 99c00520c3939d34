/*
 * Code-behind for a view whose only work is loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.DashBoard.Widgets
{
	public partial class TestView : UserControl
	{
		public TestView()
		{
			InitializeComponent();
		}
	}
}
