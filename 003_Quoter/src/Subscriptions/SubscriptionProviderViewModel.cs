using System.Collections.ObjectModel;
using System.Windows;
using DataObjects;
using DataObjects.Web;
using Microsoft.Win32;
using Newtonsoft.Json;
using Quoter.Subscriptions.Behaviours;
using Telerik.Windows.Controls;

namespace Quoter.Subscriptions
{
    /// <summary>
    /// Viewmodel for an editor window that defines the subscription provider info for the local package.
    /// </summary>
    public class SubscriptionProviderViewModel : ViewModelBase
    {
        /// <summary>
        /// List of subscriptions to product catalogs.
        /// </summary>
        private ObservableCollection<SubscriptionCatalogViewModel> m_Subscriptions;

        /// <summary>
        /// Current selected subscription.
        /// </summary>
        private SubscriptionCatalogViewModel m_SelectedItem;

        /// <summary>
        /// Defines a command to add a new published catalog.
        /// </summary>
        private DelegateCommand m_AddSubscriptionCommand;

        /// <summary>
        /// Defines a command to remove a published catalog.
        /// </summary>
        private DelegateCommand m_RemoveSubscriptionCommand;
        
        
        /// <summary>
        /// Creates a new instance of the viewmodel.
        /// </summary>
        public SubscriptionProviderViewModel()
        {
            // The collection exists before loading starts, so bindings attach to this instance and
            // see items arrive.
            m_Subscriptions = new ObservableCollection<SubscriptionCatalogViewModel>();

            // Catalogs are fetched in the background. The bound ObservableCollection is filled
            // only on the dispatcher thread, because WPF requires changes to it to happen there.
            Task.Run(async () => { 
                IEnumerable<SubscriptionCatalog> catalogs = await Global.Session.GetSubscriptionCatalogs();

                await Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    foreach(SubscriptionCatalog c in catalogs)
                    {
                        SubscriptionCatalogViewModel item = new SubscriptionCatalogViewModel(c);
                        m_Subscriptions.Add(item);
                    }
                });
            });
        }


        /// <summary>
        /// List of available subscriptions for the local package.
        /// </summary>
        public ObservableCollection<SubscriptionCatalogViewModel> Subscriptions 
        { 
            get 
            { 
                return m_Subscriptions; 
            } 
            set 
            { 
                // Replacing the whole collection raises a notification so the grid rebinds.
                if (m_Subscriptions != value)
                {
                    m_Subscriptions = value;
                    OnPropertyChanged("Subscriptions");
                }
            }
        }


        /// <summary>
        /// Currently selected subscription.
        /// </summary>
        public SubscriptionCatalogViewModel SelectedItem
        {
            get { return m_SelectedItem; }
            set
            {
                if (m_SelectedItem != value)
                {
                    m_SelectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }


        /// <summary>
        /// Defines a command to allow the user to add a subscription to this product catalog.
        /// </summary>
        public DelegateCommand AddSubscriptionCommand
        {
            get
            {
                if (m_AddSubscriptionCommand == null)
                    m_AddSubscriptionCommand = new DelegateCommand(AddSubscriptionCommand_Execute);

                return m_AddSubscriptionCommand;
            }
        }


        /// <summary>
        /// Implementation of the command to add a subscription to the current package.
        /// </summary>
        private void AddSubscriptionCommand_Execute(object commandObject)
        {
            // The new, empty catalog is added and selected so the data form opens on it straight
            // away.
            SubscriptionCatalogViewModel item = new SubscriptionCatalogViewModel();

            m_Subscriptions.Add(item);
            SelectedItem = item;
        }


        /// <summary>
        /// Defines the command to remove a published product catalog.
        /// </summary>
        public DelegateCommand RemoveSubscriptionCommand
        {
            get
            {
                if (m_RemoveSubscriptionCommand == null)
                    m_RemoveSubscriptionCommand = new DelegateCommand(RemoveSubscriptionCommand_Execute);

                return m_RemoveSubscriptionCommand;
            }
        }


        /// <summary>
        /// Implementation of the command to remove a published product catalog.
        /// </summary>
        private void RemoveSubscriptionCommand_Execute(object commandObject)
        {
            // Any command parameter other than a SubscriptionCatalogViewModel is ignored.
            SubscriptionCatalogViewModel item = commandObject as SubscriptionCatalogViewModel;

            if (item != null)
            {
                // The user confirms first, because removing a published catalog stops subscribers
                // from downloading it.
                MessageBoxResult result = MessageBox.Show("Are you sure you want to remove the published catalog " + item.Name +
                    "? Subscribers will no longer be able to download these products.", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // The item leaves the list only after the server call completes; if that call
                    // throws, the item stays.
                    Task.Run(async () =>
                    {
                        await Global.Session.RemoveSubscriptionCatalog(item.Item.SubscriptionIdentifier);
                        await Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            m_Subscriptions.Remove(item);
                        });
                    });
                }
            }
        }
    }
}
