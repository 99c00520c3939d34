/*
 * Marks a calculation field as input, output, or neither; None (0) is the default value.
 */
namespace Quoter.AdvancedCalculation
{
    public enum CalcFieldDirection { None = 0, Input, Output };
}
