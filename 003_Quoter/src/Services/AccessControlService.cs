using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Caches;
using SytaBex.Models;
using Quoter.PriceListUI;
using Quoter.UtilityClasses;

namespace Quoter.Services
{
    /// <summary>
    /// Service for managing access control across different entities
    /// Provides reusable methods for loading and managing user/team permissions
    /// </summary>
    public class AccessControlService
    {
        /// <summary>
        /// Loads all available users and teams for access control selection
        /// </summary>
        /// <returns>ObservableCollection of UserTeamLink objects containing all users and teams</returns>
        public async Task<ObservableCollection<UserTeamLink>> LoadAvailableUsersAndTeamsAsync()
        {
            // Users may come from the cache, while teams are always requested from the back end.
            var users = await Global.APIClient.Users.GetUsers(CacheOption.Cached);
            var teams = await Global.APIClient.Teams.Get();

            var availableLinks = new ObservableCollection<UserTeamLink>();

            // Users come first, then teams; a user link leaves the team fields unset and a team
            // link leaves the user fields unset.
            foreach (var user in users)
            {
                availableLinks.Add(new UserTeamLink {
                    UserID = user.UserID,
                    UserName = $"{user.FirstName} {user.Surname}"
                });
            }

            foreach (var team in teams)
            {
                availableLinks.Add(new UserTeamLink {
                    TeamID = team.idTeam,
                    TeamName = team.TeamName
                });
            }

            return availableLinks;
        }

        /// <summary>
        /// Populates access control for a collection of items
        /// </summary>
        /// <typeparam name="T">Type of the items</typeparam>
        /// <param name="items">Items to populate access control for</param>
        /// <param name="getAccessControl">Function to get access control view model from item</param>
        public async Task PopulateAccessControlForItemsAsync<T>(
            IEnumerable<T> items,
            System.Func<T, AccessControlViewModel> getAccessControl)
        {
            // With no items, the users and teams are still fetched and then discarded.
            var availableLinks = await LoadAvailableUsersAndTeamsAsync();

            foreach (var item in items)
            {
                var accessControl = getAccessControl(item);
                // Each item gets a fresh collection, so selection state on one item's links never
                // leaks into another's.
                accessControl.UserTeamLinks = new BulkObservableCollection<UserTeamLink>();
                // Every link is copied per item from one shared load, so the back end is queried
                // once however many items there are.
                accessControl.UserTeamLinks.AddRangeBulk(
                    availableLinks.Select(c => new UserTeamLink(c))
                );
            }
        }
    }
}
