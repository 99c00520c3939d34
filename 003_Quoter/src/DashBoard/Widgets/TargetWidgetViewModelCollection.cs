/*
 * Builds and keeps the dashboard's target gauges, either the user's own targets or team targets
 * grouped by target name, and keeps their current values refreshed. StartRefresh records the user
 * and runs RefreshTask on a worker. RefreshTask clears the collections on the dispatcher and calls
 * LoadTargets for the user or for each visible team. LoadTargets sizes each gauge's scale from its
 * thresholds, adds the gauge on the UI thread and then starts its value refresh. Session save,
 * status and deletion events, accepted-stage events and dashboard refresh events re-run the value
 * refreshes until logout drops those handlers. Range changes in any child gauge are passed on
 * through ChildTargetChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Quoter.Extensions;
using System.Windows;
using Quoter.ExceptionViewer;
using System.Windows.Threading;
using UserControl = System.Windows.Controls.UserControl;
using Quoter.DashBoard.Widgets.TeamTargets;
using static Quoter.QuoteSession;
using System.Security.Cryptography;
using DataObjects.Web;
using Quoter.Targets.Setup;
using Quoter.Events;
using Team = DataObjects.Web.Team;
using Prism.Events;

namespace Quoter.DashBoard.Widgets
{
	public class TargetWidgetViewModelCollection : ViewModelBase
	{
		internal event EventHandler ChildTargetChanged;

		private ObservableCollection<TargetWidgetViewModel> m_Targets = new ObservableCollection<TargetWidgetViewModel>();
		public ObservableCollection<TargetWidgetViewModel> Targets
		{
			get
			{
				return m_Targets;
			}
			set
			{
				if (m_Targets != value)
				{
					m_Targets = value;
					OnPropertyChanged(nameof(Targets));
				}
			}
		}

		private ObservableCollection<TeamViewModel> m_Teams = new ObservableCollection<TeamViewModel>();
		public ObservableCollection<TeamViewModel> Teams
		{
			get
			{
				return m_Teams;
			}
			set
			{
				if (m_Teams != value)
				{
					m_Teams = value;
					OnPropertyChanged(nameof(Teams));
				}
			}
		}

		private ObservableCollection<TargetContainerViewModel> m_TeamTargets = new ObservableCollection<TargetContainerViewModel>();
		public ObservableCollection<TargetContainerViewModel> TeamTargets
		{
			get
			{
				return m_TeamTargets;
			}
			set
			{
				if (m_TeamTargets != value)
				{
					m_TeamTargets = value;
					OnPropertyChanged(nameof(TeamTargets));
				}
			}
		}

		private ViewMode m_ViewMode = ViewMode.Self;
		public ViewMode ViewMode
		{
			get
			{
				return m_ViewMode;
			}
			set
			{
				if (m_ViewMode != value)
				{
					m_ViewMode = value;
					OnPropertyChanged(nameof(ViewMode));
				}
			}
		}

		/// <summary>
		/// Captured when the object is built, so that loads running on worker threads can change
		/// the observable collections through the UI dispatcher.
		/// </summary>
		Dispatcher m_dispatcher = Application.Current.Dispatcher;

		/// <summary>
		/// Set by StartRefresh and read by RefreshTask in self mode.
		/// </summary>
		internal int UserID;

		// Dropped at logout with the session handlers, so this dashboard's gauges stop refreshing
		// once its window has closed.
		private readonly List<SubscriptionToken> _subscriptionTokens = new List<SubscriptionToken>();

		public TargetWidgetViewModelCollection()
		{
			// The designer gets fixed sample gauges in team mode and returns before any session or
			// event subscription is made.
			if (this.InDesignMode())
			{
				Targets.Add(new TargetWidgetViewModel()
				{
					TargetName = "Test",
					MinValue = 0,
					MaxValue = 12000,
					BronzeStart = 2000,
					BronzeEnd = 2500,
					SilverStart = 4000,
					SilverEnd = 9000,
					GoldStart = 9000,
					GoldEnd = 10000,
					PlatinumStart = 10000,
					PlatinumEnd = 12000,
					CurrentValue = 5500
				});

				var team = new TeamViewModel()
				{
					TargetName = "Monthly",
					TeamName = "Sharks",
					MinValue = 0,
					MaxValue = 25500,
					BronzeStart = 2000,
					BronzeEnd = 2500,
					SilverStart = 4000,
					SilverEnd = 9000,
					GoldStart = 9000,
					GoldEnd = 10000,
					PlatinumStart = 10000,
					PlatinumEnd = 12000,
					CurrentValue = 25500,
					OverTargetEnd = 25500,
					OverTargetStart = 12000,
					ShowScaleOutline = true
				};

				Teams.Add(team);

				TeamTargets.Add(new TargetContainerViewModel()
				{
					TargetName = "Monthly Sales"
				});

				TeamTargets[0].Teams.Add(team);

				ViewMode = ViewMode.Team;

				return; 
			}

			// The three session events share one handler, and OnUserLogout removes each of them.
			Quoter.Global.Session.SaveQuoteToServerSuccess += new QuoteSession.SessionEventHandler(Session_OnTargetsChanged);
			Quoter.Global.Session.SetQuoteStatusOnServerSuccess += new QuoteSession.SessionEventHandler(Session_OnTargetsChanged);
			Quoter.Global.Session.SetQuoteDeletionSuccess += new QuoteSession.SessionEventHandler(Session_OnTargetsChanged);

			// Subscribe to quote stage changes to update target progress.
			_subscriptionTokens.Add(Global.EventAggregator.GetEvent<QuoteStageChanged>()
				.Subscribe(async (r) =>
				{
					await RefreshAllValues();
				},
				ThreadOption.BackgroundThread,
				false,
				// Only refresh for quotes being accepted..
				(t) => t.QuoteStage?.Stage?.MainStatus == "Accepted"));

			// Two filtered subscriptions to the same event: All refreshes both own and team
			// gauges, while OwnTargets or TeamTargets refreshes only one kind.
			_subscriptionTokens.Add(Global.EventAggregator.GetEvent<DashboardRefresh>()
				.Subscribe(async (r) =>
				{
					await RefreshOwnTargetValues();
				},
				ThreadOption.BackgroundThread,
				false,
				type => type == DashboardRefresh.RefreshItem.All || type == DashboardRefresh.RefreshItem.OwnTargets));

			_subscriptionTokens.Add(Global.EventAggregator.GetEvent<DashboardRefresh>()
				.Subscribe(async (r) =>
				{
					await RefreshTeamTargetValues();
				},
				ThreadOption.BackgroundThread,
				false,
				type => type == DashboardRefresh.RefreshItem.All || type == DashboardRefresh.RefreshItem.TeamTargets));

			_subscriptionTokens.Add(Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(OnUserLogout));
		}

		/// <summary>
		/// Disposes every token and then empties the list, so a later call disposes nothing twice.
		/// </summary>
		private void OnUserLogout()
		{
			Quoter.Global.Session.SaveQuoteToServerSuccess -= Session_OnTargetsChanged;
			Quoter.Global.Session.SetQuoteStatusOnServerSuccess -= Session_OnTargetsChanged;
			Quoter.Global.Session.SetQuoteDeletionSuccess -= Session_OnTargetsChanged;
			foreach (var token in _subscriptionTokens) token.Dispose();
			_subscriptionTokens.Clear();
		}

		async Task RefreshAllValues()
		{
			await RefreshOwnTargetValues();
			await RefreshTeamTargetValues();
		}

		/// <summary>
		/// Each gauge's refresh is awaited before the next one starts, and the session's user ID is
		/// used rather than the UserID field.
		/// </summary>
		async Task RefreshOwnTargetValues()
		{
			foreach (var t in Targets)
			{
				await t.RefreshCurrentTargetValue(Global.Session.UserID);
			}
		}

		async Task RefreshTeamTargetValues()
		{
			foreach (var team in Teams)
			{
				await team.RefreshCurrentTargetValue(Global.Session.UserID);
			}
		}

		private void Session_OnTargetsChanged(System.Object sender, SessionEventArgs e)
		{
			// The own and team refreshes are started in parallel on the pool, and the returned
			// tasks are not observed.
			Task.Run(RefreshOwnTargetValues);
			Task.Run(RefreshTeamTargetValues);
		}

		/// <summary>
		/// Returns at once because the load runs on a started task, and RefreshTask ignores the
		/// call while an earlier load is still running.
		/// </summary>
		internal void StartRefresh(int iUserID)
		{
			UserID = iUserID;
			Task task = new Task(new Action(RefreshTask));
			task.Start();
		}

		/// <summary>
		/// Returns the gap from dValues[index] to the next non-zero entry after it. The result is 0
		/// when the entry itself is zero or when no later entry is non-zero. For {2000, 0, 9000,
		/// 10000} at index 0, the gap is 9000 - 2000 = 7000.
		/// </summary>
		private double Spread(ref double[] dValues, int index)
		{
			var val = dValues[index];
			var next = dValues[index];

			if (val != 0)
			{
				for (int i = index + 1; i < dValues.Length; i++)
				{
					if (dValues[i] != 0)
					{
						next = dValues[i];

						break;
					}
				}
			}

			return next - val;
		}

		/// <summary>
		/// Places each label halfway between its threshold and the next non-zero threshold, with
		/// the gauge maximum closing the last one. With 2000, 4000, 9000, 10000 and a maximum of
		/// 12000, the Platinum label sits at 10000 + 2000/2 = 11000. A zero threshold gets position
		/// 0.
		/// </summary>
		private void CalculateMidPoints(TargetUserViewModel uservm, TargetWidgetViewModel targetvm)
		{
			var dValues = new double[] { uservm.Bronze, uservm.Silver, uservm.Gold, uservm.Platinum, targetvm.MaxValue };

			targetvm.BronzeLabelPos = uservm.Bronze + (Spread(ref dValues, 0) / 2);
			targetvm.SilverLabelPos = uservm.Silver + (Spread(ref dValues, 1) / 2);
			targetvm.GoldLabelPos = uservm.Gold + (Spread(ref dValues, 2) / 2);
			targetvm.PlatinumLabelPos = uservm.Platinum + (Spread(ref dValues, 3) / 2);
		}

		/// <summary>
		/// Averages the non-zero gaps between consecutive non-zero thresholds; the last non-zero
		/// threshold has no follower, so it adds nothing. Thresholds 2000, 4000, 9000, 10000 give
		/// gaps 2000, 5000 and 1000, which average 2666.67. All zeros give 0.
		/// </summary>
		private double CalcSpread(TargetUserViewModel target)
		{
			var dValues = new double[] { target.Bronze, target.Silver, target.Gold, target.Platinum };
			double out_val = 0;

			int count = 0;

			for (int i = 0; i < dValues.Length; i++)
			{
				double dSpread = Spread(ref dValues, i);

				if (dSpread != 0)
				{
					count++;
					out_val += dSpread;
				}
			}

			if (count > 0)
				out_val /= count;

			return out_val;
		}

		/// <summary>
		/// Kept true while RefreshTask runs, so overlapping StartRefresh calls return early.
		/// </summary>
		bool m_refreshing = false;
		private void RefreshTask()
		{
			if (m_refreshing)
				return;

			try
			{
				m_refreshing = true;

				// The clear is invoked synchronously, so it finishes before any gauge is loaded.
				m_dispatcher.Invoke(new Action(() =>
				{
					Targets.Clear();
					Teams.Clear();
					TeamTargets.Clear();
				}));

				// Team mode loads every team when the user may view the whole company or is a
				// leader, and otherwise loads only the user's own team. Null team security loads
				// nothing.
				if (ViewMode == ViewMode.Self)
				{
					LoadTargets(UserID, null);
				}
				else
				{
					TeamSecurity teamSec = Global.Session.GetCurrentUserSecurity().TeamSecuritySettings;

					if (teamSec != null)
					{
						Global.Session.GetTeams().Where(t => (teamSec.ViewWholeCompany == true || teamSec.IsLeader == true) || t.idTeam == teamSec.idTeam).ToList().ForEach(t => LoadTargets(0, t));
					}
				}
			}
			catch (Exception ex)
			{
				Quoter.ExceptionViewer.ExceptionViewManager.AddException(ex);
			}
			finally
			{
				m_refreshing = false;
			}
		}

		private void LoadTargets(int userId, Team team)
		{
			// A missing team is sent as team ID 0.
			List<TargetUserViewModel> list = Global.Session.GetUserTargets(userId, (team?.idTeam ?? 0));

			if ((list != null) && (list.Count > 0))
			{
				for (int i = 0; i < list.Count; i++)
				{
					var beginningOfDay = MyExtensions.BeginningOfDay(DateTime.Now);
					var endOfDay = MyExtensions.EndOfDay(DateTime.Now);

					var target = list[i];

					TargetBase targetvm = null;

					if (userId != 0)
					{
						targetvm = new TargetWidgetViewModel();
					}
					else
					{
						targetvm = new TeamViewModel()
						{
							TeamName = team?.TeamName,
							TeamID = target.TeamID
						};
					}

					targetvm.TargetID = target.TargetID;
					// The period starts the day after the schedule's previous date before today,
					// and ends at the schedule's next date. Days remaining rounds up from the
					// start of today, so an end 3.5 days away gives 4.
					targetvm.CurrentPeriodStart = target.Schedule.PreviousDate(beginningOfDay).AddDays(1);
					targetvm.CurrentPeriodEnd = target.Schedule.NextDate(targetvm.CurrentPeriodStart);
					targetvm.DaysRemaining = (int)Math.Ceiling((targetvm.CurrentPeriodEnd - beginningOfDay).TotalDays);

					targetvm.TargetName = target.Schedule.Name;
					targetvm.BasedOn = target.Schedule.TargetBasedOn;
					targetvm.BronzeStart = target.Bronze;
					targetvm.SilverStart = target.Silver;
					targetvm.GoldStart = target.Gold;
					targetvm.PlatinumStart = target.Platinum;

					double dSpreadVal = CalcSpread(target);

					// The scale maximum is the largest threshold plus the average gap, or 120% of
					// that threshold when there is no gap. Thresholds 2000, 4000, 9000, 10000 give
					// 10000 + 2666.67 = 12666.67. A lone Gold of 9000 gives 10800.
					double dMaxValue = Math.Max(targetvm.BronzeStart, Math.Max(targetvm.SilverStart, Math.Max(targetvm.GoldStart, targetvm.PlatinumStart)));

					if (dSpreadVal == 0)
					{
						dMaxValue *= 1.2;
					}
					else
					{
						dMaxValue += dSpreadVal;
					}

					targetvm.Prepare(dMaxValue);

					// User gauges get label midpoints and go into Targets. Team gauges go into
					// Teams and into the container for their target name, which is created from
					// the gauge's period on first use.
					if (userId != 0)
					{
						CalculateMidPoints(target, (TargetWidgetViewModel)targetvm);

						m_dispatcher.Invoke(new Action(() =>
						{
							try
							{
								Targets.Add((TargetWidgetViewModel)targetvm);
							}
							catch (Exception ex)
							{
								throw ex;
							}
						}));
					}
					else
					{
						m_dispatcher.Invoke(new Action(() =>
						{
							TeamViewModel vm = (TeamViewModel)targetvm;

							Teams.Add(vm);

							// A container is created only when none matches, so this lookup finds
							// at most one.
							var tc = TeamTargets.SingleOrDefault(t => t.TargetName == targetvm.TargetName);

							if (tc == null)
							{
								tc = new TargetContainerViewModel()
								{
									TargetName = targetvm.TargetName,
									CurrentPeriodEnd = targetvm.CurrentPeriodEnd,
									CurrentPeriodStart = targetvm.CurrentPeriodStart,
									DaysRemaining = targetvm.DaysRemaining
								};

								TeamTargets.Add(tc);
							}

							tc.Teams.Add(vm);
						}));
					}

					// The handler is attached before the refresh starts, so the refresh's Ranges
					// change is passed on.
					targetvm.PropertyChanged += OnChildTarget_PropertyChanged;

					// Not awaited, so the loop moves on while values load. Team gauges are passed
					// the team ID, though TeamViewModel fetches by its TeamID field.
					targetvm.RefreshCurrentTargetValue((userId != 0) ? userId : team.idTeam);
				}
			}
		}

		/// <summary>
		/// Only Ranges changes are passed on; every other property change stays inside the child
		/// gauge.
		/// </summary>
		void OnChildTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Ranges")
			{
				ChildTargetChanged?.Invoke(this, e);
			}
		}
	}
}
