/*
 * Filters quotes by free text, matching it case-insensitively against the client name, quote
 * number or reference.
 */
using System.Linq;
using SytaBex.Models;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class ContainsFilter : StageBoardFilterItem
    {
        private string _contains;

        public ContainsFilter( string containsString )
        {
            _contains = containsString;
        }

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {

            return  quote.ClientName.Contains(_contains, System.StringComparison.OrdinalIgnoreCase) 
                    || quote.QuoteNumber.Contains(_contains, System.StringComparison.OrdinalIgnoreCase) 
                    || quote.Reference?.Contains( _contains, System.StringComparison.OrdinalIgnoreCase) == true;
        }

        public override string ToString()
        {
            return _contains;
        }
    }
}
