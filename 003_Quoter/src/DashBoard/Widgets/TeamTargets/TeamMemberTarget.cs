/*
 * Holds one team member's name and current target value for a team gauge.
 */
using Telerik.Windows.Controls;

namespace Quoter.DashBoard.Widgets.TeamTargets
{
	public class TeamMemberTarget
	{
		public double Value { get; set; }
		public string Name { get; set; }

		public TeamMemberTarget()
		{

		}
	}
}
