/*
 * Client kinds; NA is value 2, after App and Desktop.
 */
namespace SytaBex.Models;

public enum ClientType
{
    App = 0,
    Desktop = 1,
    NA = 2
}
