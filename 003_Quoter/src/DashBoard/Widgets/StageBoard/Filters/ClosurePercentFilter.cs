/*
 * Filters stage-board quotes by closure percentage within an inclusive range, where 0 to 100 is
 * the full range, and gives a readable label for display.
 */
using SytaBex.Models;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class ClosurePercentFilter : StageBoardFilterItem
    {
        public int MinClosurePercent { get => _minClosurePercent; }
        public int MaxClosurePercent { get => _maxClosurePercent; }

        private int _minClosurePercent = 0;
        private int _maxClosurePercent = 100;


        public ClosurePercentFilter(int min, int max)
        {
            _minClosurePercent = min;
            _maxClosurePercent = max;
        }
        

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {

            // Both bounds are inclusive: with min 40 and max 60, quotes at 40 and 60 pass, while
            // 39 and 61 do not.
            return quote.ClosurePercentage >= _minClosurePercent && quote.ClosurePercentage <= _maxClosurePercent;
        }

        public override string ToString()
        {
            // The full range reads "all", and equal bounds such as 50 and 50 read "closure rating:
            // 50%".
            if (_minClosurePercent == 0 && _maxClosurePercent == 100)
            {
                return "all";
            }
            else if (_minClosurePercent == _maxClosurePercent)
            {
                return $"closure rating: {_minClosurePercent}%";
            }
            else
            {
                return $"closure rating: {_minClosurePercent}% to {_maxClosurePercent}%";
            }
            
        }
    }
}
