/*
 * Team data in three shapes: Team with its TeamMember list, TeamMember with per-member permission
 * flags, and TeamSecurity with plain bool flags. The trailing comments on TeamSecurity name the
 * TeamMember flag that each one mirrors, and no code here copies values between the two.
 */
using System.Collections.Generic;

namespace DataObjects.Web
{
    public class Team : DataObjectBase
    {
        public int idTeam { get; set; }
        public string TeamName { get; set; }
        public string Colour { get; set; }
        public byte[] Image { get; set; }
        public List<TeamMember> Members { get; set; }
    }

    public class TeamMember : DataObjectBase
    {
        public int fidUser{ get; set; } 
        public int fidTeam{ get; set; } 
        public string UserFirstName{ get; set; } 
        public string UserSurname{ get; set; } 
        public string UserEmail{ get; set; } 
        /// <summary>
        /// These flags are bool?, so an unset null stays distinct from false in both JSON and XML.
        /// </summary>
        public bool? IsLeader{ get; set; } 
        public bool? CanSeeCompany { get; set; }
        public bool? CanSeeTeam { get; set; }
        public bool? AddsToTargets { get; set; }
        public bool? CanOpenQuotes { get; set; }
        public bool? AuthoriseQuotes { get; set; }
		public bool? AuthoriseCompanyQuotes { get; set; }
		public bool? RequiresApproval { get; set; }
    }

    /// <summary>
    /// This class does not derive from DataObjectBase, and each of its flags defaults to false when
    /// not set.
    /// </summary>
    public class TeamSecurity
    {
        public int idTeam { get; set; }
        public bool OpenTeamQuotes { get; set; }                    // "CanOpenQuotes"
        public bool ViewTeamReports { get; set; }                   // "CanSeeTeam"
        public bool ViewWholeCompany { get; set; }                  // "CanSeeCompany"
		public bool IsLeader { get; set; }                          // "IsLeader"
		public bool SeeTeamMembers { get; set; }                    // "IsLeader if otherwise false"
        public bool RequiresApproval { get; set; }                  // "RequiresApproval"
        public bool CanApprove { get; set; }                        // "AuthoriseQuotes"
        public bool CanApproveCompany {  get; set; }                // "AuthoriseCompanyQuotes"
    }
}
