/*
 * Stage board filter that keeps quotes carrying a given tag, matched by tag id, and whose
 * AddToFilters toggles the filter on or off.
 */
using Quoter.Tags;
using System.Collections.Generic;
using System.Linq;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class TaggedWithFilter : StageBoardFilterItem
    {
        public TagViewModel Tag { get; set; }

        public TaggedWithFilter()
        {
        }

        public TaggedWithFilter(TagViewModel tag)
        {
            Tag = tag;
        }

        public override void AddToFilters(ICollection<StageBoardFilterItem> filters)
        {
            // Adding a second filter for the same tag id removes the existing one instead, so
            // applying the same tag twice turns its filter off.
            var already = filters.FirstOrDefault(f => f is TaggedWithFilter tw && tw.Tag.Id == Tag.Id);
            if (already == null)
                base.AddToFilters(filters);
            else
                filters.Remove(already);
        }

        /// <summary>
        /// Quotes whose tag list is null fail the filter.
        /// </summary>
        public override bool ApplyFilter(StageBoardQuoteViewModel quote) =>
            quote.Tags?.Any(t => t.Id == Tag?.Id) ?? false;

        public override string ToString() => Tag?.Name ?? "";
    }
}
