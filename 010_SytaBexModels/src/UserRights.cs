/*
 * Lists one user's rights as independent boolean flags, each false unless set. No property derives
 * from another, and the class enforces no dependency between rights, so any combination can be
 * stored.
 */
using SytaBex.Models.Exceptions;

namespace SytaBex.Models
{
    public class UserRights
    {
        /// <summary>
        /// idUser ties these rights to a user by id; the class holds no reference to a User object.
        /// </summary>
        public int idUser { get; set; }
        public bool ManageUsers { get; set; }
        public bool ManageOrgChart { get; set; }
        public bool ViewReports { get; set; }
        public bool EditProducts { get; set; }
        public bool QuoteForOthers { get; set; }
        public bool ManageTargets { get; set; }
        public bool OverridePrices { get; set; }
        public bool AddCustomProducts { get; set; }
        public bool DevelopmentInterface { get; set; }
        public bool PackageEditor { get; set; }
        public bool CreateQuotes { get; set; }
        public bool ViewAllQuotes { get; set; }
        public bool LineDiscounts { get; set; }
        public bool QuoteOnHoldCustomers { get; set; }
        public bool ManageLeads { get; set; }
        public bool ReassignQuotes { get; set; }
        public bool PremiumAccess { get; set; }
        public bool ManageClients { get; set; }
        public bool ManageIntegrations { get; set; }
        public bool OverrideCustomFields { get; set; }
        public bool OverridePaymentOptions { get; set; }
        public bool Assistant { get; set; }
        public bool OverrideMargin { get; set; }
        public bool DeleteMemos { get; set; }
    }
}
