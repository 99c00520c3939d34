/*
 * Measure a target is based on, from Sales (0) to Monthly (3).
 */
namespace SytaBex.Models.Targets;

public enum TargetBasedOn
{
    Sales = 0,
    GP = 1,
    Units = 2,
    Monthly = 3,
}
