/*
 * Exposes the DocuSign integration's settings as properties backed by the base class's
 * GetSettingValue/SetSettingValue store, each with a default for when nothing is stored.
 * ValidateSettings checks these settings and throws a ValidationException on the first problem.
 * FetchUsersCommand is gated by CanFetchUsers, which needs the endpoint, account, client ID and
 * secret filled and no fetch running. Executing it starts a background task that flips
 * IsFetchingUsers, which refreshes the command's enabled state, then reports progress and the
 * stored user count through FetchUsersStatus and a session notification.
 */
using SytaBex.Models.Plugins;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using Quoter.Extensions;
using System.Threading;
using Prism.Commands;

namespace Quoter.Plugins.DocuSign
{
    public class DocuSignItem : IntegrationItem
    {
        /// <summary>
        /// Created only on the first read of FetchUsersCommand, so it can still be null when
        /// IsFetchingUsers changes, which is why the setter uses ?. on it.
        /// </summary>
        private DelegateCommand _fetchUsersCommand;
        private bool _isFetchingUsers = false;
        private string _fetchUsersStatus = string.Empty;

        public DocuSignItem() : base("DocuSign", "Send quotes and contracts for signature automatically through DocuSign", "", new Guid(Quoter.DigitalSigning.StaticIntegrationIDs.DocuSignIntegrationId))
        {
            ImageUri = MyExtensions.ResourceUriFromPath("Plugins/DocuSign/docusign-logo.png");
            SquareImageUri = MyExtensions.ResourceUriFromPath("Plugins/DocuSign/docusign-logo-square.png");
        }

        [MinLength(10)]
        public string ApiEndpoint
        {
            get => GetSettingValue<string>(nameof(ApiEndpoint), "https://demo.docusign.net/restapi");
            set => SetSettingValue(nameof(ApiEndpoint), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        [MinLength(10)]
        public string AccountId
        {
            get => GetSettingValue<string>(nameof(AccountId), null);
            set => SetSettingValue(nameof(AccountId), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        public string ClientId
        {
            get => GetSettingValue<string>(nameof(ClientId), null);
            set => SetSettingValue(nameof(ClientId), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        /// <summary>
        /// Secret is the only setting in this class stored with CurrentUser protection; every other
        /// setter passes None.
        /// </summary>
        public string Secret
        {
            get => GetSettingValue<string>(nameof(Secret), null);
            set => SetSettingValue(nameof(Secret), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.CurrentUser);
        }

        public string OAuthBasePath
        {
            get => GetSettingValue<string>(nameof(OAuthBasePath), "account.docusign.com");
            set => SetSettingValue(nameof(OAuthBasePath), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        public string SpecificDocuments
        {
            get => GetSettingValue<string>(nameof(SpecificDocuments), null);
            set => SetSettingValue(nameof(SpecificDocuments), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        /// <summary>
        /// Defaults to the two names Active and Accepted in one comma-separated string; unlike
        /// SpecificStatuses, ValidateSettings does not check its entries.
        /// </summary>
        public string SpecificStages
        {
            get => GetSettingValue<string>(nameof(SpecificStages), "Active,Accepted");
            set => SetSettingValue(nameof(SpecificStages), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        public string SpecificStatuses
        {
            get => GetSettingValue<string>(nameof(SpecificStatuses), null);
            set => SetSettingValue(nameof(SpecificStatuses), value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        /// <summary>
        /// Stored under the key EnvelopeCreationMode rather than the property name, so renaming the
        /// property keeps existing stored values while changing the key string would not; the
        /// default is sent.
        /// </summary>
        public string CreationMode
        {
            get => GetSettingValue<string>("EnvelopeCreationMode", "sent");
            set => SetSettingValue("EnvelopeCreationMode", value, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Cloud, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.None);
        }

        public bool IsFetchingUsers
        {
            get => _isFetchingUsers;
            // Raising CanExecuteChanged here disables the fetch command when a fetch starts and
            // re-enables it when the finally block clears the flag; within this class no other
            // code raises it, so editing the credential settings does not by itself refresh the
            // command.
            private set
            {
                SetValue(ref _isFetchingUsers, value);
                _fetchUsersCommand?.RaiseCanExecuteChanged();
            }
        }

        public string FetchUsersStatus
        {
            get => _fetchUsersStatus;
            private set => SetValue(ref _fetchUsersStatus, value);
        }

        public DelegateCommand FetchUsersCommand
        {
            get
            {
                if (_fetchUsersCommand == null)
                    _fetchUsersCommand = new DelegateCommand(FetchUsersCommandExecute, CanFetchUsers);
                return _fetchUsersCommand;
            }
        }

        /// <summary>
        /// Returns false while a fetch runs or when any of the four values the fetch needs is blank
        /// or whitespace; OAuthBasePath is not consulted here, though ValidateSettings requires it.
        /// </summary>
        private bool CanFetchUsers()
        {
            if (IsFetchingUsers) return false;
            if (string.IsNullOrWhiteSpace(ApiEndpoint)) return false;
            if (string.IsNullOrWhiteSpace(AccountId)) return false;
            if (string.IsNullOrWhiteSpace(ClientId) || string.IsNullOrWhiteSpace(Secret)) return false;
            return true;
        }

        private void FetchUsersCommandExecute()
        {
            // Run on a background task to avoid blocking UI
            _ = Task.Run(async () =>
            {
                // These assignments run on a pool thread, so the command refresh and status change
                // happen off the UI thread; the outer task is discarded, so only the catch below
                // observes failures.
                IsFetchingUsers = true;
                FetchUsersStatus = "Fetching DocuSign users...";
                var nm = Global.Session.AddNotification(new NotificationMessage("DocuSign", "Fetching DocuSign users..."));

                // Gives the whole fetch one minute, after which the token is cancelled.
                var cts = new CancellationTokenSource(TimeSpan.FromMinutes(1));
                try
                {
                    var svc = new Quoter.DigitalSigning.DocuSignService.DocuSignService();
                    int count = await svc.FetchAndStoreDocuSignUsersAsync(cts.Token).ConfigureAwait(false);
                    FetchUsersStatus = $"Stored {count} DocuSign users.";
                    nm.Detail = FetchUsersStatus;
                    // Success passes 8 to RemoveAfter while failure passes 15, keeping error text
                    // up longer.
                    nm.RemoveAfter(8);
                }
                catch (Exception ex)
                {
                    // Every exception, cancellation included, is turned into status text here
                    // instead of propagating.
                    FetchUsersStatus = "Failed to fetch DocuSign users: " + ex.Message;
                    nm.Detail = FetchUsersStatus;
                    nm.RemoveAfter(15);
                }
                finally
                {
                    // Runs on success or failure, so the busy flag is always cleared and the
                    // command's enabled state re-evaluated.
                    IsFetchingUsers = false;
                }
            });
        }

        /// <summary>
        /// Checks required values in a fixed order and throws on the first blank one, so only one
        /// message appears at a time; it returns true otherwise and never returns false.
        /// </summary>
        public override async Task<bool> ValidateSettings()
        {
            // API endpoint is required
            if (string.IsNullOrWhiteSpace(ApiEndpoint))
            {
                throw new System.ComponentModel.DataAnnotations.ValidationException("API Endpoint is required");
            }

            // Account ID is required
            if (string.IsNullOrWhiteSpace(AccountId))
            {
                throw new System.ComponentModel.DataAnnotations.ValidationException("Account ID is required");
            }

            // Client ID is required
            if (string.IsNullOrWhiteSpace(ClientId))
                throw new System.ComponentModel.DataAnnotations.ValidationException("Client ID is required");

            // Secret is required
            if (string.IsNullOrWhiteSpace(Secret))
                throw new System.ComponentModel.DataAnnotations.ValidationException("Secret is required");

            // OAuth Base Path is required
            if (string.IsNullOrWhiteSpace(OAuthBasePath))
                throw new System.ComponentModel.DataAnnotations.ValidationException("OAuth Base Path is required");

            // Validate SpecificStatuses if provided
            if (!string.IsNullOrWhiteSpace(SpecificStatuses))
            {
                var validStatuses = new List<string> { "Draft", "Active", "Accepted", "Rejected" };
                // Each comma-separated entry is trimmed and compared case-insensitively with the
                // four names; for example "active, Draft" passes, but "Active,,Draft" yields an
                // empty entry that matches none and throws.
                var statuses = SpecificStatuses.Split(',').Select(s => s.Trim()).ToList();
                if (statuses.Any(s => !validStatuses.Any(v => string.Equals(v, s, System.StringComparison.InvariantCultureIgnoreCase))))
                {
                    throw new System.ComponentModel.DataAnnotations.ValidationException("Specific Statuses must be one or more of: Draft, Active, Accepted, Rejected");
                }
            }

            // Task.FromResult wraps an already known value, so the method finishes without any
            // real asynchronous work.
            return await Task.FromResult(true);
        }
    }
}
