/*
 * Holds the saved prompts of one report at a time in an observable collection, backed by one JSON
 * file per report under the package folder. Setting CurrentReportName reloads: the collection is
 * cleared, then filled newest first from the report's file, after which outdated default prompts
 * may be refreshed. When no file exists, the report's default prompts are copied in and written
 * out. Add, delete and update run collection changes through the UI dispatcher and then rewrite
 * the whole file. It is a lazily created singleton that clears its state and the defaults cache on
 * a logout event.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using Newtonsoft.Json;
using NLog;
using Prism.Events;
using Quoter.Events;

namespace Quoter.CloudiaAssistant
{
    public class SavedPromptsManager
    {
        static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        private static SavedPromptsManager _instance = null;
        private static readonly object _lock = new object();
        private const string SavedPromptsFolderName = "SavedPrompts";
        private const string PromptsFileExtension = ".json";
        /// <summary>
        /// Report whose prompts the collection currently holds; null after logout.
        /// </summary>
        private string _currentReportName;

        /// <summary>
        /// Created on first access; the second null test inside the lock keeps two threads from
        /// each building an instance.
        /// </summary>
        public static SavedPromptsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new SavedPromptsManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public ObservableCollection<SavedPrompt> SavedPrompts { get; private set; }

        public string CurrentReportName
        {
            get => _currentReportName;
            set
            {
                // Reloads only on a change, so setting the same name again does not reread the
                // file; Refresh does that.
                if (_currentReportName != value)
                {
                    _currentReportName = value;
                    LoadPrompts();
                }
            }
        }

        private SavedPromptsManager()
        {
            SavedPrompts = new ObservableCollection<SavedPrompt>();

            // The static instance keeps this subscription alive, and the handler runs on the UI
            // thread.
            Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(OnUserLogout, ThreadOption.UIThread);
        }

        private string GetSavedPromptsFolder()
        {
            return Path.Combine(Global.PackagePath, SavedPromptsFolderName);
        }

        private string SanitizeReportName(string reportName)
        {
            // Blank names all share default_prompts.json.
            if (string.IsNullOrWhiteSpace(reportName))
                return "default";

            // Remove or replace invalid filename characters
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // Each run of invalid characters becomes one underscore, e.g. "Sales: Q1/Q2" becomes
            // "Sales_ Q1_Q2", so different names such as "A:B" and "A/B" map to the same file.
            string invalidRegStr = string.Format(@"([{0}])+", invalidChars);
            return Regex.Replace(reportName, invalidRegStr, "_");
        }

        private string GetPromptsFilePath(string reportName)
        {
            string sanitizedReportName = SanitizeReportName(reportName);
            // E.g. report "Sales" maps to SavedPrompts\Sales_prompts.json under
            // Global.PackagePath.
            return Path.Combine(GetSavedPromptsFolder(), $"{sanitizedReportName}_prompts{PromptsFileExtension}");
        }

        public void LoadPrompts()
        {
            LoadPromptsForReport(_currentReportName);
        }

        public void LoadPromptsForReport(string reportName)
        {
            try
            {
                // The collection is cleared before the file is read, so a read or parse error
                // leaves it empty, and the catch only logs it.
                string filePath = GetPromptsFilePath(reportName);

                // Clear existing prompts on UI thread
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    SavedPrompts.Clear();
                });

                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);
                    // A malformed file throws into the catch, which also skips the default-prompt
                    // check.
                    var prompts = JsonConvert.DeserializeObject<SavedPrompt[]>(json);

                    // Add loaded prompts on UI thread
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (prompts != null)
                        {
                            // Newest first by CreatedDate, which matches AddPrompt inserting at
                            // the top.
                            foreach (var prompt in prompts.OrderByDescending(p => p.CreatedDate))
                            {
                                SavedPrompts.Add(prompt);
                            }
                        }
                    });

                    // Dispatcher.Invoke is synchronous, so the count already includes the added
                    // prompts. After a successful load the defaults are checked for updates; with
                    // no file at all they are provisioned instead.
                    logger.Debug($"Loaded {SavedPrompts.Count} saved prompts for report: {reportName}");

                    // Check for and update outdated default prompts
                    CheckAndUpdateDefaultPrompts(reportName);
                }
                else
                {
                    // No user prompts file exists, provision default prompts if available
                    ProvisionDefaultPrompts(reportName);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged only; callers see no exception.
                logger.Error(ex, $"Failed to load saved prompts for report: {reportName}");
            }
        }

        private void SavePromptsToFile()
        {
            SavePromptsToFile(_currentReportName);
        }

        private void SavePromptsToFile(string reportName)
        {
            try
            {
                string folder = GetSavedPromptsFolder();
                // Loading never creates the folder, so the first save does.
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                string filePath = GetPromptsFilePath(reportName);
                // The whole collection, whichever report it was loaded for, is written over the
                // named report's file.
                string json = JsonConvert.SerializeObject(SavedPrompts.ToArray(), Formatting.Indented);
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"Failed to save prompts to file for report: {reportName}");
            }
        }

        public void AddPrompt(SavedPrompt prompt)
        {
            // A null prompt is ignored.
            if (prompt == null)
                return;

            // Ensure the prompt has the correct report name
            if (string.IsNullOrEmpty(prompt.ReportName))
            {
                // A prompt with no report name takes the current one, which then decides the file
                // written.
                prompt.ReportName = _currentReportName;
            }

            // Add to collection on UI thread
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Index 0 keeps the newest first, the same order a load gives.
                SavedPrompts.Insert(0, prompt); // Add to beginning
            });

            SavePromptsToFile(prompt.ReportName);
            logger.Info($"Saved prompt for report '{prompt.ReportName}': {prompt.Title}");
        }

        public bool DeletePrompt(string promptId)
        {
            // Searches only the current report's collection by Id; if Ids repeat, the first match
            // is removed.
            var prompt = SavedPrompts.FirstOrDefault(p => p.Id == promptId);
            if (prompt != null)
            {
                // A null ReportName, possible from JSON, falls back to the current report; an
                // empty one is kept and maps to default_prompts.json.
                string reportName = prompt.ReportName ?? _currentReportName;

                // Remove from collection on UI thread
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    SavedPrompts.Remove(prompt);
                });

                SavePromptsToFile(reportName);
                logger.Info($"Deleted prompt for report '{reportName}': {prompt.Title}");
                return true;
            }
            return false;
        }

        public bool DeletePrompt(SavedPrompt prompt)
        {
            if (prompt == null)
                return false;

            // Deletes by Id, so the first prompt with that Id is removed, which may not be this
            // instance.
            return DeletePrompt(prompt.Id);
        }

        public SavedPrompt GetPrompt(string promptId)
        {
            // Returns the collection's own object, so changing it changes the stored prompt.
            return SavedPrompts.FirstOrDefault(p => p.Id == promptId);
        }

        public void Refresh()
        {
            LoadPrompts();
        }

        internal void UpdatePrompt(string id, SavedPrompt savedPrompt)
        {
            // An unknown id does nothing. Otherwise only title, text and description are copied;
            // Id, dates and default markers stay as they were.
            var prompt = GetPrompt(id);
            if (prompt != null)
            {
                prompt.Title = savedPrompt.Title;
                prompt.PromptText = savedPrompt.PromptText;
                prompt.Description = savedPrompt.Description;

                // Update file
                SavePromptsToFile(prompt.ReportName);
                logger.Info($"Updated prompt for report '{prompt.ReportName}': {prompt.Title}");
            }
        }

        /// <summary>
        /// Provision default prompts if no user prompts exist
        /// </summary>
        private void ProvisionDefaultPrompts(string reportName)
        {
            try
            {
                // Check if there's a default prompts list for this report
                if (!DefaultPromptsProvider.HasDefaultPromptsForReport(reportName))
                {
                    logger.Debug($"No default prompts available for report: {reportName}");
                    return;
                }

                // Provider failures come back as an empty array, so nothing is added or written
                // then.
                var defaultPrompts = DefaultPromptsProvider.GetDefaultPromptsForReport(reportName);
                
                if (defaultPrompts.Length > 0)
                {
                    // Add default prompts on UI thread
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach (var prompt in defaultPrompts.OrderByDescending(p => p.CreatedDate))
                        {
                            SavedPrompts.Add(prompt);
                        }
                    });

                    // Save the default prompts to the user's file
                    SavePromptsToFile(reportName);

                    // Logs the first prompt's DefaultVersion as read from the JSON, not the
                    // resource's top-level version; prompts without IsDefault and DefaultVersion
                    // in the JSON are never refreshed later.
                    logger.Info($"Provisioned {defaultPrompts.Length} default prompts (v{defaultPrompts[0].DefaultVersion}) for report: {reportName}");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"Failed to provision default prompts for report: {reportName}");
            }
        }

        /// <summary>
        /// Check if default prompts are outdated and update them while preserving user-created prompts
        /// </summary>
        private void CheckAndUpdateDefaultPrompts(string reportName)
        {
            try
            {
                // Runs only after a file loaded; reports without defaults are left alone.
                if (!DefaultPromptsProvider.HasDefaultPromptsForReport(reportName))
                {
                    return;
                }

                // Stored markers are compared with the resource's top-level version, e.g. a prompt
                // marked 1.0 against a resource at 1.1 counts as outdated. An equal or missing
                // version, or IsDefault false, leaves a prompt untouched.
                var currentVersion = DefaultPromptsProvider.GetDefaultPromptsVersion();
                var defaultPrompts = DefaultPromptsProvider.GetDefaultPromptsForReport(reportName);

                // Separate default prompts from user-created prompts
                var outdatedDefaultPrompts = SavedPrompts
                    .Where(p => p.IsDefault && 
                               !string.IsNullOrEmpty(p.DefaultVersion) && 
                               p.DefaultVersion != currentVersion)
                    .ToList();

                // This return also skips the add loop below, so new defaults appear only when some
                // stored default is outdated.
                if (outdatedDefaultPrompts.Count == 0)
                {
                    return; // No outdated default prompts found
                }

                bool hasChanges = false;

                // Update outdated default prompts (preserve ID)
                foreach (var outdated in outdatedDefaultPrompts)
                {
                    // Matched by Id; an outdated prompt whose Id is no longer in the resource is
                    // left unchanged and stays outdated.
                    var newDefault = defaultPrompts.FirstOrDefault(d => d.Id == outdated.Id);
                    if (newDefault != null)
                    {
                        string previousVersion = outdated.DefaultVersion;

                        // Update content
                        outdated.Title = newDefault.Title;
                        outdated.PromptText = newDefault.PromptText;
                        outdated.Description = newDefault.Description;
                        outdated.DefaultVersion = currentVersion;
                        // The reset date does not move the prompt in memory now, but the next load
                        // sorts it to the top.
                        outdated.CreatedDate = DateTime.Now;
                        hasChanges = true;
                        
                        logger.Debug($"Updated default prompt '{outdated.Title}' from v{previousVersion} to v{currentVersion}");
                    }
                }

                // Add any new default prompts that don't exist yet
                foreach (var newDefault in defaultPrompts)
                {
                    // Any prompt with the same Id, user-made or default, blocks the add. Each new
                    // one is inserted at the top in turn, so they end up in reverse array order.
                    if (!SavedPrompts.Any(p => p.Id == newDefault.Id))
                    {
                        // Add new default prompt on UI thread
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            SavedPrompts.Insert(0, newDefault); // Add to top
                        });
                        hasChanges = true;
                        logger.Debug($"Added new default prompt '{newDefault.Title}' v{currentVersion}");
                    }
                }

                // Save changes if any were made
                if (hasChanges)
                {
                    // The file is written once after both loops, and only when something changed.
                    SavePromptsToFile(reportName);
                    logger.Info($"Updated default prompts for report '{reportName}' to version {currentVersion}");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"Failed to check/update default prompts for report: {reportName}");
            }
        }

        /// <summary>
        /// Handle user logout by clearing cached prompts and ensuring no data leakage between users
        /// </summary>
        private void OnUserLogout()
        {
            try
            {
                // Only memory is cleared and the prompt files stay on disk. With the name null,
                // the next non-null CurrentReportName reloads, and the cleared defaults cache
                // rereads the resource on next use.
                logger.Info("User logout detected - clearing prompts cache");
                
                // Clear the UI prompts collection on UI thread
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    SavedPrompts.Clear();
                });
                
                // Clear current report context
                _currentReportName = null;
                
                // Clear the default prompts provider cache
                DefaultPromptsProvider.ClearCache();
                
                logger.Debug("Prompts cache cleared successfully");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to clear prompts cache on logout");
            }
        }
    }
}
