/*
 * View model for a quote's digital-signing tab: it asks a signing service for the quote's signing
 * status, event list and count of sent documents, and lets the user open a memo dialog with a
 * signed document attached. Commands start their work on a pool thread with Task.Run, and every
 * load or attach sets IsBusy for its duration, which the commands observe so they cannot execute
 * while work runs. RefreshStatusAndEvents runs one call at a time through a one-slot semaphore and
 * remembers which quote it last loaded, so repeat calls for that quote are skipped unless forced.
 * Assigning another Quote clears status, events and count, and each load captures the quote first
 * and drops its results if the quote changed meanwhile.
 */
using SytaBex.Models;
using SytaBex.Models.Plugins;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Threading;
using System.Windows;
using Telerik.Windows.Controls;
using Quoter.QuoteView.Memos;
using Quoter.DigitalSigning;
using System.IO;
using SytaBex.DocSigningInterface;
using System.Windows.Threading;

namespace Quoter.QuoteView.DigitalSigning
{
    public class DigitalSigningViewModel: ViewModel
    {
        /// <summary>
        /// Null when built by the parameterless constructor or without a service; every load and
        /// attach method then returns at once and does nothing.
        /// </summary>
        private Quoter.DigitalSigning.SigningService m_SigningService;
        #region ViewModel properties

        private qtQuote m_Quote;
        private bool m_IsBusy;
        /// <summary>
        /// Replaced with a new collection on each load or quote change rather than edited in place.
        /// </summary>
        private ObservableCollection<object> m_Events = new ObservableCollection<object>();
        private string m_LatestStatus;
        private int m_DocumentCount;

        public ObservableCollection<object> Events
        {
            get { return m_Events; }
            set { SetValueIfChanged(ref m_Events, value); }
        }
        public qtQuote Quote
        {
            get
            {
                return m_Quote;
            }
            set
            {
                // Another quote shows none of the last quote's status, events or count until its own load.
                if (m_Quote != value)
                {
                    LatestStatus = null;
                    Events = new ObservableCollection<object>();
                    DocumentCount = 0;
                }
                SetValueIfChanged(ref m_Quote, value);
            }
        }
        public bool IsBusy
        {
            get
            {
                return m_IsBusy;
            }
            set
            {
                SetValueIfChanged(ref m_IsBusy, value);
            }
        }

        public DateTime DocLastModifiedUTC { get; set; }

        public string LatestStatus
        {
            get { return m_LatestStatus; }
            set { SetValueIfChanged(ref m_LatestStatus, value); }
        }

        public int DocumentCount
        {
            get { return m_DocumentCount; }
            set { SetValueIfChanged(ref m_DocumentCount, value); }
        }

        #endregion
        #region Commands

        private ICommand _RefreshViewCommand;
        public ICommand RefreshViewCommand
        {
            get
            {
                if (_RefreshViewCommand is not null)
                    return _RefreshViewCommand;

                // If doesn't already exist, then create it
                var commandInstance = new Prism.Commands.DelegateCommand(RefreshViewCommandExecute, CanExecuteRefreshViewCommand);
                // ObservesProperty makes Prism re-query CanExecute whenever IsBusy reports a
                // change, so the button disables while any load or attach is running.
                return commandInstance.ObservesProperty(() => IsBusy);
            }
        }
        private bool CanExecuteRefreshViewCommand()
        {
            return !IsBusy;
        }
        private void RefreshViewCommandExecute()
        {
            // The command returns at once and the refresh runs on a pool thread, keeping the UI
            // responsive while the service is queried.
            Task.Run(async () =>
            {
                // forceRefresh skips the already-loaded-for-this-quote check, so a click always
                // queries the service again.
                await RefreshStatusAndEvents(forceRefresh: true);
            });
        }
        private ICommand _RefreshStatusCommand;
        public ICommand RefreshStatusCommand
        {
            get
            {
                if (_RefreshStatusCommand is not null)
                    return _RefreshStatusCommand;

                // If doesn't already exist, then create it
                var commandInstance = new Prism.Commands.DelegateCommand(RefreshStatusCommandExecute, IsNotBusy);
                return commandInstance.ObservesProperty(() => IsBusy);
            }
        }
        private void RefreshStatusCommandExecute()
        {
            Task.Run(async () =>
            {
                await RefreshStatusAndEvents(forceRefresh: true);
            });
        }
        private ICommand _AttachDocumentToMemoAsDocumentCommand;
        public ICommand AttachDocumentToMemoAsDocumentCommand
        {
            get
            {
                if (_AttachDocumentToMemoAsDocumentCommand is not null)
                    return _AttachDocumentToMemoAsDocumentCommand;
                // If doesn't already exist, then create it
                var commandInstance = new DelegateCommand<DocumentSigningEvent>(AttachDocumentToMemoAsDocumentCommandExecute, IsNotBusy);
                return commandInstance.ObservesProperty(() => IsBusy);
            }
        }
        private void AttachDocumentToMemoAsDocumentCommandExecute(DocumentSigningEvent eventParameter)
        {
            StartAttachDocumentAsMemo(eventParameter, MemoType.Document, ReminderType.None);
        }
        private ICommand _AttachDocumentToMemoAsContractReviewCommand;
        public ICommand AttachDocumentToMemoAsContractReviewCommand
        {
            get
            {
                if (_AttachDocumentToMemoAsContractReviewCommand is not null)
                    return _AttachDocumentToMemoAsContractReviewCommand;
                // If doesn't already exist, then create it
                var commandInstance = new DelegateCommand<DocumentSigningEvent>(AttachDocumentToMemoAsContractReviewCommandExecute, IsNotBusy);
                return commandInstance.ObservesProperty(() => IsBusy);
            }
        }
        private void AttachDocumentToMemoAsContractReviewCommandExecute(DocumentSigningEvent eventParameter)
        {
            // A contract review is stored as a Reminder memo carrying ReminderType.ContractReview.
            StartAttachDocumentAsMemo(eventParameter, MemoType.Reminder, reminderType: ReminderType.ContractReview);
        }
        private ICommand _AttachDocumentToMemoAsNoteCommand;
        public ICommand AttachDocumentToMemoAsNoteCommand
        {
            get
            {
                if (_AttachDocumentToMemoAsNoteCommand is not null)
                    return _AttachDocumentToMemoAsNoteCommand;
                // If doesn't already exist, then create it
                var commandInstance = new DelegateCommand<DocumentSigningEvent>(AttachDocumentToMemoAsNoteCommandExecute, IsNotBusy);
                return commandInstance.ObservesProperty(() => IsBusy);
            }
        }
        private void AttachDocumentToMemoAsNoteCommandExecute(DocumentSigningEvent eventParameter)
        {
            StartAttachDocumentAsMemo(eventParameter, MemoType.Note, ReminderType.None);
        }
        private ICommand _AttachDocumentToMemoAsReminderCommand;
        public ICommand AttachDocumentToMemoAsReminderCommand
        {
            get
            {
                if (_AttachDocumentToMemoAsReminderCommand is not null)
                    return _AttachDocumentToMemoAsReminderCommand;
                // If doesn't already exist, then create it
                var commandInstance = new DelegateCommand<DocumentSigningEvent>(AttachDocumentToMemoAsReminderCommandExecute, IsNotBusy);
                return commandInstance.ObservesProperty(() => IsBusy);
            }
        }
        private void AttachDocumentToMemoAsReminderCommandExecute(DocumentSigningEvent eventParameter)
        {
            StartAttachDocumentAsMemo(eventParameter, MemoType.Reminder, reminderType: ReminderType.ContractReview);
        }
        #endregion
        public DigitalSigningViewModel()
        {
        }
        /// <summary>
        /// The quote is stored in the field directly, bypassing the Quote setter, so nothing is
        /// cleared here.
        /// </summary>
        public DigitalSigningViewModel(qtQuote quote, SigningService signingService = null)
        {
            m_SigningService = signingService;
            m_Quote = quote;
        }
        /// <summary>
        /// Matches the generic DelegateCommand&lt;T&gt; can-execute signature; the parameter is
        /// ignored.
        /// </summary>
        private bool IsNotBusy(object parameter)
        {
            return !IsBusy;
        }
        /// <summary>
        /// Parameterless form for the non-generic DelegateCommand.
        /// </summary>
        private bool IsNotBusy()
        {
            return !IsBusy;
        }

        /// <summary>
        /// The quote whose status and events are currently shown; set only after a load finishes
        /// for that same quote and compared with == to skip repeat loads.
        /// </summary>
        private qtQuote _isLoadedForQuote;
        /// <summary>
        /// One slot, so a second RefreshStatusAndEvents waits until the first finishes and then
        /// rechecks whether loading is still needed.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        private void StartAttachDocumentAsMemo(DocumentSigningEvent documentEvent, MemoType memoType, ReminderType reminderType = SytaBex.Models.ReminderType.None)
        {
            // The caller does not await this; the UI stays free while the document downloads.
            Task.Run(async () =>
            {
                await AttachDocumentAsMemo(documentEvent, memoType, reminderType);
            });
        }

        private async Task AttachDocumentAsMemo(DocumentSigningEvent documentEvent, MemoType memoType, ReminderType reminderType = ReminderType.None)
        {
            if (m_SigningService is null)
                return;

            if(documentEvent is null)
                return;

            // Disables every command until the finally block runs, which happens only after the
            // memo dialog closes.
            IsBusy = true;
            try
            {
                // A null stream means nothing is written and no memo is shown, but IsBusy is still
                // reset.
                var stream = await documentEvent.GetDocumentStream();
                if (stream is not null)
                { 
                    // The ".pdf" suffix goes onto the generated temp name so the attached file
                    // path carries a PDF extension.
                    var tempFilePath = Path.GetTempFileName() + ".pdf";
                    // The using block closes the file before the memo attaches it, so the whole
                    // document is written and the handle released first.
                    using (var fileStream = System.IO.File.OpenWrite(tempFilePath))
                    {
                        await stream.CopyToAsync(fileStream);
                    }
                    // A DocumentName of "Contract" gives the title "Signed Document - Contract"
                    // and the file name "Contract_Signed.pdf".
                    var attachmentTitle = "Signed Document - " + documentEvent.DocumentName;
                    var attachmentFileName = documentEvent.DocumentName + "_Signed.pdf";
                    // WPF windows must be created on the UI thread; Invoke blocks this pool thread
                    // until ShowDialog returns, which keeps IsBusy true while the memo is open.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Display a memo with the signed document attached

                        var memoViewModel = new MemoViewModel();
                        memoViewModel.MemoType = memoType;
                        memoViewModel.ReminderType = reminderType;
                        memoViewModel.Title = attachmentTitle;
                        memoViewModel.Memo.fidQuote = Quote.idQuote;
                        memoViewModel.QuoteContext = Quote;
                        // A quote with no Client leaves fidClient null.
                        memoViewModel.Memo.fidClient = (int?)Quote.Client?.ClientID;
                        memoViewModel.Notes = $"Attached signed document from {m_SigningService.ServiceName}.{Environment.NewLine}{documentEvent.DetailedMessage}";
                        // The memo takes the signing event's time rather than the time it is
                        // attached.
                        memoViewModel.Memo.Created = documentEvent.Timestamp;
                        var attachment = memoViewModel.AttachFileToMemo(tempFilePath);
                        // The display file name is replaced only when an attachment object came
                        // back.
                        if (attachment != null)
                        {
                            attachment.FileName = attachmentFileName;
                        }

                        MemoWindow memoWindow = null;
                        memoWindow = new MemoWindow(memoViewModel)
                        {
                            Owner = Global.TheMainWindow.ParentOfType<Window>()
                        };
                        memoWindow.ShowDialog();
                    });
                }
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Fetches only the sent-document count; unlike RefreshStatusAndEvents it takes no
        /// semaphore and always queries the service.
        /// </summary>
        internal async Task RefreshDocumentCountAsync()
        {
            if (m_SigningService is null)
                return;
            if (m_SigningService.IntegrationId is null)
                return;
            // The service is queried by both number and id, so a quote with idQuote 0 or a blank
            // QuoteNumber is skipped.
            if (Quote.idQuote == 0 || string.IsNullOrWhiteSpace(Quote.QuoteNumber))
                return;
            IsBusy = true;
            try
            {
                var quote = m_Quote;
                var count = await m_SigningService.GetDocumentSendCount(quote.QuoteNumber, quote.idQuote);
                // A count that arrives after the tab moved to another quote is not that quote's.
                if (quote == m_Quote)
                    DocumentCount = count;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads status and events for the current quote, setting LatestStatus, Events and
        /// DocumentCount together; callable repeatedly, as it loads at most once per quote unless
        /// forced.
        /// </summary>
        internal async Task RefreshStatusAndEvents(bool forceRefresh = false)
        {
            if (m_SigningService is null)
                return;
            if (m_SigningService.IntegrationId is null)
                return;
            if (Quote.idQuote == 0 || string.IsNullOrWhiteSpace(Quote.QuoteNumber))
                return;

            // Fast exit without waiting on the semaphore; the same check repeats inside because
            // another call may have loaded this quote while this one waited.
            if (_isLoadedForQuote == Quote && !forceRefresh)
                return;

            await semaphoreSlim.WaitAsync();
            try
            {
                if (_isLoadedForQuote == Quote && !forceRefresh)
                    return;

                IsBusy = true;
                if (m_SigningService is not null)
                {
                    // Results that arrive after the tab moved to another quote are dropped.
                    var quote = m_Quote;
                    // Status and events are fetched one after the other for the same captured
                    // quote.
                    DocumentSignatureRequestResponseStatus statusResponse = await m_SigningService.GetStatus(quote.QuoteNumber, quote.idQuote);
                    var events = await m_SigningService.GetEvents(quote.QuoteNumber, quote.idQuote);
                    // Returning here still runs the finally blocks, releasing the semaphore and
                    // resetting IsBusy, and leaves _isLoadedForQuote unchanged so the new quote
                    // loads on its next call.
                    if (quote != m_Quote)
                        return;
                    // Shows whatever text the status response's ToString produces.
                    LatestStatus = statusResponse.ToString();
                    if (events is not null)
                    {
                        Events = new ObservableCollection < object >( events);
                        // Each service reports one Created event per document it sent, so 2
                        // documents among 7 events gives 2.
                        DocumentCount = events.Where(e => e.EventType == DocumentSigningEventType.Created).Count();
                    }
                    else
                    {
                        // A null event list shows an empty list and a count of 0, and the quote
                        // still counts as loaded.
                        Events = new ObservableCollection < object >();
                        DocumentCount = 0;
                    }
                    // Set only after both service calls succeed, so a call that throws leaves the
                    // quote unloaded and the next call retries.
                    _isLoadedForQuote = quote;
                }
            }
            finally
            {
                // The inner try makes sure the semaphore is released and IsBusy reset even if
                // FlushLogs throws.
                try
                {
                    await m_SigningService?.FlushLogs();
                }
                finally
                {
                    semaphoreSlim.Release();
                    IsBusy = false;
                }
            }
        }
    }
}
