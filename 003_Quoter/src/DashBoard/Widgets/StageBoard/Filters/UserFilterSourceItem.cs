/*
 * View model for a user entry in a filter picker, holding the user together with a user-type
 * profile image resolver.
 */
using SytaBex.Models;
using Quoter.UtilityClasses;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class UserFilterSourceItem : ViewModel
    {
        private UserBasic _User;
        public UserBasic User
        {
            get => _User;
            set
            {
                _User = value;
                // Keeps the image resolver pointed at the current user's id; the parameterless
                // constructor leaves both unset until User is assigned.
                ProfileImage.ID = value.UserID;
            }
        }

        public StageBoardFilter Filter { get; set; }

        public ProfileImageValueResolver ProfileImage { get; set; } = new(ProfileImageValueResolver.ProfileImageType.User);

        public UserFilterSourceItem()
        {
        }

        public UserFilterSourceItem(UserBasic user)
        {
            User = user;
        }

        public override string ToString()
        {
            return User?.ToString();
        }
    }
}
