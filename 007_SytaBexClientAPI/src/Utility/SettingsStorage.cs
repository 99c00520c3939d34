using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SytaBex.ClientAPI.Repositories;
using SytaBex.Models.Plugins;

namespace SytaBex.ClientAPI.Utility
{
    /// <summary>
    /// A local copy of one plugin's settings (company-wide ones and, when fetched for a user, that
    /// user's): values are read and staged here and sent to the server by SaveSettings. Failures
    /// of the server calls are left in ErrorMessage instead of being thrown.
    /// </summary>
    public class SettingsStorage
    {
        /// <summary>
        /// Where a setting is meant to live. This client has one store for all of them: the
        /// plugin's settings on the server.
        /// </summary>
        public enum IntegrationSettingsStorage
        {
            Default,
            Cloud,
            Server,
            Database,
            PluginSettings
        }

        /// <summary>
        /// How a setting's value is meant to be protected. 010's Setting has no field to carry it,
        /// so the value goes to the server as given.
        /// </summary>
        public enum IntegrationSettingsProtection
        {
            None,
            Encrypted,
            Private,
            CurrentUser,
            EncryptedWithPerUserPasswordFallbackToUnisonKey
        }

        private readonly PluginsRepository pluginsRepository;
        private readonly string pluginIdentifier;
        private readonly List<Setting> settings = new List<Setting>();
        private readonly HashSet<(string, int?)> staged = new();
        private readonly HashSet<int?> fetchedFor = new HashSet<int?>();

        public string ErrorMessage { get; set; }

        public SettingsStorage(PluginsRepository pluginsRepository, string pluginIdentifier)
        {
            this.pluginsRepository = pluginsRepository;
            this.pluginIdentifier = pluginIdentifier;
        }

        /// <summary>
        /// Fetches once per user (null: the plugin's own settings) unless refreshCache asks for a
        /// new copy, which drops values staged for that user.
        /// </summary>
        public async Task<IEnumerable<Setting>> FetchSettings(bool refreshCache = false, int? userId = null)
        {
            if (refreshCache || !fetchedFor.Contains(userId))
            {
                try
                {
                    var fetched = await pluginsRepository.GetSettings(pluginIdentifier, userId);
                    settings.RemoveAll(s => s.UserID == userId);
                    staged.RemoveWhere(k => k.Item2 == userId);
                    settings.AddRange(fetched ?? Enumerable.Empty<Setting>());
                    fetchedFor.Add(userId);
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                }
            }

            return settings.Where(s => s.UserID == userId).ToList();
        }

        public T GetSettingValue<T>(string key, T defaultValue = default)
        {
            return ValueOf(Find(key, null), defaultValue);
        }

        public T GetSettingValue<T>(string key, int userId, T defaultValue)
        {
            return ValueOf(Find(key, userId), defaultValue);
        }

        public void SetSettingValue<T>(string key, T value,
            IntegrationSettingsStorage storage = IntegrationSettingsStorage.Default,
            IntegrationSettingsProtection protection = IntegrationSettingsProtection.None)
        {
            Stage(key, null, value, storage, protection);
        }

        public void SetSettingValue<T>(string key, int userId, T value, IntegrationSettingsStorage storage, IntegrationSettingsProtection protection)
        {
            Stage(key, userId, value, storage, protection);
        }

        /// <summary>
        /// Sends the staged values; the server's reply (with ids for new settings) replaces the
        /// local copies.
        /// </summary>
        public async Task SaveSettings()
        {
            if (staged.Count == 0)
                return;

            try
            {
                var toSave = settings.Where(s => staged.Contains((s.Name, s.UserID))).ToList();
                var saved = (await pluginsRepository.SavePluginSettings(pluginIdentifier, toSave))?.ToList() ?? new List<Setting>();
                foreach (var setting in saved)
                    settings.RemoveAll(s => s.Name == setting.Name && s.UserID == setting.UserID);
                settings.AddRange(saved);
                staged.Clear();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Forgets the local copy only; deleting on the server is a separate call.
        /// </summary>
        public void RemoveSetting(string key)
        {
            settings.RemoveAll(s => s.Name == key);
            staged.RemoveWhere(k => k.Item1 == key);
        }

        public void ClearSettings()
        {
            settings.Clear();
            staged.Clear();
            fetchedFor.Clear();
        }

        private Setting Find(string key, int? userId)
        {
            return settings.FirstOrDefault(s => s.Name == key && s.UserID == userId);
        }

        private void Stage<T>(string key, int? userId, T value, IntegrationSettingsStorage storage, IntegrationSettingsProtection protection)
        {
            var setting = Find(key, userId);
            if (setting == null)
            {
                setting = new Setting { Name = key, UserID = userId };
                settings.Add(setting);
            }

            setting.Value = value == null ? null : value is string s ? s : JsonConvert.SerializeObject(value);
            staged.Add((key, userId));
        }

        private static T ValueOf<T>(Setting setting, T defaultValue)
        {
            if (setting?.Value == null)
                return defaultValue;

            if (typeof(T) == typeof(string) || typeof(T) == typeof(object))
                return (T)(object)setting.Value;

            try
            {
                return JsonConvert.DeserializeObject<T>(setting.Value);
            }
            catch (JsonException)
            {
                return (T)Convert.ChangeType(setting.Value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
        }
    }
}
