/*
 * Reads default prompt definitions from a JSON resource embedded in the assembly, parses it once
 * into a shared JObject, and answers every query from that cache. Queries return the prompts for a
 * report name, whether such prompts exist, the version string, or the listed report names. Each
 * public query first calls EnsureDefaultPromptsLoaded, which fills the cache under a lock;
 * ClearCache empties it so the next query reloads. The code expects a top-level "version" value
 * and a "prompts" object keyed by report name, each key holding an array of prompt objects.
 */
using System;
using System.IO;
using System.Linq;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quoter.CloudiaAssistant
{
    /// <summary>
    /// Exposes lists of default prompts for each report type (loaded from embedded JSON resource)
    /// </summary>
    internal static class DefaultPromptsProvider
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Null means not loaded. After a load it holds the parsed document, or an empty JObject
        /// when the resource is missing, so a missing resource is not looked for again until
        /// ClearCache.
        /// </summary>
        private static JObject _defaultPromptsCache = null;
        private static readonly object _cacheLock = new object();
        private const string ResourceName = "Quoter.CloudiaAssistant.DefaultPrompts.json";
            /// <summary>
            /// Get default prompts for a specific report based on report name
            /// </summary>
            public static SavedPrompt[] GetDefaultPromptsForReport(string reportName)
            {
                try
                {
                    EnsureDefaultPromptsLoaded();
                    
                    // Looks up the report name inside "prompts"; a missing key, or a value that is
                    // not an array, gives null and so an empty result.
                    var promptsArray = _defaultPromptsCache?["prompts"]?[reportName] as JArray;
                    if (promptsArray != null)
                    {
                        // Each element becomes a SavedPrompt through its JsonProperty names;
                        // fields absent from the JSON keep the class defaults, such as a freshly
                        // generated Id.
                        var prompts = promptsArray.ToObject<SavedPrompt[]>();
                        
                        // Set additional properties on prompts
                        if (prompts != null)
                        {
                            foreach (var prompt in prompts)
                            {
                                prompt.ReportName = reportName;
                                // These values overwrite any given in the JSON, and each call
                                // returns new objects stamped with the current time.
                                prompt.CreatedDate = DateTime.Now;
                            }
                        }
                        
                        return prompts ?? Array.Empty<SavedPrompt>();
                    }
                    
                    return Array.Empty<SavedPrompt>();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"Failed to get default prompts for report: {reportName}");
                    return Array.Empty<SavedPrompt>();
                }
            }

            /// <summary>
            /// Check if default prompts exist for a report
            /// </summary>
            public static bool HasDefaultPromptsForReport(string reportName)
            {
                try
                {
                    EnsureDefaultPromptsLoaded();
                    // True for any value under the key, even one that is not an array, so
                    // GetDefaultPromptsForReport can still come back empty.
                    return _defaultPromptsCache?["prompts"]?[reportName] != null;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Get the version of default prompts
            /// </summary>
            public static string GetDefaultPromptsVersion()
            {
                try
                {
                    EnsureDefaultPromptsLoaded();
                    return _defaultPromptsCache?["version"]?.ToString() ?? "unknown";
                }
                catch
                {
                    return "unknown";
                }
            }

            /// <summary>
            /// Get all available report names that have default prompts
            /// </summary>
            public static string[] GetAvailableReports()
            {
                try
                {
                    EnsureDefaultPromptsLoaded();
                    var promptsObject = _defaultPromptsCache?["prompts"] as JObject;
                    // Report names come back in document order; the result is empty when "prompts"
                    // is missing or is not an object.
                    return promptsObject?.Properties().Select(p => p.Name).ToArray() ?? Array.Empty<string>();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Failed to get available report names");
                    return Array.Empty<string>();
                }
            }

        /// <summary>
        /// Clear the cached default prompts (useful for testing or when updating)
        /// </summary>
        public static void ClearCache()
        {
            // Takes the same lock as loading, so a load in progress completes before the cache is
            // nulled.
            lock (_cacheLock)
            {
                _defaultPromptsCache = null;
                logger.Debug("Default prompts cache cleared");
            }
        }

        /// <summary>
        /// Load default prompts from embedded JSON resource
        /// </summary>
        private static void EnsureDefaultPromptsLoaded()
        {
            // Double-checked: the unlocked test skips the lock once loaded, and the test inside
            // the lock stops a thread that was waiting from loading a second time.
            if (_defaultPromptsCache != null) return;

            lock (_cacheLock)
            {
                if (_defaultPromptsCache != null) return;

                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                // The name must match the embedded resource name exactly; any mismatch yields a
                // null stream.
                using (var stream = assembly.GetManifestResourceStream(ResourceName))
                {
                    if (stream == null)
                    {
                        logger.Warn("Default prompts resource not found: " + ResourceName);
                        _defaultPromptsCache = new JObject();
                        return;
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        var json = reader.ReadToEnd();
                        // Malformed JSON throws here and leaves the cache null, so each later
                        // query tries the load again and its own catch returns the fallback value.
                        _defaultPromptsCache = JObject.Parse(json);
                    }
                }

                // The cache is set by now, so the nested EnsureDefaultPromptsLoaded call returns
                // at its first check, and the lock is re-entrant for this thread anyway.
                logger.Info("Loaded default prompts version: " + GetDefaultPromptsVersion());
            }
        }
    }
}
