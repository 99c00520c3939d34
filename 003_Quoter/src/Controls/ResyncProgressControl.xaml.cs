using System.Windows.Controls;

namespace Quoter.Controls;

/// <summary>
/// A user‑control for displaying api resync progress.
/// </summary>
public partial class ResyncProgressControl : UserControl
{
	/// <summary>
	/// The layout holds only an empty grid.
	/// </summary>
	public ResyncProgressControl()
	{
		InitializeComponent();
	}
}
