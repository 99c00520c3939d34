/*
 * Runs one chat conversation between the user and an AI assistant about the open report, acting as
 * a WPF view model. A send either opens a session and uploads the report as CSV along with the
 * first message, or posts to the open thread, uploading again if the report has been refreshed.
 * Each send yields a run id, and a loop on a pool thread polls that run for new messages until it
 * ends, answering the assistant's tool calls (email lookup, prompt saving) along the way. Chat
 * messages are built and added on the UI dispatcher. IsBusy disables the send and save commands
 * for the whole run, and a usage record collects message and token counts.
 */
using SytaBex.ClientAPI.Caches;
using SytaBex.Models.AI;
using CloudiaModels;
using LazyCache;
using NLog;
using Prism.Commands;
using Quoter.Events;
using Quoter.Report;
using Telerik.Windows.Controls.ConversationalUI;
using Telerik.Windows.Controls.RichTextBoxUI;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quoter.CloudiaAssistant
{
	/// <summary>
	/// Keeps the server thread, current run and polling cursor in fields that StartSession and
	/// StartNewWaitTask fill and CloseSession clears. The same instance can therefore start a new
	/// session after a close.
	/// </summary>
	public class ChatSession : ViewModel, IDisposable
	{
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Delay in milliseconds before the first poll of a run, and again after tool results are
        /// submitted.
        /// </summary>
        private const int FirstPollInterval = 750;
        /// <summary>
        /// Delay in milliseconds between each later poll.
        /// </summary>
        private const int PollInterval = 2000; // 2 seconds
        /// <summary>
        /// Number of failed polls, counted over the whole run and not only in a row, after which
        /// polling stops and the run is cancelled.
        /// </summary>
        private const int MaxMessageFetchExceptions = 5;
        /// <summary>
        /// Passed to the CSV export, so the uploaded file has no index column.
        /// </summary>
        private const bool IncludeIndexField = false;
        /// <summary>
        /// Used both to join the report's field names into Context.Fields and as the CSV column
        /// separator, so the two lists match.
        /// </summary>
        private const string Separator = ",";

        /// <summary>
        /// The server session id. Non-empty only while a session is open.
        /// </summary>
        private string threadId;
        /// <summary>
        /// Cursor passed to GetMessages. It is reset to null for each new run and then set from the
        /// LastStepId of each poll.
        /// </summary>
        private string lastStep;
        /// <summary>
        /// The run being polled. HandleToolCalls replaces it with the id returned when tool results
        /// are submitted.
        /// </summary>
        private string runId;
        private Context context;
        private readonly ChatAPI chatAPI;
        /// <summary>
        /// Replaced with a new source for every run by StartNewWaitTask, so cancelling it affects
        /// only the current poll loop.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = null!;
        private ReportBase currentReport;
        /// <summary>
        /// Created when a session opens. Its counts grow with each upload, each send and each batch
        /// of new messages.
        /// </summary>
        private Usage usage;

        /// <summary>
        /// Sent as an ordinary user message by SavePrompt_Execute. The assistant is expected to
        /// answer with a save_prompt tool call, which HandleSavePrompt turns into a save dialog.
        /// </summary>
        private const string SavePromptInstruction = "Please use the save_prompt function to save the prompt that generated your previous response. Extract the user's original intent and create a reusable prompt.";

        // Timer for rotating typing messages
        private System.Windows.Threading.DispatcherTimer? _typingMessageTimer;
        /// <summary>
        /// Snapshot of the rotation texts, taken when rotation starts, so a change to
        /// ReasoningLevel during a run only shows on the next run.
        /// </summary>
        private List<string>? _typingMessages;
        /// <summary>
        /// Ids of every message already seen, tool calls included. It is never cleared, so a
        /// message returned again by a later poll or run is not shown twice.
        /// </summary>
        private HashSet<string> addedMessageIds = new HashSet<string>();
        /// <summary>
        /// Author name that marks a Markdown message as coming from the assistant when the latest
        /// assistant message is searched for.
        /// </summary>
        private const string AssistantAuthorName = "Cloudia";
        private const string DefaultAssistantTypingText = "Cloudia is thinking...";
        private string reasoningLevel = "medium";
        /// <summary>
        /// After a successful upload this holds only the newest file id. That id is sent with every
        /// later message so the assistant keeps using the latest data.
        /// </summary>
        private readonly List<string> _uploadedFileIds = new();

        /// <summary>
        /// Builds the context sent when the session opens. Fields joins the report's column
        /// headers, so headers Client and Amount become "Client,Amount". LocalTime is the local
        /// clock formatted as year-month-day hour:minute:second.
        /// </summary>
        internal ChatSession(ChatAPI api, ReportBase reportBase)
	    {		
            currentReport = reportBase;

            chatAPI = api;
            context = new Context
            {
                ReportName = currentReport.Name,
                ReportDescription = currentReport.Description,
                BaseCurrency = Global.Package.Currencies.FirstOrDefault(c => c.IsBase)?.Code,
                FirstName = Global.APIClient.Session.User.FirstName,
                LastName = Global.APIClient.Session.User.Surname,
                Fields = string.Join(Separator, currentReport.HeadersFromObjects(currentReport.m_RawData)),
                LocalTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), // will be the date & time in the currently set TimeZone
                ReportFrom = currentReport.DateFrom,
                ReportTo = currentReport.DateTo
            };

            // Add an intro message - add it in the Dispacher thread to avoid any WPF visual bindings catching fire.
            Application.Current.Dispatcher.BeginInvoke(() => AddDisclaimerMessage());

            // From here on, a refresh of this report marks the data as changed, so the next send
            // uploads a new CSV.
            Global.EventAggregator.GetEvent<ReportDataRefreshed>().Subscribe(OnReportDataRefreshed);
        }

        /// <summary>
        /// Returns the assistant typing message based on the current reasoning level
        /// </summary>
        private string GetAssistantTypingMessage()
        {
            // Maps the reasoning level to a status text. Any value other than the four listed gets
            // the default text.
            return ReasoningLevel switch
            {
                "none" => DefaultAssistantTypingText,
                "low" => "Cloudia is analyzing the data...",
                "medium" => "Cloudia is analyzing the data (with a bit of extra effort)...",
                "high" => "Cloudia is deeply analyzing the data...",
                _ => DefaultAssistantTypingText
            };
        }

        /// <summary>
        /// Returns the list of possible typing messages for rotation
        /// </summary>
        private List<string> GetTypingMessages()
        {
            // Eight fixed texts plus the one for the current reasoning level, giving nine entries
            // in the rotation.
            return new List<string>
            {
                "Cloudia is evaluating methods...",
                "Cloudia is reticulating splines...",
                "Cloudia is reasoning through the request...",
                "Cloudia is processing information...",
                "Cloudia is organizing thoughts...",
                "Cloudia is formulating a response...",
                "Cloudia is crunching numbers...",
                "Cloudia is connecting the dots...",
                GetAssistantTypingMessage()
            };
        }

        /// <summary>
        /// Updates IsTypingMessage with a random message, avoiding the previously shown message
        /// </summary>
        private void UpdateRandomTypingMessage()
        {
            // Without this guard, an empty list would make Random.Next(0) return 0 and the indexer
            // would throw.
            if (_typingMessages == null || _typingMessages.Count == 0)
                return;

            int newIndex;
            // Draws again while the pick repeats the last one. With nine entries and a last index
            // of 3, a draw of 3 is rejected and drawn again. A single-entry list is accepted at
            // once, because the loop would otherwise never end.
            do
            {
                newIndex = _typingMessageRandom.Next(_typingMessages.Count);
            }
            while (newIndex == _lastTypingMessageIndex && _typingMessages.Count > 1);

            _lastTypingMessageIndex = newIndex;
            IsTypingMessage = _typingMessages[newIndex];
        }

        /// <summary>
        /// Starts the typing message rotation timer
        /// </summary>
        private void StartTypingMessageRotation()
        {
            // The list is rebuilt before the old timer is stopped. Stopping also resets the last
            // index to -1, so the first pick of a run can be any entry.
            _typingMessages = GetTypingMessages();
            // Detaches any timer still running from an earlier run, so two timers never update the
            // text at once.
            StopTypingMessageRotation();
            // The timer is bound to the UI dispatcher, so each tick sets IsTypingMessage on the UI
            // thread.
            _typingMessageTimer = new DispatcherTimer(DispatcherPriority.Normal, Application.Current.Dispatcher);
            _typingMessageTimer.Interval = TimeSpan.FromSeconds(2); // default, will be randomized on each tick
            _typingMessageTimer.Tick += OnTypingMessageTimerTick;
            _typingMessageTimer.Start();
        }

        /// <summary>
        /// Stops the typing message rotation timer
        /// </summary>
        private void StopTypingMessageRotation()
        {
            if (_typingMessageTimer != null)
            {
                _typingMessageTimer.Stop();
                _typingMessageTimer.Tick -= OnTypingMessageTimerTick;
                _typingMessageTimer = null;
            }
            // -1 matches no index, so the next rotation's first pick is not restricted.
            _lastTypingMessageIndex = -1;
        }

        private Random _typingMessageRandom = new Random();
        private int _lastTypingMessageIndex = -1;

        /// <summary>
        /// Fires 2 seconds after the start, then at the interval chosen on each tick.
        /// </summary>
        private void OnTypingMessageTimerTick(object? sender, EventArgs e)
        {
            // Update to a different random message
            UpdateRandomTypingMessage();

            // Randomize the next interval between 4-7 seconds
            _typingMessageTimer!.Interval = TimeSpan.FromSeconds(_typingMessageRandom.Next(4, 8));
        }

        /// <summary>
        /// Run in the Dispatcher thread (UI)
        /// </summary>
        private void AddDisclaimerMessage()
        {
            // Reached through the BeginInvoke queued in the constructor, so the disclaimer is
            // added after construction returns. Any exception while adding is caught and ignored.
            try
            {
                Messages.Add(new MarkdownMessage(new Author("SytaBex", ChatManager.SystemAvatar), "Cloudia is here to help. She provides insights into your report and can visualise data with graphs and tables.\r\n\r\n**Note:** She is an AI assistant and, as such, can make mistakes."));
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// When a Report refreshes its data (in Report Designer), we recieve that event and update the context to be sent with the next message.
        /// </summary>
        /// <param name="updatedReport"></param>
        private void OnReportDataRefreshed(ReportBase updatedReport)
        {
            // Refresh events for any other open report are ignored.
            if(updatedReport == currentReport)
            {
                DataHasChanged = true;

                // Recomputes the header list from the refreshed raw data.
                context.Fields = string.Join(Separator, currentReport.HeadersFromObjects(currentReport.m_RawData));
            }
        }

        /// <summary>
        /// Blocks the calling thread until CloseSession, run on a pool thread, has finished.
        /// Passing true stops a closing failure from adding a chat message.
        /// </summary>
        public void Dispose()
        {
            StopTypingMessageRotation();
            Task.Run(() => CloseSession(true)).Wait();
        }


        /// <summary>
        /// Drives the can-execute state of the send and save commands. It is set at the start of a
        /// send and cleared when the poll loop ends or a send fails.
        /// </summary>
        public bool IsBusy
        {
            get => _IsBusy;
            set => SetValue(ref _IsBusy, value, nameof(IsBusy));
        }
        private bool _IsBusy;

        public Context Context
        {
            get => context;
        }

        /// <summary>
        /// Set from a non-empty thread id in StartSession and cleared in CloseSession. When false,
        /// the next send opens a new session.
        /// </summary>
        public bool IsOpen
        {
            get => _IsOpen;
            set => SetValue(ref _IsOpen, value, nameof(IsOpen));
        }
        private bool _IsOpen;

        /// <summary>
        /// Status text shown while the assistant works. It is changed by the send steps and by the
        /// rotation timer.
        /// </summary>
        public string IsTypingMessage
        {
            get => _IsTypingMessage;
            set => SetValue(ref _IsTypingMessage, value, nameof(IsTypingMessage));
        }
        private string _IsTypingMessage = "Cloudia is typing...";

        /// <summary>
        /// Passed to the server with every message and upload. It also picks one of the rotation
        /// texts.
        /// </summary>
        public string ReasoningLevel
        {
            get => reasoningLevel;
            set => SetValue(ref reasoningLevel, value, nameof(ReasoningLevel));
        }

        /// <summary>
        /// When true, the next send on an open session uploads a new CSV in place of a plain
        /// message. The upload clears it again.
        /// </summary>
        public bool DataHasChanged
        {
            get => _DataHasChanged;
            set => SetValue(ref _DataHasChanged, value, nameof(DataHasChanged));
        }
        private bool _DataHasChanged;

        public ObservableCollection<MessageBase> Messages
        {
            get
            {
                // Created on first use. The null check and assignment run on the calling thread,
                // and only the construction is marshalled.
                if (_Messages == null)
                    _Messages = Application.Current.Dispatcher.Invoke(() => new ObservableCollection<MessageBase>()); // Collection must be created / accessed from Dispatcher thread
                return _Messages;
            }
        }
        private ObservableCollection<MessageBase> _Messages;

        /// <summary>
        /// Updates the IsLatestAssistantMessage flag on all MarkdownMessage instances.
        /// Only the most recent message from the 'Cloudia' author should have this flag set to true.
        /// </summary>
        private void UpdateLatestAssistantMessage()
        {
            // Find the most recent MarkdownMessage from Cloudia author
            MarkdownMessage? latestAssistantMessage = null;
            // Scans from the end, so the first match is the newest one. For [disclaimer, A1, A2,
            // image], A2 is chosen. The disclaimer has another author name, and the image is not a
            // MarkdownMessage.
            for (int i = Messages.Count - 1; i >= 0; i--)
            {
                if (Messages[i] is MarkdownMessage mdMessage && 
                    mdMessage.Author?.Name == AssistantAuthorName)
                {
                    latestAssistantMessage = mdMessage;
                    break;
                }
            }

            // Update IsLatestAssistantMessage on all MarkdownMessages
            foreach (var msg in Messages)
            {
                // Clears the flag on every older Markdown message and sets it on the chosen one.
                // If no assistant message exists, every flag becomes false.
                if (msg is MarkdownMessage mdMsg)
                {
                    mdMsg.IsLatestAssistantMessage = (mdMsg == latestAssistantMessage);
                }
            }
        }

        public ICommand SendMessageCommand
        {
            get
            {
                // Prism's ObservesProperty re-evaluates the can-execute check whenever IsBusy
                // changes, so the send button is disabled for the whole run.
                return sendMessageCommand ??= new DelegateCommand<SendMessageEventArgs>(
                    async args => await SendMessage_Execute(args),
                    _ => !IsBusy).ObservesProperty(() => IsBusy);
            }
        }
        private DelegateCommand<SendMessageEventArgs> sendMessageCommand;

        internal async Task SendMessage_Execute(SendMessageEventArgs args)
        {
            // Only text messages are sent. A blank or non-text message is dropped without any
            // reply.
            var messageContent = (args?.Message as TextMessage)?.Text;
            if (string.IsNullOrWhiteSpace(messageContent)) return;
            
            // With no raw data there is nothing to export, so the user gets an assistant-style
            // error instead of a call to the server.
            if (!ReportHasData)
            {
                await AddErrorMessageFromAssistant("The report has no data to analyze. Please refresh the report with data before sending a message.");
            }
            else
            {
                await SendMessageToAssistant(messageContent);
            }
        }

        /// <summary>
        /// IsBusy is not cleared on the success paths. It stays true until AwaitEndOfRun ends. The
        /// finally blocks set the status to "..." until the rotation timer's first tick replaces
        /// it.
        /// </summary>
        internal async Task SendMessageToAssistant(string messageContent)
        {
            IsBusy = true;

            if (!IsOpen)
            {
                try
                {
                    IsTypingMessage = "Contacting Cloudia...";
                    // StartSession opens the thread and uploads the data together with this
                    // message, so the first message always goes out with the CSV attached.
                    if (!await StartSession(messageContent))
                    {
                        await AddErrorMessageFromAssistant("I'm sorry - the session failed to start. Please try again later.");
                        IsBusy = false;
                    }
                }
                catch (ChatAPIException ex)
                {
                    // The exception text is not shown here; the start failure always gets the same
                    // message.
                    await AddErrorMessageFromAssistant("I'm sorry - the session failed to start. Please try again later.");
                    IsBusy = false;
                }
                finally
                {
                    ResetTypingMessage();
                }
            }
            else
            {
                try
                {
                    // After a refresh, the message goes out as the text of a new file upload, so
                    // the assistant receives the question together with the new data.
                    if (DataHasChanged)
                    {
                        IsTypingMessage = "Cloudia is looking at the report...";
                        await UploadDataFromReport(messageContent);
                    }
                    else
                    {
                        // Sends the ids of earlier uploads with the message, so the assistant can
                        // still read the last data.
                        string thisRunId = await chatAPI.SendChatMessage(threadId, messageContent, reasoningLevel, _uploadedFileIds);
                        // An empty run id means there is nothing to poll, so busy is cleared at
                        // once.
                        if (!string.IsNullOrEmpty(thisRunId))
                        {
                            IncrimentMessageCount();
                            StartNewWaitTask(thisRunId);
                        }
                        else
                        {
                            IsBusy = false;
                        }
                    }
                }
                catch (ChatAPIException ex)
                {
                    // ChatAPIException text is shown to the user as is. Other exceptions are
                    // logged and replaced with a general message.
                    await AddErrorMessageFromAssistant(ex.Message);
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Failed to send message");
                    await AddErrorMessageFromAssistant("I'm sorry - the message could not be sent. Please try again later.");
                    IsBusy = false;
                }
                finally
                {
                    ResetTypingMessage();
                }
            }
        }

        private DelegateCommand savePromptCommand;

        public DelegateCommand SavePromptCommand
        {
            get
            {
                return savePromptCommand ??= new DelegateCommand(
                        async () => await SavePrompt_Execute(),
                        () => !IsBusy).ObservesProperty(() => IsBusy);
            }
        }

        /// <summary>
        /// Does nothing until a session exists, since the instruction refers to a previous
        /// response.
        /// </summary>
        private async Task SavePrompt_Execute()
        {
            if (!IsOpen)
                return;

            await SendMessageToAssistant(SavePromptInstruction);
        }

        private void ResetTypingMessage()
        {
            IsTypingMessage = "...";
        }
        
        /// <summary>
        /// The text goes through the same message factory as server messages, so it appears as an
        /// assistant Markdown message. It can be called from any thread.
        /// </summary>
        private async Task AddErrorMessageFromAssistant(string message)
        {
            var assistantMessage = new CloudiaModels.ChatMessage { Message = message };
            MessageBase? createdMessage = await CreateMessageOnUIThread(assistantMessage);
            if (createdMessage != null)
            {
                // The collection is changed on the UI thread, where the chat view's bindings
                // expect collection changes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Messages.Add(createdMessage);
                });
            }
        }

        ICommand cancelCommand;
        private bool ReportHasData
        {
            // True only for a non-null report whose raw data is non-null and has at least one row.
            get { return currentReport != null && currentReport.m_RawData != null && currentReport.m_RawData.Length > 0; }
        }

        internal async Task<bool> StartSession(string withMessage)
        {
            try
            {
                // The context built in the constructor, with Fields updated on refreshes, is sent
                // here.
                threadId = await chatAPI.OpenSession(context);
                // IsOpen is set before the upload. If the upload then throws, the session still
                // counts as open.
                IsOpen = !string.IsNullOrEmpty(threadId);
                if (IsOpen)
                {
                    // The usage record starts at session open. CloseSession and every run end save
                    // it through AddOrUpdateUsage.
                    usage = new Usage
                    {
                        SessionID = threadId,
                        fidUser = Global.Session.UserID,
                        Context = currentReport.Name,
                        Started = DateTime.UtcNow
                    };

                    await UploadDataFromReport(withMessage);
                }
            }
            catch (ChatAPIException)
            {
                // ChatAPIException is passed on so the caller can show its message. Other failures
                // are logged and return false.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including an export that yields no file, is logged and
                // reported as false.
                logger.Error(ex, "Failed to start session");
                return false;
            }

            return IsOpen;
        }

        /// <summary>
        /// Adds to the session's message count. The poll loop passes the number of new messages;
        /// every other caller adds one.
        /// </summary>
        private void IncrimentMessageCount(int count = 1)
        {
            usage.MessageCount += count;
        }

        private async Task UploadDataFromReport(string? withMessage)
        {
            IsTypingMessage = "Cloudia is looking at the report...";

            // Exports the report to a temporary CSV on a pool thread. A null or empty path means
            // the export failed.
            string? csvFileForUpload = await GetCSVOutputForReport();
            if (string.IsNullOrEmpty(csvFileForUpload))
            {
                // Both failures are raised as ChatAPIException, so the callers' ChatAPIException
                // handlers show a message to the user.
                throw new ChatAPIException("Failed to prepared data for analysis");
            }
            if (!File.Exists(csvFileForUpload))
            {
                throw new ChatAPIException(csvFileForUpload);
            }

            // Read the file bytes BEFORE deleting, since we need to pass bytes not a path
            byte[] fileBytes = File.ReadAllBytes(csvFileForUpload);
            
            // Clean up the temp file now that we've read the bytes
            HelperFunctions.TryDeleteTempFile(csvFileForUpload);

            // Send with the attached file awaiting...
            FileUploadResult uploadResult = await chatAPI.SendFileMessage(threadId, withMessage??"Here is new data for analysis", reasoningLevel, Path.GetFileName(csvFileForUpload), fileBytes, _uploadedFileIds) ;
            
            // Replaces any earlier file id, so at most one id is held after an upload. A result
            // without an id leaves the list unchanged.
            if (uploadResult is not null && !string.IsNullOrEmpty(uploadResult.FileId))
            {
                _uploadedFileIds.Clear();
                _uploadedFileIds.Add(uploadResult.FileId);
            }

            IncrimentMessageCount();
            DataHasChanged = false;

            // Starts polling even when the result is null. In that case the run id passed on is
            // null.
            StartNewWaitTask(uploadResult?.RunId);
        }

        /// <summary>
        /// Entry point of every run. It records the run, resets the cursor, creates a new
        /// cancellation source, starts the status rotation and then polls on a pool thread.
        /// </summary>
        private void StartNewWaitTask(string runId)
        {
            this.runId = runId;

            IsBusy = true;
            // A new run's messages are read from the start, not from where the previous run
            // stopped.
            lastStep = null;

            cancellationTokenSource = new CancellationTokenSource();
            StartTypingMessageRotation();
            Task.Run(() => AwaitEndOfRun(cancellationTokenSource.Token));
        }

        /// <summary>
        /// Returns the path of the exported temporary CSV, or null when the export reports failure
        /// or throws. The exception is logged.
        /// </summary>
        private async Task<string?> GetCSVOutputForReport()
        {
            try
            {
                // Get output file path (in a temp dir)
                string tempOutputFileName = currentReport.GetOutputFileName("csv");

                // Export the current report to csv
                bool exportResult = await Task.Run(() => currentReport.ExportToCSV(
                    currentReport.m_RawData,
                    false, //doAppend,
                    tempOutputFileName, // file path
                    false, //hasTotal,
                    Separator, // separator
                    IncludeIndexField, // IncludeIndexField
                    true)); // append clean column

                if (!exportResult) return null;

                return tempOutputFileName;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to get CSV output for report");
            }

            return null;
        }

        /// <summary>
        /// Has no can-execute check, so it stays enabled while a run is in progress.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ??= new DelegateCommand(async () => await CancelRun());
            }
        }
        /// <summary>
        /// Cancelling the token ends the poll loop at its next delay or check. A GetMessages call
        /// already in progress still finishes and may add messages, because the token is not passed
        /// to it.
        /// </summary>
        private async Task CancelRun()
        {
            // If no run has ever started, the field is still null and there is nothing to cancel.
            cancellationTokenSource?.Cancel();
            StopTypingMessageRotation();

            try
            {
                // Asks the server to stop the run as well. The poll loop, not this method, clears
                // IsBusy unless this call fails with a ChatAPIException.
                await chatAPI.CancelRun(threadId, runId);
            }
            catch (ChatAPIException ex)
            {
                await AddErrorMessageFromAssistant(ex.Message);
                IsBusy = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops the status rotation, closes the server session and saves the usage record, then
        /// resets all session state. The message history and the seen-id set are kept, and the next
        /// send opens a new session.
        /// </summary>
        internal async Task CloseSession(bool disposing = false)
        {
            StopTypingMessageRotation();

            try
            {
                // Only an open session with a thread id is closed and its usage saved. Otherwise
                // only the state reset in finally happens.
                if (!string.IsNullOrEmpty(threadId) && IsOpen)
                {
                    await chatAPI.CloseSession(threadId);
                    await Global.APIClient.AssistantUsage.AddOrUpdateUsage(usage);
                }
            }
            catch (ChatAPIException ex)
            {
                // While disposing, the error is dropped rather than added to a chat that is going
                // away.
                if(!disposing) await AddErrorMessageFromAssistant(ex.Message);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Update state but keep the chatAPI and ChatSession alive
                threadId = null;
                // Cleared so a later send cannot poll or cancel a run from the closed session.
                runId = null;
                lastStep = null;
                // Uploaded file ids belong to the closed session and are not sent with the next
                // one.
                _uploadedFileIds.Clear();

                IsOpen = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Polls the current run until it reaches a final status, is cancelled, or has failed the
        /// set number of times. It adds unseen messages to the chat, answers tool calls and stores
        /// token usage. It always ends by stopping the status rotation and clearing IsBusy.
        /// </summary>
        private async Task AwaitEndOfRun(CancellationToken cancellationToken)
        {
            bool isFirstPoll = true;
            int exceptionCount = 0;

            while (exceptionCount < MaxMessageFetchExceptions)
            {
                // Wait before checking for messages
                // Use a shorter interval for the first poll to catch quick responses
                try
                {
                    // The first delay is 750 ms and later ones 2000 ms. Cancelling during the
                    // delay throws, which ends the loop.
                    await Task.Delay(isFirstPoll ? FirstPollInterval : PollInterval, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                isFirstPoll = false;

                // Catches a cancel that arrives after the delay has already finished.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                try
                {
                    // threadId, runId and lastStep are read on each pass, so a new runId set by
                    // HandleToolCalls is picked up by the next poll.
                    Run run = await chatAPI.GetMessages(threadId, runId, lastStep);

                    // Lazy query filtered by the seen-id set. It is evaluated by Any, Count and
                    // the loop below, all before the ids are recorded; recording them first would
                    // leave it empty.
                    IEnumerable<IMessageBase> newMessages = run.AllMessages.Where(m => !addedMessageIds.Contains(m.Id));
                    if (newMessages.Any())
                    {
                        // Tool call messages are counted here even though they are not shown.
                        IncrimentMessageCount(newMessages.Count());

                        // UI Thread update
                        await Application.Current.Dispatcher.Invoke(async () =>
                        {
                            try
                            {
                                // Add messages to collection, skipping tool calls
                                foreach (IMessageBase message in newMessages)
                                {
                                    // Tool call messages are hidden from the chat but still
                                    // recorded as seen below.
                                    if (message is not ToolCallMessage)
                                        Messages.Add(await CreateMessageOnUIThread(message));
                                }
                                UpdateLatestAssistantMessage();
                            }
                            catch (Exception exInUIThread)
                            {
                                throw;
                            }
                        });
                    }

                    // Records every returned message, so the next poll shows only newer ones.
                    foreach (IMessageBase message in run.AllMessages)
                    {
                        addedMessageIds.Add(message.Id);
                    }

                    lastStep = run.LastStepId;
                    
                    // Check for requires_action status (function calls pending)
                    if (run.Status == CloudiaModels.Enums.RunStatus.requires_action && run.HasPendingToolCalls)
                    {
                        // Answers the tool calls and submits the results, which can change runId
                        // to the run that continues the answer.
                        await HandleToolCalls(run);
                        // After submitting results, the next poll waits only 750 ms.
                        isFirstPoll = true; // Reset to quick polling for new response
                        continue;
                    }
                    
                    // Any other status means the run is still working, so polling continues.
                    if (run.Status == CloudiaModels.Enums.RunStatus.completed
                        || run.Status == CloudiaModels.Enums.RunStatus.cancelled
                        || run.Status == CloudiaModels.Enums.RunStatus.failed)
                    {
                        // Adds this run's token counts to the session totals and saves the usage
                        // record before the loop ends.
                        await UpdateUsageForSession(run);

                        break; // Stop polling if the run is complete or failed
                    }
                }
                catch (Exception)
                {
                    // Each failure counts toward the limit and the loop polls again after the
                    // normal delay. An exception from the UI-thread insert or from HandleToolCalls
                    // counts the same way.
                    exceptionCount++;
                }
            }

            // Reached only when the failure limit was hit, not on completion or cancellation.
            // Asking the server to cancel is best effort and any error is ignored.
            if (exceptionCount >= MaxMessageFetchExceptions)
            {
                await AddErrorMessageFromAssistant("I'm sorry - I'm having trouble communicating with my brain. Please try again later.");

                try { await chatAPI.CancelRun(threadId, runId); } catch(Exception) { }
            }

            // Stop the typing message rotation
            StopTypingMessageRotation();

            IsBusy = false; // Ended
        }

        /// <summary>
        /// Handle pending tool calls from the AI assistant
        /// </summary>
        private async Task HandleToolCalls(Run run)
        {
            // Collects one result per tool call and submits them all together.
            var toolResults = new List<ToolResult>();

            foreach (var toolCall in run.ToolCalls)
            {
                string result;
                
                // A failing handler gives an error result for that call alone, so the other calls
                // still get answers.
                try
                {
                    switch (toolCall.ToolName)
                    {
                        case "get_email_address":
                            result = await HandleGetEmailAddress(toolCall);
                            break;
                        case "get_prompt":
                        // Both tool names are handled by the save dialog.
                        case "save_prompt":
                            result = await HandleSavePrompt(toolCall);
                            break;
                        default:
                            // Unknown tools still get an answer, so the run receives a result for
                            // every call it made.
                            result = "{\"error\": \"Unknown tool: " + toolCall.ToolName + "\"}";
                            break;
                    }
                }
                catch (Exception ex)
                {
                    result = "{\"error\": \"" + ex.Message + "\"}";
                }

                toolResults.Add(new ToolResult
                {
                    CallId = toolCall.CallId,
                    ToolName = toolCall.ToolName,
                    Result = result
                });
            }

            // Submit tool results and continue the conversation
            try
            {
                // The returned id becomes the run the poll loop follows. If it is empty, polling
                // continues on the old run id.
                string? newResponseId = await chatAPI.SubmitToolResults(threadId, toolResults);
                if (!string.IsNullOrEmpty(newResponseId))
                {
                    runId = newResponseId;
                }
            }
            catch (ChatAPIException ex)
            {
                // Only ChatAPIException is caught here. Other exceptions reach the poll loop's
                // handler and count as a failed poll.
                logger.Error(ex, "Failed to submit tool results");
            }
        }
        
        /// <summary>
        /// Looks up users by first name and/or surname and returns JSON for the assistant. Exact
        /// matches come first; if none are found, it falls back to matching by sound; failing both,
        /// it returns an empty list with a message.
        /// </summary>
        private async Task<string> HandleGetEmailAddress(ToolCallMessage toolCall)
        {
            try
            {
                GetEmailAddressArguments? args = Newtonsoft.Json.JsonConvert.DeserializeObject<GetEmailAddressArguments>(toolCall.Arguments);
                // At least one of the two name arguments must be non-empty, or the search is not
                // run at all.
                if (args is { } && (!string.IsNullOrEmpty(args.First_Name) || !string.IsNullOrEmpty(args.Surname)))
                {
                    // If Manager then get Manager name from Global.User
                    string firstNameToSearch = args.Manager ? Global.User.ManagerFirstName : args?.First_Name;
                    // With Manager set, both names come from the current user's manager, and the
                    // names passed in are ignored.
                    string surnameToSearch = args.Manager ? Global.User.ManagerSurname : args?.Surname;

                    string searchName = (firstNameToSearch + " " + surnameToSearch).Trim();

                    // Reads the user list through the cached option. ConfigureAwait(false) is fine
                    // here because nothing after it touches the UI.
                    IEnumerable<SytaBex.Models.UserBasic> usersList = await Global.APIClient.Users.GetUsers(CacheOption.Cached).ConfigureAwait(false);

                    // Get a list of users that match the search criteria = exact match of firstname and/or surname given what was passed in
                    List<SytaBex.Models.UserBasic> exactMatches = usersList.Where(u => 
                        (string.IsNullOrEmpty(firstNameToSearch) || u.FirstName.Equals(firstNameToSearch, StringComparison.InvariantCultureIgnoreCase)) && 
                        (string.IsNullOrEmpty(surnameToSearch) || u.Surname.Equals(surnameToSearch, StringComparison.InvariantCultureIgnoreCase)))
                        .ToList();

                    if (exactMatches.Any())
                    {
                        // Return ALL matches as an array
                        var results = exactMatches.Select(u => new
                        {
                            first_name = u.FirstName,
                            surname = u.Surname,
                            email_address = u.Email
                        }).ToList();
                        // Every match is returned, so the assistant can choose among users with
                        // the same name.
                        return Newtonsoft.Json.JsonConvert.SerializeObject(new
                        {
                            results = results,
                            match_type = "exact"
                        });
                    }

                    // Attempt ANOTHER search with sounds like attempt!
                    // Use Soundex algorithm for phonetic matching
                    string? firstNameSoundex = !string.IsNullOrEmpty(firstNameToSearch) ? GetSoundex(firstNameToSearch) : null;
                    // A null code means that name part is not a criterion, in the same way an
                    // empty name is for the exact search.
                    string? surnameSoundex = !string.IsNullOrEmpty(surnameToSearch) ? GetSoundex(surnameToSearch) : null;

                    // Get a list of users that match the search criteria = sounds-like match of firstname and/or surname given what was passed in
                    List<SytaBex.Models.UserBasic> fuzzyMatches = usersList.Where(u =>
                        ((firstNameSoundex == null) || (GetSoundex(u.FirstName) == firstNameSoundex)) &&
                        ((surnameSoundex == null) || (GetSoundex(u.Surname) == surnameSoundex)))
                        .ToList();

                    if (fuzzyMatches.Any())
                    {
                        // Return ALL matches as an array
                        var results = fuzzyMatches.Select(u => new
                        {
                            first_name = u.FirstName,
                            surname = u.Surname,
                            email_address = u.Email
                        }).ToList();
                        return Newtonsoft.Json.JsonConvert.SerializeObject(new
                        {
                            results = results,
                            match_type = "soundsLike"
                        });
                    }

                    // Neither exact nor soundsLike found any match
                    return Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        results = Array.Empty<object>(),
                        message = $"No users found matching: {searchName}"
                    });
                }

                // Reached when neither name is given. The assistant still gets a valid JSON
                // result.
                return Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    results = Array.Empty<object>(),
                    message = "No name criteria provided"
                });
            }
            catch (Exception ex)
            {
                // Any failure, including bad JSON arguments, is returned as a JSON error in place
                // of a result.
                return "{\"error\": \"" + ex.Message + "\"}";
            }
        }
        
        /// <summary>
        /// Generates a Soundex code for a given string (phonetic representation)
        /// </summary>
        private static string GetSoundex(string input)
        {
            // Empty or null input gives an empty code. Such a code can match a user whose name is
            // also empty.
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            var result = new System.Text.StringBuilder();
            // Upper-casing lets a single table handle both cases.
            input = input.ToUpperInvariant();

            // Keep the first letter
            result.Append(input[0]);

            // Soundex mapping
            char GetSoundexCode(char c) => c switch
            {
                'B' or 'F' or 'P' or 'V' => '1',
                'C' or 'G' or 'J' or 'K' or 'Q' or 'S' or 'X' or 'Z' => '2',
                'D' or 'T' => '3',
                'L' => '4',
                'M' or 'N' => '5',
                'R' => '6',
                _ => '0' // Vowels and H, W, Y
            };

            // Seeding the previous code with the first letter's own code stops a following letter
            // of the same group from being added. For "Pfister", F is skipped after P and the code
            // is P123.
            char prevCode = GetSoundexCode(input[0]);

            // Stops once the code has four characters. For "Robert": R, then O resets, B adds 1, E
            // resets, R adds 6, T adds 3, giving R163.
            for (int i = 1; i < input.Length && result.Length < 4; i++)
            {
                char code = GetSoundexCode(input[i]);

                // Skip vowels and repeated consonants
                if (code == '0')
                {
                    // A zero-coded letter, including H, W and Y, resets the previous code, so the
                    // same consonant group after it is added again.
                    prevCode = '0';
                    continue;
                }

                if (code != prevCode)
                {
                    result.Append(code);
                    prevCode = code;
                }
            }

            // Pad with zeros to make it 4 characters
            while (result.Length < 4)
                result.Append('0');

            return result.ToString();
        }
        
        // AI Provided handling storing and adding prompts etc
        private async Task<string> HandleSavePrompt(ToolCallMessage toolCall)
        {
            try
            {
                var args = Newtonsoft.Json.JsonConvert.DeserializeObject<SavePromptArguments>(toolCall.Arguments);
                // Without prompt text there is nothing to save, so the dialog is not shown.
                if (args is not null && !string.IsNullOrEmpty(args.Prompt))
                {
                    logger.Info($"Received save_prompt - Title: {args.Title}, Prompt: {args.Prompt}");
                        
                    // Get report name for context
                    string reportName = currentReport?.Name ?? string.Empty;
                        
                    // Show dialog on UI thread with original prompt, description, and report name
                    bool saved = await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var dialog = new SavePromptDialog(args.Title, args.Prompt, args.Description, reportName);
                        var dialogResult = dialog.ShowDialog();
                            
                        // The prompt is stored only when the dialog returns true, marks itself
                        // saved and holds a prompt. Closing it any other way counts as cancelled.
                        if (dialogResult == true && dialog.IsSaved && dialog.SavedPrompt != null)
                        {
                            SavedPromptsManager.Instance.AddPrompt(dialog.SavedPrompt);
                            return true;
                        }
                        return false;
                    });
                        
                    if (saved)
                    {
                        return "{\"success\": true, \"message\": \"Prompt saved successfully\"}";
                    }
                    else
                    {
                        return "{\"success\": false, \"message\": \"User cancelled saving the prompt\"}";
                    }
                }
                    
                return "{\"success\": false, \"message\": \"No prompt data provided\"}";
            }
            catch (Exception ex)
            {
                return "{\"error\": \"" + ex.Message + "\"}";
            }
        }

        /// <summary>
        /// Adds one run's token counts to the session totals. A null total counts as zero, so 1200
        /// prompt tokens plus a run's 300 gives 1500. Ended moves forward with every completed run.
        /// </summary>
        private async Task UpdateUsageForSession(Run run)
        {
            usage.Ended = DateTime.UtcNow;

            usage.TokensIn = usage.TokensIn.GetValueOrDefault() + run.PromptTokens;
            usage.TokensOut = usage.TokensOut.GetValueOrDefault() + run.CompletionTokens;
            usage.TotalTokens = usage.TokensIn + usage.TokensOut;

            try
            {
                // A failed save is logged and does not stop the poll loop.
                await Global.APIClient.AssistantUsage.AddOrUpdateUsage(usage);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to update usage for session");
            }
        }

        /// <summary>
        /// Turns a service message into a chat message view model on the UI thread. When the caller
        /// is already on the UI thread it builds the view model directly; otherwise it marshals the
        /// work there.
        /// </summary>
        private async Task<MessageBase?> CreateMessageOnUIThread(IMessageBase message)
        {
            // Dispatcher.CurrentDispatcher on a pool thread returns that thread's own dispatcher,
            // so the check is true only on the UI thread.
            if (Dispatcher.CurrentDispatcher == Application.Current.Dispatcher)
            {
                try
                {
                    if (message is CloudiaModels.FileMessage fileMessage)
                    {
                        // The match ignores case, so "summary.CSV" becomes a file attachment. Any
                        // other name, including "chart.png" or an empty one, is shown as an image.
                        if (fileMessage.FileName.Length > 0 &&
                        ( // Check file extensions that would not be displaable as images in chat window
                            fileMessage.FileName.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase) ||
                            fileMessage.FileName.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase) ||
                            fileMessage.FileName.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase) ||
                            fileMessage.FileName.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase) ||
                            fileMessage.FileName.EndsWith(".htm", StringComparison.InvariantCultureIgnoreCase) ||
                            fileMessage.FileName.EndsWith(".xlsx", StringComparison.InvariantCultureIgnoreCase) ||
                            fileMessage.FileName.EndsWith(".eml", StringComparison.InvariantCultureIgnoreCase) ||
                            fileMessage.FileName.EndsWith(".docx", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            return new FileMessageViewModel(fileMessage, AssistantAuthorName);
                        }
                        else
                        {
                            return new ImageMessageViewModel(fileMessage, AssistantAuthorName, AuthorTypes.Assistant);
                        }
                    }
                    else if (message is CloudiaModels.ErrorMessage errorMessage)
                    {
                        // Error messages use the system avatar and show the Error text. All other
                        // messages use the default avatar and show the Message text.
                        return new MarkdownMessage(new Author(AssistantAuthorName, ChatManager.SystemAvatar), errorMessage.Error);
                    }
                    else
                    {
                        return new MarkdownMessage(new Author(AssistantAuthorName, ChatManager.DefaultAvatar), message.Message);
                    }
                }
                catch (Exception exInUIThread)
                {
                    throw;
                }
            }
            else
            {
                // Same mapping as above, run on the UI dispatcher. The cast gives the lambda a
                // single return type of MessageBase.
                return await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        if (message is CloudiaModels.FileMessage fileMessage)
                        {
                            if (fileMessage.FileName.Length > 0 &&
                            (  // Check file extensions that would not be displaable as images in chat window
                                fileMessage.FileName.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase) ||
                                fileMessage.FileName.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase) ||
                                fileMessage.FileName.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase) ||
                                fileMessage.FileName.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase) ||
                                fileMessage.FileName.EndsWith(".htm", StringComparison.InvariantCultureIgnoreCase) ||
                                fileMessage.FileName.EndsWith(".xlsx", StringComparison.InvariantCultureIgnoreCase) ||
                                fileMessage.FileName.EndsWith(".eml", StringComparison.InvariantCultureIgnoreCase) ||
                                fileMessage.FileName.EndsWith(".docx", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                return (MessageBase)new FileMessageViewModel(fileMessage, AssistantAuthorName);
                            }
                            else
                            {
                                return new ImageMessageViewModel(fileMessage, AssistantAuthorName, AuthorTypes.Assistant);
                            }
                        }
                        else if (message is CloudiaModels.ErrorMessage errorMessage)
                        {
                            return new MarkdownMessage(new Author(AssistantAuthorName, ChatManager.SystemAvatar), errorMessage.Error);
                        }
                        else
                        {
                            return new MarkdownMessage(new Author(AssistantAuthorName, ChatManager.DefaultAvatar), message.Message);
                        }
                    }
                    catch (Exception exInUIThread)
                    {
                        throw;
                    }
                });
            }
        }
    }
}
