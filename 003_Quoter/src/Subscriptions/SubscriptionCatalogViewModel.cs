/*
 * Edits one subscription catalog for a bound UI, following IEditableObject. BeginEdit snapshots
 * the catalog, URL segment and price list, and CancelEdit restores them. EndEdit asks the server
 * whether the URL is free and, if it is, saves the catalog and stores its new id. Most properties
 * read and write straight through to the wrapped catalog and raise change notifications. The URL
 * segment and price list are kept in fields and reach the catalog only at save or on assignment.
 * The loading constructor first runs the parameterless one, which builds the base URL.
 */
using SytaBex.Models;
using CommonExtensions;
using DataObjects.Web;
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Quoter.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quoter.Subscriptions;

public class SubscriptionCatalogViewModel : ViewModelBase, IEditableObject
{
    // Backup values
    private DataObjects.Web.SubscriptionCatalog _backup;
    /// <summary>
    /// The segment and price list live outside the catalog object, so BeginEdit saves them
    /// separately from the catalog snapshot.
    /// </summary>
    private string _backupURLSegment;
    private qtPriceList _backupPriceList;

    // Primary data object
    private DataObjects.Web.SubscriptionCatalog _item;

    [Display(AutoGenerateField = false)]
    public DataObjects.Web.SubscriptionCatalog Item => _item;

    // Backing store properties
    private bool m_URLInUse;
    private string m_URLSegment;
    private string m_BaseURL;
    private qtPriceList m_PriceList;
    private DelegateCommand m_RecreateSecurityKeyCommand;
    private DelegateCommand m_ValidateURLSegmentCommand;
    private DelegateCommand m_CopyURLToClipboardCommand;

    // Validation errors, notifications
    private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();

    public SubscriptionCatalogViewModel ()
    {
        // A new catalog gets a random security key and identifier, and the current local time as
        // its creation date.
        _item = new DataObjects.Web.SubscriptionCatalog();
        _item.SecurityKey = Guid.NewGuid().ToString();
        _item.SubscriptionIdentifier = Guid.NewGuid().ToString();
        _item.DateCreated = DateTime.Now;

        m_BaseURL = HelperFunctions.GetServerURL().ToLower();

        string endpoint = QuoteSession.GetOverrideEndpoint(Global.User?.Email);
        if (!string.IsNullOrWhiteSpace(endpoint))
        {
            m_BaseURL = endpoint;
        }

        m_BaseURL += "/quoterweb";
        m_BaseURL += "/subscriptions/";
    }

    /// <summary>
    /// The parameterless constructor runs first for its base URL, then the loaded catalog replaces
    /// the freshly generated one, so the generated keys and date are discarded.
    /// </summary>
    public SubscriptionCatalogViewModel(DataObjects.Web.SubscriptionCatalog item) : this ()
    {
        _item = item;
        m_URLSegment = _item.Url.ToLower().Replace(m_BaseURL.ToLower(), "");

        // SingleOrDefault gives null when no price list has this id and throws if more than one
        // does.
        m_PriceList = Global.Package.PriceLists.SingleOrDefault(p => p.idPriceList == item.fidPriceList);
    }

    /// <summary>
    /// Copies the view model's properties into a fresh catalog object as a snapshot. CancelEdit
    /// reads that snapshot back, so this call must have run first.
    /// </summary>
    public void BeginEdit()
    {
        _backup = new DataObjects.Web.SubscriptionCatalog();
        this.CopyProperties(_backup);
        _backupURLSegment = m_URLSegment;
        _backupPriceList = m_PriceList;
    }

    /// <summary>
    /// Commits only when the full URL is free: it rebuilds Url from the base and segment, adds the
    /// catalog on the server, stores the returned id and raises Item. A taken URL or any exception
    /// is reported in an alert instead.
    /// </summary>
    public async void EndEdit()
    {
        try
        {
            // Check to see if it's in use
            var inUse = await ValidateURL(m_URLSegment);
            if (!inUse)
            {
                _item.Url = m_BaseURL + m_URLSegment;
                int id = await Global.Session.AddSubscriptionCatalog(_item);
                _item.idSubscriptionCatalog = id;
                OnPropertyChanged("Item");
            }
            else
            {
                RadWindow.Alert("This URL has already been used, please enter a different one");
            }
        }
        catch (Exception ce)
        {
            RadWindow.Alert("An error occurred validating and saving this subscription catalog: " + ce.Message);
        }
    }

    public void CancelEdit()
    {
        // Restores the catalog-backed properties from the snapshot, then the segment and price
        // list through their setters so change notifications fire. A null saved price list leaves
        // the current one in place, because that setter ignores null.
        _backup.CopyProperties(this);
        URLSegment = _backupURLSegment;
        PriceList = _backupPriceList;
    }

    /// <summary>
    /// Resets URLInUse, then asks the server whether base URL plus segment is already used, passing
    /// this catalog's identifier. The answer is stored in URLInUse and also returned.
    /// </summary>
    internal async Task<bool> ValidateURL(string urlSegment)
    {
        URLInUse = false;

        string baseUrl = BaseURL;
        string fullUrl = baseUrl + urlSegment;

        URLInUse = await Global.Session.SubscriptionURLUsed(fullUrl, _item.SubscriptionIdentifier).ConfigureAwait(false);
        return URLInUse;
    }

    #region Properties

    [Required]
    public string Name
    {
        get
        {
            return _item.Name;
        }
        set
        {
            if (_item.Name != value)
            {
                _item.Name = value;
                OnPropertyChanged("Name");
            }
        }
    }

    public bool URLInUse
    {
        get
        {
            return m_URLInUse;
        }
        set
        {
            if (m_URLInUse != value)
            {
                m_URLInUse = value;
                OnPropertyChanged("URLInUse");
            }
        }
    }


    [Editable(false)]
    [Display(Name = "Subscription URL")]
    [Description("This is the subscription link you will provide to your subscribers")]
    public string Url
    {
        get
        {
            return _item.Url;
        }
        set
        {
            if (_item.Url != value)
            {
                _item.Url = value;
                OnPropertyChanged("Url");
            }
        }
    }
    public string URLSegment
    {
        get
        {
            return m_URLSegment;
        }
        set
        {
            if (m_URLSegment != value)
            {
                m_URLSegment = value;
                OnPropertyChanged("URLSegment");
            }
        }
    }
    public string BaseURL
    {
        get
        {
            return m_BaseURL;
        }
        set
        {
            if (m_BaseURL != value)
            {
                m_BaseURL = value;
                OnPropertyChanged("BaseURL");
            }
        }
    }
    [Editable(false)]
    [Display(Name = "Security Key")]
    [Description("Provide this key to your subscribers so that they can access your product catalog. Changing this key will prevent subscribers from getting updates until they get the new key.")]
    public string SecurityKey
    {
        get
        {
            return _item.SecurityKey;
        }
        set
        {
            if (_item.SecurityKey != value)
            {
                _item.SecurityKey = value;
                OnPropertyChanged("SecurityKey");
            }
        }
    }

    [DisplayName("Price Adjustment (%)")]
    [Description("When publishing this catalog, the price will be adjusted by this percent")]
    public double PriceAdjustment
    {
        get
        {
            return _item.PriceModificationPercent;
        }
        set
        {
            if (_item.PriceModificationPercent != value)
            {
                _item.PriceModificationPercent = value;
                OnPropertyChanged("PriceAdjustment");
            }
        }
    }

    public qtPriceList PriceList
    {
        get
        {
            return m_PriceList;
        }
        set
        {
            // Null is ignored, so a chosen price list can't be cleared through this setter. Each
            // accepted change also writes the list's id to the catalog's fidPriceList.
            if (m_PriceList != value && value != null)
            {
                m_PriceList = value;
                _item.fidPriceList = value.idPriceList;
                OnPropertyChanged("PriceList");
            }
        }
    }

    public List<qtPriceList> AvailablePriceLists
    {
        get
        {
            return Global.Package.PriceLists.ToList();
        }
    }

    #endregion Properties

    #region Commands

    /// <summary>
    /// Created on first read and cached, so every binding gets the same command.
    /// </summary>
    public DelegateCommand RecreateSecurityKeyCommand
    {
        get
        {
            if (m_RecreateSecurityKeyCommand == null)
                m_RecreateSecurityKeyCommand = new DelegateCommand(RecreateSecurityKeyCommand_Execute);

            return m_RecreateSecurityKeyCommand;
        }
    }

    /// <summary>
    /// Replaces the key only after the user confirms, and only on the in-memory catalog. Item is
    /// raised as well so views bound to the catalog refresh.
    /// </summary>
    private void RecreateSecurityKeyCommand_Execute(object commandObject)
    {
        if (MessageBox.Show("Are you sure you want to recreate the security key for " + Name + "?\nSubscribers will need to be sent the new key in order to subscribe to this catalog.", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        {
            SecurityKey = Guid.NewGuid().ToString();
            OnPropertyChanged("Item");
        }
    }

    public DelegateCommand ValidateURLSegmentCommand
    {
        get
        {
            if (m_ValidateURLSegmentCommand == null)
                m_ValidateURLSegmentCommand = new DelegateCommand(ValidateURLSegmentCommand_Execute);

            return m_ValidateURLSegmentCommand;
        }
    }

    private void ValidateURLSegmentCommand_Execute(object commandObject)
    {
        ValidateURL(m_URLSegment);
    }

    public DelegateCommand CopyURLToClipboardCommand
    {
        get
        {
            if (m_CopyURLToClipboardCommand == null)
                m_CopyURLToClipboardCommand = new DelegateCommand(CopyURLToClipboardCommand_Execute);

            return m_CopyURLToClipboardCommand;
        }
    }

    /// <summary>
    /// Copies the base URL plus the current segment, so the text reflects an edited segment even
    /// before EndEdit has updated Url.
    /// </summary>
    private void CopyURLToClipboardCommand_Execute(object commandObject)
    {
        Clipboard.SetText(m_BaseURL + m_URLSegment);
    }

    #endregion Commands
}
