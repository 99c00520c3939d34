using System.Collections.Generic;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    /// <summary>
    /// Base filter that lets every quote through. AddToFilters adds without any duplicate check;
    /// subclasses override it to toggle.
    /// </summary>
    public class StageBoardFilterItem
    {
        public virtual bool ApplyFilter(StageBoardQuoteViewModel quote)
        {
            return true;
        }

        /// <summary>
        /// Adds an item to the filter collection
        /// </summary>
        /// <param name="filters"></param>
        public virtual void AddToFilters(ICollection<StageBoardFilterItem> filters)
        {
            filters.Add(this);
        }
    }
}
