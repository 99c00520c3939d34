/*
 * Stores each user's client grid column layout as an indented JSON file in a folder under
 * Global.PackagePath, with the file named after the session's user ID. Load reads that file, drops
 * entries without a key, keeps one entry per key and returns them sorted by DisplayOrder. Save
 * filters and sorts the entries the same way, then overwrites the whole file. Both methods catch
 * and log every exception, so a missing, unreadable or malformed file makes Load return an empty
 * list instead of throwing.
 */
using Newtonsoft.Json;
using NLog;
using Prism.Events;
using Quoter.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Telerik.Windows.Controls.GridView;

namespace Quoter.ClientView
{
    internal class ClientGridColumnPreferencesManager
    {
        private const string PreferencesFolderName = "ClientGridColumnPreferences";
        private const string PreferencesFileExtension = ".json";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Wraps the column list so the file also carries a Version number, which Save always
        /// writes as the default of 1.
        /// </summary>
        private class ClientGridColumnPreferencesFile
        {
            public int Version { get; set; } = 1;
            public List<ClientGridColumnPreferenceEntry> Columns { get; set; } = new List<ClientGridColumnPreferenceEntry>();
        }

        #region Public Methods

        public List<ClientGridColumnPreferenceEntry> Load()
        {
            try
            {
                var path = GetPreferencesFilePath();
                if (!File.Exists(path))
                    return new List<ClientGridColumnPreferenceEntry>();

                var json = File.ReadAllText(path);
                var file = JsonConvert.DeserializeObject<ClientGridColumnPreferencesFile>(json);
                // A JSON document of null, or one without a Columns array, gives a null file or
                // null list here and is treated like a missing file.
                if (file?.Columns == null)
                    return new List<ClientGridColumnPreferenceEntry>();

                logger.Debug($"Loaded client grid column preferences from {path}");
                // Duplicate keys are matched ignoring case and the last one in the file wins: for
                // entries "Name" (order 2) then "name" (order 0), only "name" is kept, and it
                // sorts first.
                var result = file.Columns
                    .Where(c => !string.IsNullOrWhiteSpace(c.Key))
                    .GroupBy(c => c.Key, StringComparer.OrdinalIgnoreCase)
                    .Select(g => g.Last())
                    .OrderBy(c => c.DisplayOrder)
                    .ToList();
                return result;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to load client grid column preferences");
                return new List<ClientGridColumnPreferenceEntry>();
            }
        }

        public void Save(IEnumerable<ClientGridColumnPreferenceEntry> columns)
        {
            try
            {
                var folder = GetPreferencesFolder();
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                // Save does not remove duplicate keys itself; Load resolves them. A null columns
                // argument throws inside the try and is only logged.
                var file = new ClientGridColumnPreferencesFile
                {
                    Columns = columns
                        .Where(c => c != null && !string.IsNullOrWhiteSpace(c.Key))
                        .OrderBy(c => c.DisplayOrder)
                        .ToList()
                };
                var json = JsonConvert.SerializeObject(file, Formatting.Indented);
                var path = GetPreferencesFilePath();
                File.WriteAllText(path, json);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save client grid column preferences");
            }
        }

        #endregion

        #region Private Methods

        private string GetPreferencesFolder()
        {
            return Path.Combine(Global.PackagePath, PreferencesFolderName);
        }

        private string GetPreferencesFilePath()
        {
            // Without a session the ID falls back to 0, so user 42 gets
            // "user-42_client-grid-columns.json" and no session gets
            // "user-0_client-grid-columns.json".
            var userId = (Global.Session?.UserID) ?? 0;
            return Path.Combine(GetPreferencesFolder(), $"user-{userId}_client-grid-columns{PreferencesFileExtension}");
        }

        #endregion
    }

    /// <summary>
    /// Column settings as written to the JSON file. Key is the identity used to filter and
    /// deduplicate entries, and DisplayOrder sets their order on both load and save.
    /// </summary>
    internal class ClientGridColumnPreferenceEntry
    {
        public string Key { get; set; }
        public string Header { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsVisible { get; set; }
        public double WidthValue { get; set; }
        public string WidthUnitType { get; set; }
        public DateTime Modified { get; set; }
    }
}
