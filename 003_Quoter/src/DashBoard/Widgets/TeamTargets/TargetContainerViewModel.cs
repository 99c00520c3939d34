/*
 * Groups the team gauges that share one target name, together with that target's current period,
 * days remaining and the selected team. The collection view model creates a container when it
 * meets a new target name and fills Teams on the UI thread. The notifying setters raise a change
 * only when the value differs.
 */
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Quoter.DashBoard.Widgets.TeamTargets
{
	public class TargetContainerViewModel : ViewModelBase
	{
		private DateTime m_CurrentPeriodStart;
		private DateTime m_CurrentPeriodEnd;
		private int m_DaysRemaining;

		private ObservableCollection<TeamViewModel> m_Teams = new ObservableCollection<TeamViewModel>();

		private TeamViewModel m_SelectedTeam;

		public TargetContainerViewModel()
		{

		}

		public TargetContainerViewModel(string name)
		{
			TargetName = name;
		}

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

		/// <summary>
		/// Raises no change notification, so a rename after binding won't reach views. The
		/// collection also finds containers by matching this name.
		/// </summary>
		public string TargetName
		{
			get;
			set;
		}

		public DateTime CurrentPeriodStart
		{
			get
			{
				return m_CurrentPeriodStart;
			}
			set
			{
				if (m_CurrentPeriodStart != value)
				{
					m_CurrentPeriodStart = value;
					OnPropertyChanged(nameof(CurrentPeriodStart));
				}
			}
		}

		public DateTime CurrentPeriodEnd
		{
			get
			{
				return m_CurrentPeriodEnd;
			}
			set
			{
				if (m_CurrentPeriodEnd != value)
				{
					m_CurrentPeriodEnd = value;
					OnPropertyChanged(nameof(CurrentPeriodEnd));
				}
			}
		}

		public int DaysRemaining
		{
			get
			{
				return m_DaysRemaining;
			}
			set
			{
				if (m_DaysRemaining != value)
				{
					m_DaysRemaining = value;
					OnPropertyChanged(nameof(DaysRemaining));
				}
			}
		}

		public TeamViewModel SelectedTeam
		{
			get
			{
				return m_SelectedTeam;
			}
			set
			{
				if (m_SelectedTeam != value)
				{
					m_SelectedTeam = value;
					OnPropertyChanged(nameof(SelectedTeam));
				}
			}
		}
	}
}
