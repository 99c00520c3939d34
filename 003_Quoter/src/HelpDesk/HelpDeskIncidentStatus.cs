/*
 * Help-desk incident states; Any = 99 is set apart from the sequential values 0 to 2.
 */
using SytaBex.Models;
using Quoter.HelpDesk;

namespace Quoter.HelpDesk
{
    enum HelpDeskIncidentStatus
    {
        Open, Closing, Closed, Any = 99
    }
}
