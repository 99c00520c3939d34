/*
 * Stage board filter that keeps quotes owned by any member of a team. It is built either from a
 * full Team or from a team id alone, in which case the members are fetched when the filter is
 * added.
 */
using SytaBex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Quoter.Global;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class TeamFilter : StageBoardFilterItem
    {
        private int _teamId;
        public int TeamId
        {
            get => _teamId;
        }
        private int[] _usersInTeam;
        private string _teamName;

        public TeamFilter(int teamId)
        {
            _teamId = teamId;
        }

        public TeamFilter(Team team)
        {
            SetTeam(team);
        }

        public override void AddToFilters(ICollection<StageBoardFilterItem> filters)
        {
            // An id-only instance loads its team from the API and blocks the calling thread until
            // the call returns, so the member list is set before the filter joins the collection.
            if (_usersInTeam == null) // This instance must have been instantiated via an id
            {
                Task.Run(async () =>  // set members synchronously
                {
                    var team = await APIClient.Teams.Get(_teamId);
                    SetTeam(team);
                }).ConfigureAwait(true).GetAwaiter().GetResult();
                    
            }
            base.AddToFilters(filters);
        }

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {
            return _usersInTeam?.Contains(quote.Quote.fidUser) ?? false;
        }

        public override string ToString()
        {
            return _teamName;
        }

        private void SetTeam(Team team)
        {
            _teamId = team?.idTeam ?? 0;
            // A null team or a missing member list leaves an empty array and an id of 0, so
            // ApplyFilter then rejects every quote.
            _usersInTeam = team?.Members?.Select(tm => tm.fidUser).ToArray() ?? Array.Empty<int>();
            _teamName = team?.TeamName;
        }
    }
}
