/*
 * Filters stage-board quotes by their archived flag. A quote passes only when its flag equals the
 * stored value, which defaults to false and so keeps live quotes.
 */
namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class ArchivedFilter : StageBoardFilterItem
    {
        private bool _archived = false;

        public ArchivedFilter()
        {
        }

        public ArchivedFilter( bool archived )
        {
            _archived = archived;
        }

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {

            return quote.Quote.Archived == _archived;
        }

        public override string ToString()
        {
            return _archived ? "archived" : "live";
        }
    }
}
