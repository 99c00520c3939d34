/*
 * Holds one gauge's target thresholds and label positions for the dashboard, and refreshes its
 * current value away from the UI thread. RefreshCurrentTargetValue runs
 * TaskRefreshCurrentTargetValue on a worker task. That method reads the session's current value,
 * widens the scale when the value passes it, recomputes the tick step and then resets the ranges
 * through the UI dispatcher. The four label positions are set from outside, and each raises a
 * change notification only when its value differs.
 */
using System;
using System.Threading.Tasks;
using Quoter.Targets;
using System.Windows;

namespace Quoter.DashBoard.Widgets
{
	public class TargetWidgetViewModel : TargetBase
	{
		private double m_BronzeLabelPos;
		private double m_SilverLabelPos;
		private double m_GoldLabelPos;
		private double m_PlatinumLabelPos;

		public double BronzeLabelPos
		{
			get
			{
				return m_BronzeLabelPos;
			}
			set
			{
				if (m_BronzeLabelPos != value)
				{
					m_BronzeLabelPos = value;
					OnPropertyChanged(nameof(BronzeLabelPos));
				}
			}
		}
		public double SilverLabelPos
		{
			get
			{
				return m_SilverLabelPos;
			}
			set
			{
				if (m_SilverLabelPos != value)
				{
					m_SilverLabelPos = value;
					OnPropertyChanged(nameof(SilverLabelPos));
				}
			}
		}
		public double GoldLabelPos
		{
			get
			{
				return m_GoldLabelPos;
			}
			set
			{
				if (m_GoldLabelPos != value)
				{
					m_GoldLabelPos = value;
					OnPropertyChanged(nameof(GoldLabelPos));
				}
			}
		}
		public double PlatinumLabelPos
		{
			get
			{
				return m_PlatinumLabelPos;
			}
			set
			{
				if (m_PlatinumLabelPos != value)
				{
					m_PlatinumLabelPos = value;
					OnPropertyChanged(nameof(PlatinumLabelPos));
				}
			}
		}

		public TargetWidgetViewModel()
		{
			BronzeStart = 0;
			SilverStart = 0;
			GoldStart = 0;
			PlatinumStart = 0;
			CurrentValue = 0;
			MaxValue = 100;
			MajorTickStep = 10000000;
		}

		internal override async Task RefreshCurrentTargetValue(int iUserID)
		{
			// The task is built and started by hand so the fetch runs on a pool thread, and
			// awaiting it lets a caller run refreshes one after another.
			Task task = new Task(new Action(() =>
			{
				TaskRefreshCurrentTargetValue(BasedOn, iUserID);
			}));

			task.Start();

			await task;
		}

		private void TaskRefreshCurrentTargetValue(SytaBex.Models.Targets.TargetBasedOn? iTargetBasedOn, int iUserID)
		{
			try
			{
				var value = Global.Session.GetTargetCurrentValue(TargetID, iUserID, 0);
				double dValue = value.Value;

				// A value past the scale starts the over-target band at the top of the target
				// ranges and makes the value the new maximum.
				if (dValue > MaxValue)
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

				// Rounds the span to one significant digit and splits it into five steps. A span
				// of 12000 formats as "12000", so the divisor is 10000, 1.2 rounds to 1, and the
				// step is 2000. A zero span formats as an empty string, which gives a step of 0.
				double dMajorTickStep = MaxValue - MinValue;

				var digits = dMajorTickStep.ToString("####");
				double divisor = Math.Pow(10, (digits.Length - 1));
				double ticknum = Math.Round(dMajorTickStep / divisor, MidpointRounding.AwayFromZero) * divisor;

				MajorTickStep = ticknum / 5;
				CurrentValue = dValue;

				// ResetRanges runs on the UI thread because this method runs on a worker.
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					try
					{
						ResetRanges();
					}
					catch (Exception ex)
					{
						throw ex;
					}
				}));
			}
			catch (Exception exception)
			{
				// Any failure, including one raised inside the dispatcher call, goes to the
				// exception viewer instead of faulting the task.
				Quoter.ExceptionViewer.ExceptionViewManager.AddException(exception);
			}
		}
	}
}
