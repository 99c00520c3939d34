/*
 * Wraps a user or a team as one assignee choice. The user constructor sets only UserID and the
 * team constructor sets only TeamID; the unassigned and parameterless constructors leave both
 * null. ToString returns DisplayName.
 */
using SytaBex.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Quoter.ClientView
{
    public class AssignToItem 
    {
        public int? UserID { get; set; }
        public int? TeamID { get; set; }
        public string DisplayName { get; set; }

        public AssignToItem()
        {
        }

        public static AssignToItem Unnasigned()
        {
            return new AssignToItem() { DisplayName = "--unassigned--" };
        }

        public AssignToItem(UserBasic user)
        {
            UserID = user.UserID;
            // Plain concatenation, so a null part shows as empty, e.g. "Ann" and null give "Ann ".
            DisplayName = user.FirstName + " " + user.Surname;
        }

        public AssignToItem(Team team)
        {
            TeamID = team.idTeam;
            DisplayName = team.TeamName;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
