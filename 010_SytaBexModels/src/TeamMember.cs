/*
 * Links one user to one team and carries that membership's flags, such as leadership, visibility,
 * quote authorisation and whether approval is required. Every flag is false unless set.
 */
using SytaBex.Models.Exceptions;

namespace SytaBex.Models
{
    public class TeamMember
    {
        public int fidTeam { get; set; }
        public int fidUser { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public bool IsLeader { get; set; }
        public bool CanSeeCompany { get; set; }
        public bool CanSeeTeam { get; set; }
        public bool AddsToTargets { get; set; }
        public bool CanOpenQuotes { get; set; }
        public bool AuthoriseQuotes { get; set; }
        public bool AuthoriseCompanyQuotes { get; set; }
        public bool RequiresApproval { get; set; }
    }
}
