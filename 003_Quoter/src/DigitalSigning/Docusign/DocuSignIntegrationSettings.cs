/*
 * Holds DocuSign connection settings and moves them to and from a SettingsStorage under fixed key
 * names. Loading fetches the stored settings first, optionally refreshing the cache, then reads
 * each key into a property. Saving sets each key from its property and then awaits SaveSettings
 * once.
 */
using System.Threading.Tasks;
using SytaBex.ClientAPI.Utility;

namespace Quoter.DigitalSigning.Docusign
{
    public class DocuSignIntegrationSettings()
    {
        public string AccountId { get; set; }
        public string ApiBaseUrl { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        /// <summary>
        /// Initial values that apply until LoadFromSettingsStorageAsync overwrites them.
        /// </summary>
        public string OAuthBasePath { get; set; } = "account.docusign.com";
        public string EnvelopeCreationMode { get; set; } = "sent"; 
        
        /// <summary>
        /// Storage key names; some differ from their properties, so ApiBaseUrl is kept under
        /// "ApiEndpoint" and ClientSecret under "Secret".
        /// </summary>
        internal const string SettingAccountId = "AccountId";
        internal const string SettingApiEndpoint = "ApiEndpoint";
        internal const string SettingClientId = "ClientId";
        internal const string SettingClientSecret = "Secret";
        internal const string SettingOAuthBasePath = "OAuthBasePath";
        internal const string SettingCreationMode = "EnvelopeCreationMode";

        public async Task LoadFromSettingsStorageAsync(SettingsStorage settingsStorage, bool refreshCache = false)
        {
            // Fetching comes before the reads so the values read reflect the fetched settings.
            await settingsStorage.FetchSettings(refreshCache);

            AccountId = settingsStorage.GetSettingValue<string>(SettingAccountId);
            ApiBaseUrl = settingsStorage.GetSettingValue<string>(SettingApiEndpoint);
            ClientId = settingsStorage.GetSettingValue<string>(SettingClientId);
            ClientSecret = settingsStorage.GetSettingValue<string>(SettingClientSecret);
            // Only OAuthBasePath and EnvelopeCreationMode pass a fallback value to
            // GetSettingValue; the other four reads pass none.
            OAuthBasePath = settingsStorage.GetSettingValue<string>(SettingOAuthBasePath, "account.docusign.com");
            EnvelopeCreationMode = settingsStorage.GetSettingValue<string>(SettingCreationMode, "Sent");
        }

        public async Task SaveToSettingsStorageAsync(SettingsStorage settingsStorage)
        {
            settingsStorage.SetSettingValue(SettingAccountId, AccountId);
            settingsStorage.SetSettingValue(SettingApiEndpoint, ApiBaseUrl);
            settingsStorage.SetSettingValue(SettingClientId, ClientId);
            // The client secret alone is written with Default storage and Encrypted protection;
            // every other value uses the shorter overload.
            settingsStorage.SetSettingValue(SettingClientSecret, ClientSecret, SettingsStorage.IntegrationSettingsStorage.Default, SettingsStorage.IntegrationSettingsProtection.Encrypted);
            settingsStorage.SetSettingValue(SettingCreationMode, EnvelopeCreationMode);
            settingsStorage.SetSettingValue(SettingOAuthBasePath, OAuthBasePath);
            // Awaited once, after every value has been set.
            await settingsStorage.SaveSettings();
        }
    }
}
