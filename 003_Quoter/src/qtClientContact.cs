/*
 * Holds one client contact as a bindable object that the quoting code can show, edit and serialize
 * to XML under the element name ClientContact. Each property setter hands its value to the
 * inherited SetValueIfChanged, and most string setters first pass it through
 * RemoveInvalidXmlChars, so imported text and edited text get the same cleaning. FromApiModel and
 * ToApiModel copy the same sixteen fields to and from the API ClientContact model.
 * qtClientContacts is the observable list that holds many contacts.
 */
using SytaBex.Models;
using Quoter.Extensions;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Quoter
{
    [XmlType("ClientContact")]
    public class qtClientContact : ViewModel
    {
        private int m_idClientContact = 0;
        private string m_ContactFirstName;
        private string m_ContactLastName;
        private string m_Salutation;
        private string m_Email;
        private string m_Phone;
        private string m_MobileNumber;
        private string m_ContactPosition;
        private string m_PhysicalAddress;
        private string m_PostalAddress;
        private string m_DeliveryAddress;
        private string m_Department;
        /// <summary>
        /// A new contact starts active and neither primary nor alternate; nothing in this class
        /// stops IsPrimary and IsAlternate from both being true.
        /// </summary>
        private bool m_IsPrimary = false;
        private bool m_IsAlternate = false;
        private bool m_IsActive = true;
        private string m_Notes;

        public int idClientContact
        {
            get { return m_idClientContact; }
            set { SetValueIfChanged(ref m_idClientContact, value); }
        }

        public string ContactFirstName
        {
            get { return m_ContactFirstName; }
            // The cleaned value, not the raw input, is what gets stored and later serialized or
            // sent to the API.
            set { SetValueIfChanged(ref m_ContactFirstName, value.RemoveInvalidXmlChars()); }
        }

        public string ContactLastName
        {
            get { return m_ContactLastName; }
            set { SetValueIfChanged(ref m_ContactLastName, value.RemoveInvalidXmlChars()); }
        }

        public string Salutation
        {
            get { return m_Salutation; }
            // Salutation is stored exactly as given, without the character cleaning the other text
            // fields get.
            set { SetValueIfChanged(ref m_Salutation, value); }
        }

        public string Email
        {
            get { return m_Email; }
            // Email is trimmed of surrounding whitespace before cleaning, and a null Email is kept
            // as null without calling the extension at all; DisplayName relies on that null to
            // fall through to its placeholder.
            set { SetValueIfChanged(ref m_Email, value != null ? value.Trim().RemoveInvalidXmlChars() : null); }
        }

        public string Phone
        {
            get { return m_Phone; }
            set { SetValueIfChanged(ref m_Phone, value.RemoveInvalidXmlChars()); }
        }

        public string MobileNumber
        {
            get { return m_MobileNumber; }
            set { SetValueIfChanged(ref m_MobileNumber, value.RemoveInvalidXmlChars()); }
        }

        public string ContactPosition
        {
            get { return m_ContactPosition; }
            set { SetValueIfChanged(ref m_ContactPosition, value.RemoveInvalidXmlChars()); }
        }

        public string PhysicalAddress
        {
            get { return m_PhysicalAddress; }
            set { SetValueIfChanged(ref m_PhysicalAddress, value.RemoveInvalidXmlChars()); }
        }

        public string PostalAddress
        {
            get { return m_PostalAddress; }
            set { SetValueIfChanged(ref m_PostalAddress, value.RemoveInvalidXmlChars()); }
        }

        public string DeliveryAddress
        {
            get { return m_DeliveryAddress; }
            set { SetValueIfChanged(ref m_DeliveryAddress, value.RemoveInvalidXmlChars()); }
        }

        public string Department
        {
            get { return m_Department; }
            set { SetValueIfChanged(ref m_Department, value.RemoveInvalidXmlChars()); }
        }

        public bool IsPrimary
        {
            get { return m_IsPrimary; }
            set { SetValueIfChanged(ref m_IsPrimary, value); }
        }

        public bool IsAlternate
        {
            get { return m_IsAlternate; }
            set { SetValueIfChanged(ref m_IsAlternate, value); }
        }

        public bool IsActive
        {
            get { return m_IsActive; }
            set { SetValueIfChanged(ref m_IsActive, value); }
        }

        public string Notes
        {
            get { return m_Notes; }
            set { SetValueIfChanged(ref m_Notes, value.RemoveInvalidXmlChars()); }
        }

        /// <summary>
        /// Display name for UI binding - combines first and last name, or returns email if no names.
        /// </summary>
        [XmlIgnore]
        public string DisplayName
        {
            get
            {
                // Concatenating null parts yields empty strings, so with first name Ann and no
                // last name the result is "Ann " trimmed to "Ann", and with neither name it is
                // empty.
                string fullName = (ContactFirstName + " " + ContactLastName).Trim();
                // When there is no name the Email is shown instead; only a null Email gives "(no
                // name)", so an empty Email yields an empty display name.
                return !string.IsNullOrEmpty(fullName) ? fullName : Email ?? "(no name)";
            }
        }

        /// <summary>
        /// Converts from API model to local model.
        /// </summary>
        public static qtClientContact FromApiModel(ClientContact model)
        {
            // A null API model gives a null contact rather than an empty one, so callers must
            // check the result.
            if (model == null) return null;

            // The object initializer runs every property setter, so imported strings get the same
            // trimming and cleaning as edits made in the UI.
            return new qtClientContact
            {
                idClientContact = model.idClientContact,
                ContactFirstName = model.ContactFirstName,
                ContactLastName = model.ContactLastName,
                Salutation = model.Salutation,
                Email = model.Email,
                Phone = model.Phone,
                MobileNumber = model.MobileNumber,
                ContactPosition = model.ContactPosition,
                PhysicalAddress = model.PhysicalAddress,
                PostalAddress = model.PostalAddress,
                DeliveryAddress = model.DeliveryAddress,
                Department = model.Department,
                IsPrimary = model.IsPrimary,
                IsAlternate = model.IsAlternate,
                IsActive = model.IsActive,
                Notes = model.Notes
            };
        }

        /// <summary>
        /// Converts from local model to API model.
        /// </summary>
        public ClientContact ToApiModel()
        {
            // Values are copied as stored, so they have already been cleaned by the setters;
            // DisplayName has no counterpart in the API model.
            return new ClientContact
            {
                idClientContact = this.idClientContact,
                ContactFirstName = this.ContactFirstName,
                ContactLastName = this.ContactLastName,
                Salutation = this.Salutation,
                Email = this.Email,
                Phone = this.Phone,
                MobileNumber = this.MobileNumber,
                ContactPosition = this.ContactPosition,
                PhysicalAddress = this.PhysicalAddress,
                PostalAddress = this.PostalAddress,
                DeliveryAddress = this.DeliveryAddress,
                Department = this.Department,
                IsPrimary = this.IsPrimary,
                IsAlternate = this.IsAlternate,
                IsActive = this.IsActive,
                Notes = this.Notes
            };
        }
    }

    /// <summary>
    /// ObservableCollection raises collection-changed notifications on add and remove, which lets
    /// bound lists follow the contact set.
    /// </summary>
    public class qtClientContacts : ObservableCollection<qtClientContact> { }
}
