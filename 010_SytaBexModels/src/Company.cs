/*
 * Company record with licence expiry, last login, logo and user counts paired with their limits;
 * most values are nullable, while CompanyID is not.
 */
using System;

namespace SytaBex.Models
{
    public class Company
    {
        public Guid? UniqueID { get; set; }
        public string CompanyName { get; set; }
        public DateTime? LicenseExpires { get; set; }
        public DateTime? LastLogin { get; set; }
        public byte[] Logo { get; set; }
        public int? OfflineDays { get; set; }
        public int CompanyID { get; set; }
        public int? Users { get; set; }
        public int? MaxUsers { get; set; }
        public int? PremiumUsers { get; set; }
        public int? MaxPremiumUsers { get; set; }
    }

}
