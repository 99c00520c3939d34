/*
 * Describes the Dynamics BC pricing sync integration, with its connection settings, a
 * PricingBook_Sync_After event and a recurring timer event, both added to ActualPlugin in the
 * constructor. When the item becomes active, ToggleActive registers that timer with the API under
 * the same name and cron. TriggerResyncCommand asks the API to fire the timer at once. API
 * failures in both paths become short-lived notifications instead of exceptions.
 */
using SytaBex.Models.Plugins;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using Quoter.Extensions;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;

namespace Quoter.Plugins.DynamicsBC
{
    public class DynamicsBCIntegrationItem : IntegrationItem
    {
        public DynamicsBCIntegrationItem() : base("Dynamics BC", "Automatically synchronise pricing from Dynamics Business Central into SytaBex (matched by part number)", "", new Guid("6000e51c-c97f-410e-b1a6-41f1c9ea9bc6"))
        {
            ImageUri = MyExtensions.ResourceUriFromPath("Plugins/DynamicsBC/dynamics-bc-logo.png");
            ActualPlugin.AddEvents(SytaBex.Models.Plugins.PluginEventType.PricingBook_Sync_After);

            // The cron 0 6-18 * * * fires at minute 0 of each hour from 6 through 18, which is 13
            // runs a day; RegisterEvents repeats the same name and cron, so the two must be
            // changed together to stay alike.
            ActualPlugin.AddEvents(new PluginEvent()
            {
                TimerName = RecurringResyncTimerName,
                Cron = "0 6-18 * * *", // Daily, hourly between 6 am and 6 pm
                EventType = SytaBex.Models.Plugins.PluginEventType.TimerEvent,
            });

            // A caller cannot await or catch exceptions from this async lambda, so
            // TriggerResyncTimer catches everything itself and none escape the command.
            TriggerResyncCommand = new DelegateCommand(async () => await TriggerResyncTimer());
        }

        [Required]
        public string ApiEndpoint
        {
            get => GetSettingValue<string>(nameof(ApiEndpoint), null);
            set => SetSettingValue(nameof(ApiEndpoint), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        [Required]
        public string Company
        {
            get => GetSettingValue<string>(nameof(Company), null);
            set => SetSettingValue(nameof(Company), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        [Required]
        public string UserName
        {
            get => GetSettingValue<string>(nameof(UserName), null);
            set => SetSettingValue(nameof(UserName), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        [Required]
        public string Password
        {
            get => GetSettingValue<string>(nameof(Password), null);
            set => SetSettingValue(nameof(Password), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.CurrentUser);
        }

        [Required]
        public bool UpdatePricesFromBC
        {
            get => GetSettingValue<bool>(nameof(UpdatePricesFromBC), false);
            set => SetSettingValue(nameof(UpdatePricesFromBC), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        public ICommand TriggerResyncCommand { get; private set; }

        /// <summary>
        /// Shared by the constructor's timer event, TriggerResyncTimer and RegisterEvents; the API
        /// calls identify the timer by this name together with Identifier.
        /// </summary>
        private const string RecurringResyncTimerName = "Sync";

        /// <summary>
        /// Both catch blocks show the same notification; the communication exception comes first
        /// because C# rejects a specific catch placed after a general Exception catch.
        /// </summary>
        private async Task TriggerResyncTimer()
        {
            try
            { 
                await Global.APIClient.Plugins.TriggerTimerEvent(Identifier, RecurringResyncTimerName);
            }
            catch (SytaBex.ClientAPI.Exceptions.APICommunicationException exCommunication)
            {
                Global.Session.AddNotification(new NotificationMessage("Unable to Trigger Resync", exCommunication.Message)).RemoveAfter(5);
            }
            catch (Exception ex)
            {
                Global.Session.AddNotification(new NotificationMessage("Unable to Trigger Resync", ex.Message)).RemoveAfter(5);
            }
        }

        /// <summary>
        /// Adds nothing to the base registration and only passes its result through.
        /// </summary>
        public override async Task<bool> RegisterPlugin()
        {
            return await base.RegisterPlugin();
        }

        /// <summary>
        /// Registration runs only after the base toggle has updated IsActive, so turning the item
        /// off makes no call here.
        /// </summary>
        public override async Task ToggleActive()
        {
            await base.ToggleActive();
            if (IsActive)
                await RegisterEvents();
        }

        /// <summary>
        /// Any failure is reported as a notification and swallowed, so ToggleActive completes even
        /// when the timer could not be registered.
        /// </summary>
        private async Task RegisterEvents()
        {

            try
            {
                await Global.APIClient.Plugins.RegisterTimerEvent(Identifier,
                    new SytaBex.Models.RecurringTimerEvent()
                    {
                        Name = RecurringResyncTimerName,
                        Cron = "0 6-18 * * *", // Daily, hourly between 6 am and 6 pm
                    });
            }
            catch (SytaBex.ClientAPI.Exceptions.APICommunicationException exCommunication)
            {
                Global.Session.AddNotification(new NotificationMessage("Unable to Register Events", exCommunication.Message)).RemoveAfter(5);
            }
            catch (Exception ex)
            {
                Global.Session.AddNotification(new NotificationMessage("Unable to Register Events", ex.Message)).RemoveAfter(5);
            }
        }
    }
}
