/*
 * Carries one client record for transfer: contact and address details, assignment, activity times,
 * hierarchy links and nested lists. Most members are settable properties, but QuotedByUser and
 * AssignedToUser are plain public fields, and QuotedByAnyone is computed from LastQuotedById on
 * each read. ChildClients lets a client hold further Client objects, while the parent and root ids
 * and names describe where it sits in that tree.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace SytaBex.Models
{
    public class Client
    {
        /// <summary>
        /// Starts true for every new instance, including one built by a deserializer before it
        /// applies incoming values, so input that omits Unassigned leaves it true.
        /// </summary>
        public bool Unassigned { get; set; } = true;
        public Client()
        {
        }
        public int idClient { get; set; }
        public string ClientName { get; set; }
        public string ContactName { get; set; }
        public string Title { get; set; }
        public string Email { get; set; }
        public string ContactPosition { get; set; }
        public string PhysicalAddress { get; set; }
        public string TaxNumber { get; set; }
        public string Department { get; set; }
        public string AccountNumber { get; set; }
        public string PostalAddress { get; set; }
        public string Fax { get; set; }
        public string Phone { get; set; }
        public string CompanyRegNumber { get; set; }
        public string RegisteredName { get; set; }
        public string DeliveryAddress { get; set; }
        public string Country { get; set; }
        public string Region { get; set; }
        public string Sector { get; set; }
        public string Area { get; set; }
        public DateTime? LastActivity { get; set; }  // time that a quote was last last opened/saved/printed/etc.
        public int? LastQuotedById { get; set; }      //the user who last made a quote for the client
        public string LastQuotedByName { get; set; }

        /// <summary>
        /// Plain public field rather than a property; Newtonsoft's default resolver still reads and
        /// writes it.
        /// </summary>
        public bool QuotedByUser;
        /// <summary>
        /// Read-only: true only when LastQuotedById holds a value above zero, so null, 0 or -1 all
        /// give false, while 7 gives true. It is written to JSON, but a deserializer has no setter
        /// to fill.
        /// </summary>
        public bool QuotedByAnyone
        {
            get
            {
                if (LastQuotedById.HasValue)
                {
                    return LastQuotedById.Value > 0;
                }
                else
                {
                    return false;
                }
            }
        }
        public bool AssignedToUser;
        public string Website { get; set; }
        public byte[] Logo { get; set; }
        public int? AssignedToUserID { get; set; }          // the user that this client has been assigned to
        public int? AssignedToTeamID { get; set; }
        public string MobileNumber { get; set; }
        public string AltContactName { get; set; }
        public string AltContactEmail { get; set; }
        public string AltContactPhone { get; set; }
        public string AltContactMobileNumber { get; set; }
        public string AltContactPosition { get; set; }
        public string AltContactSalutation { get; set; }
        public DateTime? LastQuoteActivity { get; set; }    //time of last version or PDF creation for this client only
        public bool Deleted { get; set; }
        public bool Archived { get; set; }
        public bool ClearLogo { get; set; }
        public bool ClearParent { get; set; }
        public int? ParentClientId { get; set; }
        public string ParentClientName { get; set; }
        public int? RootClientId { get; set; }
        public string RootClientName { get; set; }
        public DateTime? CreatedDate { get; set; }
        public int? CreatedByUserId { get; set; }
        public string CreatedByUserName { get; set; }

        /// <summary>
        /// None of these three lists has an initializer, so each is null until assigned; code that
        /// adds to them must create the list first.
        /// </summary>
        public List<Client> ChildClients { get; set; }
        public List<Tag> Tags { get; set; }
        public List<ClientContact> Contacts { get; set; }
    }
}
