/*
 * Geographic area levels, numbered 0 to 3 from Country to Sector.
 */
namespace SytaBex.Models;

public enum AreaType
{
    Country = 0,
    Region = 1,
    Area = 2,
    Sector = 3
}
