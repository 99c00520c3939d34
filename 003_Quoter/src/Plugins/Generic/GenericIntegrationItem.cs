/*
 * Holds the editable state of a manually configured integration plugin, which is kept in
 * ActualPlugin. Non-timer event types appear as a checklist that the constructors build. Timer
 * events are edited in their own list, which shares the plugin's event objects. SaveSettings
 * merges the checked events and the timers back into ActualPlugin.Events before the base save
 * runs. Settings are fetched on a pool thread and then filled in on the UI thread, and settings
 * removed in the editor are deleted on the server only at save. Sample JSON payloads are built by
 * using reflection to fill the model type that IntegrationMessage.PayloadTypes maps to an event
 * type.
 */
using static SytaBex.ClientAPI.Utility.SettingsStorage;
using SytaBex.Models;
using SytaBex.Models.Integration;
using SytaBex.Models.Plugins;
using Newtonsoft.Json;
using Prism.Commands;
using Quoter.Controls;
using Quoter.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace Quoter.Plugins.Generic
{
    public class GenericIntegrationItem : IntegrationItem
    {
        /// <summary>
        /// Pairs an event type with a checkbox state. SaveSettings writes back only the entries
        /// whose Selected is true.
        /// </summary>
        public class PluginEventSelection
        {
            public PluginEvent Event { get; set; }
            public bool Selected { get; set; }
        }
        private DelegateCommand? _addTimerEventCommand;
        private DelegateCommand<PluginEvent>? _removeTimerEventCommand;
        private DelegateCommand<PluginEvent>? _triggerTimerEventCommand;
        private DelegateCommand<Setting>? _removeSettingCommand;
        private ObservableCollection<PluginEventSelection> _events = new ObservableCollection<PluginEventSelection>();
        private ObservableCollection<PluginEvent> _timerEvents = new ObservableCollection<PluginEvent>();
        private ObservableCollection<Setting>? _pluginSettings;
        /// <summary>
        /// Stays null until the first removal of a setting with a positive idPluginSetting.
        /// SaveSettings empties it once the server delete completes.
        /// </summary>
        private List<Setting>? _deletedSettings;
        private DelegateCommand<PluginEventSelection>? _showModelExampleCommand;

        /// <summary>
        /// The parameterless constructor keeps the empty plugin the base creates, so only the
        /// non-timer event list is built and every entry starts unselected.
        /// </summary>
        public GenericIntegrationItem()
            : base("Generic Integration", "Custom integration which can be manually configured", "", Guid.Empty)
        {
            ImageUri = MyExtensions.ResourceUriFromPath("Plugins/Generic/generic-integration-icon.png");
            BuildEventList();
        }

        /// <summary>
        /// Guid.Parse throws a FormatException unless plugin.Identifier is a valid GUID string. The
        /// plugin's events are split into the checklist and the timer list.
        /// </summary>
        public GenericIntegrationItem(PluginWithEvents plugin)
            : base(plugin.Name , "Custom integration", plugin.Description, Guid.Parse(plugin.Identifier))
        {
            ImageUri = MyExtensions.ResourceUriFromPath("Plugins/Generic/generic-integration-icon.png");
            ActualPlugin = plugin;
            IsActive = plugin.Active;
            BuildEventList();
            BuildTimerEventList();
        }

        /// <summary>
        /// Includes TimerEvent. BuildEventList filters it out, because timers are edited through
        /// TimerEvents instead.
        /// </summary>
        public IEnumerable<PluginEventType> EventTypes
        {
            get
            {
                return Enum.GetValues(typeof(PluginEventType)).Cast<PluginEventType>();
            }
        }

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public DelegateCommand AddTimerEventCommand =>
            _addTimerEventCommand ?? (_addTimerEventCommand = new DelegateCommand(AddTimerEvent));

        /// <summary>
        /// The new timer lives only in TimerEvents until SaveSettings copies the list into
        /// ActualPlugin.Events.
        /// </summary>
        private void AddTimerEvent()
        {
            var timerEvent = new PluginEvent()
            {
                EventType = PluginEventType.TimerEvent,
                TimerName = "New Timer",
                Cron = "0 0 * * *" // Default to daily at midnight
            };
            TimerEvents.Add(timerEvent);
        }

        public DelegateCommand<PluginEvent> RemoveTimerEventCommand =>
            _removeTimerEventCommand ?? (_removeTimerEventCommand = new DelegateCommand<PluginEvent>(RemoveTimerEvent));

        /// <summary>
        /// Removal reaches the plugin only when SaveSettings rebuilds ActualPlugin.Events from this
        /// list.
        /// </summary>
        private void RemoveTimerEvent(PluginEvent timerEvent)
        {
            TimerEvents.Remove(timerEvent);
        }

        public DelegateCommand<PluginEvent> TriggerTimerEventCommand =>
            _triggerTimerEventCommand ?? (_triggerTimerEventCommand = new DelegateCommand<PluginEvent>(TriggerTimerEvent));

        /// <summary>
        /// The name check runs before any server call. The call itself runs on a pool thread, so
        /// each message box is sent back through the dispatcher.
        /// </summary>
        private void TriggerTimerEvent(PluginEvent timerEvent)
        {
            if (timerEvent.EventType == PluginEventType.TimerEvent && !string.IsNullOrEmpty(timerEvent.TimerName))
            {
                _ = Task.Run(async () =>
                {
                    try
                    {
                        // Sends the identifier currently held on ActualPlugin, whether or not it
                        // has been saved.
                        await Global.APIClient.Plugins.TriggerTimerEvent(ActualPlugin.Identifier, timerEvent.TimerName);
                        // Back on UI thread to show message
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show($"Timer event {timerEvent.TimerName} triggered successfully.\nNote: if this is a brand new timer, it won't post a message until you Save (which registers the recurring timer).", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                        }));
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show($"Error triggering timer event {timerEvent.TimerName}: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                    }
                });
            }
            else
            {
                MessageBox.Show("Timer event must have a name", Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public DelegateCommand<Setting> RemoveSettingCommand =>
            _removeSettingCommand ?? (_removeSettingCommand = new DelegateCommand<Setting>(RemoveSetting));

        /// <summary>
        /// A setting that is not in the list is ignored. Only settings with a positive
        /// idPluginSetting are queued for server deletion; others are simply dropped from the list.
        /// </summary>
        private void RemoveSetting(Setting setting)
        {
            if (_pluginSettings?.Contains(setting) ?? false)
            {
                _pluginSettings.Remove(setting);
                if (setting.idPluginSetting > 0)
                {
                    _deletedSettings ??= new List<Setting>();
                    _deletedSettings.Add(setting);
                }
            }
        }

        public DelegateCommand<PluginEventSelection> ShowModelExampleCommand =>
            _showModelExampleCommand ?? (_showModelExampleCommand = new DelegateCommand<PluginEventSelection>(ShowModelExample));

        public void ShowModelExample(PluginEventSelection pluginEvent)
        {
            // An event type with no mapped payload type shows the "Missing Payload" message. A
            // type whose example cannot be built (CreateExampleModel returned null) shows the
            // "Payload Error" message.
            if (IntegrationMessage.PayloadTypes.TryGetValue(pluginEvent.Event.EventType, out Type? modelType))
            {
                var modelExample = CreateExampleModel(modelType);
                if (modelExample is not null)
                {
                    var example = BuildExampleMessage(pluginEvent.Event, modelExample);


                    // The dialog shows the whole IntegrationMessage envelope with the example
                    // placed in Data, not just the model on its own.
                    var jsonSerializerSettings = new JsonSerializerSettings
                    {
                        Formatting = Newtonsoft.Json.Formatting.Indented,
                        ContractResolver = new NoAttributesContractResolver()
                    };
                    jsonSerializerSettings.Converters.Add(new JsonEnumExampleConverter());

                    var jsonString = JsonConvert.SerializeObject(example, jsonSerializerSettings);

                    var setupNotes = new SetupNotes($"Model for {pluginEvent.Event.EventType}", jsonString);
                    setupNotes.ShowDialog();
                }
                else
                {
                    MessageBox.Show($"Unable to create an example payload for {pluginEvent.Event.EventType}", "Payload Error");
                }
            }
            else
            {
                MessageBox.Show($"Unable to determine a valid payload model for {pluginEvent.Event.EventType}", "Missing Payload");
            }
        }

        /// <summary>
        /// Fills the envelope from the current session, so company and user fields show real values
        /// for the signed-in user.
        /// </summary>
        private IntegrationMessage BuildExampleMessage(PluginEvent pluginEvent, object data)
        {
            var message = new IntegrationMessage();
            message.Data = data;
            message.Event = new IntegrationEvent()
            {
                CompanyID = Global.Session.UniqueCompanyID,
                CompanyName = Global.Session.CompanyName,
                Event = pluginEvent.EventType,
                ServerAddress = HelperFunctions.GetAPIBasePath().Substring(0, HelperFunctions.GetAPIBasePath().LastIndexOf("/")),
                Timestamp = DateTime.Now,
                Token = "Bearer_token_for_integration_authentication"
            };
            message.User = new UserContext()
            {
                Email = Global.APIClient.Session.User.Email,
                ID = Global.APIClient.Session.User.UserID,
                Token = "Bearer_token_for_user_authentication"
            };
            // Shares the event's Metadata object rather than building a new one.
            message.Metadata = pluginEvent.Metadata;
            return message;
        }

        /// <summary>
        /// Creates the type through its parameterless constructor and fills each writable public
        /// property by its type: "string" for strings, 123 for int, 123.45 for double and decimal,
        /// true for bool, and the current time for DateTime; the nullable forms get the same
        /// values. Other class-typed properties are filled recursively, while enums and other
        /// structs keep their defaults. Any exception, such as a missing parameterless constructor,
        /// makes this call return null.
        /// </summary>
        [UnconditionalSuppressMessage("Trimming", "IL2067:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The parameter of method does not have matching annotations.", Justification = "<Pending>")]
        [UnconditionalSuppressMessage("Trimming", "IL2075:'this' argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "<Pending>")]
        public static object? CreateExampleModel(Type type, int depth = 0)
        {
            try
            {
                // The top level runs at depth 0. A class nested six levels down gets depth 6,
                // returns null, and leaves its parent property null.
                if (depth > 5) return null; // Prevent infinite recursion
                var instance = Activator.CreateInstance(type);

                foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!prop.CanWrite)
                        continue;

                    var t = prop.PropertyType;

                    // String is itself a class, so it has to be matched here before the IsClass
                    // branch would recurse into it.
                    if (t == typeof(string))
                        prop.SetValue(instance, "string");
                    else if (t == typeof(int) || t == typeof(int?))
                        prop.SetValue(instance, 123);
                    else if (t == typeof(double) || t == typeof(double?))
                        prop.SetValue(instance, 123.45);
                    else if (t == typeof(decimal) || t == typeof(decimal?))
                        prop.SetValue(instance, 123.45M);
                    else if (t == typeof(bool) || t == typeof(bool?))
                        prop.SetValue(instance, true);
                    else if (t == typeof(DateTime) || t == typeof(DateTime?))
                        prop.SetValue(instance, DateTime.Now);
#pragma warning disable IL2070
                    // Recursively create objects for nested classes
                    else if (t.IsClass)
                    {
                        // If a nested type fails to build, the property is set to null and the
                        // parent still comes back.
                        object? propValue = CreateExampleModel(t, depth + 1);
                        prop.SetValue(instance, propValue);
                    }
                }
                return instance;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// SaveSettings reads whatever collection is assigned here, so replacing it replaces the
        /// source of the selected events.
        /// </summary>
        public ObservableCollection<PluginEventSelection> Events
        {
            get
            {
                return _events;
            }
            set
            {
                SetValue(ref _events, value);
            }
        }

        public ObservableCollection<PluginEvent> TimerEvents
        {
            get
            {
                return _timerEvents;
            }
            set
            {
                SetValue(ref _timerEvents, value);
            }
        }

        /// <summary>
        /// The first read returns an empty collection at once; the settings are fetched in the
        /// background and added on the UI thread, so bindings see the items arrive later. Design
        /// mode skips the server fetch.
        /// </summary>
        public ObservableCollection<Setting> PluginSettings
        {
            get
            {
                if (_pluginSettings == null)
                {
                    _pluginSettings = new ObservableCollection<Setting>();
                    if (!this.InDesignMode())
                    {
                        _ = Task.Run(async () =>
                        {
                            await BuildSettingsList();
                        });
                    }
                }
                return _pluginSettings;
            }
            set
            {
                SetValue(ref _pluginSettings, value);
            }
        }

        /// <summary>
        /// Name, LongDescription, Identifier and DeliveryMethod read and write ActualPlugin
        /// directly, so edits land on the plugin object at once.
        /// </summary>
        public string Name
        {
            get
            {
                return ActualPlugin.Name;
            }
            set
            {
                SetValueIfChanged(ActualPlugin.Name, value, (n) => ActualPlugin.Name = n);
            }
        }

        public string LongDescription
        {
            get
            {
                return ActualPlugin.Description;
            }
            set
            {
                SetValueIfChanged(ActualPlugin.Description, value, (d) => ActualPlugin.Description = d);
            }
        }

        public string Identifier
        {
            get
            {
                return ActualPlugin.Identifier;
            }
            set
            {
                SetValueIfChanged(ActualPlugin.Identifier, value, (i) => ActualPlugin.Identifier = i);
            }
        }

        public Plugin.PluginDeliveryMethod DeliveryMethod
        {
            get
            {
                return ActualPlugin.DeliveryMethod;
            }
            set
            {
                SetValueIfChanged(ActualPlugin.DeliveryMethod, value, (d) => ActualPlugin.DeliveryMethod = d);
            }
        }
        public override async Task<bool> SaveSettings()
        {
            // Replaces ActualPlugin.Events with a new list: first the checked checklist entries,
            // then every timer. Unchecked types drop out. Checklist entries carry only the
            // EventType that BuildEventList set.
            ActualPlugin.Events = Events.Where(e => e.Selected).Select(e => e.Event).ToList();
            foreach (var timerEvent in TimerEvents)
            {
                ActualPlugin.Events.Add(timerEvent);
            }

            // Each queued setting is removed from _SettingsStorage by name, then the server delete
            // runs with all their ids. The queue is cleared only after that await succeeds, so a
            // failed delete leaves it in place for the next save.
            if (_deletedSettings is not null && _deletedSettings.Any())
            {
                foreach (var setting in _deletedSettings)
                {
                    _SettingsStorage.RemoveSetting(setting.Name);
                }
                await Global.APIClient.Plugins.DeleteSettings(Identifier, _deletedSettings.Select(s => s.idPluginSetting));
                _deletedSettings.Clear();
            }

            // If PluginSettings was never read before, this read only starts the background fetch
            // and gets an empty collection, so no settings are written on this save.
            foreach (var setting in PluginSettings)
            {
                // Each value is stored as a string in server storage, and the base save that
                // follows persists it.
                base.SetSettingValue<string>(setting.Name, setting.Value, IntegrationSettingsStorage.Server);
            }
            return await base.SaveSettings();
        }

        public override async Task LoadSettings(bool refreshCache = false)
        {
            // The base load finishes before the list is rebuilt from _SettingsStorage.
            await base.LoadSettings(refreshCache);
            await BuildSettingsList();
        }

        private void BuildEventList()
        {
            _events.Clear();
            // Each entry gets a new PluginEvent and is checked if the plugin already has any event
            // of that type.
            foreach (var eventType in EventTypes.Where(e => e != PluginEventType.TimerEvent))
            {
                _events.Add(new PluginEventSelection()
                {
                    Event = new PluginEvent { EventType = eventType },
                    Selected = ActualPlugin?.Events.Any(e => e.EventType == eventType) ?? false,
                });
            }
            // Sorts by the enum name, not by its numeric value.
            _events.Sort(s => s.Event.EventType.ToString(), MyExtensions.OrderByDirection.Ascending);
        }

        /// <summary>
        /// Adds the same PluginEvent instances held in ActualPlugin.Events, so edits to a timer change
        /// the plugin's event object directly until SaveSettings rebuilds the list.
        /// </summary>
        private void BuildTimerEventList()
        {
            _timerEvents.Clear();
            // The empty fallback covers the case where there is no plugin or event list.
            var timerEvents = ActualPlugin?.Events.Where(e => e.EventType == PluginEventType.TimerEvent) ?? new List<PluginEvent>();
            foreach (var timerEvent in timerEvents)
            {
                _timerEvents.Add(timerEvent);
            }
        }

        private async Task BuildSettingsList()
        {
            // Reads the settings through the same _SettingsStorage that SaveSettings later removes
            // settings from.
            var settings = await _SettingsStorage.FetchSettings();
            // The list is bound to the settings grid, and both the getter's first read and
            // LoadSettings get here on a pool thread, so it is filled on the UI thread.
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // LoadSettings can run before the PluginSettings getter has ever been read, so the
                // field may still be null here.
                if (_pluginSettings is null)
                {
                    _pluginSettings = new ObservableCollection<Setting>();
                }
                else
                {
                    // Clearing keeps the same collection instance that bindings and RemoveSetting
                    // hold. Because each dispatcher pass clears and refills in one step, running
                    // both the getter's fetch and LoadSettings leaves one copy of each setting,
                    // not two.
                    _pluginSettings.Clear();
                }
                foreach (var setting in settings)
                {
                    _pluginSettings.Add(setting);
                }
            });
        }
    }
}
