/*
 * Defines the display names of the built-in reports as string constants and exposes them together
 * as a read-only collection. The All list is written out by hand. A new report therefore needs
 * both a new constant and a matching entry in All, or it will be missing wherever the collection
 * is enumerated.
 */
using System.Collections.Generic;

namespace SytaBex.Models.Reports
{
    public static class BuiltInReportNames
    {
        /// <summary>
        /// Because these are const, their values are compiled into every assembly that uses them,
        /// so changing one means those assemblies must be rebuilt.
        /// </summary>
        public const string QuotesByUserTurnover = "Quotes by User (Turnover)";
        public const string QuotesByUserGrossProfit = "Quotes by User (GP)";
        public const string QuotesByUserMonthlyBilling = "Quotes by User (Monthly Billing)";
        public const string QuoteTags = "Quote Tags Report";
        public const string PartsList = "Parts List";
        public const string ClientList = "Client List";
        public const string Geographical = "Geographical Report";
        public const string CheckInLocations = "Check-in Locations Report";
        public const string Targets = "Targets Reports";
        public const string Leads = "Leads Report";
        public const string PriceOverrides = "Price Overrides";
        public const string QuotesByCountryRegion = "Quotes by Country/Region";
        public const string AttachedUsers = "Attached Users";
        public const string Memos = "Memos Report";
        public const string DealStages = "Deal Stages Report";
        public const string Activity = "Activity Report";
        public const string PaymentOptionOverrides = "Payment Option Overrides";
        public const string ServerEventLog = "Server Event Log";

        /// <summary>
        /// Holds all 18 names in declaration order. The get-only property is built once, when the
        /// type is initialized.
        /// </summary>
        public static IReadOnlyCollection<string> All { get; } = new[]
        {
            QuotesByUserTurnover,
            QuotesByUserGrossProfit,
            QuotesByUserMonthlyBilling,
            QuoteTags,
            PartsList,
            ClientList,
            Geographical,
            CheckInLocations,
            Targets,
            Leads,
            PriceOverrides,
            QuotesByCountryRegion,
            AttachedUsers,
            Memos,
            DealStages,
            Activity,
            PaymentOptionOverrides,
            ServerEventLog
        };
    }
}
