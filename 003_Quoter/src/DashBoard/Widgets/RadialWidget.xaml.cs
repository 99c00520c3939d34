/*
 * Hosts a set of radial target gauges whose data comes from a TargetWidgetViewModelCollection held
 * in the control's resources under "ViewModel". The constructor defers all setup to Init, which
 * runs once the dispatcher is idle. Setting UserID, calling SetViewMode and the session's
 * sales-targets event all end in StartRefresh on that view model. When each gauge scale loads, it
 * copies its TargetBase's Ranges and follows later replacements of them. Clicking a team gauge
 * toggles which team in its container is selected and highlighted, subject to the current user's
 * team security settings.
 */
using FontAwesome5;
using Quoter.DashBoard.Widgets.TeamTargets;
using Quoter.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Gauge;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Global = Quoter.Global;

namespace Quoter.DashBoard.Widgets
{
    /// <summary>
    /// Interaction logic for RadialWidget.xaml
    /// </summary>
    public partial class RadialWidget : UserControl
    {
        /// <summary>
        /// Defaults to 0, which OnNewUserID treats as no user, so nothing reloads until a real ID
        /// arrives.
        /// </summary>
        public static readonly DependencyProperty UserIDProperty = DependencyProperty.Register(nameof(UserID),
            typeof(int),
            typeof(RadialWidget),
            new UIPropertyMetadata(0, OnUserIDChanged)
        );
        public int UserID
        {
            get { return (int)GetValue(UserIDProperty); }
            set
            {
                SetValue(UserIDProperty, value);
            }
        }
        private static void OnUserIDChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
        {
            // Acts only on a real change. The reassignment below stores an equal value, so it does
            // not call back here again.
            if((int)e.NewValue!=(int)e.OldValue)
            {
                ((RadialWidget)sender).UserID = (int)e.NewValue;
                ((RadialWidget)sender).OnNewUserID();
            }
            
        }

        /// <summary>
        /// Has no change callback, so setting it alone reloads nothing; SetViewMode pairs it with a
        /// reload.
        /// </summary>
        public static readonly DependencyProperty GraphViewModeProperty = DependencyProperty.Register(nameof(GraphViewMode),
           typeof(ViewMode),
           typeof(RadialWidget),
           new UIPropertyMetadata(ViewMode.Self)
       );
        public ViewMode GraphViewMode
        {
            get { return (ViewMode)GetValue(GraphViewModeProperty); }
            set {  SetValue(GraphViewModeProperty, value);  }
        }

        public RadialWidget()
        {
            if (!this.InDesignMode())
            {
                // Queued at ApplicationIdle, so InitializeComponent and the "ViewModel" resource
                // are not ready when the constructor returns.
                _ = Application.Current.Dispatcher.BeginInvoke(Init, DispatcherPriority.ApplicationIdle);
            }
        }

        private void Init()
        {
            InitializeComponent();
            if (!this.InDesignMode())
            {
                Global.Session.SalesTargetsUpdated += Session_SalesTargetsUpdated;
                // The session outlives this window, so its handler goes at logout.
                Global.EventAggregator.GetEvent<Quoter.Events.UserLogoutEvent>().Subscribe(() => Global.Session.SalesTargetsUpdated -= Session_SalesTargetsUpdated);
                TargetWidgetViewModelCollection vm=Resources["ViewModel"] as TargetWidgetViewModelCollection;
                if(vm!=null)
                {
                    // The handler starts a background task that marshals UpdateLayout back to this
                    // control's dispatcher; Invoke blocks that task until the layout pass ends.
                    vm.ChildTargetChanged += (sender, args) =>
                    {
                        _ = Task.Factory.StartNew(() => { this.Dispatcher.Invoke(() =>
                        {
                    this.UpdateLayout();
                }); });
                    };
                }
                vm.ViewMode = GraphViewMode;
                // Unlike OnNewUserID, this first refresh runs even while UserID is still 0.
                vm.StartRefresh(UserID);
            }
        }

        /// <summary>
        /// Records the mode, passes it on and reloads the gauges for it, as a new UserID does.
        /// </summary>
        internal void SetViewMode(ViewMode mode)
        {
            this.GraphViewMode = mode;
            OnNewUserID();
        }

        private void Session_SalesTargetsUpdated(object sender, QuoteSession.SessionEventArgs e)
        {
            TargetWidgetViewModelCollection? vm = Resources["ViewModel"] as TargetWidgetViewModelCollection;
            if(vm!=null)
            {
                vm.StartRefresh(UserID);
            }
        }

        internal void OnNewUserID()
        {
            // 0 means no user is set, so no refresh is started.
            if(UserID!=0)
            {
                TargetWidgetViewModelCollection? vm = Resources["ViewModel"] as TargetWidgetViewModelCollection;

                if (vm != null)
                {
                    vm.ViewMode = GraphViewMode;
                    vm.StartRefresh(UserID);
                }
            }
        }

        private void OnRadialScale_Loaded(object sender, RoutedEventArgs e)
        {
            // Called for each gauge scale as it loads; its DataContext is expected to be a
            // TargetBase.
            RadialScale? rs = sender as RadialScale;
            if(rs!=null)
            {
                TargetBase? vm = rs.DataContext as TargetBase;
                if(vm!=null)
                {
                    // Reading Ranges builds the bands if the collection is empty.
                    rs.Ranges = vm.Ranges;
                    // Prepare ends by calling ResetRanges, which raises "Ranges"; the handler then
                    // reads Ranges again, and that read rebuilds the bands.
                    PropertyChangedEventHandler rangeChangeHandler = (s, ea) => { if (ea.PropertyName == "Ranges") rs.Ranges = vm.Ranges; };
                    vm.PropertyChanged += rangeChangeHandler;
                    // The handler captures the scale, so it is removed on Unloaded to stop the
                    // view model keeping the scale referenced.
                    rs.Unloaded += (s, ea) =>
                    {
                        vm.PropertyChanged -= rangeChangeHandler;
                    };
                }
            }
        }

        /// <summary>
        /// Works only with SeeTeamMembers, and then only for any team when ViewWholeCompany is set,
        /// or otherwise for the user's own team.
        /// </summary>
        private void OnTeamGauge_PreviewLeftMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //This requires team view
            if (Global.Session.GetCurrentUserSecurity().TeamSecuritySettings?.SeeTeamMembers??false)
            {
                TeamViewModel? team = sender.GetDataContextObject<TeamViewModel>();
                if (team != null)
                {
                    if((Global.Session.GetCurrentUserSecurity().TeamSecuritySettings?.ViewWholeCompany?? false)
                        || Global.Session.GetCurrentUserSecurity().TeamSecuritySettings?.idTeam== team.TeamID)
                    {

                        TargetWidgetViewModelCollection? vm = Resources["ViewModel"] as TargetWidgetViewModelCollection;
                        if (vm != null)
                        {
                            // SingleOrDefault throws if more than one container holds this team.
                            TargetContainerViewModel? teamContainer = vm.TeamTargets.Where(tt => tt.Teams.Contains(team)).SingleOrDefault();
                            // Clicking the selected team clears the selection. For example, with A
                            // selected, clicking A leaves none selected and highlights every team,
                            // while clicking B selects B and highlights only B.
                            if (teamContainer.SelectedTeam == team) teamContainer.SelectedTeam = null;
                            else teamContainer.SelectedTeam = team;
                            if (teamContainer.SelectedTeam == null) teamContainer.Teams.ToList().ForEach(t => t.IsHighlighted = true);
                            else teamContainer.Teams.ToList().ForEach(t => t.IsHighlighted = t==teamContainer.SelectedTeam);

                        }
                    }
                    
                }
            }
        }
    }
}
