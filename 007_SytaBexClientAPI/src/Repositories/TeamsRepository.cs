/*
 * Client for teams: list, get by id, create and update through the base helpers. It also fetches
 * the caller's own team from "teams/self" and a user's membership record from
 * "teams/user/{userId}".
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public class TeamsRepository : RepositoryBase<Team>, IGet<Team>, IUpdate<Team>, ICreate<Team>
    {
        public TeamsRepository(IWebService webService)
            : base(webService, "teams")
        { }

        public async Task<Team> Create(Team model)
        {
            model = await PostAsync<Team>(model);
            return model;
        }

        public async Task<Team> Get(int id)
        {
            return await GetAsync(id);
        }

        public async Task<IEnumerable<Team>> Get()
        {
            return await GetAsync();
        }

        public async Task<Team> GetOwnTeam()
        {
            // Goes straight to the web service with no compression, bypassing the id check in
            // GetAsync.
            return await WebService.Get<Team>(BaseResourcePath + "/self");
        }
        
        public async Task<TeamMember> GetTeamMemberRecord(int userId)
        {
            return await WebService.Get<TeamMember>($"{BaseResourcePath}/user/{userId}");
        }

        public async Task<Team> Update(Team model)
        {
            // Update posts to "teams/{idTeam}", e.g. id 9 gives "teams/9", while Create posts to
            // "teams/".
            model = await PostAsync<Team>(model, $"{model.idTeam}");
            return model;
        }
    }
}
