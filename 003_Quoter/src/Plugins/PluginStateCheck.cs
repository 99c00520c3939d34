/*
 * Checks the plugin states reported by the API at most once per local calendar day, and shows a
 * modal dialog for each plugin that is in an error state. Check is the entry point: it returns
 * early if the stored last-shown date is today, and otherwise runs CheckStateForAllPlugins on a
 * new instance. That method logs every state. For each failing plugin it gathers the recent
 * non-Info log lines into a PluginErrorStateViewModel, which becomes the DataContext of a
 * notification window opened on the UI dispatcher. Any exception inside that method is logged and
 * not rethrown.
 */
using SytaBex.Models.Plugins;
using NLog;
using Quoter.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Quoter.Plugins
{
    /// <summary>
    /// Dialog model. Each setter passes its backing field by ref to the base SetValueIfChanged
    /// together with the new value.
    /// </summary>
    public class PluginErrorStateViewModel : ViewModel
    {
        private string _ErrorMessage;

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { SetValueIfChanged(ref _ErrorMessage, value); }
        }

        private string _ErrorDetails;


        public string ErrorDetails
        {

            get { return _ErrorDetails; }
            set { SetValueIfChanged(ref _ErrorDetails, value); }
        }


        private string _PluginName;

        public string PluginName
        {
            get { return _PluginName; }
            set { SetValueIfChanged(ref _PluginName, value); }
        }


        /// <summary>
        /// Starts collapsed, so the dialog first shows only the message. The toggle command reveals
        /// ErrorDetails.
        /// </summary>
        private Visibility _detailsVisibility = Visibility.Collapsed;
        public Visibility DetailsVisibility
        {
            get { return _detailsVisibility; }
            set { SetValueIfChanged(ref _detailsVisibility, value); }
        }

        private System.Windows.Input.ICommand _toggleDetailsVisibilityCommand;
        public System.Windows.Input.ICommand ToggleDetailsVisibilityCommand
        {
            get
            {
                // Created on the first get and cached, so every later binding reads the same
                // command instance.
                return _toggleDetailsVisibilityCommand ?? (_toggleDetailsVisibilityCommand = new Prism.Commands.DelegateCommand(ToggleDetailsVisibility));
            }
        }

        private void ToggleDetailsVisibility()
        {
            // Any value other than Collapsed leads to Collapsed. For example, Hidden becomes
            // Collapsed, not Visible.
            DetailsVisibility = DetailsVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }


        public PluginErrorStateViewModel()
        {
        }


    }


    internal class PluginStateCheck
    {

        internal static async Task Check()
        {

            // Don't check if already checked today
            if (AlreadyShownToday())
                return;

            var checker = new PluginStateCheck();
            await checker.CheckStateForAllPlugins();
        }

        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private static bool AlreadyShownToday()
        {
            var today = DateTime.Now;
            // Only the date parts are compared, both in local time. A dialog shown at 23:59
            // therefore does not block a check at 00:01 the next day.
            return QuoterSettings.Settings.LastIntegrationErrorShown.Date == today.Date;
        }


        internal async Task CheckStateForAllPlugins()
        {
            try
            {
                IEnumerable<PluginState> pluginStates = await Global.APIClient.Plugins.GetAllPluginStates(false);

                foreach (var state in pluginStates)
                {
                    if (state.ErrorState)
                    {
                        logger.Warn($"Plugin {state.Name} ({state.Identifier}) is in an error state!");

                        //Build a log string based on recent logs
                        var logDetails = new StringBuilder();
                        // Info entries are skipped, so the details list only non-Info log types.
                        foreach (var log in state.RecentLogs.Where(l => l.LogType != SytaBex.Models.Plugins.LogItem.LogTypeEnum.Info))
                        {
                            // Timestamps are converted from UTC to local time. Detail is appended
                            // only when it differs from Message. For example, Message "Timeout"
                            // with Detail "Timeout" gives just "Timeout", while Detail "Socket
                            // closed" gives "Timeout - Socket closed".
                            logDetails.AppendLine($"{log.CreatedUTC.ToLocalTime()}: [{log.LogType}] {log.Message}{(log.Detail == log.Message ? "" : " - " + log.Detail)}");
                        }


                        // Ensure we're on the UI thread
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var notificationVM = new PluginErrorStateViewModel()
                            {
                                PluginName = state.Name,
                                ErrorMessage = "The plugin " + state.Name + " is currently in an error state due to recent errors logged.",
                                ErrorDetails = logDetails.ToString()
                            };
                            var notificationWindow = new PluginErrorStateNotificationWindow
                            {
                                DataContext = notificationVM,
                                Owner = Application.Current.MainWindow,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            };
                            // ShowDialog blocks until the window closes, and Dispatcher.Invoke
                            // waits for the lambda. Failing plugins are therefore shown one at a
                            // time, and the loop continues only after each dialog is dismissed.
                            notificationWindow.ShowDialog();
                        });
                    }
                    else
                    {
                        logger.Info($"Plugin {state.Name} is {(state.Active ? "active" : "inactive")}");
                    }
                }

                // If there were no plugins we don't mark it as the day as checked so it continues to check
                if (pluginStates.Any())
                    QuoterSettings.Settings.LastIntegrationErrorShown = DateTime.Now;


            }
            catch (Exception ex)
            {
                // The task completes normally even on failure. If the exception occurs before the
                // date is saved, the check runs again on the next call.
                logger.Error(ex, "Error checking plugin states");
            }
        }


    }
}
