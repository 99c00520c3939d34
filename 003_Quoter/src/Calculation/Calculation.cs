/*
 * Lists the price value a calculation targets and the operation applied, either arithmetic or a
 * spreadsheet lookup.
 */
using Quoter.Calculation;

namespace Quoter.Calculation
{
    public enum CalcValueType
    {
        SalesPrice,
        BasePrice,
        GrossProfit
    }

    public enum CalcMethod
    {
        Multiply,
        Divide,
        Add,
        Subtract,
        ExcelLookup
    }
}
