/*
 * A selectable entry that stands for either a team or a user. It is compared and hashed only by
 * its two IDs.
 */
using System;
using Quoter.PriceListUI;

namespace Quoter.PriceListUI
{
    public class UserTeamLink : ViewModel
    {
        public Nullable<int> TeamID { get; set; }
        public Nullable<int> UserID { get; set; }

        public string TeamName { get; set; }
        public string UserName { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetValueIfChanged(ref _isSelected, value);
            }
        }

        public UserTeamLink() { }

        /// <summary>
        /// Copies the IDs and names but not IsSelected, so a copy always starts unselected.
        /// </summary>
        public UserTeamLink(UserTeamLink source)
        {
            TeamID = source.TeamID;
            UserID = source.UserID;
            UserName = source.UserName;
            TeamName = source.TeamName;
        }

        public override string ToString()
        {
            // A null TeamID marks a user entry. A missing name shows as an empty string.
            return TeamID == null ? UserName ?? "" : TeamName ?? "";
        }

        public override int GetHashCode()
        {
            // Null IDs count as 0, and int hashes equal the value, so TeamID 5 with no user hashes
            // to 10005. Equal entries always hash alike.
            return (10000 + (TeamID ?? 0)).GetHashCode() + (UserID ?? 0).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Nullable == treats two nulls as equal, so two user entries match when their UserIDs
            // match.
            return obj is UserTeamLink other && TeamID == other.TeamID && UserID == other.UserID;
        }
    }
}
