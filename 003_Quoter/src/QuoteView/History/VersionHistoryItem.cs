/*
 * A history item for one saved quote version. The version's Created time supplies the shared
 * timestamp. Its Modified time gets its own fuzzy strings, and a command opens that version by its
 * quote id.
 */
using DataObjects;
using DataObjects.Web;
using DataObjects.Web.Quote;
using LazyCache;
using Quoter.Extensions;
using System;
using System.Net.Http;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Quoter.QuoteView.History
{
	public class VersionHistoryItem : QuoteHistoryItemViewModel
	{
		public VersionHistoryItem()
		{
			// The lambda reads _VersionInfo when the command runs, not at construction, so it
			// opens whichever version is set at that moment.
			_OpenVersionCommand = new DelegateCommand(o => Global.Session.DownloadAndOpenQuote(_VersionInfo.idQuote));
		}

		public VersionHistoryItem(VersionInfo info) : this()
		{
			VersionInfo = info;
		}

		ICommand _OpenVersionCommand;
		public ICommand OpenVersionCommand
		{
			get { return _OpenVersionCommand; }
			set { SetValue(ref _OpenVersionCommand, value); }
		}


		VersionInfo _VersionInfo;
		public VersionInfo VersionInfo
		{
			get { return _VersionInfo; }
			set 
			{ 
				SetValue(ref _VersionInfo, value);
				// A null VersionInfo sets the timestamp to DateTime.MinValue; SetTimestamp also
				// refreshes both fuzzy strings.
				SetTimestamp(_VersionInfo?.Created ?? DateTime.MinValue);
			}
		}

		public string FuzzyModifiedTime
		{
			get { return _VersionInfo.Modified.FuzzyRelativeTime(); }
		}	

		public string FuzzyModifiedCalendar
		{
			get{ return _VersionInfo.Modified.FuzzyRelativeCalendar(); }
		}
	}

}
