/*
 * Saves the stage board's active filters for each user as an indented JSON file under the package
 * path, and reads them back. Save turns each live filter item into a flat saved record through a
 * type switch and drops kinds it cannot map. Load returns those records, not rebuilt filter items,
 * and drops any entry without a Type. Both methods catch every exception and log it. Load then
 * falls back to an empty list and Save does nothing, so a missing or broken file never reaches the
 * caller. The file path is rebuilt from the current session's user id on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NLog;
using Quoter.DashBoard.Widgets.StageBoard.Filters;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    internal class StageBoardFilterPreferencesManager
    {
        private const string PreferencesFolderName = "StageBoardFilterPreferences";
        private const string PreferencesFileExtension = ".json";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns an empty list when the file is absent, when the JSON is the literal null, when
        /// it has no Filters array, or when reading or parsing fails.
        /// </summary>
        public List<StageBoardSavedFilter> Load()
        {
            try
            {
                var filePath = GetPreferencesFilePath();
                if (!File.Exists(filePath))
                {
                    return new List<StageBoardSavedFilter>();
                }

                var json = File.ReadAllText(filePath);
                var file = JsonConvert.DeserializeObject<StageBoardFilterPreferencesFile>(json);
                if (file?.Filters == null)
                {
                    return new List<StageBoardSavedFilter>();
                }

                logger.Debug($"Loaded stage board filter preferences from {filePath}");
                // Entries whose Type is null, empty or whitespace are skipped, so callers can
                // switch on Type without guarding it.
                return file.Filters.Where(f => !string.IsNullOrWhiteSpace(f.Type)).ToList();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to load stage board filter preferences");
                return new List<StageBoardSavedFilter>();
            }
        }

        /// <summary>
        /// Overwrites the whole file each time. An empty sequence writes an empty Filters array
        /// rather than deleting the file. A null sequence makes Select throw, and that exception is
        /// caught and logged.
        /// </summary>
        public void Save(IEnumerable<StageBoardFilterItem> filters)
        {
            try
            {
                var folderPath = GetPreferencesFolder();
                if (!Directory.Exists(folderPath))
                {
                    // File.WriteAllText does not create missing folders, so the folder must exist
                    // before the write.
                    Directory.CreateDirectory(folderPath);
                }

                var serializableFilters = filters.Select(ToSavedFilter).Where(f => f != null).ToList();
                var file = new StageBoardFilterPreferencesFile { Filters = serializableFilters };
                var json = JsonConvert.SerializeObject(file, Formatting.Indented);

                File.WriteAllText(GetPreferencesFilePath(), json);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save stage board filter preferences");
            }
        }

        /// <summary>
        /// Sets only the field that belongs to each kind and leaves the rest null. Tag, user and
        /// attached-user filters need a positive id. For example, a user filter whose User is null
        /// or whose UserID is 0 maps to null, and Save drops it. Both user kinds share UserId and
        /// differ only by Type.
        /// </summary>
        private static StageBoardSavedFilter ToSavedFilter(StageBoardFilterItem filter)
        {
            switch (filter)
            {
                case MyQuotesFilter _:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.MyQuotes };
                case TeamFilter team:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.Team, TeamId = team.TeamId };
                case TaggedWithFilter tag when tag.Tag?.Id > 0:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.Tag, TagId = tag.Tag.Id };
                case UserFilter user when user.User?.UserID > 0:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.User, UserId = user.User.UserID };
                case AttachedUserFilter attachedUser when attachedUser.User?.UserID > 0:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.AttachedUser, UserId = attachedUser.User.UserID };
                case DateFromFilter dateFrom:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.CreatedFrom, Date = dateFrom.Date };
                case DateToFilter dateTo:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.CreatedTo, Date = dateTo.Date };
                case ExpectedClosureDateFromFilter closureDateFrom:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.ExpectedClosureFrom, Date = closureDateFrom.Date };
                case ExpectedClosureDateToFilter closureDateTo:
                    return new StageBoardSavedFilter { Type = StageBoardSavedFilterTypes.ExpectedClosureTo, Date = closureDateTo.Date };
                case ClosurePercentFilter closurePercent:
                    return new StageBoardSavedFilter
                    {
                        Type = StageBoardSavedFilterTypes.ClosurePercent,
                        Min = closurePercent.MinClosurePercent,
                        Max = closurePercent.MaxClosurePercent
                    };
                default:
                    return null;
            }
        }

        private string GetPreferencesFolder()
        {
            return Path.Combine(Global.PackagePath, PreferencesFolderName);
        }

        private string GetPreferencesFilePath()
        {
            // With no session the id falls back to 0. User 42 gets
            // "user-42_stage-board-filters.json", and use without a session shares
            // "user-0_stage-board-filters.json".
            var userId = Global.Session?.UserID ?? 0;
            return Path.Combine(GetPreferencesFolder(), $"user-{userId}_stage-board-filters{PreferencesFileExtension}");
        }

        /// <summary>
        /// Version defaults to 1 and is written on every save, but Load never checks it.
        /// </summary>
        private class StageBoardFilterPreferencesFile
        {
            public int Version { get; set; } = 1;
            public List<StageBoardSavedFilter> Filters { get; set; } = new List<StageBoardSavedFilter>();
        }
    }

    /// <summary>
    /// One flat record shape serves every filter kind, and Type decides which nullable field
    /// matters: UserId for the user kinds, TeamId for team, TagId for tag, Date for the four date
    /// bounds, and Min and Max for closure percent.
    /// </summary>
    internal class StageBoardSavedFilter
    {
        public string Type { get; set; }
        public int? UserId { get; set; }
        public int? TeamId { get; set; }
        public int? TagId { get; set; }
        public DateTime? Date { get; set; }
        public int? Min { get; set; }
        public int? Max { get; set; }
    }
}
