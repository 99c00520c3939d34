/*
 * Lists the user's catalog subscriptions for binding. Outside the designer, the constructor
 * fetches them on a background task and adds each one to the observable collection on the UI
 * thread; in the designer, two fixed samples are shown instead. Add puts a blank subscription in
 * the list and selects it without contacting the server. Remove asks for confirmation, removes the
 * subscription on the server and only then drops it from the list.
 */
using System.Collections.Generic;
using SytaBex.Models;
using System.Windows;
using System;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using Quoter.Extensions;
using System.Windows.Threading;
using DataObjects.Web;

namespace Quoter.Subscriptions;

public class SubscriptionConsumerViewModel : ViewModelBase
{
    public SubscriptionConsumerViewModel ()
    {
        // The collection is created before any load, so bindings and the background task have a
        // collection to fill.
        m_Subscriptions = new ObservableCollection<SubscriptionItemViewModel>();

        // In the designer, sample items are shown and no server call is made.
        if (this.InDesignMode())
        {
            LoadDesignSampleData();
        }
        else
        {
            // Load the subscriptions
            Task.Run(async () =>
            {               
                try
                {
                    // The await keeps the dispatch below from running until the list has arrived;
                    // a failure jumps to the catch.
                    var subs = await Global.Session.GetSubscriptions();

                    // The collection is bound to the UI, so items are added through the dispatcher
                    // rather than from the worker thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach (DataObjects.Web.Subscription sub in subs)
                        {
                            var s = new SubscriptionItemViewModel(sub);
                            m_Subscriptions.Add(s);
                        }
                    }));
                }
                catch (Exception ce)
                {
                    // Nothing awaits this task, so a failed load is shown here rather than as an
                    // empty list.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert("Unable to load subscriptions: " + ce.Message)));
                }
            });
        }
    }

    /// <summary>
    /// Builds two samples and selects the first. The second carries an error count and message, so
    /// the error display can be seen in the designer.
    /// </summary>
    private void LoadDesignSampleData()
    {
        var sub1 = new SubscriptionItemViewModel()
        {
            Name = "Test 1",
            SecurityKey = Guid.NewGuid().ToString(),
            PriceAdjustment = 10,
            Url = "http://sample.com/productlists/gold"
        };
        sub1.Item.LastFetchedVersion = 14;
        m_Subscriptions.Add(sub1);

        var sub2 = new SubscriptionItemViewModel()
        {
            Name = "Test 2",
            SecurityKey = Guid.NewGuid().ToString(),
            PriceAdjustment = -5,
            Url = "http://sample.com/productlists/silver"
        };
        sub2.Item.LastFetchedVersion = 2;
        sub2.Item.ErrorCount = 33;
        sub2.Item.LastFetchError = "Unable to connect to remote server: security key is invalid";
        m_Subscriptions.Add(sub2);

        SelectedItem = sub1;
    }

    #region Properties

    private ObservableCollection<SubscriptionItemViewModel> m_Subscriptions;
    public ObservableCollection<SubscriptionItemViewModel> Subscriptions
    {
        get
        {
            return m_Subscriptions;
        }
        set
        {
            if (m_Subscriptions != value)
            {
                m_Subscriptions = value;
                OnPropertyChanged("Subscriptions");
            }
        }
    }

    private SubscriptionItemViewModel m_SelectedItem;
    public SubscriptionItemViewModel SelectedItem
    {
        get
        {
            return m_SelectedItem;
        }
        set
        {
            if (m_SelectedItem != value)
            {
                m_SelectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }
    }

    #endregion Properties

    #region Commands

    private DelegateCommand m_AddSubscriptionCommand;
    public DelegateCommand AddSubscriptionCommand
    {
        get
        {
            // Created once on first read and reused after that.
            if (m_AddSubscriptionCommand == null)
                m_AddSubscriptionCommand = new DelegateCommand(AddSubscriptionCommand_Execute);

            return m_AddSubscriptionCommand;
        }
    }

    private void AddSubscriptionCommand_Execute(object commandObject)
    {
        var newItem = new SubscriptionItemViewModel();
        m_Subscriptions.Add(newItem);
        // The new item is only added to the local list here; no server call is made.
        SelectedItem = newItem;
    }

    private DelegateCommand m_RemoveSubscriptionCommand;
    public DelegateCommand RemoveSubscriptionCommand
    {
        get
        {
            if (m_RemoveSubscriptionCommand == null)
                m_RemoveSubscriptionCommand = new DelegateCommand(RemoveSubscriptionCommand_Execute);

            return m_RemoveSubscriptionCommand;
        }
    }

    private void RemoveSubscriptionCommand_Execute(object commandObject)
    {
        // A null parameter, or one of any other type, makes the command do nothing.
        var item = commandObject as SubscriptionItemViewModel;
        if (item != null)
        {
            if (MessageBox.Show("Are you sure you want to remove the subscription to " + item.Name + "? This will unlink all products from that subscription and make them editable.", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The server call runs off the UI thread. The item leaves the list only after the
                // call succeeds, so after a failure it stays shown.
                Task.Run(async () =>
                {
                    try
                    {
                        await Global.Session.RemoveSubscriptionToCatalog(item.Item.Identifier);
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => m_Subscriptions.Remove(item)));
                    }
                    catch (Exception ce)
                    {
                        // The alert is a window, so it is raised on the UI thread.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert("Unable to remove subscription to catalog: " + ce.Message)));
                    }
                });
            }
        }

    }

    #endregion Commands

}
