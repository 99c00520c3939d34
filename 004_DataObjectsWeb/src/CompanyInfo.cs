/*
 * Holds a company record with a FullUser list and a nested CompanyLicenseInfo. Only CompanyInfo
 * derives from DataObjectBase, so the license class has no ToJson or ToXml of its own and is
 * serialized only as part of its parent.
 */
using System;
using System.Collections.Generic;

namespace DataObjects.Web
{
    public class CompanyInfo : DataObjectBase
    {
        public string Name { get; set; }
        public string UniqueId { get; set; }
        public int CompanyId { get; set; }
        public byte[] Logo { get; set; }
        public string Description { get; set; }
        public string UserData { get; set; }
        public int RoutedUserCount { get; set; }
        public int OfflineDays { get; set; }
        public List<FullUser> Users { get; set; }
        public CompanyLicenseInfo LicenseInfo { get; set; } 
    }

    public class CompanyLicenseInfo
    {
        public int CurrentUsers { get; set; }
        public int MaxUsers { get; set; }
        public int CurrentPremiumUsers { get; set; }
        public int MaxPremiumUsers { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so a license read without an expiry holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Expires { get; set; }
    }
}
