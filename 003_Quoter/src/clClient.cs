/*
 * Defines the client record used for quoting. It is a change-notifying view model that holds
 * company details and a primary and alternate contact. Most text setters strip invalid XML
 * characters before storing, and IDataErrorInfo validation is delegated to the Mandatory
 * attributes. Contact data is kept in two forms, the Contacts collection and the flat fields, and
 * PrepareContactsForSave decides which one feeds the other before a save. The logo is held as a
 * BitmapImage, exposed as bytes through LogoData, and can be reloaded from the "clients" table of
 * the SQLite cache. Custom name/value properties and the SyncedClient wrapper for the "clients"
 * record type complete the model.
 */
using SytaBex.ClientAPI;
using SytaBex.Models;
using Newtonsoft.Json;
using Quoter.Integration.ServerSync;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Quoter;

/// <summary>
/// Client entity bound to the UI and serialized as the XML type "Client"; it also implements
/// ITransferIDRecord so a locally created record can be matched to the ID the server assigns.
/// </summary>
[XmlType("Client")]
[Mandatory("Client")]
public class qtClient : ViewModel, IDataErrorInfo, ITransferIDRecord
{
    /// <summary>
    /// A fresh GUID per instance identifies the record during transfer; it is excluded from JSON,
    /// so a deserialized client gets a new one.
    /// </summary>
    [JsonIgnore]
    public string TransferId { get; set; } = Guid.NewGuid().ToString();
    private long m_ClientID;
    private string m_ClientName;
    private string m_ContactName;
    /// <summary>
    /// New clients start with "Mr" as salutation until SyncFlatContactFieldsFromContacts or a user
    /// edit replaces it.
    /// </summary>
    private string m_Salutation = "Mr";
    private string m_AccountNumber;
    private string m_PhysicalAddress;
    private string m_PostalAddress;
    private string m_Phone;
    private string m_Fax;
    private string m_Email;
    private string m_Position;
    private string m_Department;
    private string m_TaxNumber;
    private BitmapImage m_Logo;
    private string m_Country;
    private string m_Region;
    private string m_Area;
    private string m_Sector;
    private bool m_IsProspectiveClient;
    private bool m_ClientOnHold = false;
    private string m_WarningMessage;
    private bool m_HasWarning = false;
    private string m_CompanyRegNumber;
    private string m_RegisteredName;
    private string m_Website;
    private string m_DeliveryAddress;
    private string m_MobileNumber;
    private string m_AltContactName;
    private string m_AltContactEmail;
    private string m_AltContactPhone;
    private string m_AltContactMobileNumber;
    private string m_AltContactPosition;
    private string m_AltContactSalutation;
    /// <summary>
    /// Starts as an empty collection, so EnsureContactsFromFlatFields can fill it; setting Contacts
    /// to null makes both contact sync methods return without doing anything.
    /// </summary>
    private qtClientContacts m_Contacts = new qtClientContacts();
    private int m_SelectedContactID = 0;
    private int m_SelectedAltContactID = 0;
    private qtClientCustomProperties m_CustomProperties;
    private bool m_ContactViewExpanded = true;

    public qtClient()
    {
        m_CustomProperties = new qtClientCustomProperties();
    }

    /// <summary>
    /// Looks up this record's TransferId in the map of saved IDs and adopts the mapped value as
    /// ClientID; when the key is absent, ClientID keeps its current value.
    /// </summary>
    public void ApplySavedTransferIds(Dictionary<string, int> savedTransferIds)
    {
        if (savedTransferIds.TryGetValue(TransferId, out int idClient))
            ClientID = idClient;
    }

    public long ClientID
    {
        get { return m_ClientID; }
        set { SetValueIfChanged(ref m_ClientID, value, nameof(ClientID)); }
    }

    [Mandatory(isMandatory: true)]
    public string ClientName
    {
        get { return m_ClientName; }
        // Like most text setters here, the value passes through RemoveInvalidXmlChars before
        // SetValueIfChanged, so the stored text can differ from what was assigned.
        set { SetValueIfChanged(ref m_ClientName, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(ClientName)); }
    }

    [Mandatory]
    public string ContactName
    {
        get { return m_ContactName; }
        set { SetValueIfChanged(ref m_ContactName, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(ContactName)); }
    }

    public string Salutation
    {
        get { return m_Salutation; }
        set { SetValueIfChanged(ref m_Salutation, value, nameof(Salutation)); }
    }

    [Mandatory]
    public string AccountNumber
    {
        get { return m_AccountNumber; }
        set { SetValueIfChanged(ref m_AccountNumber, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(AccountNumber)); }
    }

    [Mandatory]
    public string PhysicalAddress
    {
        get { return m_PhysicalAddress; }
        set { SetValueIfChanged(ref m_PhysicalAddress, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(PhysicalAddress)); }
    }

    [Mandatory]
    public string PostalAddress
    {
        get { return m_PostalAddress; }
        set { SetValueIfChanged(ref m_PostalAddress, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(PostalAddress)); }
    }

    [Mandatory]
    public string Phone
    {
        get { return m_Phone; }
        set { SetValueIfChanged(ref m_Phone, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Phone)); }
    }

    [Mandatory]
    public string Fax
    {
        get { return m_Fax; }
        set { SetValueIfChanged(ref m_Fax, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Fax)); }
    }

    /// <summary>
    /// Unlike most fields, ClientName and Email pass isMandatory: true, and Email is additionally
    /// checked by EmailValidator.
    /// </summary>
    [Mandatory(isMandatory: true, Validator = typeof(EmailValidator))]
    public string Email
    {
        get { return m_Email; }
        set
        {
            // Email is trimmed before invalid XML characters are removed, and null stays null;
            // this setter writes the field directly and raises the notification on every
            // assignment, even when the value is unchanged.
            m_Email = value != null ? Extensions.MyExtensions.RemoveInvalidXmlChars(value.Trim()) : null;
            RaisePropertyChanged(nameof(Email));
        }
    }


    [Mandatory]
    public string Position
    {
        get { return m_Position; }
        set { SetValueIfChanged(ref m_Position, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Position)); }
    }

    [Mandatory]
    public string Department
    {
        get { return m_Department; }
        set { SetValueIfChanged(ref m_Department, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Department)); }
    }

    [Mandatory]
    public string TaxNumber
    {
        get { return m_TaxNumber; }
        set { SetValueIfChanged(ref m_TaxNumber, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(TaxNumber)); }
    }

    /// <summary>
    /// The image itself is not written to XML; LogoData carries its bytes instead.
    /// </summary>
    [XmlIgnore]
    public BitmapImage Logo
    {
        get { return m_Logo; }
        set
        {
            SetValueIfChanged(ref m_Logo, value, nameof(Logo));
            // HasLogo is derived from m_Logo, so its notification must follow every Logo change
            // for bindings on it to refresh.
            RaisePropertyChanged(nameof(HasLogo));
        }
    }

    [Mandatory]
    public string Country
    {
        get { return m_Country; }
        set { SetValueIfChanged(ref m_Country, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Country)); }
    }

    [Mandatory]
    public string Region
    {
        get { return m_Region; }
        set { SetValueIfChanged(ref m_Region, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Region)); }
    }

    [Mandatory]
    public string Area
    {
        get { return m_Area; }
        set { SetValueIfChanged(ref m_Area, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Area)); }
    }

    [Mandatory]
    public string Sector
    {
        get { return m_Sector; }
        set { SetValueIfChanged(ref m_Sector, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Sector)); }
    }

    public bool IsProspectiveClient
    {
        get { return m_IsProspectiveClient; }
        set { SetValueIfChanged(ref m_IsProspectiveClient, value, nameof(IsProspectiveClient)); }
    }

    /// <summary>
    /// ClientOnHold, WarningMessage and HasWarning are XmlIgnore, so they do not survive an XML
    /// round trip and must be set again after loading.
    /// </summary>
    [XmlIgnore]
    public bool ClientOnHold
    {
        get { return m_ClientOnHold; }
        set { SetValueIfChanged(ref m_ClientOnHold, value, nameof(ClientOnHold)); }
    }

    [XmlIgnore]
    public string WarningMessage
    {
        get { return m_WarningMessage; }
        set { SetValueIfChanged(ref m_WarningMessage, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(WarningMessage)); }
    }

    [XmlIgnore]
    public bool HasWarning
    {
        get { return m_HasWarning; }
        set { SetValueIfChanged(ref m_HasWarning, value, nameof(HasWarning)); }
    }

    [Mandatory]
    public string CompanyRegNumber
    {
        get { return m_CompanyRegNumber; }
        set { SetValueIfChanged(ref m_CompanyRegNumber, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(CompanyRegNumber)); }
    }

    [Mandatory]
    public string RegisteredName
    {
        get { return m_RegisteredName; }
        set { SetValueIfChanged(ref m_RegisteredName, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(RegisteredName)); }
    }

    [Mandatory]
    public string Website
    {
        get { return m_Website; }
        set { SetValueIfChanged(ref m_Website, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(Website)); }
    }

    public string DeliveryAddress
    {
        get { return m_DeliveryAddress; }
        set { SetValueIfChanged(ref m_DeliveryAddress, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(DeliveryAddress)); }
    }

    [Mandatory]
    public string MobileNumber
    {
        get { return m_MobileNumber; }
        set { SetValueIfChanged(ref m_MobileNumber, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(MobileNumber)); }
    }

    public string AltContactName
    {
        get { return m_AltContactName; }
        set { SetValueIfChanged(ref m_AltContactName, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(AltContactName)); }
    }

    public string AltContactEmail
    {
        get { return m_AltContactEmail; }
        set { SetValueIfChanged(ref m_AltContactEmail, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(AltContactEmail)); }
    }

    public string AltContactPhone
    {
        get { return m_AltContactPhone; }
        set { SetValueIfChanged(ref m_AltContactPhone, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(AltContactPhone)); }
    }

    public string AltContactMobileNumber
    {
        get { return m_AltContactMobileNumber; }
        set { SetValueIfChanged(ref m_AltContactMobileNumber, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(AltContactMobileNumber)); }
    }

    public string AltContactPosition
    {
        get { return m_AltContactPosition; }
        set { SetValueIfChanged(ref m_AltContactPosition, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(AltContactPosition)); }
    }

    public string AltContactSalutation
    {
        get { return m_AltContactSalutation; }
        set { SetValueIfChanged(ref m_AltContactSalutation, Extensions.MyExtensions.RemoveInvalidXmlChars(value), nameof(AltContactSalutation)); }
    }

    /// <summary>
    /// Full list of contacts for this client.
    /// The flat contact fields above (ContactName, Email, etc.) are kept in sync
    /// from the primary contact.
    /// </summary>
    public qtClientContacts Contacts
    {
        get => m_Contacts;
        set => SetValue(ref m_Contacts, value, nameof(Contacts));
    }

    public int SelectedContactID
    {
        get { return m_SelectedContactID; }
        set { SetValueIfChanged(ref m_SelectedContactID, value, nameof(SelectedContactID)); }
    }

    public int SelectedAltContactID
    {
        get { return m_SelectedAltContactID; }
        set { SetValueIfChanged(ref m_SelectedAltContactID, value, nameof(SelectedAltContactID)); }
    }

    /// <summary>
    /// Resolves SelectedContactID against Contacts on each read; an ID of zero or less, or one not
    /// in the list, yields null.
    /// </summary>
    [XmlIgnore]
    public qtClientContact SelectedContact
    {
        get => SelectedContactID > 0
            ? Contacts.FirstOrDefault(c => c.idClientContact == SelectedContactID)
            : null;
    }

    [XmlIgnore]
    public qtClientContact SelectedAltContact
    {
        get => SelectedAltContactID > 0
            ? Contacts.FirstOrDefault(c => c.idClientContact == SelectedAltContactID)
            : null;
    }

    public qtClientCustomProperties CustomProperties
    {
        get => m_CustomProperties;
        set => SetValueIfChanged(ref m_CustomProperties, value, nameof(CustomProperties));
    }

    /// <summary>
    /// Yields each Salutations enum name in declaration order, then one empty string as the final
    /// item.
    /// </summary>
    [XmlIgnore]
    public IEnumerable<string> SalutationItems
    {

        get
        {
            foreach (var p in Enum.GetValues(typeof(Salutations)).Cast<Salutations>())
            {
                yield return p.ToString();
            }
            yield return "";
        }
    }

    [XmlIgnore]
    public bool ContactViewExpanded
    {
        get => m_ContactViewExpanded;
        set => SetValue(ref m_ContactViewExpanded, value, nameof(ContactViewExpanded));
    }

    /// <summary>
    /// Byte form of the logo, converted through HelperFunctions on each read and write, so the
    /// image can be stored in XML.
    /// </summary>
    public byte[] LogoData
    {
        get
        {
            return HelperFunctions.BytesFromImage(m_Logo);
        }
        set
        {
            // The setter assigns the field rather than Logo, so no Logo or HasLogo change
            // notification is raised here.
            m_Logo = null;
            m_Logo = HelperFunctions.ImageFromBytes(value, 0);
        }
    }

    /// <summary>
    /// True exactly when a logo image is loaded.
    /// </summary>
    public bool HasLogo
    {
        get
        {
            if (m_Logo != null)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Passing null as the property name tells WPF bindings that every property on the object may
    /// have changed.
    /// </summary>
    internal void RaiseAllPropertyChanged()
    {
        RaisePropertyChanged(null);
    }

    [Obsolete("No need to store in local cache anymore, stored on server")]
    internal void StoreClientLogoInCache()
    {
        var imagecache = new Database.dbLocalClientLogoCache();
        imagecache.StoreImage(ClientID, Logo);
        imagecache = null;
    }

    /// <summary>
    /// Queries the cache only when no logo is loaded, so an existing image is never replaced.
    /// </summary>
    internal void LoadClientLogoFromCacheIfNull()
    {
        if (Logo == null)
        {
            LoadClientLogoFromCache();
        }
    }

    /// <summary>
    /// Reads the cached "clients" row for this ClientID and sets Logo from its "Logo" bytes; a
    /// missing row, a non-byte value or any exception leaves Logo unchanged.
    /// </summary>
    internal void LoadClientLogoFromCache()
    {
        try
        {
            // The filter is built from ClientID, so ClientID must hold the client's stored ID
            // before this runs.
            var row = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("clients", $"idClient = {this.ClientID}", true);
            if (row == null) return;
            var logoBytes = row["Logo"] as byte[];
            if (logoBytes != null) Logo = HelperFunctions.ImageFromBytes(logoBytes, 0);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Copies primary and alternate contact fields from the contact list
    /// into the flat properties the rest of the app reads.
    /// </summary>
    internal void SyncFlatContactFieldsFromContacts()
    {
        // With no contacts the flat fields are left untouched rather than cleared.
        if (Contacts == null || Contacts.Count == 0) return;

        // The first contact flagged IsPrimary and the first flagged IsAlternate are used; when
        // none is flagged, the matching flat fields and selected ID are reset to null or 0.
        var primary = Contacts.FirstOrDefault(c => c.IsPrimary);
        var alt = Contacts.FirstOrDefault(c => c.IsAlternate);

        SelectedContactID = primary?.idClientContact ?? 0;
        SelectedAltContactID = alt?.idClientContact ?? 0;
        // Joins first and last name and trims, so a contact with first name "first" and no last
        // name gives "first", not "first ".
        ContactName = primary == null ? null : $"{primary.ContactFirstName} {primary.ContactLastName}".Trim();
        Salutation = primary?.Salutation;
        Email = primary?.Email;
        Phone = primary?.Phone;
        MobileNumber = primary?.MobileNumber;
        // Fax is always cleared, because contacts have no fax field to copy from.
        Fax = null; // Contacts no longer carry fax
        Position = primary?.ContactPosition;
        Department = primary?.Department;

        AltContactName = alt == null ? null : $"{alt.ContactFirstName} {alt.ContactLastName}".Trim();
        AltContactSalutation = alt?.Salutation;
        AltContactEmail = alt?.Email;
        AltContactPhone = alt?.Phone;
        AltContactMobileNumber = alt?.MobileNumber;
        AltContactPosition = alt?.ContactPosition;
    }

    /// <summary>
    /// Runs before a save: a non-empty collection overwrites the flat fields, otherwise the flat
    /// fields are turned into contacts; a null collection takes the second branch, which then
    /// returns at once.
    /// </summary>
    internal void PrepareContactsForSave()
    {
        if (Contacts?.Count > 0)
            SyncFlatContactFieldsFromContacts();
        else
            EnsureContactsFromFlatFields();
    }

    /// <summary>
    /// Synthesises primary/alternate contacts from the flat fields so the
    /// Contacts collection is ready to send.
    /// </summary>
    internal void EnsureContactsFromFlatFields()
    {
        // Acts only on an existing, empty collection, so contacts that are already present are
        // never duplicated.
        if (Contacts == null || Contacts.Count > 0) return;

        var toAdd = new List<qtClientContact>();

        // A primary contact is created when either the name or the email is non-blank; Fax and
        // DeliveryAddress are not carried over.
        if (!string.IsNullOrWhiteSpace(ContactName) || !string.IsNullOrWhiteSpace(Email))
        {
            var (primaryFirst, primaryLast) = SplitContactName(ContactName);
            toAdd.Add(new qtClientContact
            {
                ContactFirstName = primaryFirst,
                ContactLastName = primaryLast,
                Salutation = Salutation,
                Email = Email,
                Phone = Phone,
                MobileNumber = MobileNumber,
                ContactPosition = Position,
                Department = Department,
                IsPrimary = true,
                IsActive = true
            });
        }

        // An alternate is built the same way from the AltContact fields; it has no department,
        // because there is no alternate department field.
        if (!string.IsNullOrWhiteSpace(AltContactName) || !string.IsNullOrWhiteSpace(AltContactEmail))
        {
            var (altFirst, altLast) = SplitContactName(AltContactName);
            toAdd.Add(new qtClientContact
            {
                ContactFirstName = altFirst,
                ContactLastName = altLast,
                Salutation = AltContactSalutation,
                Email = AltContactEmail,
                Phone = AltContactPhone,
                MobileNumber = AltContactMobileNumber,
                ContactPosition = AltContactPosition,
                IsAlternate = true,
                IsActive = true
            });
        }

        if (toAdd.Count == 0) return;

        // Contacts are gathered first and then added together on the UI thread, because WPF views
        // bound to an ObservableCollection expect changes on the dispatcher thread.
        var dispatcher = Application.Current?.Dispatcher;
        // Without a WPF Application there is no dispatcher, so the items are added directly on the
        // current thread.
        if (dispatcher == null || dispatcher.CheckAccess())
        {
            foreach (var c in toAdd) Contacts.Add(c);
        }
        else
        {
            dispatcher.Invoke(() => { foreach (var c in toAdd) Contacts.Add(c); });
        }
    }

    /// <summary>
    /// Splits a full name at the first space into first and last parts; blank input gives (null,
    /// null).
    /// </summary>
    private static (string First, string Last) SplitContactName(string fullName)
    {
        if (string.IsNullOrWhiteSpace(fullName)) return (null, null);
        // Splitting into at most two parts keeps the remainder together, so "first middle last"
        // becomes ("first", "middle last") and a single word becomes (word, null).
        var parts = fullName.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length switch
        {
            0 => (null, null),
            1 => (parts[0], null),
            _ => (parts[0], parts[1])
        };
    }

    #region IDataErrorInfo

    /// <summary>
    /// No object-level error is reported; all validation runs per property through the indexer.
    /// </summary>
    public string Error
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// WPF calls this for each bound property; it returns the message from
    /// MandatoryAttribute.PerformValidation for that column, or null when there is none.
    /// </summary>
    public string this[string columnName]
    {
        get
        {
            string error = null;
            // The count of errors returned is not used; only the message text is passed back.
            int errcount = MandatoryAttribute.PerformValidation(typeof(qtClient), this, out error, columnName);
            return error;
        }
    }

    #endregion



}

/// <summary>
/// One name/value pair in a client's custom property list, serialized as "ClientCustomProperty".
/// </summary>
[XmlType("ClientCustomProperty")]
public class qtClientCustomProperty : INotifyPropertyChanged
{
    private string m_Name;
    private string m_Value;

    public qtClientCustomProperty()
    {
    }

    public string Name
    {
        get { return m_Name; }
        set 
        { 
            // Each assignment raises a notification, even when the value is unchanged.
            m_Name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    public string Value
    {
        get { return m_Value; }
        set 
        { 
            m_Value = value;
            OnPropertyChanged(nameof(Value));
        }
    }

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is copied to a local first, so an unsubscribe from another thread between the
    /// null check and the call cannot cause a null invocation.
    /// </summary>
    protected void OnPropertyChanged(string name)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(name));
        }
    }

    #endregion
}

/// <summary>
/// Observable list of custom properties, so bound views update when items are added or removed.
/// </summary>
public class qtClientCustomProperties : System.Collections.ObjectModel.ObservableCollection<qtClientCustomProperty>
{
    public qtClientCustomProperties()
    {
    }
}

/// <summary>
/// This class is to store the information for the clients
/// </summary>
public class SyncedClient : NotifyingSyncedRecord<qtClient>
{
    /// <summary>
    /// "clients" is the same table name that LoadClientLogoFromCache queries in the SQLite cache.
    /// </summary>
    public SyncedClient() : base("clients")
    {

    }

    /// <summary>
    /// Builds a synced record from a server-side Client by reflecting over its public properties,
    /// skipping any property whose value is null.
    /// </summary>
    public SyncedClient(SytaBex.Models.Client client) : this()
    {
        foreach (var prop in typeof(SytaBex.Models.Client).GetProperties())
        {
            object sytaBexObj = prop.GetValue(client);
            if (sytaBexObj != null)
            {
                System.Reflection.PropertyInfo quoterProp = typeof(qtClient).GetProperty(prop.Name);
                if (quoterProp != null)
                    quoterProp.SetValue(this, sytaBexObj);
            }
        }
    }
}
