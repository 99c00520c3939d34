/*
 * Wraps an event record for one entry of a quote's history, exposing its timestamp and two fuzzy
 * relative renderings of it that are computed on each read.
 */
using DataObjects;
using LazyCache;
using Quoter.Extensions;
using System;
using Telerik.Windows.Controls;

namespace Quoter.QuoteView.History
{
	public class QuoteHistoryItemViewModel : ViewModel
	{
		SytaBex.Models.Event _Event = new SytaBex.Models.Event();

		public QuoteHistoryItemViewModel()
		{
		}

		public QuoteHistoryItemViewModel(SytaBex.Models.Event e)
		{
			_Event = e;
		}

		public DateTime Timestamp
		{
			get{ return _Event.Timestamp; }
			set{ SetValueIfChanged(_Event.Timestamp, value, v => _Event.Timestamp = v); }
		}

		public string FuzzyTime
		{
			get { return Timestamp.FuzzyRelativeTime(); }
		}	

		public string FuzzyCalendar
		{
			get{ return Timestamp.FuzzyRelativeCalendar(); }
		}

		/// <summary>
		/// FuzzyTime and FuzzyCalendar are derived from Timestamp and have no setters, so their
		/// change notifications are raised here; assigning Timestamp directly does not raise them.
		/// </summary>
		public void SetTimestamp(DateTime timestamp)
		{
			Timestamp = timestamp;
			RaisePropertyChanged("FuzzyTime");
			RaisePropertyChanged("FuzzyCalendar");
		}		
	}
}
