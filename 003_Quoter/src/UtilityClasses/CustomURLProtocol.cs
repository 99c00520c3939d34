using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using SytaBex.Models;
using Microsoft.Win32;
using NLog;
using Prism.Events;
using Quoter.Events;
using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses
{
    public class CustomURLProtocol
    {
        internal const string NamedPipeName = "SytaBex";

        /// <summary>
        /// The reply is one of these lines, and the client compares the whole line exactly, so any
        /// other text counts as not accepted.
        /// </summary>
        internal const string UrlAcceptedMessage = "URL_ACCEPTED";
        internal const string UrlRejectedMessage = "URL_REJECTED";

        internal static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Keeping the Mutex object alive keeps the name claimed for this process; the field is
        /// null whenever this process does not own one.
        /// </summary>
        internal static Mutex _mutex;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Win32 ShowWindow commands: SW_RESTORE brings a minimized window back to its earlier size
        /// and position, while SW_SHOW shows it in its current state.
        /// </summary>
        const int SW_SHOW = 5;
        const int SW_RESTORE = 9;

        /// <summary>
        /// The synchronous Dispatcher.Invoke makes a caller on the pipe thread wait until the
        /// window has been raised on the UI thread. Both try/catch levels only log, so a failure
        /// here never reaches the pipe server loop.
        /// </summary>
        internal static void BringToForeground()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        var mainWindow = Global.TheMainWindow;
                        if (mainWindow == null)
                        {
                            logger.Warn("BringToForeground: no main window reference available");
                            return;
                        }

                        logger.Debug("Bringing main window to foreground");
                        if (mainWindow.WindowState == WindowState.Minimized) mainWindow.WindowState = WindowState.Normal;

                        // Try to get a WPF Window wrapper for the rad window
                        var wpfWindow = Window.GetWindow(mainWindow) ?? Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsVisible);

                        // When the main window is not hosted in a WPF Window, the first visible
                        // application window is used; with neither, nothing more is done.
                        if (wpfWindow != null)
                        {
                            // The handle is zero until the window's native HWND exists, in which
                            // case only Activate runs.
                            var handle = new WindowInteropHelper(wpfWindow).Handle;
                            if (handle != IntPtr.Zero)
                            {
                                // The window is shown or restored first so that
                                // SetForegroundWindow has a visible window to focus; Activate then
                                // makes WPF treat it as the active window.
                                ShowWindow(handle, IsIconic(handle) ? SW_RESTORE : SW_SHOW);
                                SetForegroundWindow(handle);
                            }

                            wpfWindow.Activate();
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Error bringing main window to foreground (inner)");
                    }
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error dispatching BringToForeground");
            }
        }

        /// <summary>
        /// Passing true keeps the subscriber alive, and the handler runs on the UI thread before
        /// Task.Run moves the server loop to the pool. Each login starts a new server named from
        /// that login's company id; a null id gives a name ending in the hyphen.
        /// </summary>
        internal static void RegisterLoginListener()
        {
            Global.EventAggregator.GetEvent<UserLoginEvent>().Subscribe(le =>
            {
                Task.Run(() => StartNamedPipeServerForUrlHandling(le.CompanyId?.ToString()));
            }, ThreadOption.UIThread, true);
        }

        internal static void RegisterURLProtocol()
        {
            try
            {
                logger.Debug("Registering URL protocol");
                var urlProtocolKey = "cq";
                var urlProtocolDescription = "SytaBex Protocol";
                var currentExeName = Process.GetCurrentProcess().MainModule.FileName;
                var cmd = "\"" + currentExeName + "\" \"%1\"";

                // CreateSubKey opens a key that already exists, so running this again overwrites
                // the same values instead of failing.
                var classesKey = Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Classes");

                classesKey.CreateSubKey(urlProtocolKey).SetValue("", urlProtocolDescription);
                classesKey.CreateSubKey(urlProtocolKey).SetValue("URL Protocol", "");
                classesKey.CreateSubKey(urlProtocolKey + "\\shell\\open\\command").SetValue("", cmd);
                logger.Trace("Registered URL protocol");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error registering URL protocol");
            }
        }

        /// <summary>
        /// The server builds this name from the logged-in company id and the client builds it from
        /// the id parsed out of the URL, so a URL reaches only an instance logged into that
        /// company.
        /// </summary>
        private static string BuildPipeName(string uniqueId) => $"SytaBex-{uniqueId}";

        /// <summary>
        /// Serves one client per loop pass: a fresh pipe instance waits for a connection, reads one
        /// line, writes one reply line and disconnects. Application exit and logout both cancel the
        /// same token, which ends the loop through OperationCanceledException during the wait.
        /// </summary>
        internal static async Task StartNamedPipeServerForUrlHandling(string uniqueId)
        {
            try
            {
                logger.Debug("Starting named pipe server");
                using CancellationTokenSource cts = new CancellationTokenSource();
                // This method runs on a pool thread, so the Exit handler is attached on the UI
                // thread. Both cancel handlers check IsCancellationRequested before cancelling,
                // and their catch blocks keep any exception from Cancel out of the exit or logout
                // path.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.Exit += (s, e) => { try { logger.Debug("Exiting application, cancelling named pipe server"); if (cts?.IsCancellationRequested == false) cts?.Cancel(); } catch (Exception) { } };
                });
                // Logout cancels this server, so the next login can start one named for its own
                // company.
                Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(() =>
                {
                    try { logger.Debug("User logged out, cancelling named pipe server"); if (cts?.IsCancellationRequested == false) cts?.Cancel(); } catch (Exception) { }
                });

                string pipeNameToUse = BuildPipeName(uniqueId);

                while (true)
                {
                    // A maximum of -1 allows unlimited instances under one name, so a new instance
                    // can be created while another of the same name still exists.
                    // PipeOptions.Asynchronous makes WaitForConnectionAsync honour the token.
                    using (var pipeServer = new NamedPipeServerStream(pipeNameToUse, PipeDirection.InOut, -1, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
                    {
                        StreamReader reader = null;
                        StreamWriter writer = null;

                        try
                        {
                            //waits for a connection
                            logger.Trace("Named pipe server created, waiting for connection");
                            // Only this await observes the token; once a client has connected, the
                            // read and the reply run to completion.
                            await pipeServer.WaitForConnectionAsync(cts.Token);

                            reader = new StreamReader(pipeServer);
                            // The client sends exactly one newline-terminated line. A client that
                            // closes without sending gives null here, Parse then throws, and the
                            // general catch answers with a rejection.
                            string commandLine = await reader.ReadLineAsync().ConfigureAwait(false);
                            logger.Debug("Received command line on named pipe: {commandLine}", commandLine);

                            writer = new StreamWriter(pipeServer);

                            //processes the event
                            var cpa = CustomProtocolAction.Parse(commandLine);
                            // Accepts only when the parsed company id equals the session's company
                            // id ignoring case, so an upper-case GUID still matches the lower-case
                            // Guid.ToString form. URLs with no company id or another company's id
                            // are rejected so the sender handles them itself.
                            if (cpa != null && string.Equals(cpa.CompanyId, Global.APIClient.Session.Company?.UniqueID?.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                // The window is raised and the action published before the reply
                                // is written, so the sender only learns of acceptance after the
                                // handoff.
                                BringToForeground();

                                Global.EventAggregator.GetEvent<CustomUrlMessageReceivedEvent>().Publish(cpa);
                                await writer.WriteLineAsync(CustomURLProtocol.UrlAcceptedMessage).ConfigureAwait(false);
                            }
                            else
                            {
                                await writer.WriteLineAsync(CustomURLProtocol.UrlRejectedMessage).ConfigureAwait(false);
                            }

                            await pipeServer.FlushAsync().ConfigureAwait(false);
                            pipeServer.WaitForPipeDrain();

                            commandLine = null;
                            cpa = null;
                        }
                        catch (OperationCanceledException oce)
                        {
                            // Leaving the while loop disposes this pipe, and the method then
                            // returns.
                            logger.Debug(oce, "Named pipe server cancelled");
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure still sends a rejection when a writer exists, so
                            // the client falls back to handling the URL itself; the loop then
                            // continues with a new pipe instance.
                            writer?.WriteLine(CustomURLProtocol.UrlRejectedMessage);
                            logger.Error(ex, "Error processing named pipe request");
                        }
                        finally
                        {
                            try
                            {
                                // Disposing the writer first pushes any reply still buffered in it
                                // into the pipe before the connection is dropped. Cleanup errors
                                // are swallowed so they never stop the loop.
                                writer?.Dispose();
                                reader?.Dispose();
                                if (pipeServer.IsConnected)
                                    pipeServer.Disconnect();
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for failures outside per-connection handling, such as failing to
                // create the pipe, which stops this server.
                logger.Error(ex, "Error starting named pipe server");
            }
        }

        /// <summary>
        /// Including the server URL gives the same id on different servers separate mutexes.
        /// </summary>
        private static string BuildMutexName(string uniqueId, string serverUrl) => $"SytaBex:{serverUrl}:{uniqueId}";

        /// <summary>
        /// Returns true only when this call created the named mutex and owns it. A mutex held from
        /// an earlier call is released and disposed first, so registering again frees the old name.
        /// An existing mutex or any error returns false.
        /// </summary>
        internal static bool RegisterMutex(string uniqueId)
        {
            try
            {
                if (_mutex != null)
                {
                    // ReleaseMutex throws unless the calling thread owns the mutex; that exception
                    // lands in the catch below and returns false.
                    _mutex.ReleaseMutex();
                    _mutex.Dispose();
                    _mutex = null;
                }

                string serverUrl = HelperFunctions.GetServerURL();
                string mutexName = BuildMutexName(uniqueId, serverUrl);
                logger.Debug("Registering mutex with name {name}", mutexName);

                // When createdNew is false, the initial ownership request was not granted, so the
                // handle is dropped at once.
                _mutex = new Mutex(true, mutexName, out bool createdNew);
                if (!createdNew)
                {
                    logger.Debug("Mutex {name} already exists, processing command line or exiting application", mutexName);
                    _mutex.Dispose();
                    _mutex = null;
                    return false;
                }

                logger.Trace("Registered mutex");
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error registering mutex");
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the other instance replies URL_ACCEPTED. A rejection, an unknown
        /// reply, a connect timeout or any error returns false, telling the caller to handle the
        /// URL in this process.
        /// </summary>
        internal static async Task<bool> SendCommandLineToExistingNamedPipe(string commandLine)
        {
            StreamWriter writer = null;
            StreamReader reader = null;
            NamedPipeClientStream client = null;

            try
            {
                logger.Debug("Sending command line to named pipe: " + commandLine);
                var action = CustomProtocolAction.Parse(commandLine);
                // A URL with no company id gives the name ending in the hyphen, which matches only
                // a server that was started with a null id.
                string pipeNameToUse = BuildPipeName(action.CompanyId);

                client = new NamedPipeClientStream(".", pipeNameToUse, PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);
                // Throws TimeoutException after 1000 ms when no server with this name is
                // listening; that case is handled below.
                client.Connect(1000);

                writer = new StreamWriter(client);
                await writer.WriteLineAsync(commandLine).ConfigureAwait(false);
                // Flush moves the buffered line into the pipe, and WaitForPipeDrain waits until
                // the server has read it before this side starts reading the reply.
                writer.Flush();
                client.WaitForPipeDrain();

                logger.Trace("Waiting for response from named pipe");
                reader = new StreamReader(client);
                string response = await reader.ReadLineAsync().ConfigureAwait(false);

                if (response == UrlAcceptedMessage)
                {
                    logger.Info("Command line accepted by other instance of SytaBex, exiting application");
                    return true;
                }

                if (response == UrlRejectedMessage)
                {
                    logger.Debug("Command line rejected by other instance, continuing");
                    return false;
                }

                logger.Warn("Unhandled response from named pipe: {response}", response);
                return false;
            }
            catch (TimeoutException ex)
            {
                logger.Debug(ex, "Named pipe connection timed out, we will handle this URL");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error sending command line to named pipe");
            }
            finally
            {
                try
                {
                    writer?.Dispose();
                    reader?.Dispose();
                    client?.Dispose();
                }
                catch (Exception) { }
            }

            // Reached after a timeout or an error.
            return false;
        }

        public class CustomProtocolAction
        {
            public enum ActionType
            {
                None,
                Quote,
                Company,
                Lead,
                Memo,
                Report
            }

            public ActionType Action { get; set; } = ActionType.None;
            public string CompanyId { get; set; }

            public string Parameters { get; set; }

            public string ServerUrl { get; set; }

            public static CustomProtocolAction Parse(string commandLine)
            {
                logger.Trace("Parsing command line: " + commandLine);

                CustomProtocolAction qau = new CustomProtocolAction();

                qau.Parameters = commandLine;

                if (commandLine.StartsWith("cq://"))
                {
                    string[] cmdComponents = commandLine.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    if (cmdComponents.Length > 1)
                    {
                        int actionIndex = 2;
                        int paramIndex = 3;
                        string server = cmdComponents[1];
                        if (Guid.TryParse(server, out _))
                        {
                            qau.CompanyId = server;
                        }
                        else
                        {
                            var serverMapping = new ServerShortCodeMapping();
                            // This blocks on the async lookup. ConfigureAwait(false) means the
                            // lookup can complete without the calling thread's context while that
                            // thread waits in GetResult.
                            var serverUrl = serverMapping.GetMatchingServerURL(server).ConfigureAwait(false).GetAwaiter().GetResult();
                            if (!string.IsNullOrWhiteSpace(serverUrl))
                            {
                                logger.Debug("Found server URL for short code " + server + ": " + serverUrl);
                                qau.ServerUrl = serverUrl;
                            }
                            else
                            {
                                logger.Debug("Could not find server URL for short code " + server + " - will try using existing server URL");
                            }

                            actionIndex++;
                            paramIndex++;
                        }

                        // Only reached when part 1 was a short code; the company id is then
                        // expected at part 2.
                        if(string.IsNullOrWhiteSpace(qau.CompanyId) && cmdComponents.Length > 2)
                        {
                            string companyId = cmdComponents[2];
                            if (Guid.TryParse(companyId, out _))
                            {
                                qau.CompanyId = companyId;
                            }
                            else
                            {
                                logger.Debug("Could not parse company id from " + companyId);
                            }
                        }

                        // A company id with no recognised action still produces the Company
                        // action.
                        if(string.IsNullOrWhiteSpace(qau.CompanyId) == false)
                            qau.Action = ActionType.Company;

                        string action = cmdComponents.Length <= actionIndex ? string.Empty : cmdComponents[actionIndex];
                        string rest = cmdComponents.Length <= paramIndex ? string.Empty : cmdComponents[paramIndex];

                        // The match ignores case, so "quote" matches Quote; a numeric part also
                        // parses, for example "1" gives Quote. A missing or unknown action leaves
                        // the earlier value unchanged.
                        if(Enum.TryParse<ActionType>(action, true, out var at))
                            qau.Action = at;
                        qau.Parameters = rest;
                    }

                    logger.Debug($"Parsed command line: {qau.ServerUrl} {qau.Action} {qau.CompanyId} {qau.Parameters}");
                }
                else
                {
                    logger.Trace("Invalid command line: " + commandLine);
                }

                return qau;
            }

            /// <summary>
            /// The pending PackageLoadEvent subscription and the quote it will open; both are
            /// cleared once a quote actually opens.
            /// </summary>
            private SubscriptionToken _subsciptionToken;
            private int? _pendingQuoteId;

            /// <summary>
            /// Acts only on Quote actions. A numeric parameter is a quote id, and the quote opens
            /// only if the API returns that same id. Any other non-empty text is a quote number:
            /// the header whose Version equals its LatestVersionNumber wins, or else the highest
            /// Version. For versions 1, 2 and 3 with LatestVersionNumber 2, version 2 opens. Any
            /// exception ends the attempt without a log entry.
            /// </summary>
            internal async Task AttemptOpenQuote()
            {
                try
                {
                    if (Action == ActionType.Quote)
                    {
                        logger.Trace("Attempting to open quote: " + Parameters);

                        var quoteId = 0;
                        if (int.TryParse(Parameters, out quoteId))
                        {
                            logger.Info("Auto-open quote by id {quoteId}", quoteId);
                            var quote = await Global.APIClient.Quotes.Get(quoteId);
                            if (quote != null && quote.idQuote == quoteId)
                            {
                                logger.Debug("Found quote {quoteId} - attempting to open", quoteId);
                                await OpenQuoteOrScheduleOpen(quoteId).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(Parameters) == false)
                            {
                                logger.Info("Auto-open quote by number {quoteNumber}", Parameters);
                                var quoteHeaders = await Global.APIClient.Quotes.Get(Parameters);
                                if (quoteHeaders != null && quoteHeaders.Any())
                                {
                                    var activeQuote = quoteHeaders.FirstOrDefault(q => q.LatestVersionNumber == q.Version);

                                    if (activeQuote == null)
                                    {
                                        activeQuote = quoteHeaders.FirstOrDefault(q => q.Version == quoteHeaders.Max(qh => qh.Version));
                                    }

                                    if (activeQuote != null)
                                    {
                                        logger.Debug("Found quote {quoteId} - attempting to open", activeQuote.idQuote);
                                        await OpenQuoteOrScheduleOpen(activeQuote.idQuote).ConfigureAwait(false);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// When the package is loaded, any pending subscription is dropped and the quote is
            /// downloaded and opened on a pool thread. Otherwise the id is stored, so a later
            /// request replaces an earlier one. The old subscription is replaced, a notice is
            /// shown, and the handler listens only for the Completed state. When it fires, it calls
            /// this method again, which then takes the loaded branch and unsubscribes.
            /// </summary>
            internal async Task OpenQuoteOrScheduleOpen(int quoteId)
            {
                if (Global.Package.IsLoaded)
                {
                    logger.Debug("Package is loaded, auto-opening quote {quoteId}", quoteId);
                    if (_subsciptionToken != null)
                        Global.EventAggregator.GetEvent<PackageLoadEvent>().Unsubscribe(_subsciptionToken);

                    _subsciptionToken = null;
                    _pendingQuoteId = null;

                    await Task.Run(() => Global.Session.DownloadAndOpenQuote(quoteId)).ConfigureAwait(false);
                }
                else
                {
                    logger.Debug("Package is not loaded, scheduling auto-open quote {quoteId}", quoteId);
                    _pendingQuoteId = quoteId;
                    if (_subsciptionToken != null)
                        Global.EventAggregator.GetEvent<PackageLoadEvent>().Unsubscribe(_subsciptionToken);

                    Global.Session.AddNotification(new NotificationMessage("Opening Quote", "Your quote will open when the package is fully loaded...")).RemoveAfter(6);

                    _subsciptionToken = Global.EventAggregator.GetEvent<PackageLoadEvent>().Subscribe(async pls =>
                    {
                        var pendingQuoteId = _pendingQuoteId;
                        if (pendingQuoteId != null)
                            await OpenQuoteOrScheduleOpen(pendingQuoteId.GetValueOrDefault());
                    }, ThreadOption.UIThread, true, pls => pls.State == PackageLoadEvent.PackageLoadState.Completed);
                }
            }
        }
    }
}
