/*
 * Manages a server-side plugin that refreshes exchange rates on a daily timer, with a global
 * percentage buffer and optional per-currency buffers. LoadSettings pulls the currency list and
 * any registered plugin settings, and it builds one buffer row for each non-base currency.
 * SaveSettings validates those values, registers the plugin with its timer event, writes or
 * removes settings, and deletes removed settings on the server. ToggleActive loads and saves
 * before it activates, and TriggerSync saves before firing the timer on demand. Each operation
 * sets Busy while it runs, and SaveSettings and ToggleActive return at once if Busy is already
 * set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Prism.Commands;
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Exceptions;
using static SytaBex.ClientAPI.Utility.SettingsStorage;
using SytaBex.Models;
using SytaBex.Models.Plugins;
using Quoter.Extensions;

namespace Quoter.Plugins.AutoCurrencyUpdates
{
    public class AutoCurrencyUpdatesIntegrationItem : IntegrationItem
    {
        /// <summary>
        /// The same timer name is registered in AddSyncEvent and fired by TriggerSync, so a manual
        /// trigger runs the scheduled job.
        /// </summary>
        private const string RecurringSyncTimerName = "Sync";
        /// <summary>
        /// Standard five-field cron: minute 0 of hour 23, every day of every month and weekday.
        /// </summary>
        private const string DailySyncCron = "0 23 * * *";
        private const string IntegrationIdentifier = "0F71FCE8-D2D0-44B2-A633-A97FD7B8ABCD";
        /// <summary>
        /// Set only after a fully successful LoadSettings; NormaliseSettings refuses to proceed
        /// while it is false.
        /// </summary>
        private bool _SettingsLoaded;
        private string _BaseCurrencyCode;
        /// <summary>
        /// Raw server rows, kept for their idPluginSetting values so buffers cleared by the user
        /// can be deleted on the server.
        /// </summary>
        private List<Setting> _LoadedSettings = new List<Setting>();

        public AutoCurrencyUpdatesIntegrationItem() : this(null) { }

        public ObservableCollection<CurrencyBufferViewModel> CurrencyBuffers { get; } = new ObservableCollection<CurrencyBufferViewModel>();

        public AutoCurrencyUpdatesIntegrationItem(IClient clientAPI) : base(
            "Auto Currency Updates",
            "Automatically update exchange rates every day at 11pm UTC, with global and currency-specific buffers.",
            "",
            IntegrationIdentifier,
            clientAPI
        )
        {
            ImageUri = Quoter.Extensions.MyExtensions.ResourceUriFromPath("Plugins/AutoCurrencyUpdates/currency-updates.png");
            // The command can run only while the plugin is active and idle; the ObservesProperty
            // calls make Prism re-evaluate that when IsActive or Busy change.
            TriggerSyncCommand = new DelegateCommand(async () => await TriggerSync(), () => IsActive && !Busy)
                .ObservesProperty(() => IsActive)
                .ObservesProperty(() => Busy);
        }

        public string GlobalPercent
        {
            // An unset global buffer reads as "0", which passes normalisation.
            get => GetSettingValue<string>("Global_Percent", "0");
            set
            {
                SetSettingValue("Global_Percent", value);
                RaisePropertyChanged(nameof(GlobalPercent));
            }
        }

        public bool UpdateCustomFields
        {
            get => GetSettingValue<bool>("Update_CustomFields", false);
            set
            {
                SetSettingValue("Update_CustomFields", value);
                RaisePropertyChanged(nameof(UpdateCustomFields));
            }
        }

        public bool InverseCustomFields
        {
            // This defaults to true when no setting is stored, unlike UpdateCustomFields.
            get => GetSettingValue<bool>("Inverse_CustomFields", true);
            set
            {
                SetSettingValue("Inverse_CustomFields", value);
                RaisePropertyChanged(nameof(InverseCustomFields));
            }
        }

        public string BaseCurrencyCode
        {
            get => _BaseCurrencyCode;
            private set => SetValue(ref _BaseCurrencyCode, value);
        }

        public DelegateCommand TriggerSyncCommand { get; }

        protected override Task PrepareSettingsWindow()
        {
            return LoadSettings(true);
        }

        /// <summary>
        /// Runs the whole load inside one try, so any failing step leaves _SettingsLoaded false and
        /// reports the message in ErrorMessage.
        /// </summary>
        public override async Task LoadSettings(bool refreshCache = false)
        {
            Busy = true;
            ErrorMessage = null;

            try
            {
                var currencies = (await ClientAPI.Currencies.Get()).ToList();
                var registeredPlugin = await ClientAPI.Plugins.Get(Identifier);
                // The storage error is cleared first, so the check after base.LoadSettings sees
                // only errors from this load.
                _SettingsStorage.ErrorMessage = null;

                if (registeredPlugin != null)
                {
                    await base.LoadSettings(refreshCache);
                    // Storage reports problems through ErrorMessage rather than throwing, so the
                    // error is turned into an exception here to reach the catch.
                    if (!string.IsNullOrWhiteSpace(_SettingsStorage.ErrorMessage))
                        throw new InvalidOperationException(_SettingsStorage.ErrorMessage);

                    _LoadedSettings = (await _SettingsStorage.FetchSettings(false)).ToList();
                }
                else
                {
                    // With no registered plugin, the settings from an earlier load are cleared, so
                    // every getter falls back to its default.
                    _SettingsStorage.ClearSettings();
                    _LoadedSettings.Clear();
                }

                // SingleOrDefault yields null when no currency is base and throws when more than
                // one is, which ends up in ErrorMessage.
                BaseCurrencyCode = currencies.SingleOrDefault(c => c.IsBase)?.Code;
                // For example, base USD with EUR and GBP gives rows EUR then GBP; each reads its
                // "<code>_Percent" setting, and the value is null when none is stored.
                var buffers = currencies.Where(c => !c.IsBase)
                    .OrderBy(c => c.Code)
                    .Select(c => new CurrencyBufferViewModel(c.Code, GetSettingValue<string>(c.Code + "_Percent", null)))
                    .ToList();
                // With no WPF Application the collection is updated directly; otherwise the change
                // is marshalled to the UI thread.
                if (Application.Current == null)
                {
                    CurrencyBuffers.Clear();
                    foreach (var buffer in buffers)
                        CurrencyBuffers.Add(buffer);
                }
                else
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        CurrencyBuffers.Clear();
                        foreach (var buffer in buffers)
                            CurrencyBuffers.Add(buffer);
                    });
                }

                // These properties read from storage instead of fields, so they are raised again
                // now that storage was reloaded.
                RaisePropertyChanged(nameof(GlobalPercent));
                RaisePropertyChanged(nameof(UpdateCustomFields));
                RaisePropertyChanged(nameof(InverseCustomFields));
                _SettingsLoaded = true;
            }
            catch (Exception ex)
            {
                _SettingsLoaded = false;
                ErrorMessage = "Unable to load currency update settings: " + ex.Message;
            }
            finally
            {
                Busy = false;
            }
        }

        public override Task<bool> ValidateSettings()
        {
            // Validation never returns false: invalid input throws a ValidationException from
            // NormaliseSettings.
            NormaliseSettings(out _);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns each buffer's setting name mapped to its normalised percent, or to null when the
        /// buffer was left blank. For example, a global value of "2.50" comes back through
        /// globalPercent as "2.5".
        /// </summary>
        private Dictionary<string, string> NormaliseSettings(out string globalPercent)
        {
            if (!_SettingsLoaded)
                throw new System.ComponentModel.DataAnnotations.ValidationException("Load currency update settings before saving or activating this integration.");
            if (string.IsNullOrWhiteSpace(BaseCurrencyCode))
                throw new System.ComponentModel.DataAnnotations.ValidationException("Configure a base currency in SytaBex before enabling automatic updates.");

            globalPercent = CurrencyBufferViewModel.NormalisePercent(GlobalPercent, "Global buffer");
            return CurrencyBuffers.ToDictionary(
                b => b.SettingName,
                b => string.IsNullOrWhiteSpace(b.Percent) ? null : CurrencyBufferViewModel.NormalisePercent(b.Percent, b.CurrencyCode + " buffer")
            );
        }

        public override async Task<bool> SaveSettings()
        {
            if (Busy)
                return false;

            Busy = true;
            ErrorMessage = null;

            try
            {
                // Validation runs before registration, so invalid input stops the save before any
                // server call and reaches the general catch as a message.
                var buffers = NormaliseSettings(out var globalPercent);
                if (!await RegisterPlugin())
                    return false;

                Message = "Saving settings...";
                GlobalPercent = globalPercent;
                // The global value is stored under both "Global_Percent", through the property
                // setter, and "PercentBuffer".
                SetSettingValue("PercentBuffer", globalPercent);
                SetSettingValue("Update_CustomFields", UpdateCustomFields);
                SetSettingValue("Inverse_CustomFields", InverseCustomFields);

                var removedSettingIds = new List<int>();
                foreach (var buffer in buffers)
                {
                    if (buffer.Value == null)
                    {
                        // Ids of 0 are skipped, so only rows that the server already holds are
                        // queued for deletion.
                        removedSettingIds.AddRange(_LoadedSettings.Where(s => s.Name == buffer.Key).Select(s => s.idPluginSetting).Where(id => id != 0));
                        _SettingsStorage.RemoveSetting(buffer.Key);
                    }
                    else
                    {
                        SetSettingValue(buffer.Key, buffer.Value);
                    }
                }

                _SettingsStorage.ErrorMessage = null;
                // The server delete happens only after the local save succeeds, and the error
                // check turns a storage failure into the catch below.
                await _SettingsStorage.SaveSettings();
                if (!string.IsNullOrWhiteSpace(_SettingsStorage.ErrorMessage))
                    throw new InvalidOperationException(_SettingsStorage.ErrorMessage);

                if (removedSettingIds.Count > 0)
                    await ClientAPI.Plugins.DeleteSettings(Identifier, removedSettingIds);

                await ClientAPI.Plugins.SetLogLevel(Identifier, LogLevel);
                // Refetching gives the next save current ids, including those of rows just
                // created.
                _LoadedSettings = (await _SettingsStorage.FetchSettings(false)).ToList();
                Message = null;
                return true;
            }
            catch (APICommunicationException ex)
            {
                ErrorMessage = "Unable to save currency update settings: " + await ex.GetResponseErrorMessageAsync();
                return false;
            }
            catch (Exception ex)
            {
                ErrorMessage = "Unable to save currency update settings: " + ex.Message;
                return false;
            }
            finally
            {
                Busy = false;
            }
        }

        public override async Task<bool> RegisterPlugin()
        {
            this.ActualPlugin.Identifier = IntegrationIdentifier;
            AddSyncEvent();
            this.ActualPlugin.DeliveryMethod = Plugin.PluginDeliveryMethod.InternalPlugin;

            // The reference is kept because base.RegisterPlugin may replace ActualPlugin; if it
            // becomes null, the prepared registration is restored so later calls still have an
            // object.
            var registration = this.ActualPlugin;
            var registered = await base.RegisterPlugin();
            if (this.ActualPlugin == null)
            {
                this.ActualPlugin = registration;
                ErrorMessage = "Unable to register currency update plugin: the server returned no plugin.";
                return false;
            }

            return registered;
        }

        public override async Task ToggleActive()
        {
            if (Busy)
                return;

            // Before activation, settings are reloaded and saved, so the server gets the current
            // buffers and timer; failure leaves ErrorMessage from that step and aborts.
            if (!IsActive)
            {
                await LoadSettings(true);
                if (!_SettingsLoaded)
                    return;

                if (!await SaveSettings())
                    return;
            }

            Busy = true;
            ErrorMessage = null;

            try
            {
                Message = IsActive ? "Deactivating..." : "Activating...";
                if (IsActive)
                    await ClientAPI.Plugins.DeactivatePlugin(Identifier);
                else
                    await ClientAPI.Plugins.ActivatePlugin(Identifier);

                // IsActive flips only after the server call succeeds, so an exception leaves the
                // old state.
                IsActive = !IsActive;
                Message = IsActive ? "Activated successfully" : "Deactivated successfully";
            }
            catch (APICommunicationException ex)
            {
                ErrorMessage = "Unable to change plugin active status: " + await ex.GetResponseErrorMessageAsync();
            }
            catch (Exception ex)
            {
                ErrorMessage = "Unable to change plugin active status: " + ex.Message;
            }
            finally
            {
                Busy = false;
            }
        }

        private void AddSyncEvent()
        {
            // Clearing before adding means repeated registrations send exactly one timer event.
            if (ActualPlugin.Events == null)
                ActualPlugin.Events = new List<PluginEvent>();
            ActualPlugin.Events.Clear();
            ActualPlugin.AddEvents(new PluginEvent
            {
                TimerName = RecurringSyncTimerName,
                Cron = DailySyncCron,
                EventType = PluginEventType.TimerEvent
            });
        }

        public async Task TriggerSync()
        {
            // SaveSettings resets Busy in its finally, so Busy is set again below for the trigger
            // call.
            if (!IsActive || !await SaveSettings())
                return;

            Busy = true;
            try
            {
                await ClientAPI.Plugins.TriggerTimerEvent(Identifier, RecurringSyncTimerName);
                Message = "Currency update queued. View the plugin logs for progress.";
            }
            catch (Exception ex)
            {
                // API failures land here too, so this shows the exception text rather than the
                // server's response message.
                ErrorMessage = "Unable to trigger currency update: " + ex.Message;
            }
            finally
            {
                Busy = false;
            }
        }
    }
}
