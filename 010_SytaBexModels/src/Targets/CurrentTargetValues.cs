/*
 * Holds progress against a target over a date range: the value reached, quote and accepted-quote
 * counts, and per-member values. All members are public fields, not properties.
 */
using System;
using System.Collections.Generic;
using SytaBex.Models;

namespace SytaBex.Models.Targets
{
    public class CurrentTargetValues
    {
        public int idTargetUser;
        public double Value;
        public int NumberOfQuotes;
        public int AcceptedQuotes;
        public DateTime FromDate;
        public DateTime ToDate;
        public List<TeamMemberTarget> Members;
    }
}
