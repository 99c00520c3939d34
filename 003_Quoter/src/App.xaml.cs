/*
 * Starts the WPF client and keeps it running. OnStartup lets assemblies load from the app folder
 * and lets Velopack run its startup hooks. It then hands a custom-protocol command line to an
 * already running instance, or keeps it in Global for a new session. It forces the invariant
 * culture, merges the theme, asks for a server address when none is saved, wires up dependency
 * injection through AppStartup and starts a background update check. A five-minute DispatcherTimer
 * logs idle users out or refreshes cached data, both measured from Global.LastUserActivity. The
 * dispatcher exception handler ignores known harmless errors and ends the app through an error
 * dialog for the rest.
 */
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Extensions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using LazyCache.Providers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NLog;
using NLog.Extensions.Logging;
using NLog.Targets;
using Quoter.AdvancedCalculation;
using Quoter.Calculation;
using Quoter.DigitalSigning;
using Quoter.Events;
using Quoter.Integration;
using Quoter.Services;
using static Quoter.UtilityClasses.CustomURLProtocol;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Loader;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Documents.Spreadsheet.Expressions.Functions;
using Telerik.Windows.Controls;
using Unity;
using Velopack;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// How many glyph FileNotFoundExceptions are ignored; the 21st one opens the shutdown
        /// dialog, because the check is strictly greater than this value.
        /// </summary>
        private const int _glyphFileNotFoundMaxCount = 20;
        /// <summary>
        /// Running count of glyph errors, compared with the maximum above on each occurrence.
        /// </summary>
        private int _glyphFileNotFoundCount = 0;
        /// <summary>
        /// Set before the error dialog opens, so further dispatcher exceptions are logged and
        /// swallowed instead of stacking a second dialog; the app shuts down once that dialog
        /// closes.
        /// </summary>
        private bool _isShowingUnhandledExceptionDialog;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <remarks>
        /// Fixes spurious error reported by Assembly.Load not finding strongly named assemblies being passed in as a file from the same directory
        /// Hooks AssemblyLoadContext.Default.Resolving with a handler that checks the app base directory for the assembly.
        /// This can break strongly-named assembly loading, so use with caution.
        /// </remarks>
        private void HookIntoAssemblyLoading()
        {
            // Resolving only fires after the default context has failed to find an assembly, so
            // this handler is purely a fallback; returning null lets the load fail as it normally
            // would.
            AssemblyLoadContext.Default.Resolving += (alc, name) =>
            {
                // name.Name is the simple name without version or public key, so a request for any
                // version of an assembly is answered with whichever matching .dll sits in the base
                // directory.
                var fullPath = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                if (File.Exists(fullPath))
                {
                    Logger.Trace($"AssemblyLoadContext -> Loading {name} from {fullPath}");
                    return alc.LoadFromAssemblyPath(fullPath);
                }
                return null;
            };        
        }


        /// <summary>
        /// Custom startup method that checks the command line for a custom URL protocol and passes it to a running instance if it exists
        /// or starts creating a new singleton global session with the command line info to be processed when the main window is shown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Hooked first so that every assembly loaded by the later startup steps can use the
            // base-directory fallback.
            HookIntoAssemblyLoading();

            Logger.Info("Application starting");

            // Velopack needs this at the very start, since install and update hooks are handled
            // here and may end the process before any UI exists.
            VelopackApp.Build().Run();

            // Arguments are joined back into one space-separated string for the parser, e.g. args
            // "a" and "b" become "a b".
            var startupAction = CustomProtocolAction.Parse(string.Join(" ",e.Args));
            if (startupAction.Action != CustomProtocolAction.ActionType.None)
            {
                //send command to an already running instance
                var alreadyRunning = UtilityClasses.CustomURLProtocol.SendCommandLineToExistingNamedPipe(string.Join(" ",e.Args)).GetAwaiter().GetResult();
                // True means another instance accepted the command, so this process exits before
                // any window or session is created.
                if (alreadyRunning)
                {
                    Logger.Info("Application exiting after sending command line to existing named pipe");
                    Application.Current.Shutdown();
                    return;
                }

                Global.CustomProtocolAction = startupAction;

                Global.RecreateSession();
            }

            //force the application to use the invariant culture only
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;

            //Telerik Grids and other components seem to be buggy when a screen reader is used
            Telerik.Windows.Automation.Peers.AutomationManager.AutomationMode = Telerik.Windows.Automation.Peers.AutomationMode.Disabled;

            // WPF keeps the rendering tier in the high-order word of RenderCapability.Tier, so
            // shifting by 16 yields 0, 1 or 2; the value is only logged.
            int renderTier = RenderCapability.Tier >> 16;

            Logger.Trace("Rendering tier: {0}", renderTier);

            // Allow self-signed certificates
            WebService.AllowSelfSignedCertificates();

            // Theme dictionaries are merged before any window is created, so their styles resolve
            // when the first window loads.
            ThemeSelection();

            // Registered globally with Telerik's FunctionManager before any spreadsheet is opened,
            // so formulas can use this function.
            FunctionManager.RegisterFunction(new TelerikSpreadsheetIfError());

            string commsServer = HelperFunctions.GetServerURL();
            if (string.IsNullOrWhiteSpace(commsServer))
            {
                // The integration server path hasn't been set - popup a dialog to ask the user to enter it
                Quoter.App.EmergencyWriteLog("Requesting server path from user");
                ServerSettings.ServerSettingsDialog ssd = new ServerSettings.ServerSettingsDialog();
                ssd.ShowDialog();
                // DialogResult is nullable; only an explicit true counts, so a cancelled dialog
                // leaves commsServer blank and startup carries on.
                if (ssd.DialogResult == true)
                {
                    // User has set the server path - save it to user settings and reload the application
                    commsServer = ssd.ServerPath;
                    Quoter.App.EmergencyWriteLog("Setting server path to " + commsServer);
                    // After saving the address, a new copy of the executable is launched and this
                    // process is killed at once, so the new instance starts with the stored
                    // server; Kill skips the Exit event.
                    HelperFunctions.SetServerURL(ref commsServer);
                    string executable = System.Diagnostics.Process.GetCurrentProcess().MainModule!.FileName!;
                    System.Diagnostics.Process.Start(executable);
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }


            // Runs after the server address is settled and before the update check and idle timer
            // start.
            AppStartup appStartup = new AppStartup();
            appStartup.PerformStartupConfiguration();


            //Updater dialog/bit goes here...
            if (!Debugger.IsAttached)
                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        Quoter.App.EmergencyWriteLog("Looking for updates at " + commsServer + "/SytaBex");
                        // The update feed is the server address plus a fixed path segment;
                        // AllowVersionDowngrade lets an older server release count as an update,
                        // which is why the downgrade branch below exists.
                        var mgr = new UpdateManager(string.Format("{0}/SytaBex", commsServer), new UpdateOptions { AllowVersionDowngrade = true });
                        var checkResult = await mgr.CheckForUpdatesAsync().ConfigureAwait(false);
                        // Null means the feed has no release to move to, so nothing is downloaded.
                        if (checkResult == null)
                        {
                            Quoter.App.EmergencyWriteLog("No updates to apply");
                        }
                        else
                        {
                            var targetVersion = checkResult.TargetFullRelease.Version.ToString();

                            // If this is a downgrade, ask the user to confirm it
                            if (checkResult.IsDowngrade)
                            {
                                var currentVersion = mgr.CurrentVersion?.ToString() ?? "the currently installed version";
                                var downgradeResult = MessageBox.Show(
                                    $"SytaBex version {currentVersion} is newer than the " +
                                    $"version available on the server ({targetVersion}).\r\n\r\n" +
                                    $"Would you like to downgrade to version {targetVersion}?",
                                    "SytaBex Downgrade",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning);

                                if (downgradeResult != MessageBoxResult.Yes)
                                {
                                    Quoter.App.EmergencyWriteLog("User declined downgrade from " + currentVersion + " to " + targetVersion);
                            
                                    // Declining leaves the installed version as is; the check runs
                                    // again only on the next startup.
                                    return;
                                }
                                Quoter.App.EmergencyWriteLog("User approved downgrade from " + currentVersion + " to " + targetVersion);
                            }

                            Quoter.App.EmergencyWriteLog("Found release to apply. ");
                            Quoter.App.EmergencyWriteLog("Downloading...");
                        
                            // Download progress is published through the event aggregator, so any
                            // subscriber receives both the percentage and the target version.
                            var updateProgressEvent = Global.EventAggregator.GetEvent<UpdateProgress>();
                            Action<int> progressUpdateAction =
                                (i) => updateProgressEvent.Publish(new UpdateProgress() { ProgressPercentage = i, UpdatingToVersion = targetVersion });
                        
                        

                            await mgr.DownloadUpdatesAsync(checkResult, progressUpdateAction).ConfigureAwait(false);
                            Quoter.App.EmergencyWriteLog("Download complete, applying releases...");
                            
                            Quoter.App.EmergencyWriteLog("Releases applied, requesting restart");

                            // Provide user feedback before restarting
                            var operation = checkResult.IsDowngrade ? "downgrade" : "update";
                            if (MessageBox.Show(
                                $"SytaBex version {targetVersion} has been downloaded. SytaBex will close and apply the {operation} now.",
                                CultureInfo.InvariantCulture.TextInfo.ToTitleCase(operation) + " Downloaded",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information) == MessageBoxResult.OK)
                            {
                                // ApplyUpdatesAndRestart ends this process, applies the downloaded
                                // release and relaunches; null passes no extra restart arguments.
                                mgr.ApplyUpdatesAndRestart(null);
                            }
                        }
                    }
                    catch (WebException webEx)
                    {
                        Quoter.App.EmergencyWriteLog(webEx);
                    }
                    catch (Exception ex)
                    {
                        // Log the error and allow the application to continue
                        Quoter.App.EmergencyWriteLog(ex);
                    }
                    finally
                    {
                        Quoter.App.EmergencyWriteLog("Disposing update manager");
                    }
                });

            SetupIdleTimeDetection();
            
            base.OnStartup(e);
        }

        /// <summary>
        /// The timer ticks on the UI thread, so a threshold can be passed by up to five minutes
        /// before it is acted on. For example, with a 30-minute timeout and the last activity at
        /// 10:02, the 10:30 tick sees 28 idle minutes and the 10:35 tick logs out. Checks run only
        /// for a session with a company ID and a non-zero user ID, and logout takes precedence over
        /// resync.
        /// </summary>
        private void SetupIdleTimeDetection()
        {
            DispatcherTimer dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromMinutes(5);
            dt.Tick += (object o, EventArgs e) =>
                 {
                     try
                     {
                         if (!string.IsNullOrWhiteSpace(Global.Session.UniqueCompanyID))
                         {
                             if (Global.Session.UserID != 0)
                             {
                                 var hasLoggedOut = LogoutIfIdle();
                                 if (!hasLoggedOut)
                                 {
                                     ResyncIfIdle();
                                 }
                             }
                         }
                     }
                     catch (Exception ex)
                     {

                     }
                 };
            dt.Start();
        }

        /// <summary>
        /// Starts a background refresh of the SQLite cache only when four things hold: the user has
        /// been idle at least IdleResyncTime minutes, more than IdleResyncCheckInterval minutes
        /// have passed since the last resync attempt, the cache exists and the package is loaded
        /// with nothing unsaved. It returns true only when the refresh was started.
        /// </summary>
        private bool ResyncIfIdle()
        {
            var idle = IdleMinutes();
            if (idle >= Global.IdleResyncTime)
            {
                if (Global.Session.UserID != 0)
                {

                    Logger.Debug("Checking if we need to resync due to inactivity");
                    var lastPackageAccessTime = Global.Package.LastPackageResyncAttempt;
                    // Both times are local DateTime.Now values, so the subtraction gives elapsed
                    // minutes directly, e.g. an attempt at 09:00 checked at 09:45 gives 45.
                    var timeSinceLastPackageAccess = DateTime.Now - lastPackageAccessTime;

                    if (timeSinceLastPackageAccess.TotalMinutes > Global.IdleResyncCheckInterval)
                    {
                        Logger.Debug("Resyncing due to inactivity, last resync was {0} minutes ago", timeSinceLastPackageAccess.TotalMinutes);

                        if (Global.IntegrationManager.SQLiteDBCache != null)
                        {
                            // A null package fails the IsLoaded test first, and the ?? true makes
                            // an unknown change state count as unsaved, so a refresh never
                            // overwrites pending edits.
                            if (Global.Package?.IsLoaded == true && !(Global.Package?.HasChangesToBeSaved() ?? true))
                            {
                                Global.IntegrationManager.SQLiteDBCache.BackgroundRefresh(false);
                                return true;
                            }
                            else
                            {
                                Logger.Debug("Not resyncing due to unsaved changes/package not loaded");
                            }
                        }
                    }
                    else
                    {
                        Logger.Debug("Not resyncing due to inactivity, last resync was {0} minutes ago", timeSinceLastPackageAccess.TotalMinutes);
                    }
                }
            }
            return false;
        }

        //Return true if we've logged the user out
        private bool LogoutIfIdle()
        {
            var idleMins = IdleMinutes();
            if (Global.Package?.IsLoaded == true)
            {
                // Uses >=, so reaching the timeout exactly is enough: with a 30-minute timeout, 30
                // idle minutes logs out.
                if (idleMins >= Global.RuntimeSettings.SessionTimeoutMinutes)
                {
                    Logger.Debug("User has been idle for {0} minutes which is greater than the session timeout value of {1}, logging out", idleMins, Global.RuntimeSettings.SessionTimeoutMinutes);
                    // Logout runs on the UI thread without prompting about changes, so the window
                    // stays on the login screen with the inactivity message instead of exiting.
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            Logger.Info("Logging out user due to inactivity");
                            MainWindow mainWindow = Global.TheMainWindow as MainWindow;
                            mainWindow?.DoLogout(checkForChanges: false, exitAfterLogout: false, loginWindowMessage: "You have been logged out due to inactivity");
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Error logging out user due to inactivity");
                        }
                    });
                    // True is returned once logout was attempted, even if DoLogout threw, so no
                    // resync is tried on the same tick.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rounds down to whole minutes, e.g. 14 minutes 59 seconds of inactivity counts as 14.
        /// </summary>
        private int IdleMinutes()
        {
            DateTime lastActivity = Global.LastUserActivity;
            return (int)Math.Floor((DateTime.Now - lastActivity).TotalMinutes);
        }


        private void ThemeSelection()
        {
            Logger.Trace("Theme Selection");
            String guiType = "SytaBex";
            Logger.Trace(guiType);
            String guiPath = string.Empty;
            String guiUIPath = string.Empty;

            // guiType is set just above, so the branch for that name chooses the style and
            // UI-settings dictionaries; the other branches also set the integration style or leave
            // the paths empty.
            switch (guiType)
            {
                case "Quote on Air":
                    Global.IntegrationManager.IntegrationStyle = IntegrationType.Pastel;
                    guiPath = "pack://application:,,,/Styles/PastelEvoStyles.xaml";
                    guiUIPath = "pack://application:,,,/Styles/PastelEvoUISettings.xaml";
                    break;
                case "Quote Air":
                    // Not implemented
                    break;
                case "SytaBex":
                    guiPath = "pack://application:,,,/Styles/SytaBexStyles.xaml";
                    guiUIPath = "pack://application:,,,/Styles/SytaBexUISettings.xaml";
                    break;
                default:
                    break;
            }

            Logger.Trace("Loading themes from {0}", guiPath);
            // An empty path adds no dictionary, so an unmatched theme name keeps the default
            // application resources.
            if (!string.IsNullOrEmpty(guiPath))
            {
                var styleResource = new ResourceDictionary();
                Uri styleSource = new Uri(guiPath);
                styleResource.Source = styleSource;
                // Merged dictionaries added later take precedence for duplicate keys, so the
                // UI-settings dictionary merged below overrides matching keys in the styles.
                Resources.MergedDictionaries.Add(styleResource);
            }
            Logger.Trace("Loading UI Settings from {0}", guiUIPath);
            if (!string.IsNullOrEmpty(guiUIPath))
            {
                var UISettingsResource = new ResourceDictionary();
                Uri uiSettingsSource = new Uri(guiUIPath);
                UISettingsResource.Source = uiSettingsSource;
                Resources.MergedDictionaries.Add(UISettingsResource);
            }
        }

        /// <summary>
        /// Logs the text at Error level whatever it contains and returns the file path the NLog
        /// target named "file" would use for the current time; it returns null if that target is
        /// missing or is not a FileTarget.
        /// </summary>
        internal static string EmergencyWriteLog(string content)
        {
            Logger.Error(content);
            FileTarget fileTarget = LogManager.Configuration.FindTargetByName("file") as FileTarget;
            LogEventInfo logEvent = new LogEventInfo { TimeStamp = DateTime.Now };
            // FileName is a layout, so it is rendered with a timestamped event to resolve
            // date-based file names into a concrete path.
            string logFilePath = fileTarget?.FileName.Render(logEvent);
            return logFilePath;
        }

        /// <summary>
        /// Same as the string overload, but if logging the exception throws, the message is shown
        /// in a MessageBox instead so the error is not lost silently.
        /// </summary>
        internal static string EmergencyWriteLog(Exception ex)
        {
            try
            {
                Logger.Error(ex);
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to write log file: " + ex.Message);
            }

            FileTarget fileTarget = LogManager.Configuration.FindTargetByName("file") as FileTarget;
            LogEventInfo logEvent = new LogEventInfo { TimeStamp = DateTime.Now };
            string logFilePath = fileTarget?.FileName.Render(logEvent);
            return logFilePath;
        }

        /// <summary>
        /// Checks run in a fixed order. It first checks whether an error dialog is already showing,
        /// then two known harmless Telerik and WPF errors, then the counted glyph errors, and
        /// finally reports any other exception remotely and shows the closing dialog. Every path
        /// marks the exception handled, so WPF never crashes the process on its own.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var exception = e.Exception;
            if (_isShowingUnhandledExceptionDialog)
            {
                e.Handled = true;
                Logger.Error(exception, "Additional unhandled exception while displaying the error dialog");
                return;
            }

            var stackTrace = exception.StackTrace ?? string.Empty;
            // Both conditions must hold, so other ArgumentNullExceptions from the same stack, or
            // this one from elsewhere, still reach the dialog.
            if (stackTrace.Contains("enable2DTo3DTransition") && exception is ArgumentNullException)
            {
                Logger.Warn("Ignoring exception {0}: {1}", exception.GetType(), exception.Message);
                e.Handled = true;
            }
            else if (stackTrace.Contains("Telerik.Documents.Spreadsheet.Layout.Layers.ShapesLayer") && exception.Message.Contains("No imaging component"))
            {
                Logger.Warn("Ignoring exception {0}: {1}", exception.GetType(), exception.Message);
                e.Handled = true;
            }
            else if (exception is FileNotFoundException && (exception.Message.Contains("glyph", StringComparison.OrdinalIgnoreCase) || stackTrace.Contains("glyph", StringComparison.OrdinalIgnoreCase)))
            {
                _glyphFileNotFoundCount++;
                if (_glyphFileNotFoundCount > _glyphFileNotFoundMaxCount)
                {
                    Logger.Error("Too many glyph file not found exceptions, shutting down application");
                    e.Handled = true;
                    // Handled is set before the dialog so WPF does not also terminate; shutdown
                    // happens when the dialog closes.
                    ShowUnhandledExceptionDialog(exception, "Too many glyph file not found exceptions have occurred. The application will close when you dismiss this message. Please restart the application.");
                }
                else
                {
                    Logger.Warn("Ignoring exception {0}: {1}", exception.GetType(), exception.Message);
                    e.Handled = true;
                }
            }
            else
            {
                Logger.Error(exception, "Unhandled exception!");
                e.Handled = true;

                try
                {
                    Logger.Trace("Attemting to remote trace exception");
                    // Remote tracing may itself fail during a crash, so its errors are swallowed
                    // to guarantee the dialog still appears.
                    Global.Session.RemoteLogTrace(exception);
                }
                catch (Exception ex)
                {
                    //nothing to do here, we're already in a unhandled exception situation
                }
                
                var message = "An error has occurred. Details can be found in the log file below. The application will close when you dismiss this message.";
                ShowUnhandledExceptionDialog(exception, message);
            }
        }

        private void ShowUnhandledExceptionDialog(Exception exception, string message)
        {
            // Set first so that an exception raised while building or showing the dialog is
            // swallowed by the handler instead of opening another dialog.
            _isShowingUnhandledExceptionDialog = true;

            string logFilePath = null;
            try
            {
                logFilePath = EmergencyWriteLog(exception);
                // Flushed so the log file shown in the dialog already contains this exception when
                // the user opens it.
                LogManager.Flush();

                // Owner is set only for a visible main window, because WPF refuses an owner window
                // that has not been shown.
                var owner = Current?.MainWindow?.IsVisible == true ? Current.MainWindow : null;
                var dialog = new UnhandledExceptionDialog(message, logFilePath)
                {
                    Owner = owner
                };
                // Subscribed before ShowDialog, so dismissing the dialog always shuts the
                // application down.
                dialog.Closed += (sender, args) => ShutdownAfterUnhandledException();
                dialog.ShowDialog();
            }
            catch (Exception dialogException)
            {
                Logger.Error(dialogException, "Unable to display the unhandled exception dialog");
                // Fallback when the custom dialog cannot be shown: a plain MessageBox with the log
                // path, which is blank if the path could not be found.
                MessageBox.Show(message + "\r\n" + logFilePath, "Application Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                ShutdownAfterUnhandledException();
            }
        }

        private void ShutdownAfterUnhandledException()
        {
            Logger.Debug("Shutting down application after unhandled exception");
            // The null check on Current lets this run even when the Application object is already
            // gone.
            Application.Current?.Shutdown();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Logger.Info("Application Exit");
            // Runs on a normal shutdown, including the one after an unhandled-exception dialog,
            // but not when startup kills the process to restart.
            CalcEngineCache.Reset();
        }
    }

}
