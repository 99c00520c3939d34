/*
 * Provides a log window and its view model for browsing one integration's logs within a date
 * range. The view model keeps DateFrom and DateTo at most seven days apart, because each setter
 * calls EnsureDateRange, which moves the opposite end. RefreshLogsCommand runs RefreshAsync, which
 * pages logs from the API client for the plugin's Identifier, converts their timestamps to local
 * time and replaces the whole collection in one step. IsBusy and StatusMessage report progress,
 * empty results and errors to the bound UI.
 */
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models.Plugins;
using Prism.Commands;
using Quoter.Plugins;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Quoter.Plugins
{
    public partial class PluginLogViewer : RadWindow
    {
        #region Constructor

        public PluginLogViewer()
        {
            InitializeComponent();
        }

        #endregion Constructor
    }

    public class PluginLogViewModel : ViewModel
    {
        #region Fields

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private const int PageSize = 1000;
        private ObservableCollection<LogItem> logItems = new ObservableCollection<LogItem>();
        private DateTime _lastRefresh = DateTime.MinValue;
        /// <summary>
        /// The default range runs from two days back to one minute ahead, well inside the seven-day
        /// limit.
        /// </summary>
        private DateTime _dateFrom = DateTime.Now.AddDays(-2);
        private DateTime _dateTo = DateTime.Now.AddMinutes(1);
        private IntegrationItem _plugin;
        private bool _IsBusy;
        private string _StatusMessage;
        private ICommand _refreshLogsCommand;

        #endregion Fields

        #region Properties

        public IntegrationItem Plugin
        {
            get
            {
                return _plugin;
            }
            set
            {
                SetValue(ref _plugin, value);
            }
        }

        public DateTime DateFrom
        {
            get
            {
                return _dateFrom;
            }
            set
            {
                SetValue(ref _dateFrom, value);
                EnsureDateRange(true);
            }
        }

        public DateTime DateTo
        {
            get
            {
                return _dateTo;
            }
            set
            {
                SetValue(ref _dateTo, value);
                EnsureDateRange(false);
            }
        }

        public ObservableCollection<LogItem> LogItems
        {
            get
            {
                return logItems;
            }
            set
            {
                this.SetValue(ref logItems, value);
            }
        }

        public bool IsBusy
        {
            get => _IsBusy;
            set => SetValue(ref _IsBusy, value);
        }

        public string StatusMessage
        {
            get => _StatusMessage;
            set => SetValue(ref _StatusMessage, value);
        }

        public ICommand RefreshLogsCommand
        {
            // The command is created on first access and then cached. Failures cannot escape the
            // async lambda because RefreshAsync catches every exception.
            get => _refreshLogsCommand ??= new Prism.Commands.DelegateCommand(async () => await RefreshAsync());
        }

        public string IntegrationId
        {
            // This yields an empty string while no plugin is set, and RefreshAsync still sends
            // that value to the API.
            get => _plugin?.Identifier ?? string.Empty;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The end that was not edited moves, so the user's edit stands. For example, if DateFrom
        /// is set ten days before DateTo, DateTo becomes DateFrom plus 7 days. That setter calls
        /// this method again, finds a gap of exactly 7 days, which is not more than 7, and the
        /// recursion stops there.
        /// </summary>
        public void EnsureDateRange(bool fromChanged)
        {
            if (DateTo.Subtract(DateFrom).TotalDays > 7)
            {
                if (fromChanged)
                {
                    DateTo = DateFrom.AddDays(7);
                }
                else
                {
                    DateFrom = DateTo.AddDays(-7);
                }
            }
        }

        private async Task RefreshAsync()
        {
            Logger.Debug("Refreshing plugin logs for {integrationId}", IntegrationId);

            try
            {
                StatusMessage = "Refreshing...";
                IsBusy = true;
                // Items collect in a fresh collection that is assigned once at the end. Bindings
                // therefore see a single change, and a failed fetch leaves the previous items in
                // place.
                var newLogItems = new ObservableCollection<LogItem>();
                // The range is read once before paging starts, so every page uses the same bounds.
                var fetchFrom = DateFrom;
                var fetchTo = DateTo;

                await foreach (var item in Global.APIClient.Plugins.GetLogsPaged(IntegrationId, fetchFrom, fetchTo, PageSize))
                {
                    // The timestamp is overwritten in place, so from here on CreatedUTC holds
                    // local time.
                    item.CreatedUTC = item.CreatedUTC.ToLocalTime();
                    newLogItems.Add(item);
                }

                LogItems = newLogItems;
                _lastRefresh = DateTime.Now;

                // An empty result shows a message rather than a silent blank list.
                if (LogItems.Count > 0)
                    StatusMessage = null;
                else
                    StatusMessage = "No logs found in this date range";
            }
            catch (APICommunicationException exAPI)
            {
                // The API's own error text is read from the response and shown to the user.
                var error = await exAPI.GetResponseErrorMessageAsync();
                Logger.Error(exAPI, "Error refreshing plugin logs for {integrationId}: {error}", IntegrationId, error);
                StatusMessage = error;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error refreshing plugin logs for {integrationId}", IntegrationId);
                StatusMessage = ex.Message;
            }
            finally
            {
                // This runs on success and on both error paths, so the busy state never stays set.
                IsBusy = false;
            }
        }

        #endregion Methods

        #region Constructor

        public PluginLogViewModel()
        {
        }

        #endregion Constructor
    }
}
