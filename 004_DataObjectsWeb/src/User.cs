using System;
using System.Xml.Serialization;

namespace DataObjects.Web
{
    /// <summary>
    /// Base User Object
    /// Note that the detailed class DetailedUser extends this and should be used for details user info. This is just for reference
    /// </summary>
    public class User : DataObjectBase
    {
        /// <summary>
        /// Other classes here refer to users by idUser or fidUser and UserID; those are plain ints
        /// with no link enforced.
        /// </summary>
        public int idUser { get; set; }
        public string Name { get; set; }
        public int CompanyID { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Base User Object with all the security info that is useful in the client lookups module
    /// </summary>
    public class DetailedUser : User
    {
        public string Telephone { get; set; }
        public string Address { get; set; }
        public string Extension { get; set; }
        public string EmpNumber { get; set; }
        public DateTime? StartDate { get; set; }
        public string DefaultWarehouse { get; set; }

        public DateTime? Expires { get; set; }
        /// <summary>
        /// Kept apart from Expires; nothing here keeps the two consistent.
        /// </summary>
        public int? ExpiresInDays { get; set; }
        public bool? Active { get; set; }
        public bool? LoggedIn { get; set; }

        /// <summary>
        /// A single string; how it is split into quote types is decided outside this class.
        /// </summary>
        public string ViewableQuoteTypes { get; set; }
        public string DefaultQuoteType { get; set; }
        
        public bool? HasQuoteAccess { get; set; }
        public bool? HasPipelineAccess { get; set; }
        
    }

    /// <summary>
    /// Security and user info that is available for those who have a view users permission. 
    /// </summary>
    public class FullUser : DetailedUser
    {
        public string Type { get; set; }
        
        //This is simply the license codes
        public bool? SuperAdmin { get; set; }
        public bool? Admin { get; set; }
        public bool? Developer { get; set; }
    }
}
