/*
 * Holds one team's gauge for a target, together with its members' values, quote counts and closure
 * rate. RefreshCurrentTargetValue works on the thread pool. It fetches the team's current values,
 * rebuilds Members on the UI dispatcher, sets the counts, closure rate and graph height, widens
 * the scale when the value reaches or passes it, and finally calls Prepare with the new maximum.
 */
using Quoter.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Quoter.Targets;
using System.Windows.Media;
using System.Windows;
using DataObjects;
using System.Windows.Media.Converters;
using DataObjects.Web;
using Telerik.Windows.Data;

namespace Quoter.DashBoard.Widgets.TeamTargets
{
	public class TeamViewModel : TargetBase
	{
		private CurrentTargetValues _currentValueObject;

		/// <summary>
		/// The height given to each member row when RequestedGraphHeight is sized.
		/// </summary>
		private const double PixelsPerGraphLine = 17;

		private string m_TeamName;
		private Color m_TeamColour;

		private int m_TotalQuotes;
		private int m_AcceptedQuotes;
		private double m_ClosureRate;

		/// <summary>
		/// Set when the collection builds the gauge, and used as the team key for the value fetch.
		/// </summary>
		internal int TeamID;
		private ObservableCollection<TeamMemberTarget> m_Members = new ObservableCollection<TeamMemberTarget>();
		public ObservableCollection<TeamMemberTarget> Members
		{
			get
			{
				return m_Members;
			}
			set
			{
				if (m_Members != value)
				{
					m_Members = value;
					OnPropertyChanged(nameof(Members));
				}
			}
		}

		private bool m_IsHighlighted = true;

		private double m_RequestedGraphHeight = 170;

		public string TeamName
		{

			get
			{
				return m_TeamName;
			}
			set
			{
				if (m_TeamName != value)
				{
					m_TeamName = value;
					OnPropertyChanged(nameof(TeamName));
				}
			}
		}

		public Color TeamColour
		{
			get
			{
				return m_TeamColour;
			}
			set
			{
				if (m_TeamColour != value)
				{
					m_TeamColour = value;
					OnPropertyChanged(nameof(TeamColour));
				}
			}
		}

		public bool IsHighlighted
		{
			get => m_IsHighlighted;
			set
			{
				if (m_IsHighlighted != value)
				{
					m_IsHighlighted = value;
					OnPropertyChanged(nameof(IsHighlighted));
				}
			}
		}

		public int TotalQuotes
		{
			get => m_TotalQuotes;
			set
			{
				if (m_TotalQuotes != value)
				{
					m_TotalQuotes = value;
					OnPropertyChanged(nameof(TotalQuotes));
				}
			}
		}

		public int AcceptedQuotes
		{
			get => m_AcceptedQuotes;
			set
			{
				if (m_AcceptedQuotes != value)
				{
					m_AcceptedQuotes = value;
					OnPropertyChanged(nameof(AcceptedQuotes));
				}
			}
		}

		public double ClosureRate
		{
			get => m_ClosureRate;
			set
			{
				if (m_ClosureRate != value)
				{
					m_ClosureRate = value;
					OnPropertyChanged(nameof(ClosureRate));
				}
			}
		}

		/// <summary>
		/// Unlike the other setters, this one notifies even when the value is unchanged.
		/// </summary>
		public double RequestedGraphHeight
		{
			get => m_RequestedGraphHeight;
			set
			{
				m_RequestedGraphHeight = value;
				RaisePropertyChanged(nameof(RequestedGraphHeight));
			}
		}

		public TeamViewModel()
		{
			RangeWidth = 0.08;
			ShowScaleOutline = false;
		}

		/// <summary>
		/// The id argument is not read; the fetch uses TargetID, user 0 and the TeamID field.
		/// </summary>
		internal override async Task RefreshCurrentTargetValue(int id)
		{
			await Task.Run(() =>
			{
				try
				{
					_currentValueObject = Global.Session.GetTargetCurrentValue(TargetID, 0, TeamID);

					// A null result leaves the members, counts and scale as they were.
					if (_currentValueObject == null)
						return;

					Application.Current.Dispatcher.Invoke(() =>
					{
						if (Members == null)
							Members = new ObservableCollection<TeamMemberTarget>();

						Members.Clear();

						if (_currentValueObject.Members != null)
						{
							// Members with a zero value are left out, and the rest are listed in
							// ascending order.
							foreach (var member in _currentValueObject.Members.Where(m => m.Value != 0).OrderBy(m => m.Value))
							{
								Members.Add(new TeamMemberTarget()
								{
									Name = member.UserName,
									Value = member.Value
								});
							}
						}
					});

					TotalQuotes = _currentValueObject.NumberOfQuotes;
					AcceptedQuotes = _currentValueObject.AcceptedQuotes;
					
					if (TotalQuotes == 0)
					{
						ClosureRate = 0;
					}
					else
					{
						// For example, 3 accepted out of 12 quotes gives 25.
						ClosureRate = (double)AcceptedQuotes / TotalQuotes * 100.0;
					}

					// Five members give 85 pixels, while two members give 34, which is raised to
					// the floor of 40.
					RequestedGraphHeight = Math.Max(PixelsPerGraphLine * Members.Count, 40);

					double dValue = _currentValueObject.Value;

					// Uses >= rather than the > of the own-target gauge, so a value equal to the
					// maximum also opens the over-target band.
					if (dValue >= MaxValue)
					{
						// Set ranges to indicate over target.

						OverTargetStart = MaxTargetEndRangeValue;
						MaxValue = dValue;
						OverTargetEnd = MaxValue;
					}
					else if (dValue < MaxValue && dValue > MaxTargetEndRangeValue)
					{
						// Over target again so update minimum ranges..
						OverTargetEnd = dValue;
						MaxValue = dValue;
					}

					// With a maximum of 25500, the formatted span has five digits, so 2.55 rounds
					// to 3, which gives 30000 and a step of 6000.
					double dMajorTickStep = MaxValue - MinValue;

					var digits = dMajorTickStep.ToString("####");
					double divisor = Math.Pow(10, (digits.Length - 1));
					double ticknum = Math.Round(dMajorTickStep / divisor, MidpointRounding.AwayFromZero) * divisor;

					MajorTickStep = ticknum / 5;
					CurrentValue = dValue;

					// The ranges are rebuilt against the possibly widened maximum.
					Prepare(MaxValue);
				}
				catch (Exception ex)
				{
					Quoter.ExceptionViewer.ExceptionViewManager.AddException(ex);
				}
			});
		}
	}
}
