/*
 * Declares the Dynamics CE integration: connection settings stored through the base class, and an
 * Opportunity_Create_After event added to ActualPlugin. Each setting reads back null when nothing
 * is stored, because none of them has a default.
 */
using static SytaBex.ClientAPI.Utility.SettingsStorage;
using SytaBex.Models.Plugins;
using Newtonsoft.Json;
using Quoter.Extensions;
using System;
using System.ComponentModel.DataAnnotations;


namespace Quoter.Plugins.DynamicsCE
{
    public class DynamicsCEIntegrationItem : IntegrationItem
    {
        public DynamicsCEIntegrationItem() : base("Dynamics CE", "Automatically attach quote documents to opportunities created in Dynamics CE", "", new Guid("e9126624-7bd3-4e38-8613-84b8e4548806"))
        {
            ImageUri = MyExtensions.ResourceUriFromPath("Plugins/DynamicsCE/dynamics-logo.png");
            // The ?. skips adding the event when ActualPlugin is null, leaving the item with no
            // events.
            ActualPlugin?.AddEvents(PluginEventType.Opportunity_Create_After);
        }

        [Required]
        public string ApiEndpoint
        {
            get => GetSettingValue<string>(nameof(ApiEndpoint), null);
            set => SetSettingValue(nameof(ApiEndpoint), value, IntegrationSettingsStorage.Cloud, IntegrationSettingsProtection.None);
        }

        [Required]
        public string ClientId
        {
            get => GetSettingValue<string>(nameof(ClientId), null);
            set => SetSettingValue(nameof(ClientId), value, IntegrationSettingsStorage.Cloud, IntegrationSettingsProtection.None);
        }

        /// <summary>
        /// This is the only setting in this class stored with CurrentUser protection; the rest pass
        /// None.
        /// </summary>
        [Required]
        public string ClientSecret
        {
            get => GetSettingValue<string>(nameof(ClientSecret), null);
            set => SetSettingValue(nameof(ClientSecret), value, IntegrationSettingsStorage.Cloud, IntegrationSettingsProtection.CurrentUser);
        }

        [Required]
        public string AuthEndpoint
        {
            get => GetSettingValue<string>(nameof(AuthEndpoint), null);
            set => SetSettingValue(nameof(AuthEndpoint), value, IntegrationSettingsStorage.Cloud, IntegrationSettingsProtection.None);
        }

        [Required]
        public string Scope
        {
            get => GetSettingValue<string>(nameof(Scope), null);
            set => SetSettingValue(nameof(Scope), value, IntegrationSettingsStorage.Cloud, IntegrationSettingsProtection.None);
        }

        /// <summary>
        /// Unlike the five settings above, this one and SpecificStatuses carry no [Required], so
        /// they may stay null.
        /// </summary>
        public string SpecificDocuments
        {
            get => GetSettingValue<string>(nameof(SpecificDocuments), null);
            set => SetSettingValue(nameof(SpecificDocuments), value, IntegrationSettingsStorage.Cloud, IntegrationSettingsProtection.None);
        }

        public string SpecificStatuses
        {
            get => GetSettingValue<string>(nameof(SpecificStatuses), null);
            set => SetSettingValue(nameof(SpecificStatuses), value, IntegrationSettingsStorage.Cloud, IntegrationSettingsProtection.None);
        }
    }
}
