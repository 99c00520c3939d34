/*
 * Sends quote documents to DocuSign as envelopes for e-signature, then reads back their status,
 * event history and signed output. Most public methods first call EnsureConfiguredAsync, which
 * reloads the integration settings and configures the shared SDK wrapper. Methods that reach the
 * remote API then call GetAndEnsureUserTokenAsync, which loads the session user's OAuth tokens,
 * lets the SDK ensure them and writes any changed values back. A successful send saves the
 * returned envelope ID as plugin data against the quote, and GetStatus, GetEvents and
 * GetDocumentSendCount find envelopes again through that stored data. Generated PDF form fields
 * are turned into anchor-tab fields on the envelope, and a separate method keeps a plugin-data map
 * from user email to DocuSign user ID.
 */
using SytaBex.ClientAPI.Logging;
using SytaBex.DocSigningInterface;
using SytaBex.Models;
using SytaBex.Models.Plugins;

using DocuSign;

using static DocuSign.AnchorTabProcessor;
using DocuSign.Models;

using Microsoft.Extensions.Logging.Abstractions;

using Newtonsoft.Json;

using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.XsltFunctions.FormFields;

using Quoter.DigitalSigning.Docusign;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using static Quoter.DigitalSigning.Docusign.ConversionFunctions;

using DataItem = SytaBex.Models.Plugins.DataItem;


namespace Quoter.DigitalSigning.DocuSignService
{
    public class DocuSignService : SigningService
	{
		/// <summary>
		/// Class logger for trace and error messages; entries meant to show in the quote's plugin
		/// log go through the inherited _pluginLogger instead.
		/// </summary>
		private readonly NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();

        private const string DefaultApiEndpoint = "https://demo.docusign.net/restapi";
        /// <summary>
        /// Per-user setting keys under which the access token, refresh token and expiry are read by
        /// TokenSetFromUserSettings and written back by GetAndEnsureUserTokenAsync.
        /// </summary>
        private const string SettingAccessToken = "AccessToken";
        private const string SettingRefreshToken = "RefreshToken";
        private const string SettingExpiresAtUtc = "ExpiresAtUtc";

        /// <summary>
        /// Data type and key under which each sent envelope ID is saved against a quote;
        /// GetRemoteEnvelopeIdsAsync queries by the same pair, so changing either value hides
        /// envelopes already stored.
        /// </summary>
        private const string EnvelopeIdPluginDataType = "DocuSignEnvelopeId";
        private const string EnvelopeIdPluginDataKey = "EnvelopeId";
		/// <summary>
		/// Setting keys holding comma-separated allow-lists that CanSendForSignature checks against
		/// the document name, quote status and quote stage.
		/// </summary>
		internal const string SpecificDocumentsSettingKey = "SpecificDocuments";
		internal const string SpecificStatusesSettingKey = "SpecificStatuses";
		internal const string SpecificStagesSettingKey = "SpecificStages";	
        /// <summary>
        /// Plugin data type for the email-to-user-ID map; FetchAndStoreDocuSignUsersAsync deletes
        /// every item of this type before saving a fresh set.
        /// </summary>
        private const string UserMapDataType = "DocuSignUserMap";

		/// <summary>
		/// Separate settings store for per-user values such as tokens, fetched for the session
		/// user; integration-wide values are read through the inherited _settingsStorage.
		/// </summary>
		private SytaBex.ClientAPI.Utility.SettingsStorage _userSettingsStorage;
        /// <summary>
        /// Created once by EnsureConfiguredAsync, but its credentials and OAuth path are reassigned
        /// on every call, so changed settings take effect without rebuilding it.
        /// </summary>
        private DocuSignSDKWrapper _sdk;
        private DocuSignIntegrationSettings _integrationSettings;

        public DocuSignService()
        {
            // Chooses the form-field export style used when the document for signing is generated.
            DigitalSigningExportFormat = PDFFormFieldSettings.FieldExportStyle.FDFProcessingInstruction;
        }

        /// <summary>
        /// Used as the plugin ID for both settings stores, all plugin data and plugin logging.
        /// </summary>
        internal override string IntegrationId => StaticIntegrationIDs.DocuSignIntegrationId;

		public override string ServiceName => "DocuSign";
		public override string ServiceDescription => "DocuSign Digital Signing Service";
        public override System.Uri LogoUri => new System.Uri("pack://application:,,,/Plugins/DocuSign/docusign-logo.png");
        public override System.Uri SquareLogoUri => new System.Uri("pack://application:,,,/Plugins/DocuSign/docusign-logo-square.png");

        /// <summary>
        /// Any single failing filter makes the quote ineligible; the filters are checked in
        /// document, status, stage order and only the first failure is logged.
        /// </summary>
        public override async Task<bool> CanSendForSignature(string quoteNumber, int quoteId, string documentName, string status, string stage)
		{
			await EnsureConfiguredAsync();
			
			
			// Get plugin settings for specific documents, statuses and stages
			string specificDocuments = _settingsStorage.GetSettingValue<string>(SpecificDocumentsSettingKey, null);
			string specificStatuses = _settingsStorage.GetSettingValue<string>(SpecificStatusesSettingKey, null);
			string specificStages = _settingsStorage.GetSettingValue<string>(SpecificStagesSettingKey, null);
			
			
			// Check if the document name matches any of the specific documents (null/empty filter means all allowed)
			if (!MatchesFilter(documentName, specificDocuments))
			{
				logger.Trace("Can't send quote for signature. Document '{0}' for quote '{1}' is not in the list of specific documents: {2}", documentName, quoteNumber, specificDocuments);
				return false;
			}
			
			// Check if the status matches any of the specific statuses (null/empty filter means all allowed)
			if (!MatchesFilter(status, specificStatuses))
			{
				logger.Trace("Can't send quote for signature. Status '{0}' for quote '{1}' is not in the list of specific statuses: {2}", status, quoteNumber, specificStatuses);
				return false;
			}
			
			// Check if the stage matches any of the specific stages (null/empty filter means all allowed)
			if (!MatchesFilter(stage, specificStages))
			{
				logger.Trace("Can't send quote for signature. Stage '{0}' for quote '{1}' is not in the list of specific stages: {2}", stage, quoteNumber, specificStages);
				return false;
			}
			
			logger.Trace("Can send quote for signature. Document '{0}' for quote '{1}' is valid for sending to DocuSign", documentName, quoteNumber);
			return true;
		}

		/// <summary>
		/// Checks if an item matches a filter that may contain multiple comma-separated values.
		/// If filter is null or empty, returns true (no restriction).
		/// </summary>
		/// <param name="item">The item to check</param>
		/// <param name="filter">The filter string, may contain comma-separated values</param>
		/// <returns>True if the item matches any value in the filter, or if filter is null/empty</returns>
		private bool MatchesFilter(string item, string filter)
		{
			// If no filter is set, allow all items
			if (string.IsNullOrEmpty(filter))
				return true;
			
			// Split the filter by comma and check if any value matches (case-insensitive)
			var allowedValues = filter.Split(',').Select(f => f.Trim());
			// Example: filter "Quote, Order " splits into "Quote" and "Order" after trimming, so
			// item "order" matches; a null item never matches a non-empty filter because Equals
			// with null is false.
			return allowedValues.Any(f => f.Equals(item, System.StringComparison.InvariantCultureIgnoreCase));
		}



		/// <summary>
		/// Unknown and any unlisted type fall back to a Text tab, and both combo variants become a
		/// List tab.
		/// </summary>
		private DocuSignFieldType DocusignTypeFromPDFForm(PDFFormField.PDFFieldType t)
        {
            return t switch
            {
                PDFFormField.PDFFieldType.Unknown => DocuSignFieldType.Text,
                PDFFormField.PDFFieldType.Text => DocuSignFieldType.Text,
                PDFFormField.PDFFieldType.Combo => DocuSignFieldType.List,
                PDFFormField.PDFFieldType.ComboText => DocuSignFieldType.List,
                PDFFormField.PDFFieldType.Check => DocuSignFieldType.Check,
                PDFFormField.PDFFieldType.Radio => DocuSignFieldType.Radio,
                PDFFormField.PDFFieldType.Label => DocuSignFieldType.Label,
                PDFFormField.PDFFieldType.FullName => DocuSignFieldType.FullName,
                PDFFormField.PDFFieldType.FirstName => DocuSignFieldType.FirstName,
                PDFFormField.PDFFieldType.LastName => DocuSignFieldType.LastName,
                PDFFormField.PDFFieldType.Email => DocuSignFieldType.Email,
                PDFFormField.PDFFieldType.Company => DocuSignFieldType.Company,
                PDFFormField.PDFFieldType.Title => DocuSignFieldType.Title,
                PDFFormField.PDFFieldType.DateTime => DocuSignFieldType.Date,
                PDFFormField.PDFFieldType.DateSigned => DocuSignFieldType.DateSigned,
                _ => DocuSignFieldType.Text
            };
        }


        /// <summary>
        /// Converts generated fields into envelope anchor tabs in three passes: every non-radio
        /// field becomes one tab, combo tabs then receive their item lists, and finally each radio
        /// group expands into one tab per option. A null or empty list adds nothing.
        /// </summary>
        private void AddGeneratedPDFFormFieldsToRequest(DocuSignEnvelopeCreateRequest signingRequest, IList<PDFFormField> fields)
        {
            if (fields == null || !fields.Any()) return;
                    
            // Each tab uses the field's internal identifier as both anchor text and unique ID.
            // Width and height are rounded up and sent as strings, so 12.2 becomes "13". A missing
            // signer index means signer 1, and Selected is true only for the exact lowercase
            // values "true" or "yes".
            signingRequest.FormFields.AddRange(
                fields.Where(f => f.FieldType != PDFFormField.PDFFieldType.Radio)
                    .Select(f => new FormField(f.Name)
                    {
                        FormFieldInfo = new AnchorTabInfo
                        {
                            FieldName = f.Name,
                            AnchorText = f.InternalIdentifier,
                            SignerNumber = f.SignerIndex ?? 1,
                            Width = $"{Math.Ceiling(f.Position.Width)}",
                            Height = $"{Math.Ceiling(f.Position.Height)}",
                            Required = f.Attributes?.Required ?? false,
                            ReadOnly = f.Attributes?.ReadOnly == true || f.Attributes?.DigitalSigningReadOnly == true,
                            Selected = f.Value == "true" || f.Value == "yes",
                            Value = f.Value,
                            UniqueID = f.InternalIdentifier,
                            DocuSignFieldType = DocusignTypeFromPDFForm(f.FieldType)
                        }
                    })
            );

            // Combo tabs are found again by field name in the request, so with duplicate names
            // only the first matching tab gets the items; a null item list becomes an empty list.
            foreach (var c in fields.Where(ff => 
                ff.FieldType == PDFFormField.PDFFieldType.ComboText 
                || ff.FieldType == PDFFormField.PDFFieldType.Combo))
            {
                var comboField = c as ComboFormField;
                var formField = signingRequest.FormFields.FirstOrDefault(ff => ff.Name == comboField.Name);
                var tabInfo = formField?.FormFieldInfo;
                if(tabInfo != null) tabInfo.ComboItems = comboField.ComboItems?.ToList() ?? new List<string>();
            }
    
            // Radio groups were left out of the first pass; here each option becomes its own tab,
            // taking its own position, signer and value, with RadioGroupName set to the group's
            // name to tie the options together.
            foreach (var radioGroup in fields.Where(ff => ff.FieldType == PDFFormField.PDFFieldType.Radio))
            {
                var radio = radioGroup as RadioFormField;
                foreach(var option in radio.Options)
                {
                    signingRequest.FormFields.Add(
                        new FormField(option.Name)
                        {
                            FormFieldInfo = new AnchorTabInfo
                            {
                                FieldName = option.Name,
                                AnchorText = option.InternalIdentifier,
                                SignerNumber = option.SignerIndex ?? 1,
                                Width = $"{Math.Ceiling(option.Position.Width)}",
                                Height = $"{Math.Ceiling(option.Position.Height)}",
                                Required = option.Attributes?.Required ?? false,
                                ReadOnly = option.Attributes?.ReadOnly == true || option.Attributes?.DigitalSigningReadOnly == true,
                                Selected = option.Value == "true" || option.Value == "yes",
                                RadioGroupName = radio.Name,
                                Value =  option.Value,
                                UniqueID = option.InternalIdentifier,
                                DocuSignFieldType = DocusignTypeFromPDFForm(option.FieldType)
                            }
                        }
                    );
                }
            }
        }


        /// <summary>
        /// Steps in order: validate inputs, configure, refresh tokens, generate the PDF while
        /// capturing its fields, build the request, add the fields as tabs, then create the
        /// envelope and record its ID. Validation and configuration failures throw, a blank
        /// document returns null, and errors from envelope creation come back as an Error response.
        /// </summary>
        public override async Task<IDocumentSignatureRequestResponse> SendForSignature(string quoteNumber, int quoteId, string documentName, string message, IEnumerable<ISignatureParticipant> participants, bool asDraft)
		{
			ValidateDocument(documentName, participants);

			// ValidateDocument has already thrown if there are no signers, so this list is
			// non-null and non-empty here.
			var signingParticipants = participants?.Where(p => p.ParticipantType == SignatureParticipantType.Signer).ToList();
			int countOfSignaturesNeeded = signingParticipants.Count;

			await EnsureConfiguredAsync();
			await PrepareLogging<DocuSignService>(IntegrationId);

            var userTokenSet = await GetAndEnsureUserTokenAsync();

            IList<PDFFormField> pdfFieldsCreated = null;
			// The callback captures the form fields created during PDF generation so they can
			// become tabs once the request exists; blank content ends the send with null before
			// anything is sent.
			string documentContent = await GetDocumentContentAsBase64(documentName, countOfSignaturesNeeded, logger, (fields) => { pdfFieldsCreated = fields;  });
			if(string.IsNullOrWhiteSpace(documentContent)) 	
			{
				logger.Error("Failed to create document for DocuSign");
				return null;
			}

            // A draft asks for status "created", leaving the envelope unsent; otherwise the
            // configured creation mode decides the requested status.
            string requestStatus = asDraft ? "created" : _integrationSettings.EnvelopeCreationMode;

            DocuSignEnvelopeCreateRequest createRequest = new DocuSignEnvelopeCreateRequest
            {
                EmailSubject = DocuSignDocumentName(quoteNumber, documentName) ?? "",
                EmailBlurb = message,
				DocumentBase64 = documentContent,
				DocumentName = DocuSignDocumentName(quoteNumber, documentName),
                FileExtension = "pdf",
                Signers = signingParticipants.Select(p => new DocuSignSigner
				{
                    Email = p.Email,
					Name = p.FirstName + " " + p.LastName,
                    SignOrder = p.SignOrder
				}).ToList(),
                RequestedStatus = requestStatus
            };



			// Must run after the request is built because it appends to its FormFields; if the
			// generator never invoked the callback, pdfFieldsCreated stays null and no tabs are
			// added.
			AddGeneratedPDFFormFieldsToRequest(createRequest, pdfFieldsCreated);

			
            // Writes a debug entry linked to the quote, with the quote number and quoted document
            // name as detail.
            _pluginLogger.Log(Microsoft.Extensions.Logging.LogLevel.Debug, new SytaBex.Models.Plugins.LogItem() { 
				Message = "Sending document to DocuSign", 
				fidDataLink = quoteId, 
				LinkType = LogItem.LinkTypeEnum.Quote, 
				Detail = quoteNumber + " `" + documentName + "`" });

            try
            {
                var summary = await _sdk.CreateEnvelopeAsync(
                    _integrationSettings.ApiBaseUrl, _integrationSettings.AccountId, userTokenSet, 
                    createRequest, CancellationToken.None);
				
				// The envelope ID is saved only when one came back; without it, later status,
				// event and count lookups for this quote cannot find the envelope.
				if(!string.IsNullOrWhiteSpace(summary?.EnvelopeId))
				{
					await SaveEnvelopeIdToQuote(quoteId, quoteNumber, summary.EnvelopeId);
				}

				return new DocumentSignatureRequestResponse
				{
					IntegrationId = IntegrationId,
					ResponseStatus = DocumentSignatureRequestResponseStatus.Success,
					DocumentId = summary?.EnvelopeId,
					DocumentName = documentName,
					Status = summary?.Status,
					Message = null,
					Success = true
				};
            }
            catch (Exception ex)
            {
                // Only envelope creation and saving the ID sit inside this try; the exception
                // message is passed back in the response's Message.
                logger.Error(ex, "Error sending document to DocuSign");
				return new DocumentSignatureRequestResponse
				{
					IntegrationId = IntegrationId,
					ResponseStatus = DocumentSignatureRequestResponseStatus.Error,
					DocumentId = null,
					DocumentName = documentName,
					Status = "error",
					Message = ex.Message,
					Success = false
				};
			}
		}

		/// <summary>
		/// Without an explicit ID, the last envelope ID stored for the quote is used, meaning the
		/// last item the plugin-data query returns. No stored ID yields Error without contacting
		/// DocuSign, and remote failures are logged and also reported as Error.
		/// </summary>
		public override async Task<DocumentSignatureRequestResponseStatus> GetStatus(string quoteNumber, int quoteId, string remoteDocumentId = null)
		{
			await EnsureConfiguredAsync();
			
			if(string.IsNullOrEmpty(remoteDocumentId))
			{
				// GetRemoteEnvelopeIdsAsync returns an empty sequence rather than null, so
				// LastOrDefault yields null when nothing is stored, which the next check turns
				// into Error.
				remoteDocumentId = await GetRemoteEnvelopeIdsAsync(quoteNumber).ContinueWith(t => t.Result.LastOrDefault());
			}
			
			if(string.IsNullOrEmpty(remoteDocumentId))	return DocumentSignatureRequestResponseStatus.Error;

			var tokenSet = await GetAndEnsureUserTokenAsync();
			try
			{
				var env = await _sdk.GetEnvelopeAsync(
                    _integrationSettings.ApiBaseUrl, _integrationSettings.AccountId, tokenSet, 
                    remoteDocumentId, CancellationToken.None);

				// A null envelope passes null status text to the converter.
				return StatusFromDocuSignStatusText(env?.Status);
			}
			catch(Exception ex)
			{
				logger.Error(ex, "Error getting envelope status from DocuSign");
				return DocumentSignatureRequestResponseStatus.Error;
			}
		}

        /// <summary>
        /// Retrieves DocuSign users and stores a mapping of email to DocuSign user id using plugin data.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The number of users stored.</returns>
        public async Task<int> FetchAndStoreDocuSignUsersAsync(CancellationToken cancellationToken)
        {
            await EnsureConfiguredAsync().ConfigureAwait(false);
            await PrepareLogging<DocuSignService>(IntegrationId).ConfigureAwait(false);

            var tokenSet = await GetAndEnsureUserTokenAsync().ConfigureAwait(false);

            // A null or empty user list returns 0 before anything is deleted, so the existing map
            // survives an empty fetch.
            var users = await _sdk.GetUsersAsync(tokenSet, cancellationToken).ConfigureAwait(false);
            if (users == null || users.Count == 0)
                return 0;
            
            // The map is replaced as a whole: existing items of this type are deleted first, so
            // users no longer returned drop out of the map.
            await Global.APIClient.Plugins.DeletePluginDataMatchingQueryOptions(
                IntegrationId, new DataQueryOptions { DataType = UserMapDataType }).ConfigureAwait(false);

            // Users missing an email or ID are skipped and not counted. Keys are trimmed and
            // lowercased, so emails that differ only in case or surrounding spaces produce the
            // same key.
            var items = users
                .Where(u => !string.IsNullOrWhiteSpace(u.Email) && !string.IsNullOrWhiteSpace(u.UserId))
                .Select(u => new SytaBex.Models.Plugins.DataItem
                {
                    DataType = UserMapDataType,
                    Key = u.Email.Trim().ToLowerInvariant(),
                    Data = u.UserId.Trim()
                })
                .ToList();

            await Global.APIClient.Plugins.SavePluginData(IntegrationId, items).ConfigureAwait(false);

            return items.Count;
        }

		/// <summary>
		/// Creates the storage objects and settings object on first use, then on every call reloads
		/// integration settings and the session user's settings. It checks that the four required
		/// values are present and pushes them into the SDK wrapper, and throws a plain Exception
		/// when any is blank, before the SDK is created or updated.
		/// </summary>
		private async Task EnsureConfiguredAsync()
        {
            if(_settingsStorage == null) _settingsStorage = new SytaBex.ClientAPI.Utility.SettingsStorage(Global.APIClient.Plugins, IntegrationId);
            if(_integrationSettings == null) _integrationSettings = new DocuSignIntegrationSettings();
            
            // Load integration-level settings (Account ID, API Endpoint, Client ID, Secret)
            await _integrationSettings.LoadFromSettingsStorageAsync(_settingsStorage, false);

            // Built like _settingsStorage but kept as a separate instance and fetched with the
            // session user's ID, so per-user tokens are read from it.
            if(_userSettingsStorage == null) _userSettingsStorage = new SytaBex.ClientAPI.Utility.SettingsStorage(Global.APIClient.Plugins, IntegrationId);
            // Load user-level OAuth tokens
            await _userSettingsStorage.FetchSettings(false, Global.Session.UserID);

            // Validate configuration
            if (string.IsNullOrWhiteSpace(_integrationSettings.AccountId) ||
                string.IsNullOrWhiteSpace(_integrationSettings.ApiBaseUrl) ||
                string.IsNullOrWhiteSpace(_integrationSettings.ClientId) ||
                string.IsNullOrWhiteSpace(_integrationSettings.ClientSecret))
            {
                throw new Exception("DocuSign credentials not configured properly (AccountId, ApiEndpoint, ClientId, ClientSecret).");
            }

            if(_sdk == null) _sdk = new DocuSignSDKWrapper(NullLoggerFactory.Instance);
            _sdk.ClientId = _integrationSettings.ClientId;
            _sdk.Secret = _integrationSettings.ClientSecret;
            _sdk.OAuthBasePath = _integrationSettings.OAuthBasePath;
            // Lets the SDK open a URL in the system's default browser; UseShellExecute is needed
            // for Process.Start to open a URL rather than treat it as an executable.
            _sdk.OpenBrowserAction = url => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Builds a token set from the three per-user values already loaded; any missing value
        /// comes back null, and the expiry stays the string that was stored.
        /// </summary>
        private DocuSignTokenSet TokenSetFromUserSettings()
        {
            int userId = Global.Session.UserID;
            return new DocuSignTokenSet
            {
                AccessToken = _userSettingsStorage.GetSettingValue<string>(SettingAccessToken, userId, null),
                RefreshToken = _userSettingsStorage.GetSettingValue<string>(SettingRefreshToken, userId, null),
                ExpiresAtUtc = _userSettingsStorage.GetSettingValue<string>(SettingExpiresAtUtc, userId, null)
            };
        }

        /// <summary>
        /// Loads the stored tokens and fetches again with true if any of the three is blank. It
        /// then passes them to the SDK's EnsureUserTokenAsync with a 30-second limit and writes the
        /// result back only when it differs, returning the ensured set.
        /// </summary>
        private async Task<DocuSignTokenSet> GetAndEnsureUserTokenAsync()
        {
            int userId = Global.Session.UserID;
            await _userSettingsStorage.FetchSettings(false, userId);
            var current = TokenSetFromUserSettings();

            // The rebuilt set is passed on even if it is still incomplete, leaving the SDK call to
            // deal with it.
            if (string.IsNullOrWhiteSpace(current.AccessToken) || string.IsNullOrWhiteSpace(current.RefreshToken) || string.IsNullOrWhiteSpace(current.ExpiresAtUtc))
            {
                await _userSettingsStorage.FetchSettings(true, userId);
                current = TokenSetFromUserSettings();
            }

            // Caps the SDK call at 30 seconds through the cancellation token.
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            var ensured = await _sdk.EnsureUserTokenAsync(current, cancellationTokenSource.Token);

            // An ordinal comparison of all three values detects any change; unchanged tokens skip
            // the database write and save.
            bool changed = !string.Equals(current.AccessToken, ensured.AccessToken, StringComparison.Ordinal)
                           || !string.Equals(current.RefreshToken, ensured.RefreshToken, StringComparison.Ordinal)
                           || !string.Equals(current.ExpiresAtUtc, ensured.ExpiresAtUtc, StringComparison.Ordinal);

            if (changed)
            {
                // All three values go to database storage with the per-user encryption option and
                // are persisted together by the single SaveSettings call.
                _userSettingsStorage.SetSettingValue<string>(SettingAccessToken, userId, ensured.AccessToken, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Database, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.EncryptedWithPerUserPasswordFallbackToUnisonKey);
                _userSettingsStorage.SetSettingValue<string>(SettingRefreshToken, userId, ensured.RefreshToken, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Database, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.EncryptedWithPerUserPasswordFallbackToUnisonKey);
                _userSettingsStorage.SetSettingValue<string>(SettingExpiresAtUtc, userId, ensured.ExpiresAtUtc, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsStorage.Database, SytaBex.ClientAPI.Utility.SettingsStorage.IntegrationSettingsProtection.EncryptedWithPerUserPasswordFallbackToUnisonKey);
                await _userSettingsStorage.SaveSettings();
            }

            return ensured;
        }

		/// <summary>
		/// An explicit remoteDocumentId yields a one-item list. Otherwise the method returns all
		/// IDs stored for the quote, or null with an error log when none exist, which GetEvents
		/// treats as no events.
		/// </summary>
		private async Task<List<string>> EnvelopeIdsForQuote(string quoteNumber, string remoteDocumentId = null)
		{
			List<string> envelopeIdsToFetch = new List<string>();
			if(string.IsNullOrEmpty(remoteDocumentId))
			{
				var remoteEnvelopeIds = await GetRemoteEnvelopeIdsAsync(quoteNumber);
				if(remoteEnvelopeIds == null || !remoteEnvelopeIds.Any())
				{
					logger.Error("No remote envelope IDs found");
					return null;
				}
				
				envelopeIdsToFetch.AddRange(remoteEnvelopeIds);
			}
			else
			{
				envelopeIdsToFetch.Add(remoteDocumentId);
			}
			
			return envelopeIdsToFetch;
		}

		/// <summary>
		/// Counts envelope IDs stored for the quote, so each send that returned and saved an ID
		/// counts once; no token is requested and no envelope is fetched.
		/// </summary>
		public override async Task<int> GetDocumentSendCount(string quoteNumber, int quoteId)
		{
			await EnsureConfiguredAsync();
			var remoteEnvelopeIds = await GetRemoteEnvelopeIdsAsync(quoteNumber);
			return remoteEnvelopeIds?.Count() ?? 0;
		}

		/// <summary>
		/// Builds a timeline per envelope from the envelope's own dates plus its audit history and
		/// sorts each envelope's events by time. Envelopes are appended in lookup order, so the
		/// combined list is grouped by envelope, not sorted overall. Blank IDs and null envelopes
		/// are skipped, and SDK exceptions are not caught here.
		/// </summary>
		public override async Task<IEnumerable<IDocumentSigningEvent>> GetEvents(string quoteNumber, int quoteId, string remoteDocumentId = null)
		{
			await EnsureConfiguredAsync();
            var userTokenSet = await GetAndEnsureUserTokenAsync();
			
			List<string> envelopeIdsToFetch = await EnvelopeIdsForQuote(quoteNumber, remoteDocumentId);
	
			List<DocumentSigningEvent> events = new List<DocumentSigningEvent>();
			if (envelopeIdsToFetch == null)
				return events;
			foreach(var envelopeId in envelopeIdsToFetch)
			{
				if (string.IsNullOrEmpty(envelopeId))
				{
					logger.Warn("Envelope ID is null or empty");
					continue;
				}
				var docuSignEnvelope = await _sdk.GetEnvelopeAsync(
                    _integrationSettings.ApiBaseUrl, _integrationSettings.AccountId, userTokenSet, 
                    envelopeId, CancellationToken.None);
				if (docuSignEnvelope == null)
				{
					logger.Error("DocuSign envelope is null for envelope ID {0}", envelopeId);
					continue;
				}
				var thisEnvelopeEvents = (await EventsFromDocuSignEnvelope(docuSignEnvelope)).ToList();

                var auditItems = await _sdk.GetEnvelopeHistoryAsync(
                    _integrationSettings.ApiBaseUrl, _integrationSettings.AccountId, userTokenSet, 
                    envelopeId, CancellationToken.None);
				// Each audit entry's action supplies both the short message and the event type,
				// and the entry's own message becomes the detail.
				foreach (var item in auditItems)
				{
					var signingEvent = new DocumentSigningEvent();
					signingEvent.Timestamp = item.EventTimestamp;
					signingEvent.DocumentName = docuSignEnvelope.DocName;
					signingEvent.RemoteDocumentId = docuSignEnvelope.EnvelopeId;

					signingEvent.UserName = item.UserName;
					signingEvent.Message = item.Action;
					signingEvent.DetailedMessage = item.Message;
					signingEvent.EventType = EventTypeFromAction(item.Action);
					
					thisEnvelopeEvents.Add(signingEvent);
				}

				// Sorting interleaves the derived created, sent and status events with audit
				// entries; for example, a created event at 09:00 moves after an audit entry at
				// 08:59.
				thisEnvelopeEvents = thisEnvelopeEvents.OrderBy(e => e.Timestamp).ToList();
				events.AddRange(thisEnvelopeEvents);
			}

			return events;
		}

		/// <summary>
		/// Derives up to four events from the envelope's dates: Created, Sent, a current-status
		/// event and, for a signed envelope, DocumentAvailable. Each is added only when its date is
		/// present, and all times are converted to local time.
		/// </summary>
		private async Task<IEnumerable<DocumentSigningEvent>> EventsFromDocuSignEnvelope(DocuSignEnvelopeInfo docuSignEnvelope)
		{
			List<DocumentSigningEvent> events = new List<DocumentSigningEvent>();
			
			if (docuSignEnvelope.CreatedDateTime != null)
			{
				var creationEvent = new DocumentSigningEvent
				{
					EventType = DocumentSigningEventType.Created,
					Timestamp = docuSignEnvelope.CreatedDateTime.Value.ToLocalTime().DateTime,
					DocumentName = docuSignEnvelope.DocName,
					RemoteDocumentId = docuSignEnvelope.EnvelopeId,
					UserName = docuSignEnvelope.SenderUserName,
					Message = "Envelope created"
				};
				events.Add(creationEvent);
			}

			if (docuSignEnvelope.SentDateTime != null)
			{
				var sentEvent = new DocumentSigningEvent
				{
					EventType = DocumentSigningEventType.Sent,
					Timestamp = docuSignEnvelope.SentDateTime.Value.ToLocalTime().DateTime,
					DocumentName = docuSignEnvelope.DocName,
					RemoteDocumentId = docuSignEnvelope.EnvelopeId,
					UserName = docuSignEnvelope.SenderUserName,
					Message = "Envelope sent to recipients"
				};
				events.Add(sentEvent);
			}

			if (docuSignEnvelope.StatusChangedDateTime != null)
			{
				var currentStatus = StatusFromDocuSignStatusText(docuSignEnvelope.Status);
				// The status event's type follows the envelope's current status, and its Data
				// holds the whole envelope serialized to JSON.
				var eventTypeStatus = EventTypeFromResponseStatus(currentStatus);
				
				var statusEvent = new DocumentSigningEvent
				{
					EventType = eventTypeStatus,
					Timestamp = docuSignEnvelope.StatusChangedDateTime.Value.ToLocalTime().DateTime,
					DocumentName = docuSignEnvelope.DocName,
					RemoteDocumentId = docuSignEnvelope.EnvelopeId,
					UserName = docuSignEnvelope.SenderUserName,
					Message = $"Current envelope status: {docuSignEnvelope.Status}",
					Data = JsonConvert.SerializeObject(docuSignEnvelope)
				};
				events.Add(statusEvent);

				
				// If envelope is completed, add a DocumentAvailable event
				if (currentStatus == DocumentSignatureRequestResponseStatus.Signed)
				{
					// Uses the completion time when present, otherwise the status-change time. It
					// carries a REST path to the combined document and a delegate to
					// DownloadDocumentAsync, so the file can be fetched later through this
					// service.
					var documentAvailableEvent = new DocumentSigningEvent
					{
						EventType = DocumentSigningEventType.DocumentAvailable,
						Timestamp = docuSignEnvelope.CompletedDateTime?.ToLocalTime().DateTime 
                            ?? docuSignEnvelope.StatusChangedDateTime.Value.ToLocalTime().DateTime,
						DocumentName = docuSignEnvelope.DocName,
						RemoteDocumentId = docuSignEnvelope.EnvelopeId,
						UserName = docuSignEnvelope.SenderUserName,
						Message = "Signed document is now available for download",
						DetailedMessage = "All recipients have signed the document",
						DownloadUrl = $"{_integrationSettings.ApiBaseUrl}/v2.1/accounts/{_integrationSettings.AccountId}/envelopes/{docuSignEnvelope.EnvelopeId}/documents/combined",
                        DownloadDocumentAsyncAction = DownloadDocumentAsync
					};
					events.Add(documentAvailableEvent);
				}
			}

			return events;
		}

		/// <summary>
		/// Download delegate attached to DocumentAvailable events; the token is refreshed first,
		/// and an event without an envelope ID then yields null.
		/// </summary>
		private async Task<Stream> DownloadDocumentAsync(IDocumentSigningEvent docSigningEvent)
		{
            var userTokenSet = await GetAndEnsureUserTokenAsync().ConfigureAwait(false);
			if(!string.IsNullOrEmpty(docSigningEvent.RemoteDocumentId))
			{
                return await _sdk.DownloadCombinedAsync(
                    _integrationSettings.ApiBaseUrl, _integrationSettings.AccountId, userTokenSet, 
                    docSigningEvent.RemoteDocumentId, CancellationToken.None);
			}
			return null;
		}

		/// <summary>
		/// Returns the Data values of items saved by SaveEnvelopeIdToQuote for this quote number,
		/// in the order the query returns them; no items give an empty sequence, never null.
		/// </summary>
		private async Task<IEnumerable<string>> GetRemoteEnvelopeIdsAsync(string quoteNumber)
		{
			var pluginDataItems = await Global.APIClient.Plugins.GetPluginData(
				IntegrationId, 
				new DataQueryOptions 
				{ 
					QuoteNumber = quoteNumber, 
					DataType = EnvelopeIdPluginDataType, 
					KeyEquals = EnvelopeIdPluginDataKey 
				});

			var remoteEnvelopeIds = pluginDataItems?.Select(d => d.Data).ToList();
			if(remoteEnvelopeIds == null || remoteEnvelopeIds.Count == 0)
			{
				logger.Debug("No remote envelope IDs found");
				return Enumerable.Empty<string>();
			}
			
			return remoteEnvelopeIds;
		}

		/// <summary>
		/// Throws DocumentValidationException unless there is a document name, at least one Signer
		/// participant and an Owner participant with a non-blank email. The owner is required even
		/// though only signers are placed in the request.
		/// </summary>
		private void ValidateDocument(string documentName, IEnumerable<ISignatureParticipant> participants)
		{
			if(string.IsNullOrEmpty(documentName))
			{
				throw new DocumentValidationException("Document name is empty");
			}
			var signingParticipants = participants?.Where(p => p.ParticipantType == SignatureParticipantType.Signer).ToList();
			if(signingParticipants == null || signingParticipants.Count == 0)
			{
				string msg = @$"No signing participants found with a role of `Signer`";
				throw new DocumentValidationException(msg);
			}
			string ownerEmail = participants?.FirstOrDefault(p => p.ParticipantType == SignatureParticipantType.Owner)?.Email;
			if(string.IsNullOrWhiteSpace(ownerEmail))
			{
				string msg = @$"No owner email provided";
				throw new DocumentValidationException(msg);
			}
		}

		/// <summary>
		/// Example: document "Proposal", quote "Q100" and Quote.Version 3 give "Proposal-Q100-v3",
		/// so the result is never null.
		/// </summary>
		private string DocuSignDocumentName(string quoteNumber, string docName)
		{
			return $"{docName}-{quoteNumber}-v{Quote.Version}";
		}

        /// <summary>
        /// Saves one plugin-data item linking the envelope ID to the quote's ID and number, under
        /// the data type and key that GetRemoteEnvelopeIdsAsync queries.
        /// </summary>
        private async Task SaveEnvelopeIdToQuote(int quoteId, string quoteNumber, string envelopeId)
        {
            await Global.APIClient.Plugins.SavePluginData(IntegrationId, new DataItem[] 
            {   
                new DataItem() 
                {   
                    DataType = EnvelopeIdPluginDataType, 
                    Key = EnvelopeIdPluginDataKey, 
                    fidQuote = quoteId, 
                    QuoteNumber = quoteNumber, 
                    Data = envelopeId
                }
            });
        }
    }
}
