/*
 * View model for a team entry in a filter picker. It wraps the Team, exposes its id and name, and
 * points a team-type profile image resolver at the team id during construction.
 */
using SytaBex.Models;
using Quoter.UtilityClasses;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class TeamFilterSourceItem : ViewModel
    {
        private Team _team;
        public Team Team => _team;
        public int TeamID => _team.idTeam;

        public StageBoardFilter Filter { get; set; }

        public ProfileImageValueResolver ProfileImage { get; set; } = new(ProfileImageValueResolver.ProfileImageType.Team);

        public TeamFilterSourceItem(Team t)
        {
            _team = t;
            ProfileImage.ID = t.idTeam;
        }

        public override string ToString()
        {
            return _team.TeamName;
        }
    }
}
