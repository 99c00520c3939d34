/*
 * Wraps each report for a list, exposing favourite, hidden and sort state with change
 * notification, and commands that hand the item back to callbacks supplied by its creator.
 * ReportPreferencesManager keeps per-report preferences in a dictionary. Load fills it from a
 * per-user JSON file, ApplyTo copies an entry onto an item, and Save merges items' current state
 * back in and rewrites the whole file. ApplyTo only reads the dictionary, so it reflects stored
 * preferences only after Load. Errors in Load and Save are logged and swallowed rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NLog;
using Quoter.Report.RadReports.CustomReport;

namespace Quoter.Report
{
    public class ReportListItem : ViewModel
    {
        /// <summary>
        /// The item never flips its own flags from a command; it only invokes these callbacks, so
        /// the owner decides what a toggle does.
        /// </summary>
        private readonly Action<ReportListItem> _toggleFavourite;
        private readonly Action<ReportListItem> _toggleHidden;
        private bool _isFavourite;
        private bool _isHidden;
        private int _sortOrder;

        /// <summary>
        /// SortOrder starts at the default so an item with no stored preference keeps its original
        /// position.
        /// </summary>
        public ReportListItem(ReportBase report, string key, int defaultSortOrder, Action<ReportListItem> toggleFavourite, Action<ReportListItem> toggleHidden)
        {
            Report = report;
            Key = key;
            DefaultSortOrder = defaultSortOrder;
            SortOrder = defaultSortOrder;
            _toggleFavourite = toggleFavourite;
            _toggleHidden = toggleHidden;
        }

        public ReportBase Report { get; }

        public string Key { get; }

        public int DefaultSortOrder { get; }

        /// <summary>
        /// Falls back to an empty string when there is no report, which keeps Save and the file's
        /// name ordering free of nulls.
        /// </summary>
        public string Name => Report?.Name ?? string.Empty;

        public string Description => Report?.Description ?? string.Empty;

        public bool IsCustomReport => Report is CustomReportViewModel;

        public bool IsFavourite
        {
            get => _isFavourite;
            set
            {
                // Notifies only on a real change, and also notifies the icon and tooltip because
                // they are computed from this flag and have no setters of their own.
                if (_isFavourite != value)
                {
                    _isFavourite = value;
                    RaisePropertyChanged(nameof(IsFavourite));
                    RaisePropertyChanged(nameof(FavouriteIcon));
                    RaisePropertyChanged(nameof(FavouriteToolTip));
                }
            }
        }

        public bool IsHidden
        {
            get => _isHidden;
            set
            {
                if (_isHidden != value)
                {
                    _isHidden = value;
                    RaisePropertyChanged(nameof(IsHidden));
                    RaisePropertyChanged(nameof(HideIcon));
                    RaisePropertyChanged(nameof(HideToolTip));
                }
            }
        }

        public int SortOrder
        {
            get => _sortOrder;
            set => SetValueIfChanged(ref _sortOrder, value, nameof(SortOrder));
        }

        public string FavouriteToolTip => IsFavourite ? "Remove from favourites" : "Add to favourites";

        public FontAwesome5.EFontAwesomeIcon FavouriteIcon => IsFavourite ? FontAwesome5.EFontAwesomeIcon.Solid_Star : FontAwesome5.EFontAwesomeIcon.Regular_Star;

        public string HideToolTip => IsHidden ? "Unhide report" : "Hide report";

        public FontAwesome5.EFontAwesomeIcon HideIcon => IsHidden ? FontAwesome5.EFontAwesomeIcon.Solid_Eye : FontAwesome5.EFontAwesomeIcon.Solid_EyeSlash;

        private System.Windows.Input.ICommand _toggleFavouriteCommand;
        public System.Windows.Input.ICommand ToggleFavouriteCommand
        {
            get
            {
                // Created lazily on first read and cached, so bindings always get the same command
                // instance; a null callback makes it do nothing.
                return _toggleFavouriteCommand ?? (_toggleFavouriteCommand = new Prism.Commands.DelegateCommand(() =>
                {
                    _toggleFavourite?.Invoke(this);
                }));
            }
        }

        private System.Windows.Input.ICommand _toggleHiddenCommand;
        public System.Windows.Input.ICommand ToggleHiddenCommand
        {
            get
            {
                return _toggleHiddenCommand ?? (_toggleHiddenCommand = new Prism.Commands.DelegateCommand(() =>
                {
                    _toggleHidden?.Invoke(this);
                }));
            }
        }
    }

    internal class ReportPreferencesManager
    {
        /// <summary>
        /// Case-insensitive, so keys differing only in case share one entry.
        /// </summary>
        private readonly Dictionary<string, ReportPreferenceEntry> _entries = new Dictionary<string, ReportPreferenceEntry>(StringComparer.OrdinalIgnoreCase);
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string PreferencesFolderName = "ReportPreferences";
        private const string PreferencesFileExtension = ".json";

        public void Load()
        {
            // Clearing first means a missing or unreadable file leaves no stale entries, and every
            // item then falls back to defaults.
            _entries.Clear();

            try
            {
                var filePath = GetPreferencesFilePath();
                if (!File.Exists(filePath))
                    return;

                var content = File.ReadAllText(filePath);
                var file = JsonConvert.DeserializeObject<ReportPreferencesFile>(content);
                if (file?.Reports == null)
                    return;

                // Entries with blank keys are skipped; when keys repeat, the later entry
                // overwrites the earlier one.
                foreach (var entry in file.Reports.Where(r => !string.IsNullOrWhiteSpace(r.Key)))
                {
                    _entries[entry.Key] = entry;
                }

                logger.Debug($"Loaded report preferences from {filePath}");
            }
            catch (Exception ex)
            {
                // The dictionary keeps whatever was added before the failure; a parse error
                // happens before the loop, so it stays empty.
                logger.Error(ex, "Failed to load report preferences");
            }
        }

        public bool ApplyTo(ReportListItem item)
        {
            if (item == null)
                return false;

            // On a hit the stored values are copied; on a miss all three are reset so an item does
            // not keep state from an earlier apply. The return value reports whether a stored
            // preference existed.
            if (_entries.TryGetValue(item.Key, out var preference))
            {
                item.IsFavourite = preference.IsFavourite;
                item.IsHidden = preference.IsHidden;
                item.SortOrder = preference.SortOrder;
                return true;
            }

            item.IsFavourite = false;
            item.IsHidden = false;
            item.SortOrder = item.DefaultSortOrder;
            return false;
        }

        public void Save(IEnumerable<ReportListItem> reportItems)
        {
            try
            {
                // Each item's entry is replaced wholesale with the current local time. Entries for
                // reports not in this sequence are kept, so their preferences survive a save. A
                // null sequence throws inside the try and is only logged.
                foreach (var item in reportItems.Where(i => i != null))
                {
                    _entries[item.Key] = new ReportPreferenceEntry
                    {
                        Key = item.Key,
                        Name = item.Name,
                        IsFavourite = item.IsFavourite,
                        IsHidden = item.IsHidden,
                        SortOrder = item.SortOrder,
                        Modified = DateTime.Now
                    };
                }

                var folder = GetPreferencesFolder();
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                // File order is visible before hidden (false sorts first), then favourites, then
                // SortOrder, then Name. Load keys entries by Key, so this order only affects the
                // file layout.
                var file = new ReportPreferencesFile
                {
                    Reports = _entries.Values
                        .OrderBy(r => r.IsHidden)
                        .ThenByDescending(r => r.IsFavourite)
                        .ThenBy(r => r.SortOrder)
                        .ThenBy(r => r.Name)
                        .ToList()
                };

                var json = JsonConvert.SerializeObject(file, Formatting.Indented);
                // Overwrites the whole file with the merged set of entries.
                File.WriteAllText(GetPreferencesFilePath(), json);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save report preferences");
            }
        }

        public static string GetReportKey(ReportBase report)
        {
            // Custom reports with a definition Id above zero are keyed by Id, e.g. Id 42 gives
            // "custom:42", so renaming keeps their preferences. A null Definition makes the
            // comparison false.
            if (report is CustomReportViewModel custom && custom.Definition?.Id > 0)
            {
                return $"custom:{custom.Definition.Id}";
            }

            // Other reports use the trimmed, lowercased name, e.g. " Sales Summary " becomes
            // "builtin:sales summary"; a null report yields "builtin:".
            var normalizedName = (report?.Name ?? string.Empty).Trim().ToLowerInvariant();
            var type = report is CustomReportViewModel ? "custom-name" : "builtin";
            return $"{type}:{normalizedName}";
        }

        private string GetPreferencesFolder()
        {
            return Path.Combine(Global.PackagePath, PreferencesFolderName);
        }

        private string GetPreferencesFilePath()
        {
            // Without a session the user id is 0. User 7 maps to "user-7_reports.json" inside the
            // ReportPreferences folder under the package path.
            var userId = Global.Session?.UserID ?? 0;
            return Path.Combine(GetPreferencesFolder(), $"user-{userId}_reports{PreferencesFileExtension}");
        }

        /// <summary>
        /// Shape of the JSON file; Version is written as 1 but is not checked by Load.
        /// </summary>
        private class ReportPreferencesFile
        {
            public int Version { get; set; } = 1;
            public List<ReportPreferenceEntry> Reports { get; set; } = new List<ReportPreferenceEntry>();
        }

        private class ReportPreferenceEntry
        {
            public string Key { get; set; }
            public string Name { get; set; }
            public bool IsFavourite { get; set; }
            public bool IsHidden { get; set; }
            public int SortOrder { get; set; }
            /// <summary>
            /// Written on every save but never read back by ApplyTo.
            /// </summary>
            public DateTime Modified { get; set; }
        }
    }
}
