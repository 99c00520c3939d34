/*
 * Lead list filter modes: one specific user, unassigned, all, or anyone.
 */
using Quoter.Leads;
using System.Collections.Concurrent;

namespace Quoter.Leads
{
    public enum LeadFilterMode
    {
        SpecificUser, Unassigned, All, Anyone
    }
}
