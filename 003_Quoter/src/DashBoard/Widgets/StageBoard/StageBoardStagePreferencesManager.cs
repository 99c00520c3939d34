/*
 * Persists each user's Stage Board stage entries as an indented JSON file under a folder in the
 * package path, with the session user id in the file name. Load reads and deserializes the file,
 * drops entries whose id is not positive and keys the rest by id. Save filters the entries, sorts
 * them by sort order and then by name, and overwrites the file. Both methods resolve the path the
 * same way, so the session user at call time decides which file is used. Failures are logged and
 * never rethrown, and a failed load yields an empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NLog;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    /// <summary>
    /// Manages per-user JSON preferences for Stage Board stages.
    /// Stores stage expansion state (and optional ordering) in a folder under the package dir.
    /// </summary>
    internal class StageBoardStagePreferencesManager
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string PreferencesFolderName = "StageBoardStagePreferences";
        private const string PreferencesFileExtension = ".json";

        public Dictionary<int, StageBoardStagePreferenceEntry> Load()
        {
            try
            {
                var filePath = GetPreferencesFilePath();
                // A missing file is the normal first-use case, so it returns an empty map without
                // logging an error.
                if (!File.Exists(filePath))
                    return new Dictionary<int, StageBoardStagePreferenceEntry>();

                var json = File.ReadAllText(filePath);
                var prefs = JsonConvert.DeserializeObject<StageBoardStagePreferencesFile>(json);
                // This covers a file whose JSON is null or whose Stages value is null.
                if (prefs?.Stages == null)
                    return new Dictionary<int, StageBoardStagePreferenceEntry>();

                logger.Debug("Loaded stage board stage preferences from " + filePath);

                // Defensive: last one wins, so duplicate StageIds don't throw on ToDictionary.
                return prefs.Stages
                    .Where(s => s.StageId > 0)
                    .GroupBy(s => s.StageId)
                    .ToDictionary(g => g.Key, g => g.Last());
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to load stage board stage preferences");
                return new Dictionary<int, StageBoardStagePreferenceEntry>();
            }
        }

        public void Save(IEnumerable<StageBoardStagePreferenceEntry> stages)
        {
            try
            {
                var folder = GetPreferencesFolder();
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                var prefs = new StageBoardStagePreferencesFile
                {
                    Stages = stages
                        .Where(s => s?.StageId > 0)
                        .OrderBy(s => s.SortOrder)
                        .ThenBy(s => s.StageName)
                        .ToList()
                };

                var json = JsonConvert.SerializeObject(prefs, Formatting.Indented);
                File.WriteAllText(GetPreferencesFilePath(), json);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save stage board stage preferences");
            }
        }

        private string GetPreferencesFolder()
        {
            return Path.Combine(Global.PackagePath, PreferencesFolderName);
        }

        private string GetPreferencesFilePath()
        {
            // Without a session the id falls back to 0, so every call made without a session
            // shares the file "user-0_stage-board-stages.json".
            var userId = Global.Session?.UserID ?? 0;
            var fileName = $"user-{userId}_stage-board-stages{PreferencesFileExtension}";
            return Path.Combine(GetPreferencesFolder(), fileName);
        }

        private class StageBoardStagePreferencesFile
        {
            public int Version { get; set; } = 1;
            public List<StageBoardStagePreferenceEntry> Stages { get; set; } = new List<StageBoardStagePreferenceEntry>();
        }
    }

    internal class StageBoardStagePreferenceEntry
    {
        public int StageId { get; set; }
        public string StageName { get; set; }
        public int SortOrder { get; set; }
        public bool IsExpanded { get; set; }
        public DateTime Modified { get; set; }
    }
}
