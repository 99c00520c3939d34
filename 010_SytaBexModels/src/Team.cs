/*
 * Describes a team with a name, colour, image bytes and a list of members.
 */
using SytaBex.Models.Exceptions;
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class Team
    {
        public int idTeam { get; set; }
        public string TeamName { get; set; }
        public string Colour { get; set; }
        public byte[] Image { get; set; }
        /// <summary>
        /// Members starts as an empty list rather than null.
        /// </summary>
        public List<TeamMember> Members { get; set; } = new List<TeamMember>();
        
    }
}
