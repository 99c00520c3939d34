/*
 * Holds a user's profile as a bindable object: names, contact and manager details, role flags, a
 * default quote status and a lazily created profile image. Most setters notify through this
 * class's own OnPropertyChanged, while UserProfileImage uses the base class's SetValueIfChanged.
 * FullName is built from FirstName and Surname, so a change to either also notifies FullName.
 * Validation runs through IDataErrorInfo: the indexer applies the DataAnnotations attributes on
 * FirstName, Surname and Email and returns the error message, or null when the value is valid.
 */
using Quoter.UtilityClasses;
using System;
using System.Data;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Reflection;

namespace Quoter {
    /// <summary>
    /// Serialized with the root element User; properties marked XmlIgnore, such as the id, the
    /// admin flags and the image, are left out.
    /// </summary>
    [XmlRoot("User")]
    public class qtUser : ViewModel, IDataErrorInfo, INotifyPropertyChanged {
        #region Class Variables
        /// <summary>
        /// Captures the dispatcher of the thread that constructs the user.
        /// </summary>
        private Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        #endregion

        #region Class Events

        /// <summary>
        /// Because the class lists INotifyPropertyChanged again, subscribing through that
        /// interface, as bindings do, uses the event below. A handler added through a
        /// ViewModel-typed reference lands only on the base event and misses everything raised by
        /// OnPropertyChanged.
        /// </summary>
        private PropertyChangedEventHandler m_PropertyChanged;
        /// <summary>
        /// This event is declared separately from the one on ViewModel, and a handler added to it
        /// is added to that one too; every setter in this class raises this one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add { m_PropertyChanged += value; base.PropertyChanged += value; }
            remove { m_PropertyChanged -= value; base.PropertyChanged -= value; }
        }
        /// <summary>
        /// Raises only the event stored in this class, not the base one; the handler is copied to a
        /// local first so it cannot become null between the check and the call.
        /// </summary>
        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = m_PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Class Properties

        private string m_FullName;
        public string FullName {
            get {
                // Rebuilt on each read as first name, a space, then surname; with both null it is
                // a single space, and assigning FullName does not change what this returns.
                return string.Format("{0} {1}", m_FirstName, m_Surname);
            }
            set {
                m_FullName = value;
                OnPropertyChanged("FullName");
            }
        }

        /// <summary>
        /// Excluded from XML, so a user loaded from XML has id 0 until it is set.
        /// </summary>
        private int m_idUser;
        [XmlIgnore()]
        public int idUser {
            get {
                return m_idUser;
            }
            set {
                m_idUser = value;
                // Keeps an already created image resolver pointed at the new id; a resolver
                // created later takes the id when it is built.
                if (m_UserProfileImage != null)
                    m_UserProfileImage.ID = m_idUser;

                OnPropertyChanged("idUser");
            }
        }

        /// <summary>
        /// Starts as null rather than false, so an unset flag can be told apart from a false one;
        /// like SuperAdmin, it is never written to XML.
        /// </summary>
        private bool? m_Admin = null;
        [XmlIgnore()]
        public bool? Admin {
            get {
                return m_Admin;
            }
            set {
                m_Admin = value;
                OnPropertyChanged("Admin");
            }
        }
        private bool? m_SuperAdmin = null;
        [XmlIgnore()]
        public bool? SuperAdmin {
            get {
                return m_SuperAdmin;
            }
            set {
                m_SuperAdmin = value;
                OnPropertyChanged("SuperAdmin");
            }
        }

        private string m_FirstName;
        [Required(AllowEmptyStrings = false)]
        public string FirstName {
            get {
                return m_FirstName;
            }
            set {
                // Notifies only on a real change, and also raises FullName because that getter
                // reads this field.
                if (m_FirstName != value) {
                    m_FirstName = value;
                    OnPropertyChanged("FirstName");
                    OnPropertyChanged("FullName");
                }
            }
        }
        private string m_Surname;
        [Required(AllowEmptyStrings = false)]
        public string Surname {
            get {
                return m_Surname;
            }
            set {
                // Same pattern as FirstName: a real change also notifies FullName.
                if (m_Surname != value) {
                    m_Surname = value;
                    OnPropertyChanged("Surname");
                    OnPropertyChanged("FullName");
                }
            }
        }
        /// <summary>
        /// Unlike the name and email setters, the plain contact, position and manager setters
        /// notify even when the value is unchanged.
        /// </summary>
        private string m_Cellphone;
        public string Cellphone {
            get {
                return m_Cellphone;
            }
            set {
                m_Cellphone = value;
                OnPropertyChanged("Cellphone");
            }
        }

        private string m_Email;
        /// <summary>
        /// The pattern needs at least two characters before the @, starting with a letter and
        /// ending with a letter or digit. After the @ it needs a domain part of at least two
        /// characters, then a final dot followed by two or more letters. A null or empty value
        /// passes the pattern and is rejected by Required instead.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [RegularExpression(@"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$", ErrorMessage = "Invalid email address")]
        public string Email {
            get {
                return m_Email;
            }
            set {
                if (m_Email != value) {
                    m_Email = value;
                    OnPropertyChanged("Email");
                }
            }
        }
        private string m_Fax;
        public string Fax {
            get {
                return m_Fax;
            }
            set {
                m_Fax = value;
                OnPropertyChanged("Fax");
            }
        }

        private string m_Position;
        public string Position {
            get {
                return m_Position;
            }
            set {
                m_Position = value;
                OnPropertyChanged("Position");
            }
        }
        private string m_BusinessPhone;
        public string BusinessPhone {
            get {
                return m_BusinessPhone;
            }
            set {
                m_BusinessPhone = value;
                OnPropertyChanged("BusinessPhone");
            }
        }
        private string m_BusinessEmail;
        public string BusinessEmail {
            get {
                return m_BusinessEmail;
            }
            set {
                m_BusinessEmail = value;
                OnPropertyChanged("BusinessEmail");
            }
        }
        private string m_BusinessAddress;
        public string BusinessAddress {
            get {
                return m_BusinessAddress;
            }
            set {
                m_BusinessAddress = value;
                OnPropertyChanged("BusinessAddress");
            }
        }
        /// <summary>
        /// Manager details are plain strings with no validation.
        /// </summary>
        private string m_ManagerFirstName;
        public string ManagerFirstName {
            get {
                return m_ManagerFirstName;
            }
            set {
                m_ManagerFirstName = value;
                OnPropertyChanged("ManagerFirstName");
            }
        }
        private string m_ManagerSurname;
        public string ManagerSurname {
            get {
                return m_ManagerSurname;
            }
            set {
                m_ManagerSurname = value;
                OnPropertyChanged("ManagerSurname");
            }
        }
        private string m_ManagerEmail;
        public string ManagerEmail {
            get {
                return m_ManagerEmail;
            }
            set {
                m_ManagerEmail = value;
                OnPropertyChanged("ManagerEmail");
            }
        }
        private string m_ManagerCellphone;
        public string ManagerCellphone {
            get {
                return m_ManagerCellphone;
            }
            set {
                m_ManagerCellphone = value;
                OnPropertyChanged("ManagerCellphone");
            }
        }
        private string m_ManagerBusinessPhone;
        public string ManagerBusinessPhone {
            get {
                return m_ManagerBusinessPhone;
            }
            set {
                m_ManagerBusinessPhone = value;
                OnPropertyChanged("ManagerBusinessPhone");
            }
        }
        private string m_ManagerPosition;
        public string ManagerPosition {
            get {
                return m_ManagerPosition;
            }
            set {
                m_ManagerPosition = value;
                OnPropertyChanged("ManagerPosition");
            }
        }

        /// <summary>
        /// No validation or fixed set of values is applied to Type here.
        /// </summary>
        private string m_Type;
        public string Type {
            get {
                return m_Type;
            }
            set {
                m_Type = value;
                OnPropertyChanged("Type");
            }
        }
        private string m_DefaultQuoteStatus;
        /// <summary>
        /// The status whose first workflow a quote starts when it is made active; copied from the
        /// login's user data like the other properties.
        /// </summary>
        public string DefaultQuoteStatus {
            get {
                return m_DefaultQuoteStatus;
            }
            set {
                m_DefaultQuoteStatus = value;
                OnPropertyChanged("DefaultQuoteStatus");
            }
        }
        /// <summary>
        /// Unlike Admin and SuperAdmin, Developer is not XmlIgnore, so it is written to and read
        /// from XML as a nullable bool.
        /// </summary>
        private bool? m_Developer = null;
        public bool? Developer {
            get {
                return m_Developer;
            }
            set {
                m_Developer = value;
                OnPropertyChanged("Developer");
            }
        }

        /// <summary>
        /// Created by the getter on first read; reading UserProfilePic does not create it.
        /// </summary>
        private ProfileImageValueResolver m_UserProfileImage;
        [XmlIgnore()]
        [Newtonsoft.Json.JsonIgnore]
        public ProfileImageValueResolver UserProfileImage {
            get {
                // The first read creates a resolver of the User kind for the current idUser and
                // subscribes to it, so a later change to its Value or ValueAsync re-raises
                // UserProfileImage for bindings.
                if (m_UserProfileImage == null) {
                    if (m_UserProfileImage == null) m_UserProfileImage = new ProfileImageValueResolver(ProfileImageValueResolver.ProfileImageType.User, 0) {
                        ID = this.idUser
                    };
                    m_UserProfileImage.PropertyChanged += (o, v) => {
                        if (v.PropertyName == "Value" || v.PropertyName == "ValueAsync") {
                            if (this == null) return;
                            OnPropertyChanged("UserProfileImage");
                        }
                    };
                }
                return m_UserProfileImage;
            }
            // A resolver assigned here replaces the field as given, without the forwarding
            // subscription the getter attaches.
            set {
                SetValueIfChanged(ref m_UserProfileImage, value, nameof(UserProfileImage));
            }
        }

        [XmlIgnore()]
        public byte[] UserProfilePic {
            get {
                // Bytes are produced only once the resolver exists, has resolved and holds a
                // non-null image; otherwise the result is null, including before the image has
                // been requested.
                if (m_UserProfileImage?.Resolved == true && !m_UserProfileImage.ValueIsNull())
                    return HelperFunctions.BytesFromImage(m_UserProfileImage.Value);
                else
                    return null;
            }
        }

        #endregion

        #region IDataErrorInfo properties

        /// <summary>
        /// The object-level error is always null; errors are reported only per property through the
        /// indexer.
        /// </summary>
        public string Error {
            get {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the value is valid and the validation message otherwise.
        /// Validator.ValidateProperty throws a ValidationException on the first failing attribute,
        /// and the catch returns its Message. Any column name other than these three is never
        /// validated.
        /// </summary>
        public string this[string columnName] {
            get {
                try {
                    switch (columnName) {
                        case "FirstName":
                            ValidateProperty(this.GetType().GetProperty("FirstName"));
                            break;
                        case "Surname":
                            ValidateProperty(this.GetType().GetProperty("Surname"));
                            break;
                        case "Email":
                            ValidateProperty(this.GetType().GetProperty("Email"));
                            break;
                        default:
                            break;
                    }
                } catch (Exception ex) {
                    return ex.Message;
                }
                return null;
            }

        }

        /// <summary>
        /// Runs each validation attribute on the property against its current value, with this user
        /// as the context instance; a failure is signalled only by the exception.
        /// </summary>
        private void ValidateProperty(PropertyInfo property) {
            //define which property/value to validate
            var value = property.GetValue(this, null);
            //run the validator and throw exception if needed
            Validator.ValidateProperty(value,
                new ValidationContext(this, null, null)
                {
                    MemberName = property.Name
                });
        }

        #endregion

        #region Constructors
        /// <summary>
        /// The parameterless constructor that XmlSerializer needs; all fields keep their defaults.
        /// </summary>
        public qtUser() {
        }
        #endregion



    }
}
