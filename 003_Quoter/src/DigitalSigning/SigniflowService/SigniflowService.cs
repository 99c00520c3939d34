/*
 * Sends quote documents to the Signiflow signing service and reads their progress back.
 * CanSendForSignature decides from configured filters whether a document may be sent.
 * SendForSignature uploads the document with its signers and stores the returned document id as
 * plugin data on the quote. GetStatus, GetEvents and GetDocumentSendCount later read those stored
 * ids back through GetRemoteDocumentIdsAsync. Every public method first calls PrepareSigniflowAPI,
 * which loads settings and builds the shared SigniflowAPI wrapper once per instance. GetStatus and
 * the event list both turn Signiflow status text into results through
 * StatusFromSigniflowStatusText.
 */
using System.Text;
using System.Text.Json;
using SytaBex.ClientAPI.Utility;
using SytaBex.DocSigningInterface;
using SytaBex.Models.Plugins;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NLog;
using QuoteTemplateGenerator.PDFForms;
using Signiflow;
using Signiflow.SigniflowModels;
using ILogger = NLog.ILogger;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Quoter.DigitalSigning.SigniflowService;

public class SigniflowService : SigningService
{
	/// <summary>
	/// Each of these settings holds a comma-separated list of allowed values, and an empty or
	/// missing setting turns that filter off so every value passes.
	/// </summary>
	private const string SpecificDocumentsSettingKey = "SpecificDocuments";
	private const string SpecificStatusesSettingKey = "SpecificStatuses";
	private const string SpecificStagesSettingKey = "SpecificStages";
	
	/// <summary>
	/// Writes trace and error diagnostics, while entries tied to a specific quote go through
	/// _pluginLogger instead.
	/// </summary>
	private readonly ILogger logger = LogManager.GetCurrentClassLogger();
	
	/// <summary>
	/// Stays null until PrepareSigniflowAPI succeeds, then is reused by every later call on this
	/// instance.
	/// </summary>
	private SigniflowAPIWrapper SigniflowAPI { get; set; } = null;
    

	public SigniflowService()
	{
		// Selects AcroForm as the export style for form fields in documents prepared for signing.
		DigitalSigningExportFormat = PDFFormFieldSettings.FieldExportStyle.AcroForm;
	}

	internal override string IntegrationId => StaticIntegrationIDs.SigniflowIntegrationId;
	public override string ServiceName => "Signiflow";
	public override string ServiceDescription => "Signiflow Digital Signing Service";
	public override Uri LogoUri => new Uri("pack://application:,,,/img/signiflow.jpg");

	/// <summary>
	/// Although drafts are reported as unsupported, SendForSignature still maps asDraft to a
	/// document whose email is not sent.
	/// </summary>
	public override bool SupportsDraftMode => false;
	
	public override async Task<bool> CanSendForSignature(string quoteNumber, int quoteId, string documentName, string status,
	                                                     string stage)
	{
		// Must run first because it fetches the settings that the three filter lookups below read.
		await PrepareSigniflowAPI();
		
		var specificDocuments = _settingsStorage.GetSettingValue<string>(SpecificDocumentsSettingKey);
		var specificStatuses = _settingsStorage.GetSettingValue<string>(SpecificStatusesSettingKey);
		var specificStages = _settingsStorage.GetSettingValue<string>(SpecificStagesSettingKey);

		// The filters are checked in order, document then status then stage, and the first one
		// that fails returns false.
		if (!MatchesFilter(documentName, specificDocuments))
		{
			logger.Trace("Can't send quote for signature. Document '{0}' for quote '{1}' is not in the list of specific documents: {2}", documentName, quoteNumber, specificDocuments);
			return false;
		}
		
		if (!MatchesFilter(status, specificStatuses))
		{
			logger.Trace("Can't send quote for signature. Status '{0}' for quote '{1}' is not in the list of specific statuses: {2}", status, quoteNumber, specificStatuses);
			return false;
		}
		
		if (!MatchesFilter(stage, specificStages))
		{
			logger.Trace("Can't send quote for signature. Stage '{0}' for quote '{1}' is not in the list of specific stages: {2}", stage, quoteNumber, specificStages);
			return false;
		}
		
		logger.Trace("Can send quote for signature. Document '{0}' for quote '{1}' is valid for sending to DocuSign", documentName, quoteNumber);
		return true;
	}
	
	/// <summary>
	/// Splits the filter on commas, trims each entry and compares case-insensitively, so the filter
	/// "Quote, Proposal" accepts the item "proposal". A null or empty filter accepts anything, but
	/// a filter with a trailing comma such as "A," adds an empty entry that matches only an empty
	/// item.
	/// </summary>
	private bool MatchesFilter(string item, string filter)
	{
		if(string.IsNullOrEmpty(filter))
			return true;
		else
		{
			var filterList = filter.Split(',').Select(f => f.Trim());
			
			return filterList.Any(f => f.Equals(item, StringComparison.InvariantCultureIgnoreCase));
		}
	}
	


	public override async Task<IDocumentSignatureRequestResponse?> SendForSignature(string quoteNumber, int quoteId, string documentName,
	                                                                                string? message, IEnumerable<ISignatureParticipant> participants, bool asDraft)
	{
		// Throws DocumentValidationException before any network call if the name is empty, there
		// is no Signer, or the owner email is blank.
		ValidateDocument(documentName, participants);
		
		// Null participants are already rejected by ValidateDocument, so this list is never null
		// here; only Signer entries are sent, and Owner or other roles never become remote
		// participants.
		List<ISignatureParticipant>? signingParticipants = participants?.Where(p => p.ParticipantType == SignatureParticipantType.Signer).ToList();
		// The number of signers is passed on when the document content is built.
		var countOfSignaturesNeeded = signingParticipants.Count;
		var ownerEmail = participants?.FirstOrDefault(p => p.ParticipantType == SignatureParticipantType.Owner)?.Email;
		
		await PrepareSigniflowAPI();
		
		var documentContent = await GetDocumentContentAsBase64(documentName, countOfSignaturesNeeded, logger, null);
		
		// sendEmail is the inverse of asDraft, so a draft is created remotely without notifying
		// participants, and every participant is given the Sign action.
		var newDoc = new NewDocument
		             {
			             documentName      = SigniflowDocumentName(quoteNumber, documentName),
			             documentOwnerEmail = ownerEmail,
			             message           = message,
			             document          = documentContent,
			             sendEmail         = !asDraft,
			             participants      = signingParticipants.Select(p => new NewParticipant
			                                                                         {
				                                                                         email     = p.Email,
				                                                                         firstName = p.FirstName,
				                                                                         lastName  = p.LastName,
				                                                                         action    = NewParticipantActionOption.Sign
			                                                                         }).ToList()
		             };

       
        this._pluginLogger.Log(LogLevel.Debug, new SytaBex.Models.Plugins.LogItem()
        {
           Message = "Sending document to Signiflow",
           fidDataLink = quoteId,
           LinkType = LogItem.LinkTypeEnum.Quote,
           Detail = $"{quoteNumber} `{documentName}`"
        });
		// The result can be null, a failure with message details, or a success carrying the new
		// document id.
		var signiflowResponse = await SigniflowAPI.CreateNewDocument(newDoc);

		// A null response returns null rather than an Error response, so callers must handle
		// both.
		if (signiflowResponse == null)
		{
			logger.Error("Signiflow response is null");
			return null;
		}

		// Only a successful send stores the document id, so failed attempts are not counted by
		// GetDocumentSendCount and never show up in status or event lookups.
		if (signiflowResponse.success)
		{
			this._pluginLogger.Log(LogLevel.Information, new SytaBex.Models.Plugins.LogItem()
			{
				Message = "Document sent to Signiflow",
				fidDataLink = quoteId,
				LinkType = LogItem.LinkTypeEnum.Quote,
				Detail = $"{quoteNumber} `{documentName}` created with Signiflow document ID {signiflowResponse.documentId}"
			});
			
			// Stored as text under the plugin data type and key that GetRemoteDocumentIdsAsync
			// later queries.
			await SaveDocumentIdToQuote(quoteId, quoteNumber, signiflowResponse.documentId.ToString());
		}
		else
		{
			this._pluginLogger.Log(LogLevel.Error, new SytaBex.Models.Plugins.LogItem()
			{
				Message = "Error sending document to Signiflow",
				fidDataLink = quoteId,
				LinkType = LogItem.LinkTypeEnum.Quote,
				Detail = $"{quoteNumber} `{documentName}` failed to send to Signiflow: \"{signiflowResponse.message} : {signiflowResponse.messageDetail}\""
			});
		}
		
		// A response is returned even on failure, with Success and ResponseStatus set from the
		// Signiflow flag and the remote message fields copied into Status and Message.
		return new DocumentSignatureRequestResponse
		               {
			               IntegrationId = IntegrationId,
			               ResponseStatus =  signiflowResponse.success ? DocumentSignatureRequestResponseStatus.Success : DocumentSignatureRequestResponseStatus.Error,
			               DocumentId   = signiflowResponse.documentId.ToString(),
			               DocumentName = documentName,
			               Status = signiflowResponse.message,
			               Message = signiflowResponse.messageDetail,
			               Success      = signiflowResponse.success
		               };
	}

	

	/// <summary>
	/// Counts the stored Signiflow document ids for the quote that parse as numbers, so each
	/// successful send adds one and unparsable entries are skipped.
	/// </summary>
	public override async Task<int> GetDocumentSendCount(string quoteNumber, int quoteId)
	{
		await PrepareSigniflowAPI();
		
		var remoteDocumentIds = await GetRemoteDocumentIdsAsync(quoteNumber);
		
		if (remoteDocumentIds is null || !remoteDocumentIds.Any())
		{
			return 0;
		}
		
		return remoteDocumentIds.Count();
	}
	
	public override async Task<DocumentSignatureRequestResponseStatus> GetStatus(string quoteNumber, int quoteId,
	                                                                              string? remoteDocumentId = null)
	{
		await PrepareSigniflowAPI();

		// Without an explicit id, the first stored id for the quote is used, and a result of 0
		// means none is stored, which is reported as Created rather than Error.
		if (string.IsNullOrEmpty(remoteDocumentId))
		{
			var firstRemoteDoc = await GetRemoteDocumentIdsAsync(quoteNumber).ContinueWith(t => t.Result.FirstOrDefault());
			
			if(firstRemoteDoc == 0)
			{
				logger.Trace("No remote document ids found");
				return DocumentSignatureRequestResponseStatus.Created;
			}

			remoteDocumentId = firstRemoteDoc.ToString();
		}
		
		long documentId = 0;

		if (string.IsNullOrEmpty(remoteDocumentId))
		{
			logger.Error("Document ID is null or empty");
			return DocumentSignatureRequestResponseStatus.Error;
		}

		// A stored or passed id that is not a valid long, such as "abc", is reported as Error
		// without calling Signiflow.
		if (!long.TryParse(remoteDocumentId, out documentId))
		{
			logger.Error("Document ID is not a valid number");
			return DocumentSignatureRequestResponseStatus.Error;
		}
		
		var signiflowDoc = await SigniflowAPI.GetExistingDocumentAsync(documentId);
		
		if (signiflowDoc is null)
		{
			logger.Error("Signiflow document is null");
			return DocumentSignatureRequestResponseStatus.Error;
		}
		
		// Unrecognised status text, including null, comes back as Error through the mapping.
		return StatusFromSigniflowStatusText(signiflowDoc.status);
	}

	/// <summary>
	/// Gathers events for either the one given remote id or every id stored for the quote,
	/// concatenating each document's events in the order the ids were fetched.
	/// </summary>
	public override async Task<IEnumerable<IDocumentSigningEvent>?> GetEvents(string                 quoteNumber, int quoteId,
	                                                                          string? remoteDocumentId = null)
	{
		await PrepareSigniflowAPI();
		
		List<String> docIdsToFetch = new List<string>();

		if (string.IsNullOrEmpty(remoteDocumentId))
		{
			var remoteDocIds = await GetRemoteDocumentIdsAsync(quoteNumber);
			if (remoteDocIds is null || !remoteDocIds.Any())
			{
				logger.Error("No remote document ids found");
				return null;
			}
			
			docIdsToFetch.AddRange( remoteDocIds.Select(d => d.ToString()) );
		}
		else
		{
			docIdsToFetch.Add(remoteDocumentId);
		}

		List<DocumentSigningEvent> events = new List<DocumentSigningEvent>();
			
		// Any bad id or missing document uses break, which ends the loop, so later ids are skipped
		// and only the events gathered so far are returned.
		foreach (var docId in docIdsToFetch)
		{
			long documentId = 0;

			if (string.IsNullOrEmpty(docId))
			{
				logger.Error("Document ID is null or empty");
				break;
			}

			if (!long.TryParse(docId, out documentId))
			{
				logger.Error("Document ID '{0}' is not a valid number", docId);
				break;
			}
			
			var signiflowDoc = await SigniflowAPI.GetExistingDocumentAsync(documentId);
			
			if (signiflowDoc is null)
			{
				logger.Error("Signiflow document is null for doc ID {0}", documentId);
				break;
			}

			var thisDocEvents = await EventsFromSigniflowDocument(signiflowDoc);
			events.AddRange(thisDocEvents);
		}

		return events;
	}

	/// <summary>
	/// Builds the event list in a fixed order: one creation event, one event per participant, one
	/// summary event for the overall status, and a download event if the status maps to Signed.
	/// </summary>
	private async Task<IEnumerable<DocumentSigningEvent>> EventsFromSigniflowDocument(ExistingDocument signiflowDoc)
	{
		// Looks up the document owner for the user name shown on the creation, summary and
		// download events, which stays null if the lookup yields nothing.
		var signiflowUser = await SigniflowAPI.GetUser(signiflowDoc.ownerId);
		
		var events = new List<DocumentSigningEvent>();
		
		var creationEvent = new DocumentSigningEvent
		                    {
			                    EventType = DocumentSigningEventType.Created,
			                    Timestamp = signiflowDoc.createdDate.ToLocalTime(),
			                    DocumentName = signiflowDoc.name,
			                    RemoteDocumentId = signiflowDoc.id.ToString(),
			                    UserName = signiflowUser?.userFullName ?? null,
			                    Message = "Document created"
		                    };
		events.Add(creationEvent);
		
		//register list of actions
		foreach (var participant in signiflowDoc.participants)
		{
			// Stays Unknown for a participant who has not acted yet, or whose required and taken
			// action text matches none of the pairs below.
			DocumentSigningEventType eventType = DocumentSigningEventType.Unknown;

			// By default the event message is Signiflow's raw action-taken text.
			string message = participant.actionTaken;
			
			// owner may have `null` actionDate before the event takes place
			// as such, owners event, can't be processed until actionDate is populated
			if (participant.actionDate != null)
			{
				// event is a signature event
				if (participant.actionRequired == "Sign Document" && participant.actionTaken == "Signed")
				{
					eventType = DocumentSigningEventType.Signed;
				}
				// event is an approve event
				else if (participant.actionRequired == "Approve" && participant.actionTaken == "Approved")
				{
					eventType = DocumentSigningEventType.Approved;
				}
				else if (participant.actionRequired == "View" && participant.actionTaken == "Viewed")
				{
					eventType = DocumentSigningEventType.Viewed;
				}
				// event is a rejected event
				else if (participant.actionTaken == "Rejected")
				{
					eventType = DocumentSigningEventType.Declined;
				}
				// event is a cancelled event
				else if (participant.actionTaken == "Cancelled" || participant.actionTaken == "Abandoned")
				{
					eventType = DocumentSigningEventType.Abandoned;
				}
			}
			else
			{
				// A participant with no action date has not acted yet, so the message names the
				// pending action, for example "Pending Sign Document from participant".
				message = $"Pending {participant.actionRequired} from participant";
			}
			

			// The timestamp is null for pending participants, and Data holds the full participant
			// serialised to JSON for later inspection.
			var eventItem = new DocumentSigningEvent
			                {
				                EventType = eventType,
				                Timestamp = participant.actionDate?.ToLocalTime(),
				                DocumentName = signiflowDoc.name,
				                RemoteDocumentId = signiflowDoc.id.ToString(),
				                UserName = participant.firstName + " " + participant.lastName,
				                Message = message,
				                DetailedMessage = $"Required action: {participant.actionRequired}, Action taken: {participant.actionTaken ?? "n/a"}",
				                Data = JsonConvert.SerializeObject(participant)
			                };

			events.Add(eventItem);
		}

		// Reuses the same text mapping as GetStatus, so for example "Completed" becomes Signed
		// here as well.
		var currentStatus = StatusFromSigniflowStatusText(signiflowDoc.status);
		
		// This turns the overall document status into one summary event; AwaitingSignature gives Unknown
		// because no single action describes it.
		var eventTypeStatus = currentStatus switch
		                      {
			                      DocumentSignatureRequestResponseStatus.Signed            => DocumentSigningEventType.Signed,
			                      DocumentSignatureRequestResponseStatus.AwaitingSignature => DocumentSigningEventType.Unknown,
			                      DocumentSignatureRequestResponseStatus.Error             => DocumentSigningEventType.Error,
			                      DocumentSignatureRequestResponseStatus.Abandoned         => DocumentSigningEventType.Abandoned,
			                      DocumentSignatureRequestResponseStatus.Created           => DocumentSigningEventType.Info,
			                      DocumentSignatureRequestResponseStatus.Success           => DocumentSigningEventType.Info,
			                      _                                                        => DocumentSigningEventType.Info
		                      };
		
		// Uses the document's last-modified time, since the overall status has no timestamp of its
		// own.
		var statusEvent = new DocumentSigningEvent
		{
			EventType = eventTypeStatus,
			Timestamp = signiflowDoc.lastModifiedDate.ToLocalTime(),
			DocumentName = signiflowDoc.name,
			RemoteDocumentId = signiflowDoc.id.ToString(),
			UserName = signiflowUser?.userFullName ?? null,
			Message = $"Current Document status: {signiflowDoc.status}",
			Data = JsonConvert.SerializeObject(signiflowDoc)
		};
		events.Add(statusEvent);

		// add a final event if the document is completed to indicate the signed document is available
		if (currentStatus == DocumentSignatureRequestResponseStatus.Signed)
		{
			// Lists only the participants whose action taken is exactly "Signed", one per line
			// after the heading.
			StringBuilder sbUsersSigned = new StringBuilder("Document signed by: ");
			sbUsersSigned.AppendLine();
			
			// get the name of the people that signed from participant
			foreach (var signer in signiflowDoc.participants.Where(s => s.actionTaken == "Signed"))
			{
				sbUsersSigned.AppendLine($" - {signer.firstName} {signer.lastName}");
			}
			
			// DownloadUrl is built from the wrapper's base URL and the document id, and
			// DownloadDocumentAsyncAction lets the caller fetch the signed PDF through
			// DownloadDocumentAsync.
			var documentAvailableEvent = new DocumentSigningEvent
			{
				EventType = DocumentSigningEventType.DocumentAvailable,
				Timestamp = signiflowDoc.lastModifiedDate.ToLocalTime(),
				DocumentName = signiflowDoc.name,
				RemoteDocumentId = signiflowDoc.id.ToString(),
				UserName = signiflowUser?.userFullName ?? null,
				Message = "Signed document is now available for download",
				DetailedMessage = sbUsersSigned.ToString(),
				DownloadUrl = $"{SigniflowAPI.APIBaseURL}/Document/Download/{signiflowDoc.id}",
				DownloadDocumentAsyncAction = DownloadDocumentAsync
				
			};
			
			events.Add(documentAvailableEvent);
		}
			
		return events;
	}
	
	/// <summary>
	/// The event's remote id must parse as an int, so an id outside int range or non-numeric text
	/// gives null instead of a download.
	/// </summary>
	private async Task<Stream?> DownloadDocumentAsync(IDocumentSigningEvent docSigningEvent)
	{
		var docId = 0;
		if( int.TryParse(docSigningEvent.RemoteDocumentId, out docId))
		{
			return await SigniflowAPI.DownloadPDF(docId);
		}
		return null;
	}


	/// <summary>
	/// Returns an empty sequence rather than null when nothing is stored, and drops any stored
	/// value that is not a valid long, logging it.
	/// </summary>
	private async Task<IEnumerable<long>?> GetRemoteDocumentIdsAsync(string quoteNumber)
	{
		// The quote number, data type and key must match what SaveDocumentIdToQuote writes, or
		// previously sent documents will not be found.
		var pluginDataItems = await Global.APIClient.Plugins.GetPluginData(IntegrationId, new DataQueryOptions {QuoteNumber = quoteNumber, DataType = "SigniflowDocumentId", KeyEquals = "DocumentId" });
		var remoteDocumentIds = pluginDataItems?.Select(d => d.Data)?.ToList();
				
		if (remoteDocumentIds == null || remoteDocumentIds.Count == 0)
		{
			logger.Error("No remote document ids found");
			return Enumerable.Empty<long>();
		}
		
		var remoteDocumentIdsLong = new List<long>();
		
		foreach( var remoteDocumentId in remoteDocumentIds )
		{
			long documentId;
			if( long.TryParse( remoteDocumentId, out documentId )) 
			{
				remoteDocumentIdsLong.Add(documentId);
			}
			else
			{
				logger.Error("Remote document id is not a valid number: {0}", remoteDocumentId);
			}
		}
		
		return remoteDocumentIdsLong;
	}


	/// <summary>
	/// Builds the API wrapper lazily on first use and then does nothing on later calls, because the
	/// wrapper is kept in SigniflowAPI.
	/// </summary>
	private async Task PrepareSigniflowAPI()
	{
		//----------------------------------------------------
		// Initialise the Signiflow API
		//----------------------------------------------------
		if (SigniflowAPI == null)
		{
			// Keeps any settings storage that is already set and only creates one for this
			// integration when none exists.
			_settingsStorage = _settingsStorage ?? new SettingsStorage(Global.APIClient.Plugins, this.IntegrationId);
			
			//----------------------------------------------------
			// Get API settings
			//----------------------------------------------------
			await _settingsStorage.FetchSettings();
			
			var apiKey = _settingsStorage.GetSettingValue<string>("ApiKey");
			// Falls back to a built-in endpoint when none is configured, so in practice only a
			// missing ApiKey triggers the exception below.
			var baseUrl = _settingsStorage.GetSettingValue("ApiEndpoint", "https://flow.openapi.signiflow.com");
			
			// Throwing leaves SigniflowAPI null, so the next public call retries the whole setup,
			// including fetching the settings again.
			if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(baseUrl))
			{
				logger.Error("ApiKey or ApiEndpoint not found in settings");
				throw new Exception("ApiKey or ApiEndpoint not found in settings");
			}

			// Runs before the wrapper is built because the wrapper is handed _pluginLogger.
			await PrepareLogging<SigniflowService>(IntegrationId);
			SigniflowAPI = new SigniflowAPIWrapper(baseUrl, apiKey, _pluginLogger);
		}
	}
	
	/// <summary>
	/// Any status text not listed, including null or a changed spelling, maps to Error.
	/// </summary>
	private DocumentSignatureRequestResponseStatus StatusFromSigniflowStatusText(string statusText)
	{
		// "Cancelled", "Rejected" and "Delete" all map to Abandoned, "Completed" is the only text
		// that maps to Signed, and the three in-progress or pending texts map to
		// AwaitingSignature.
		return statusText switch
		             {
			             "Cancelled" => DocumentSignatureRequestResponseStatus.Abandoned,
			             "Rejected" => DocumentSignatureRequestResponseStatus.Abandoned,
			             "Completed" => DocumentSignatureRequestResponseStatus.Signed,
			             "In Progress" => DocumentSignatureRequestResponseStatus.AwaitingSignature,
			             "Delete" => DocumentSignatureRequestResponseStatus.Abandoned,
			             "Pending Release" => DocumentSignatureRequestResponseStatus.AwaitingSignature,
			             "Pending Upload" => DocumentSignatureRequestResponseStatus.AwaitingSignature,
			             _ => DocumentSignatureRequestResponseStatus.Error
		             };
	}

	/// <summary>
	/// Runs the same Signer and Owner selection as SendForSignature, so a request that passes here
	/// always has at least one signer and a non-blank owner email there.
	/// </summary>
	private void ValidateDocument(string documentName, IEnumerable<ISignatureParticipant>? participants)
	{
		if (string.IsNullOrEmpty(documentName))
		{
			throw new DocumentValidationException("Document name is empty");
		}
		
		List<ISignatureParticipant>? signingParticipants = participants?.Where(p => p.ParticipantType == SignatureParticipantType.Signer).ToList();
        
		if (signingParticipants == null || signingParticipants.Count == 0)
		{
			var msg = "No signing participants found with a role of `Signer`";
			throw new DocumentValidationException(msg);
		}
        
		var ownerEmail = participants?.FirstOrDefault(p => p.ParticipantType == SignatureParticipantType.Owner)?.Email;
        
		if (string.IsNullOrWhiteSpace(ownerEmail))
		{
			var msg = "No owner email provided";
			throw new DocumentValidationException(msg);
		}
	}

	/// <summary>
	/// Joins the document name, the quote number and Quote.Version, so "Proposal" for quote "Q100"
	/// at version 3 becomes "Proposal-Q100-v3".
	/// </summary>
	private string SigniflowDocumentName(string quoteNumber, string docName)
	{
		// add in a unique reference ID (as few other providers have this concept) need to ensure a qoute number can be unique
		return $"{docName}-{quoteNumber}-v{Quote.Version}";
	}
	
	/// <summary>
	/// Each successful send writes one data item linked by both quote id and quote number, and
	/// lookups later match on the quote number, data type and key.
	/// </summary>
	private async Task SaveDocumentIdToQuote(int quoteId, string quoteNumber, string documentId)
	{
		await Global.APIClient.Plugins.SavePluginData(
			IntegrationId,
			new[]
			{
				new DataItem
				{
					DataType = "SigniflowDocumentId",
					Key = "DocumentId",
					fidQuote = quoteId,
					QuoteNumber = quoteNumber,
					Data = documentId
				}
			});
	}
}
