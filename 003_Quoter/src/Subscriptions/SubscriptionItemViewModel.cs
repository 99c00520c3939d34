using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Quoter.Subscriptions.Behaviours;
using DataObjects.Web;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using CommonExtensions;

namespace Quoter.Subscriptions
{
    /// <summary>
    /// Viewmodel for existing subscription items.
    /// </summary>
    public class SubscriptionItemViewModel : ViewModelBase, IEditableObject
    {
        /// <summary>
        /// The current edited subscription item.
        /// </summary>
        private Subscription _item;

        /// <summary>
        /// Backup of the subscription item to restore in case of cancel.
        /// </summary>
        private Subscription _backup;

        /// <summary>
        /// Command to check for updates of this subscription.
        /// </summary>
        private DelegateCommand m_CheckForUpdatesCommand;

        /// <summary>
        /// Command to force an update of this subscription.
        /// </summary>
        private DelegateCommand m_ForceUpdateCommand;

        /// <summary>
        /// Current price list.
        /// </summary>
        private qtPriceList m_PriceList;

        /// <summary>
        /// Current status message.
        /// </summary>
        private string m_Status;


        /// <summary>
        /// Gets the underlying item model.
        /// </summary>
        [Display(AutoGenerateField = false), Editable(false)]
        public Subscription Item => _item;

        /// <summary>
        /// Creates a new instance of the viewmodel.
        /// </summary>
        public SubscriptionItemViewModel()
        {
            // A new subscription starts with a zero price adjustment, so the data form shows 0
            // rather than an empty field.
            _item = new Subscription();
            _item.PriceModificationPercent = 0.0;
        }

        /// <summary>
        /// Creates a new instance of the viewmodel based on the provided subscription.
        /// </summary>
        public SubscriptionItemViewModel(Subscription subsItem)
        {
            _item = subsItem;
            // SingleOrDefault leaves the price list null when no list has this id, and throws if
            // several share it. A null price list stops EndEdit until the user picks one.
            m_PriceList = Global.Package.PriceLists.SingleOrDefault(p => p.idPriceList == subsItem.fidPriceList);
        }

        /// <summary>
        /// Defines the command to check for updates.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DelegateCommand CheckForUpdatesCommand
        {
            get
            {
                // The command is created once and reused, so every binding sees the same instance.
                if (m_CheckForUpdatesCommand == null)
                    m_CheckForUpdatesCommand = new DelegateCommand(CheckForUpdatesCommand_Execute);

                return m_CheckForUpdatesCommand;
            }
        }

        /// <summary>
        /// Implementation of the command to check for updates.
        /// </summary>
        private void CheckForUpdatesCommand_Execute(object commandObject)
        {
            // The refresh is triggered off the UI thread. Alerts are marshalled back through the
            // dispatcher because RadWindow must be shown on the UI thread.
            Task.Run(async () => {
                try
                { 
                    // Passing false asks only for a check; ForceUpdateCommand passes true. The
                    // alert confirms scheduling only, and the download itself is reported later
                    // through the news feed.
                    await Global.Session.TriggerSubscriptionRefresh(_item.Identifier, false);
                    Application.Current.Dispatcher.BeginInvoke(() => {
                        RadWindow.Alert(new DialogParameters { Content = $"Update of '{_item.Name}' has been scheduled." + Environment.NewLine + "You will see a news feed item if an update is downloaded.", CancelButtonContent = null });
                    });
                }
                catch(Exception ex)
                {
                    // Nothing awaits the Task.Run task, so failures from the trigger call are
                    // shown here or they would not be seen at all.
                    await Application.Current.Dispatcher.BeginInvoke(() => {
                        RadWindow.Alert($"Failed starting task to check for subscription update to {_item.Name}: {ex.Message}");
                    });
                }
            });
        }

        /// <summary>
        /// Defines the command to force an update.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DelegateCommand ForceUpdateCommand
        {
            get
            {
                if (m_ForceUpdateCommand == null)
                    m_ForceUpdateCommand = new DelegateCommand(ForceUpdateCommand_Execute);

                return m_ForceUpdateCommand;
            }
        }

        /// <summary>
        /// Implementation of the command to force an update.
        /// </summary>
        private void ForceUpdateCommand_Execute(object commandObject)
        {
            Task.Run(async () => {
                try
                {
                    // Same flow as the update check, but with the force flag set to true.
                    await Global.Session.TriggerSubscriptionRefresh(_item.Identifier, true);
                    Application.Current.Dispatcher.BeginInvoke(() => {
                        RadWindow.Alert(new DialogParameters { Content = $"Forced update of '{_item.Name}' has been scheduled." + Environment.NewLine + "You will see a news feed item when the update has been applied.", CancelButtonContent = null });
                    });
                }
                catch (Exception ex)
                {
                    await Application.Current.Dispatcher.BeginInvoke(() => {
                        RadWindow.Alert($"Failed starting task to force subscription update to {_item.Name}: {ex.Message}");
                    });
                }
            });
        }

        /// <summary>
        /// Local name of the product catalog subscription.
        /// </summary>
        [Required, MaxLength(128)]
        public string Name
        { 
            get
            {
                return _item.Name;
            }
            set 
            { 
                // PropertyChanged is raised only on a real change; the other editable properties
                // follow the same rule.
                if (_item.Name != value)
                {
                    _item.Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Url to the subscription provider.
        /// </summary>
        [Required]
        [Description("The web address of the product catalog you want to subscribe to")]
        [DisplayName("Catalog Address")]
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

        /// <summary>
        /// Price adjustment percent for this subscription.
        /// </summary>
        [Description("When retrieving this catalog, the price will be adjusted by this percent")]
        [DisplayName("Price Adjustment (%)")]
        public double? PriceAdjustment
        {
            get
            {
                return _item.PriceModificationPercent;
            }
            set
            {
                // Null is accepted and stored as is; the comparison is between nullable doubles.
                if (_item.PriceModificationPercent != value)
                {
                    _item.PriceModificationPercent = value;
                    OnPropertyChanged("PriceAdjustment");
                }
            }
        }

        /// <summary>
        /// Security key provided by the catalog provider.
        /// </summary>
        [Description("Get this security key from the source of this product catalog")]
        [DisplayName("Security Key")]
        [Required, MaxLength(38)]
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

        /// <summary>
        /// Current assigned price list.
        /// </summary>
        public qtPriceList PriceList
        { 
            get
            {
                return m_PriceList;
            }
            set
            {
                // A null assignment is ignored, so a chosen price list cannot be cleared. The
                // model's fidPriceList is kept in step with m_PriceList.
                if (m_PriceList != value && value != null)
                {
                    m_PriceList = value;

                    _item.fidPriceList = value.idPriceList;
                    OnPropertyChanged("PriceList");
                }
            }
        }


        /// <summary>
        /// List of available price lists to choose from.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public List<qtPriceList> AvailablePriceLists => Global.Package.PriceLists.ToList();

        /// <summary>
        /// Actions performed to this subscription.
        /// </summary>
        [Editable(false)]
        public string Status
        { 
            get { return m_Status; } 
            set 
            { 
                if (m_Status != value)
                {
                    m_Status = value;
                    OnPropertyChanged("Status");
                }
            }
        }
        

        /// <summary>
        /// Instruct the viewmodel to beginning editing this item.
        /// </summary>
        public void BeginEdit()
        {
            // Snapshot for CancelEdit, which copies it back onto this viewmodel.
            _backup = new Subscription();
            this.CopyProperties(_backup);
        }

        /// <summary>
        /// Apply the changes
        /// </summary>
        public void EndEdit()
        {
            // EndEdit returns at once. Validation, download and saving run in the background, and
            // the outcome appears through Status and alerts.
            Task.Run(async () =>
            {
                // New items have no price list, so this is where one is enforced before anything
                // is sent.
                if (PriceList == null)
                {
                    Status = "Please select a price list";
                    return;
                }

                try
                {
                    Status = "Getting subscription details from " + Url;

                    // We'll get the catalog identifier from the provider...
                    using (WebClient client = new WebClient())
                    {
                        // The security key is appended as the only query string, so Url must not
                        // carry a query of its own.
                        string json = await client.DownloadStringTaskAsync(Url + "?securityKey=" + SecurityKey);

                        SubscriptionCatalog catalog = JsonConvert.DeserializeObject<SubscriptionCatalog>(json);
                        // Identifier and CompanyUniqueID must be filled in before
                        // SubscribeToCatalog, which receives the whole Item.
                        _item.Identifier = catalog.SubscriptionIdentifier;
                        _item.CompanyUniqueID = catalog.CompanyUniqueID;
                    }

                    Status = "Adding subscription";
                    // The id returned by the session is stored on the model, and Item is then
                    // re-announced so bindings pick up the new id.
                    _item.idSubscription = await Global.Session.SubscribeToCatalog(Item);

                    OnPropertyChanged("Item");
                    Status = "Done";
                }
                catch (WebException ex)
                {
                    // WebException covers download failures, including HTTP error responses. JSON
                    // and subscribe errors fall to the general handler below.
                    Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Status = "Coudln't get details of the product catalog from " + Url + ": " + ex.Message;
                        RadWindow.Alert("Coudln't get details of the product catalog from " + Url + ": " + ex.Message);
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Status = "Unable to add/update subscription to catalog: " + ex.Message;
                        RadWindow.Alert("Unable to add/update subscription to catalog: " + ex.Message);
                    });
                }
            });
        }

        /// <summary>
        /// Abort the editing session.
        /// </summary>
        public void CancelEdit()
        {
            // CancelEdit requires a prior BeginEdit; without it _backup is null.
            Status = String.Empty;
            _backup.CopyProperties(this);
        }
    }
}
