using System;
using System.Collections.ObjectModel;
using System.Linq;
using Quoter.PriceListUI;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// Shared ViewModel for entity "Available To" access control.
    /// Holds user/team access data and provides text generation + serialization.
    /// </summary>
    public class AccessControlViewModel : ViewModel
    {
        private BulkObservableCollection<UserTeamLink> _userTeamLinks = new BulkObservableCollection<UserTeamLink>();
        private ObservableCollection<UserTeamLink> _selectedUserTeamLinks = new ObservableCollection<UserTeamLink>();

        /// <summary>
        /// All users and teams with IsSelected toggles. Bind this to the collection view source.
        /// </summary>
        public BulkObservableCollection<UserTeamLink> UserTeamLinks
        {
            get => _userTeamLinks;
            // SetValue always raises the change event, even when the same collection is assigned
            // again.
            set => SetValue(ref _userTeamLinks, value);
        }

        /// <summary>
        /// Subset that is currently selected — drives the "Available To" text box.
        /// </summary>
        public ObservableCollection<UserTeamLink> SelectedUserTeamLinks
        {
            get => _selectedUserTeamLinks;
            set => SetValue(ref _selectedUserTeamLinks, value);
        }

        /// <summary>
        /// Generates the "Available To" display text based on current selections.
        /// Returns "Everyone" if nothing is selected.
        /// </summary>
        public string AvailableToText
        {
            // Computed on demand, so it never raises its own change event; RefreshAvailableToText
            // must be called after selections change.
            get
            {
                // No selection, or a null collection, is shown as "Everyone", so an empty
                // selection means unrestricted rather than no access.
                if (_userTeamLinks != null && _userTeamLinks.Any(u => u.IsSelected))
                    return string.Join(", ", _userTeamLinks.Where(x => x.IsSelected).Select(x => x.ToString()));
                return "Everyone";
            }
        }

        /// <summary>
        /// Gets the selected user IDs as an array.
        /// </summary>
        public int[] GetSelectedUserIDs() =>
            _userTeamLinks.Where(ut => ut.IsSelected && ut.UserID.HasValue).Select(ut => ut.UserID.Value).ToArray();

        /// <summary>
        /// Gets the selected team IDs as an array.
        /// </summary>
        public int[] GetSelectedTeamIDs() =>
            _userTeamLinks.Where(ut => ut.IsSelected && ut.TeamID.HasValue).Select(ut => ut.TeamID.Value).ToArray();

        /// <summary>
        /// Serializes selected user IDs as a comma-delimited string for DB storage.
        /// </summary>
        public string SerializeSelectedUsers() => string.Join(",", GetSelectedUserIDs());

        /// <summary>
        /// Serializes selected team IDs as a comma-delimited string for DB storage.
        /// </summary>
        public string SerializeSelectedTeams() => string.Join(",", GetSelectedTeamIDs());

        /// <summary>
        /// Notifies the UI that AvailableToText has changed.
        /// Call this after toggling an IsSelected checkbox.
        /// </summary>
        public void RefreshAvailableToText()
        {
            RaisePropertyChanged(nameof(AvailableToText));
        }

        /// <summary>
        /// Sets the selected state on UserTeamLinks to match the given user and team IDs.
        /// </summary>
        public void ApplySelection(int[] userIds, int[] teamIds)
        {
            // User and team passes are separate, so a link carrying both IDs ends up with the team
            // result, which overwrites the user result.
            foreach (var ut in _userTeamLinks.Where(i => i.UserID.HasValue))
            {
                // A null array clears every user selection instead of leaving it unchanged.
                ut.IsSelected = userIds != null && userIds.Contains(ut.UserID.Value);
            }
            foreach (var ut in _userTeamLinks.Where(i => i.TeamID.HasValue))
            {
                ut.IsSelected = teamIds != null && teamIds.Contains(ut.TeamID.Value);
            }
        }

        /// <summary>
        /// Sets the selected state on UserTeamLinks from comma-delimited ID strings (DB format).
        /// </summary>
        public void ApplySelection(string userIdsString, string teamIdsString)
        {
            // "3,,7," parses to {3, 7}; null becomes an empty array. Whitespace or non-numeric
            // entries make int.Parse throw before any selection changes.
            var userIds = userIdsString?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToArray() ?? Array.Empty<int>();
            var teamIds = teamIdsString?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToArray() ?? Array.Empty<int>();
            ApplySelection(userIds, teamIds);
        }
    }
}
