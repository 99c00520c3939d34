/*
 * Filters stage-board quotes to those that have a given user attached, matching by user ID. Adding
 * the same user's filter a second time removes it, so adding works as a toggle.
 */
using System.Collections.Generic;
using System.Linq;
using SytaBex.Models;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class AttachedUserFilter : StageBoardFilterItem
    {
        public UserBasic User;

        public AttachedUserFilter()
        {
        }

        public AttachedUserFilter( UserBasic user)
        {
            User = user;
        }

        /// <summary>
        /// If the list already holds a filter for this user ID, that filter is removed instead of
        /// adding a duplicate; otherwise the base class adds this one.
        /// </summary>
        public override void AddToFilters(ICollection<StageBoardFilterItem> filters)
        {
            var filter = filters.FirstOrDefault(f => f is AttachedUserFilter a && a.User.UserID == this.User.UserID);

            if (filter == null)
                base.AddToFilters(filters);
            else
                filters.Remove(filter);
        }

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {

            return quote.Quote.AttachedUsers.Any(u => u.UserID == User.UserID);
        }

        public override string ToString()
        {
            return $"{User.FirstName} {User.Surname} is attached";
        }
    }
}
