/*
 * Stage board filter that keeps quotes owned by one user and is labelled with that user's first
 * name and surname.
 */
using SytaBex.Models;
using System.Collections.Generic;
using System.Linq;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class UserFilter : StageBoardFilterItem
    {
        public UserBasic User;

        public UserFilter()
        {
        }

        public UserFilter(UserBasic user)
        {
            User = user;
        }

        public override void AddToFilters(ICollection<StageBoardFilterItem> filters)
        {
            // Matching is by UserID, so adding a second filter for the same user removes the first
            // one and acts as a toggle.
            var already = filters.FirstOrDefault(f => f is UserFilter uf && uf.User.UserID == User.UserID);
            if (already == null)
                base.AddToFilters(filters);
            else
                filters.Remove(already);
        }

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {
            return quote.Quote.fidUser == User.UserID;
        }

        public override string ToString()
        {
            return User.FirstName + " " + User.Surname;
        }
    }
}
