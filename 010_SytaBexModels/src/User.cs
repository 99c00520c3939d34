/*
 * Defines three user shapes. UserBasic holds an id, name and email. User adds contact, manager,
 * position and team details. UserFull extends User with a type string and nullable SuperAdmin,
 * Admin and Developer flags.
 */
using SytaBex.Models.Exceptions;
using System;

namespace SytaBex.Models
{
    public class UserBasic
    {
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Joins the first name and surname with a single space. A null part becomes empty, so a
        /// null surname leaves the first name followed by a trailing space.
        /// </summary>
        public override string ToString()
        {
            return FirstName + " " + Surname;
        }
    }

    public class User
    {
        public int idUser { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Cellphone { get; set; }
        public string Fax { get; set; }
        public string BusinessPhone { get; set; }
        public string BusinessEmail { get; set; }
        public string BusinessAddress { get; set; }
        public string ManagerFirstName { get; set; }
        public string ManagerSurname { get; set; }
        public string ManagerEmail { get; set; }
        public string ManagerCellphone { get; set; }
        public string ManagerBusinessPhone { get; set; }
        public string Position { get; set; }
        public string ManagerPosition { get; set; }
        /// <summary>
        /// TeamID is nullable, so a user need not belong to any team; TeamName is a separate copy
        /// of the team's name.
        /// </summary>
        public int? TeamID { get; set; }
        public string TeamName { get; set; }  

        
    }


    public class UserFull : User
    {
        public string Type { get; set; }
        /// <summary>
        /// Nullable flags keep a missing value distinct from false.
        /// </summary>
        public bool? SuperAdmin { get; set; }
        public bool? Admin { get; set; }
        public bool? Developer { get; set; }
    }
}
