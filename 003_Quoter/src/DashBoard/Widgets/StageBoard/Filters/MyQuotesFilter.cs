/*
 * Stage board filter that keeps only quotes whose fidUser equals the UserID of the current API
 * session user, and is labelled "my quotes".
 */
namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    using static Quoter.Global;
    
    public class MyQuotesFilter : StageBoardFilterItem
    {

        public MyQuotesFilter()
        {

        }

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {
            return quote.Quote.fidUser == APIClient.Session.User.UserID;
        }

        public override string ToString()
        {
            return "my quotes";
        }
    }
}
