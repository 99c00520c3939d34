/*
 * One contact person belonging to the client whose id is in fidClient. New instances start as
 * neither primary nor alternate but active, and Created and Modified stay null until set.
 */
using System;

namespace SytaBex.Models
{
    public class ClientContact
    {
        public int idClientContact { get; set; }
        public int fidClient { get; set; }
        public string ContactFirstName { get; set; }
        public string ContactLastName { get; set; }
        public string Salutation { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string MobileNumber { get; set; }
        public string ContactPosition { get; set; }
        public string PhysicalAddress { get; set; }
        public string PostalAddress { get; set; }
        public string DeliveryAddress { get; set; }
        public string Department { get; set; }
        public bool IsPrimary { get; set; } = false;
        public bool IsAlternate { get; set; } = false;
        /// <summary>
        /// Defaults to true, so input that omits IsActive yields an active contact.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public DateTime? Created { get; set; }
        public DateTime? Modified { get; set; }
        public string Notes { get; set; }
    }
}
