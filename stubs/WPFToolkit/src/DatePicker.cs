// Stand-in for WPFToolkit: Microsoft.Windows.Controls.DatePicker, a plain WPF shape over the
// DatePicker that WPF itself now holds.
namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
