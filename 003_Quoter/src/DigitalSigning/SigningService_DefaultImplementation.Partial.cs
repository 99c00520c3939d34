/*
 * Default half of the signing service base class. It holds the participant list and settings
 * storage, renders the current quote through a named template into a PDF and returns it as Base64,
 * and checks the signer count against limits declared in that template. It also records an audit
 * entry when a document is sent. The provider operations (send, events, document, status, send
 * checks and send count) throw NotImplementedException in this base. Quote must be assigned before
 * GetDocumentContentAsBase64 runs, and disposal clears the logging state that PrepareLogging set
 * up, so logging can be prepared again afterwards.
 */
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Logging;
using SytaBex.ClientAPI.Utility;
using SytaBex.DocSigningInterface;
using SytaBex.Models;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog;
using Quoter;
using Quoter.QuoteDocumentView;
using QuoteTemplateGenerator.PDFForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Quoter.DigitalSigning
{
    public abstract partial class SigningService : SytaBex.DocSigningInterface.ISigningService, IDisposable, IAsyncDisposable
    {
        /// <summary>
        /// Only the integrationId constructor assigns this; an instance built with the
        /// parameterless constructor leaves it null.
        /// </summary>
        protected SettingsStorage _settingsStorage;
        /// <summary>
        /// Null by default; GetDocumentContentAsBase64 reads it for both the XML export and the
        /// file creator, so it must be set first.
        /// </summary>
        internal Quoter.qtQuote Quote { get; set; } = null;

        public virtual bool SupportsDraftMode { get; } = true;

        protected SigningService()
        {
            Participants = new ObservableCollection<SignatureParticipant>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so Participants exists before the settings
        /// storage is built from the plugin client.
        /// </summary>
        protected SigningService(string integrationId)
            : this()
        {
            _settingsStorage = new SettingsStorage(Global.APIClient.Plugins!, integrationId);
        }

        public virtual Uri LogoUri { get; }
        /// <summary>
        /// Falls back to LogoUri, so a provider without a separate square image shows the same
        /// logo.
        /// </summary>
        public virtual Uri SquareLogoUri => LogoUri;
        public virtual string ServiceName { get; }
        public virtual string ServiceDescription { get; }
        public virtual ObservableCollection<SignatureParticipant> Participants { get; set; }
        internal virtual string IntegrationId { get; }
        /// <summary>
        /// Explicit interface member that exposes the internal virtual IntegrationId through the
        /// public interface.
        /// </summary>
        string SytaBex.DocSigningInterface.ISigningService.IntegrationId => IntegrationId;
        /// <summary>
        /// Handed to QuoteFileCreator to choose how PDF form fields are exported for signing.
        /// </summary>
        protected PDFFormFieldSettings.FieldExportStyle DigitalSigningExportFormat { get; set; }

        public virtual void ShowSignatureForm(qtQuote quote, LivePDFViewModel livePDFViewModel)
        {
            // The view model gets this service, the quote and the template name from the live PDF
            // view; ShowDialog blocks until the form closes.
            var viewModel = new RequestSignatureFormViewModel(this, quote, livePDFViewModel.TemplateName);
            var form = new RequestSignatureForm();
            form.DataContext = viewModel;
            form.ShowInTaskbar = true;
            form.ShowDialog();
        }

        /// <summary>
        /// Sets the Participant's Order
        /// </summary>
        internal void OrderParticipants()
        {
            // Numbering starts at 1 and follows the collection's current order, so three
            // participants get 1, 2 and 3 whatever their earlier SignOrder values were.
            var order = 1;
            foreach (var participant in Participants)
            {
                participant.SignOrder = order;
                order++;
            }
        }

        /// <summary>
		/// Gets the quote as a Base64 encoded string
		/// </summary>
		internal async Task<string> GetDocumentContentAsBase64(string templateName, int particpantCount,NLog.ILogger logger, System.Action<IList<PDFFormField>> pdfFormFieldsGeneratedCallback)
        {

            //Save the XML
            var quoteXML = await this.Quote.OutputToXML();

            //Get the template
            var template = Global.Package.GetResource(templateName, qtPackageResource.PackageResouceType.QuoteTemplate)?.FilePath;
            // The template path is null if the package has no such resource, and it is passed on
            // unchanged.
            var quoteCreator = new QuoteFileCreator();
            quoteCreator.SetQuote(Quote);
            quoteCreator.DocSigningExportFormat = DigitalSigningExportFormat;
            using (var memStream = new MemoryStream())
            {

                // Writes the PDF into memStream, passing the participant count; a false result is
                // logged and turns into a null return, which callers must handle.
                var createDoc = await quoteCreator.GenericGenerateQuote(quoteXML, template, memStream, ".pdf", true,false, particpantCount);

                if (createDoc == false)
                {
                    logger.Error("Failed to create document for " + this.ServiceName );
                    return null;
                }

                // The callback is optional and receives the form fields the creator recorded while
                // generating the document.
                pdfFormFieldsGeneratedCallback?.Invoke(quoteCreator.FormFieldsCreated);
                memStream.Position = 0;

                using (var reader = new StreamReader(memStream))
                {
                    // ToArray returns the whole buffer, so the complete PDF is encoded.
                    return Convert.ToBase64String(memStream.ToArray());
                }
            }
        }


        /// <summary>
        /// Only participants of type Signer count, and a null Participants list counts as zero; for
        /// example, MinSignatories="2" with one signer throws the minimum message, while a missing
        /// bound skips its check.
        /// </summary>
        public void ValidateParticipantsCount(string templateName)
        {
            // Count all signing participants
            int participantCount = Participants?.Count(p => p.ParticipantType == SytaBex.DocSigningInterface.SignatureParticipantType.Signer) ?? 0;

            // Find min and max signatories from template
            var (minSignatories, maxSignatories) = GetMinMaxSignatoriesFromTemplate(templateName);

            if (minSignatories != null && participantCount < minSignatories.Value)
            {
                throw new DocumentValidationException($"The document requires a minimum of {minSignatories.Value} signatories, but {participantCount} were provided.");
            }
            if (maxSignatories != null && participantCount > maxSignatories.Value)
            {
                throw new DocumentValidationException($"The document allows a maximum of {maxSignatories.Value} signatories, but {participantCount} were provided.");
            }
        }

        /// <summary>
        /// Retrieves the min and max number of signatories from the template's docsigning element, if present.
        /// </summary>
        internal (int? min, int? max) GetMinMaxSignatoriesFromTemplate(string templateName)
        {
            // The template resource's Text is parsed as XML to look for the docsigning element.
            var template = Global.Package.GetResource(templateName, qtPackageResource.PackageResouceType.QuoteTemplate);
            if (template != null)
            {
                try
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(template.Text);
                    var nsmgr = new XmlNamespaceManager(doc.NameTable);
                    // Maps the cq prefix to the extension namespace so the XPath can find the
                    // docsigning element anywhere in the template.
                    nsmgr.AddNamespace("cq", QuoteTemplateGenerator.XsltFunctions.ExtensionRegistration.Namespace);
                    var docSigningNode = doc.SelectSingleNode("//cq:docsigning", nsmgr);
                    if (docSigningNode != null)
                    {
                        int? min = null, max = null;
                        // A missing or non-integer attribute leaves that bound null; for example,
                        // MaxSignatories="many" gives max = null.
                        if (docSigningNode.Attributes["MinSignatories"] is XmlAttribute minAttr && int.TryParse(minAttr.Value, out int minVal))
                            min = minVal;
                        if (docSigningNode.Attributes["MaxSignatories"] is XmlAttribute maxAttr && int.TryParse(maxAttr.Value, out int maxVal))
                            max = maxVal;
                        return (min, max);
                    }
                }
                catch { }
            }
            // Reached when the template is missing, has no docsigning element, or fails to parse,
            // because the empty catch swallows load errors; this means no limits apply.
            return (null, null);
        }
        /// <summary>
        /// The base throws; each provider supplies its own sending.
        /// </summary>
        public virtual Task<IDocumentSignatureRequestResponse> SendForSignature(string quoteNumber, int quoteId, string documentName, string message, IEnumerable<ISignatureParticipant> participants, bool asDraft)
        {
            throw new NotImplementedException();
        }

        public virtual Task<IEnumerable<IDocumentSigningEvent>> GetEvents(string quoteNumber, int quoteId, string remoteDocumentId = null)
        {
            throw new NotImplementedException();
        }

        public virtual Task<IDocumentSignatureRequestResponse> GetDocument(string quoteNumber, int quoteId, string remoteDocumentId = null)
        {
            throw new NotImplementedException();
        }

        public virtual Task<DocumentSignatureRequestResponseStatus> GetStatus(string quoteNumber, int quoteId, string remoteDocumentId = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes an audit record keyed by quoteId for the current session user.
        /// </summary>
        internal async Task AuditSentForSignature(string quoteNumber, int quoteId, string documentName, string remoteDocumentId = null)
        {
            // Save an audit record of the document being sent for digitial signature
            // from this point on we ignore any errors
            try
            {

                // Failures here are caught and logged as warnings, not rethrown, so an audit
                // problem never fails the send itself.
                await Global.APIClient.AuditRepository.Create(new AuditLog()
                {
                    ActionType = AuditLog.AuditActionType.SendForSignature,
                    DataKey = quoteId,
                    fidUser = Global.Session.UserID,
                    Description = $"Sent {quoteNumber} document {documentName} for digital signature to {ServiceName}"
                });
            }
            catch (APICommunicationException apiEx)
            {
                var errorMessage = await apiEx.GetResponseErrorMessageAsync();
                _pluginLogger.LogWarning(apiEx, $"Unable to save SendForSignature audit record for {quoteNumber} sent via {ServiceName} by {Global.APIClient.Session.User.FirstName} {Global.APIClient.Session.User.Surname}");
            }
            catch (Exception e)
            {
                _pluginLogger.LogWarning(e, $"Unable to save SendForSignature audit record for {quoteNumber} sent via {ServiceName} by {Global.APIClient.Session.User.FirstName} {Global.APIClient.Session.User.Surname}");
            }
        }

        internal async Task FlushLogs()
        {
            if (_pluginLoggingBuffer != null)
            {
                // Only flushes when PrepareLogging has created the buffer.
                await _pluginLoggingBuffer.FlushAsync(5, 3);
            }
        }

        /// <summary>
        /// Clearing the logger and the flag lets a later PrepareLogging call build a fresh buffer
        /// and logger.
        /// </summary>
        public void Dispose()
        {
            _pluginLoggingBuffer?.Dispose();
            _pluginLoggingBuffer = null;
            _pluginLogger = null;
            _loggingPrepared = false;
        }

        /// <summary>
        /// Same reset as Dispose, but awaits the buffer's asynchronous disposal.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (_pluginLoggingBuffer != null)
            {
                await _pluginLoggingBuffer.DisposeAsync();
            }

            _pluginLoggingBuffer = null;
            _pluginLogger = null;
            _loggingPrepared = false;
        }

        /// <summary>
        /// Determines if the current quote can be sent for signature based on its status, stage, and provider constraints.
        /// </summary>
        public virtual Task<bool> CanSendForSignature(string quoteNumber, int quoteId, string documentName, string status, string stage)
        {

            // The message names the method, so a provider that lacks an override is easy to spot.
            throw new NotImplementedException("CanSendForSignature method is not implemented in the base SigningService class. Please override this method in derived classes to provide specific functionality.");
        }

        /// <summary>
        /// Counts the number of times a document in quote is been sent for signature.
        /// </summary>
        public virtual Task<int> GetDocumentSendCount(string quoteNumber, int quoteId)
        {
            throw new NotImplementedException("GetDocumentSendCount method is not implemented in the base SigningService class. Please override this method in derived classes to provide specific functionality.");
        }
    }
}
