/*
 * Backs the integrations screen with a code-behind UserControl and a view model that holds the
 * list of integration items. The list is built on the first read of Items from a fixed set of
 * known integrations, and that read also starts a background refresh. The refresh asks the API for
 * active and inactive plugins and sets each known item's active flag. It then appends a generic
 * item for each server plugin that has no known item, and finally loads settings for the active
 * items. The refresh command reruns the same steps against the existing list.
 */
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models.Plugins;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Telerik.Windows.Data;

namespace Quoter.Plugins
{
    /// <summary>
    /// Interaction logic for IntegrationsFrame.xaml
    /// </summary>
    public partial class IntegrationsFrame : UserControl
    {
        public IntegrationsFrame()
        {
            InitializeComponent();
        }
    }

    public class IntegrationsFrameViewModel : ViewModel
    {
        /// <summary>
        /// Stays null until Items is first read. After that the same collection instance is kept
        /// and only grown, never reassigned.
        /// </summary>
        private ObservableCollection<IntegrationItem> _Items;
        private DelegateCommand _RefreshCommand;
        private DelegateCommand _AddNewGenericPluginCommand;

        public ObservableCollection<IntegrationItem> Items => GetOrCreateItems();

        private ObservableCollection<IntegrationItem> GetOrCreateItems()
        {
            if (_Items != null) return _Items;

            _Items = new ObservableCollection<IntegrationItem>
            {
                new Quoter.Plugins.BPO.BPOIntegrationItem(),
                new Quoter.Plugins.GoogleDrive.GoogleDriveItem(),
                new Quoter.Plugins.DocuSign.DocuSignItem(),
                new Quoter.Plugins.SigniFlow.SigniFlowIntegrationItem(),
                new Quoter.Plugins.DynamicsCE.DynamicsCEIntegrationItem(),
                new Quoter.Plugins.DynamicsBC.DynamicsBCIntegrationItem(),
                new Quoter.Plugins.AutoCurrencyUpdates.AutoCurrencyUpdatesIntegrationItem()
            };

            // Started without awaiting, so Items returns the known items at once, and the active
            // flags and generic items arrive later. RefreshActiveStatuses catches its own
            // exceptions and reports them as session notifications.
            Task.Run(RefreshActiveStatuses);

            return _Items;
        }

        private async Task RefreshActiveStatuses()
        {
            try
            {
                var activePlugins = await Global.APIClient.Plugins.GetActivePlugins();
                var inactivePlugins = await Global.APIClient.Plugins.GetInactivePlugins();

                // go over the existing plugins and update the active status of each by looking in the 
                // active or inactive collection
                foreach (var existingItem in Items)
                {
                    // Identifiers are matched ignoring case, so "abc" from the server matches
                    // "ABC" locally. The inactive list is not consulted here: an item missing from
                    // the active list is set inactive, and an item found there takes the server's
                    // Active flag.
                    var activePlugin = activePlugins.FirstOrDefault(p => string.Equals(p.Identifier, existingItem.Identifier, StringComparison.OrdinalIgnoreCase));
                    if (activePlugin != null)
                    {
                        existingItem.IsActive = activePlugin.Active;
                    }
                    else
                    {
                        existingItem.IsActive = false;
                    }
                }

                // see if we have any active/inactive plugins that we dont have config code for!
                // these go into a list of generic plugins (to which we can dynamically add)
                foreach (var plugin in activePlugins.Concat(inactivePlugins).Where(p => !Items.Any(i => string.Equals(i.Identifier, p.Identifier, StringComparison.OrdinalIgnoreCase))))
                {
                    // Each unmatched plugin is fetched again by identifier before it is wrapped.
                    // The Where filter is evaluated lazily, per element, after the previous Add
                    // has finished. So an identifier that appears in both lists is added only
                    // once, and a later refresh skips plugins already in the list.
                    var withEvents = await Global.APIClient.Plugins.Get(plugin.Identifier);
                    // The Add is marshalled to the UI thread through the application dispatcher
                    // because this method runs from Task.Run.
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => Items.Add(new Quoter.Plugins.Generic.GenericIntegrationItem(withEvents)));
                }

                // now that we (should) know which plugins are active, we can load each of their settings from the server (if its active)
                // we save time by loading them all all once!
                var fetchSettingsTaks = _Items
                    .Where(i => i.IsActive)
                    .Select(p => p.LoadSettings(true));

                // The settings loads run concurrently. If any load fails, WhenAll rethrows that
                // failure into the catch blocks below.
                await Task.WhenAll(fetchSettingsTaks);

            }
            catch (UnauthorizedException eg)
            {
                // The two API exception types are caught ahead of the general Exception so that
                // their messages can include the server's response text.
                Global.Session.AddNotification(new NotificationMessage("Integration Error", $"You are not authorised to manage integrations: {await eg.GetResponseErrorMessageAsync()}"));
            }
            catch (APICommunicationException eg)
            {
                Global.Session.AddNotification(new NotificationMessage("Integration Error", $"Could not determine which integrations are active: {await eg.GetResponseErrorMessageAsync()}"));
            }
            catch (Exception eg)
            {
                Global.Session.AddNotification(new NotificationMessage("Integration Error", $"Could not determine which integrations are active: {eg.Message}"));
            }
        }

        // refresh command
        public DelegateCommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new DelegateCommand(async () => await Refresh()));

        /// <summary>
        /// Reuses the same steps on the existing list without clearing it, so generic items added
        /// earlier stay in place.
        /// </summary>
        public async Task Refresh()
        {
            await RefreshActiveStatuses();
        }

        // add new command
        public DelegateCommand AddNewGenericPluginCommand => _AddNewGenericPluginCommand ?? (_AddNewGenericPluginCommand = new DelegateCommand(AddNewGenericPlugin));

        /// <summary>
        /// Adds a blank generic item built with the parameterless constructor, unlike
        /// refresh-discovered items, which wrap fetched plugin data.
        /// </summary>
        private void AddNewGenericPlugin()
        {
            Items.Add(new Quoter.Plugins.Generic.GenericIntegrationItem());
        }
    }
}
