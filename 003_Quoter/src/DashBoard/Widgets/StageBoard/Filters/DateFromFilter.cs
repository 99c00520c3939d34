/*
 * Four stage board filters, each holding one date and testing a quote against it: creation date
 * after it, creation date before it, and expected closure date from it or up to it. Each overrides
 * ApplyFilter for the test and ToString for a short label in the short date pattern.
 */
using System;
using System.Linq;
using CommonExtensions;

namespace Quoter.DashBoard.Widgets.StageBoard.Filters
{
    public class DateFromFilter : StageBoardFilterItem
    {
        public DateTime Date { get; set; }

        public DateFromFilter()
        {
        }

        public DateFromFilter(DateTime from)
        {
            Date = from;
        }

#pragma warning disable 1591 // xml comment missing

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {
            // Strictly greater than Date with its time part kept, so a quote created exactly at
            // Date, such as midnight of the chosen day, is excluded.
            return quote.Quote.Created > Date;
        }

        public override string ToString()
        {
            return string.Format("from {0:d}", Date);
        }
    }

    public class DateToFilter : StageBoardFilterItem
    {
        public DateTime Date { get; set; }

        public DateToFilter()
        {
        }
        public DateToFilter(DateTime to)
        {
            Date = to;
        }

#pragma warning disable 1591 // xml comment missing

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {
            // The upper bound is Date passed through EndOfDay, unlike the from filter, which uses
            // Date unchanged; the comparison is strict.
            return quote.Quote.Created < Quoter.Extensions.MyExtensions.EndOfDay(Date);
        }

        public override string ToString()
        {
            return string.Format("to {0:d}", Date);
        }
    }
    public class ExpectedClosureDateFromFilter : StageBoardFilterItem
    {
        public DateTime Date { get; set; }

        public ExpectedClosureDateFromFilter()
        {
        }

        public ExpectedClosureDateFromFilter(DateTime from)
        {
            Date = from;
        }

#pragma warning disable 1591 // xml comment missing

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {
            // Inclusive lower bound taken from BeginningOfDay of Date, while the creation-date
            // filter above compares against Date unchanged.
            return quote.Quote.ExpectedClosureDate >= Date.BeginningOfDay();
        }

        public override string ToString()
        {
            return string.Format("closing from {0:d}", Date);
        }
    }
    public class ExpectedClosureDateToFilter : StageBoardFilterItem
    {
        public DateTime Date { get; set; }

        public ExpectedClosureDateToFilter()
        {
        }

        public ExpectedClosureDateToFilter(DateTime to)
        {
            Date = to;
        }

#pragma warning disable 1591 // xml comment missing

        public override bool ApplyFilter(StageBoardQuoteViewModel quote)
        {
            // Inclusive upper bound from EndOfDay of Date, which pairs with the closure from
            // filter to form a closed date range.
            return quote.Quote.ExpectedClosureDate <= Date.EndOfDay();
        }

        public override string ToString()
        {
            return string.Format("closing before {0:d}", Date);
        }
    }
}
