/*
 * Session holds the logged-in user's company, user, team and team membership. PopulateDetails
 * fills it in a set order through a client's repositories: company, then user, then own team, then
 * the member record, and finally the Isa flag from the tokens. Clear resets only Company, User and
 * Isa.
 */
using System;
using SytaBex.Models;
using SytaBex.ClientAPI.Interfaces;
using System.Threading.Tasks;
using System.Net.Http;
using SytaBex.ClientAPI.Caches;

namespace SytaBex.ClientAPI
{
    /// <summary>
    /// Provides various bits of information about the logged in user, company, and so on.    
    /// </summary>
    public class Session
    {      
        public Company Company { get; set; }
        public UserBasic User { get; set; }
        public Team Team { get; set; }
        public TeamMember TeamMember { get; set; }
        public bool? PremiumEnabled { get; set; }     

        public bool? Isa { get; private set; }        

        /// <summary>
        /// Clears out the session but does not delete the tokens etc
        /// </summary>
        internal void Clear()
        {
            // Team, TeamMember and PremiumEnabled are not reset here.
            Company = null;
            User = null;          
            Isa = null;            
        }
        
        internal async Task PopulateDetails(IClient apiClient, string email, AuthTokens tokens)
        {
            Company = await apiClient.Companies.Get();
            // For example, MaxPremiumUsers of 0 gives false and 3 gives true.
            PremiumEnabled = Company.MaxPremiumUsers > 0;
            // CacheOption.None asks for the user without using the cache.
            var userBasic = await apiClient.Users.Get(email, CacheOption.None);
            User = new UserBasic { Email = userBasic.Email, FirstName = userBasic.FirstName, Surname = userBasic.Surname, UserID = userBasic.idUser };
            Team = await apiClient.Teams.GetOwnTeam();
            // Reset first, so a record from an earlier call does not survive when there is no
            // team.
            TeamMember = null;
            if (Team != null)
                TeamMember = await apiClient.Teams.GetTeamMemberRecord(User.UserID);
            // Isa is applied only after every fetch succeeds. If an earlier await throws, Isa
            // keeps its previous value.
            ApplyTokens(tokens);
        }      

        internal void ApplyTokens(AuthTokens tokens)
        {          
            Isa = tokens.Isa;
        }       
    }
}
