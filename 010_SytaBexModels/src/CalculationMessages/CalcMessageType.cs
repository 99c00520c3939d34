/*
 * Kind or severity of a calculation message, from Info to Detail.
 */
namespace SytaBex.Models.CalculationMessages;

public enum CalcMessageType
{
    Info = 0,
    Warning = 1,
    Error = 2,
    Detail = 3
}
