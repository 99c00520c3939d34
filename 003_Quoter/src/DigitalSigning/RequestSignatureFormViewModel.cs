/*
 * Backs the signature request window: it prepares the participant list on a SigningService, lets
 * the user edit it, and sends the quote's document for signing. The constructor assigns
 * quote.SignatureParticipants to SigningService.Participants and adds a default owner and a client
 * signer when either role is missing. The add and remove commands then edit that list. A send
 * command validates the participant count, asks for confirmation, reorders the participants and
 * starts the request on a background task. That task reports through StatusMessage, audits a
 * successful send and flushes logs, while IsBusy and SendCompleted gate both send commands.
 */
namespace Quoter.DigitalSigning;

using SytaBex.DocSigningInterface;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

public class RequestSignatureFormViewModel : ViewModel
{
    /// <summary>
    /// Leaves SigningService null, so SendForSignature_CanExecute returns false and
    /// SendAsDraftVisibility is Collapsed.
    /// </summary>
    public RequestSignatureFormViewModel()
    {
    }

    /// <summary>
    /// Seeds the participant list from the quote and, when no owner or no signer exists, adds the
    /// quote's user as the owner or the client as the signer.
    /// </summary>
    public RequestSignatureFormViewModel(SigningService signingService, qtQuote quote, string documentName)
    {
        this.SigningService = signingService;
        this.Quote = quote;
        this.Message = "Please sign the document";
        
        this.DocumentName = documentName;

        // load participants
        this.SigningService.Participants = quote.SignatureParticipants;

        // ensure the quote's user is registered as the document owner
        if (!this.SigningService.Participants.Any(p => p.ParticipantType == SignatureParticipantType.Owner))
        {

            // add the user as the owner
            SignatureParticipant user = new()
            {
                Email = quote.User.Email,
                FirstName = quote.User.FirstName,
                LastName = quote.User.Surname,
                ParticipantType = SignatureParticipantType.Owner,
                Phone = String.IsNullOrWhiteSpace(quote.User.Cellphone) ? quote.User.BusinessPhone : quote.User.Cellphone,
                SignOrder = 1,
            };
            // An owner already stored on the quote is kept as it is. A new owner uses Cellphone,
            // or BusinessPhone when Cellphone is null or whitespace, and takes SignOrder 1.
            this.SigningService.Participants.Add(user);
        }

        // ensure the client is registered as a signer
        if (!this.SigningService.Participants.Any(p => p.ParticipantType == SignatureParticipantType.Signer))
        {

            // convert quote.Client.ContactName to first and last name
            string contactName = quote.Client.ContactName?.Trim() ?? string.Empty;
            // "First Middle Last" gives FirstName "First" and LastName "Middle Last", and "Single"
            // leaves LastName empty. A null or blank name leaves both names empty, because
            // FirstOrDefault yields null and Substring(0) of "" is "". Cutting at the first word's
            // length works only because the earlier Trim puts that word at index 0.
            string firstName = contactName.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? string.Empty;
            string lastName = contactName.Substring(firstName.Length).Trim();
            // add the client to the signers list
            SignatureParticipant client = new()
            {
                Email = quote.Client.Email,
                FirstName = firstName,
                LastName = lastName,
                ParticipantType = SignatureParticipantType.Signer,
                Phone = String.IsNullOrWhiteSpace(quote.Client.Phone) ? quote.Client.MobileNumber : quote.Client.Phone,
                SignOrder = 2,
            };
            // The client's Phone is preferred, with MobileNumber used when Phone is null or
            // whitespace; SignOrder 2 places the client after the owner.
            this.SigningService.Participants.Add(client);
        }

        // Puts the defaults, owner 1 and client 2, into signing order before the form is
        // shown.
        signingService.OrderParticipants();
    }

    /// <summary>
    /// SendForSignature sets Quote on this service just before sending, and the constructor
    /// replaces its Participants.
    /// </summary>
    public SigningService SigningService { get; set; }

    public string DocumentName { get; set; }

    public string DocumentDescription { get; set; }

    public qtQuote Quote { get; set; }

    private string _Message;
    public string Message
    {
        get => _Message;
        set => this.SetValue(ref _Message, value, nameof(Message));
    }

    private string _StatusMessage;
    public string StatusMessage
    {
        get => _StatusMessage;
        set => this.SetValue(ref _StatusMessage, value, nameof(StatusMessage));
    }

    private bool _IsBusy;
    public bool IsBusy
    {
        get => _IsBusy;
        set => this.SetValue(ref _IsBusy, value, nameof(IsBusy));
    }

    private bool _IsError;
    public bool IsError
    {
        get => _IsError;
        set => this.SetValue(ref _IsError, value, nameof(IsError));
    }

    private bool _SendCompleted;
    public bool SendCompleted
    {
        get => _SendCompleted;
        set => this.SetValue(ref _SendCompleted, value, nameof(SendCompleted));
    }

    /// <summary>
    /// Becomes "Close" after a successful send and goes back to "Cancel" after any other response.
    /// </summary>
    private string _CancelButtonContent = "Cancel";
    public string CancelButtonContent
    {
        get => _CancelButtonContent;
        set => this.SetValue(ref _CancelButtonContent, value, nameof(CancelButtonContent));
    }

    // add signatory button
    private DelegateCommand _AddSignatoryCommand;
    public DelegateCommand AddSignatoryCommand
    {
        get => _AddSignatoryCommand ?? (_AddSignatoryCommand = new DelegateCommand(this.AddSignatory));
    }

    /// <summary>
    /// The new participant has SignOrder 0, no name, email or phone, and a ParticipantType left at
    /// its default, for the user to fill in.
    /// </summary>
    private void AddSignatory()
    {
        this.SigningService.Participants.Add(new SignatureParticipant());
    }

    // remove signatory button
    private DelegateCommand<SignatureParticipant> _RemoveSignatoryCommand;
    public DelegateCommand<SignatureParticipant> RemoveSignatoryCommand
    {
        get => _RemoveSignatoryCommand ?? (_RemoveSignatoryCommand = new DelegateCommand<SignatureParticipant>(this.RemoveSignatory));
    }

    /// <summary>
    /// Removing the default owner or signer is allowed, and nothing in this class adds them back.
    /// </summary>
    private void RemoveSignatory(SignatureParticipant participant)
    {
        this.SigningService.Participants.Remove(participant);
    }

    public Visibility SendAsDraftVisibility
    {
        // The == true comparison makes both a missing service and a lack of draft support give
        // Collapsed.
        get => this.SigningService?.SupportsDraftMode == true ? Visibility.Visible : Visibility.Collapsed;
    }

    // call this.SigningService.SendForSignature and handle the stream status updates
    private DelegateCommand _SendForSignatureCommand;
    public DelegateCommand SendForSignatureCommand
    {
        // Both send commands share one CanExecute check and differ only in the asDraft flag.
        // ObservesProperty re-queries CanExecute when SendCompleted or IsBusy changes, which
        // disables the buttons during a send and after a successful one.
        get => _SendForSignatureCommand ?? (_SendForSignatureCommand = new DelegateCommand(() => SendForSignature(false), this.SendForSignature_CanExecute)
            .ObservesProperty(() => this.SendCompleted)
            .ObservesProperty(() => this.IsBusy));
    }

    private DelegateCommand _SendForSignatureAsDraftCommand;
    public DelegateCommand SendForSignatureAsDraftCommand
    {
        get => _SendForSignatureAsDraftCommand ?? (_SendForSignatureAsDraftCommand = new DelegateCommand(() => SendForSignature(true), this.SendForSignature_CanExecute)
            .ObservesProperty(() => this.SendCompleted)
            .ObservesProperty(() => this.IsBusy));
    }

    /// <summary>
    /// Runs on the calling thread up to the confirmation, then starts a background task and returns
    /// at once. Results appear only through StatusMessage, SendCompleted and CancelButtonContent.
    /// </summary>
    private void SendForSignature(bool asDraft)
    {
        // Verify that the document meets the signer criteria prior to sending the document.
        try
        {
            // A DocumentValidationException stops the send with an error box before the
            // confirmation prompt.
            this.SigningService.ValidateParticipantsCount(this.DocumentName);
        }
        catch (DocumentValidationException dex)
        {
            MessageBox.Show($"Cannot send document for signature: {dex.Message}", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        string actionMessage;

        if (asDraft)
            actionMessage = "Are you sure you want to send the document as a draft?";
        else
            actionMessage = "Are you sure you want to send the document for signature?";

        // Any answer other than Yes, including closing the box, returns with nothing changed.
        if (MessageBox.Show(
            actionMessage,
            asDraft ? "Send as Draft" : "Send for Signature",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
            return;
        }

        this.SigningService.Quote = this.Quote;
        // The list can be added to, removed from or renumbered after the constructor ordered it,
        // so it is ordered again right before sending.
        this.SigningService.OrderParticipants();

        this.StatusMessage = asDraft ? "Sending document as Draft" : "Sending document for signature";
        // IsBusy keeps both send commands disabled until the finally block below clears it.
        this.IsBusy = true;

        // The task is discarded, so all errors are handled inside it. Every path, including the
        // early return for a null response, reaches the finally that flushes logs and clears
        // IsBusy.
        _ = Task.Run(async () =>
        {
            try
            {
                // Attempt to send the document for signature.
                IDocumentSignatureRequestResponse response = await this.SigningService.SendForSignature(
                    this.Quote.QuoteNumber,
                    this.Quote.idQuote,
                    this.DocumentName,
                    this.Message,
                    this.SigningService.Participants,
                    asDraft);

                // A null response leaves SendCompleted and CancelButtonContent as they were, so
                // the user can send again.
                if (response is null)
                {
                    this.StatusMessage = "No response from server";
                    return;
                }

                // Error adds a prefix to the server message and NoValidRegisteredServiceMessage
                // shows that message unchanged. Each other listed status has fixed text, and
                // unlisted values read "Unknown error".
                string responseMessage = response.ResponseStatus switch
                {
                    DocumentSignatureRequestResponseStatus.Success => asDraft ? "Document sent as draft" : "Document sent for signature",
                    DocumentSignatureRequestResponseStatus.Error => $"Error: {response.Message}",
                    DocumentSignatureRequestResponseStatus.NotRegistered => "No signing services registered to handle this request",
                    DocumentSignatureRequestResponseStatus.NoValidRegisteredServiceMessage => response.Message,
                    DocumentSignatureRequestResponseStatus.AwaitingSignature => "Document has been sent and is awaiting signature",
                    DocumentSignatureRequestResponseStatus.Signed => "Document has been signed",
                    DocumentSignatureRequestResponseStatus.Abandoned => "Document has been abandoned",
                    _ => "Unknown error",
                };

                // Audit result and update UI based on the response status.
                if (response.ResponseStatus == DocumentSignatureRequestResponseStatus.Success)
                {
                    // Only a Success response is audited and locks the form; every other status
                    // keeps sending available.
                    await this.SigningService.AuditSentForSignature(
                        this.Quote.QuoteNumber,
                        this.Quote.idQuote,
                        this.DocumentName,
                        response.DocumentId);
                    // The audit is awaited first, so if it throws, the catch reports the error and
                    // SendCompleted is not set.
                    this.SendCompleted = true;
                    this.CancelButtonContent = "Close";
                }
                else
                {
                    // Any non-success status re-enables sending and restores the Cancel label.
                    this.SendCompleted = false;
                    this.CancelButtonContent = "Cancel";
                }
                // Set last so that it replaces the "Sending..." text written before the task
                // started.
                this.StatusMessage = responseMessage;
            }
            catch (Exception ex)
            {
                // Covers failures from both SendForSignature and the audit; SendCompleted is left
                // as it was.
                this.StatusMessage = $"Error sending document: {ex.Message}";
            }
            finally
            {
                // The inner finally clears IsBusy even when flushing logs throws, so a logging
                // failure cannot leave the send commands disabled.
                try
                {
                    await this.SigningService?.FlushLogs();
                }
                finally
                {
                    this.IsBusy = false;
                }
            }
        });
    }

    /// <summary>
    /// True only when a service is set, it has at least one participant, no send has succeeded and
    /// no send is running.
    /// </summary>
    private bool SendForSignature_CanExecute()
    {
        if (this.SigningService == null)
        {
            return false;
        }

        if (this.SigningService.Participants.Count == 0)
        {
            return false;
        }

        // if the document has been sent, the user should not be allowed to resend it to prevent duplications
        if (this.SendCompleted)
        {
            return false;
        }

        if (this.IsBusy)
            return false;


        return true;
    }

    private DelegateCommand<Window> _CancelCommand;
    public DelegateCommand<Window> CancelCommand
    {
        get => _CancelCommand ?? (_CancelCommand = new DelegateCommand<Window>(this.Cancel));
    }
    /// <summary>
    /// The window arrives as the command parameter, and this closes it whether the button reads
    /// Cancel or Close.
    /// </summary>
    private void Cancel(Window window)
    {
        window.Close();
    }
}
