/*
 * Defines a settings entry for a document-signing integration. The constructor fixes its name,
 * description and an identifier built from a static id string, and sets its image. Each property
 * reads and writes a named setting through the base GetSettingValue and SetSettingValue, some with
 * a fallback value, and the key is stored with Private protection. ValidateSettings checks the
 * values in order and throws a ValidationException at the first failure. It compares stages
 * against the API's stage list and documents against the package's quote templates.
 */
using static SytaBex.ClientAPI.Utility.SettingsStorage;
using Quoter.Extensions;
using SytaBex.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Quoter.Plugins.SigniFlow
{
    public class SigniFlowIntegrationItem : IntegrationItem
    {
        public SigniFlowIntegrationItem() : base(
                name: "SigniFlow",
                description: "Send quote and other documents directly to SigniFlow for digital signature",
                longDescription: "",
                identifier: new Guid(Quoter.DigitalSigning.StaticIntegrationIDs.SigniflowIntegrationId))
        {
            // The relative image path is turned into a resource URI by the ResourceUriFromPath
            // extension.
            ImageUri = "img/signiflow.jpg".ResourceUriFromPath();
        }

        /// <summary>
        /// MinLength is attribute metadata only. ValidateSettings below checks only for blank
        /// values, not lengths.
        /// </summary>
        [MinLength(10)]
        public string ApiEndpoint
        {
            get { return GetSettingValue("ApiEndpoint", "https://flow.openapi.signiflow.com"); }
            set { SetSettingValue("ApiEndpoint", value); }
        }

        [MinLength(20)]
        public string ApiKey
        {
            get { return GetSettingValue<string>("ApiKey"); }
            // Unlike the other settings, which use the default protection, the key is saved with
            // Private protection.
            set { SetSettingValue("ApiKey", value, protection: IntegrationSettingsProtection.Private); }
        }

        /// <summary>
        /// Comma-separated quote template names, checked against the package resources in
        /// ValidateSettings.
        /// </summary>
        public string SpecificDocuments
        {
            get { return GetSettingValue<string>("SpecificDocuments"); }
            set { SetSettingValue("SpecificDocuments", value); }
        }

        public string SpecificStages
        {
            // When no value is stored, the fallback "Active,Accepted" is used, so the stage check
            // below normally runs.
            get { return GetSettingValue("SpecificStages", "Active,Accepted"); }
            set { SetSettingValue("SpecificStages", value); }
        }
        public string SpecificStatuses
        {
            get { return GetSettingValue<string>("SpecificStatuses"); }
            set { SetSettingValue("SpecificStatuses", value); }
        }

        /// <summary>
        /// Failures are reported only as exceptions. The method never returns false.
        /// </summary>
        public override async Task<bool> ValidateSettings()
        {


            if (string.IsNullOrWhiteSpace(ApiEndpoint))
            {
                throw new ValidationException("API Endpoint is required");
            }

            if (string.IsNullOrWhiteSpace(ApiKey))
            {
                throw new ValidationException("API Key is required");
            }

            // split the specific statuses by comma and check they are valid
            if (!string.IsNullOrWhiteSpace(SpecificStatuses))
            {
                var validStatuses = new List<string> { "Draft", "Active", "Accepted", "Rejected" };

                // Entries are trimmed and compared case-insensitively, so "draft, Active" passes.
                // A trailing comma, as in "Draft,", yields an empty entry that matches nothing and
                // throws.
                var statuses = SpecificStatuses.Split(',').Select(s => s.Trim()).ToList();
                if (statuses.Any(s => !validStatuses.Any(v => v.Equals(s, StringComparison.InvariantCultureIgnoreCase))))
                {
                    throw new ValidationException("Specific Statuses must be one or more of: Draft, Active, Accepted, Rejected");
                }
            }

            // Check specified stages are valid stages in this SytaBex system
            if (!string.IsNullOrWhiteSpace(SpecificStages))
            {
                var stages = SpecificStages.Split(',').Select(s => s.Trim()).ToList();
                // The API is queried on each validation. If it returns no stages, the check is
                // skipped and any names are accepted.
                var validStages = (await Global.APIClient.Stages.Get()).Select(s=>s.Name);
                if (validStages.Any())
                {
                    if (stages.Any(s => !validStages.Any(v => v.Equals(s, StringComparison.InvariantCultureIgnoreCase))))
                    {
                        throw new ValidationException($"Specific Stages must be one or more of: {string.Join(", ", validStages)}");
                    }
                }
            }

            // Check specified documents are valid documents in this SytaBex system (from package resources)
            if (!string.IsNullOrWhiteSpace(SpecificDocuments))
            {
                var documents = SpecificDocuments.Split(',').Select(d => d.Trim()).ToList();
                // This is a deferred query that is re-evaluated on each Any call. If there are no
                // quote templates, any document names are accepted.
                var validDocuments = Global.Package.Resources
                    .Where(r => r.Type == qtPackageResource.PackageResouceType.QuoteTemplate)
                    .Select(r => r.Name);

                if (validDocuments.Any())
                {
                    if (documents.Any(d => !validDocuments.Any(s => s.Equals(d, StringComparison.InvariantCultureIgnoreCase))))
                    {
                        throw new ValidationException($"Specific Documents must be one or more of: {string.Join(", ", validDocuments)}");
                    }
                }
            }

            // Reached only when every check above has passed.
            return true;
        }


    }
}
