/*
 * Loads one quote's history once and presents it as a single list. Version records and approval
 * records come back from one call and are turned into items. They are then merged into Items,
 * newest first. Setting Quote to a different quote clears the list and resets Loaded so that the
 * next load fetches again. IsBusy and Loaded keep loads from overlapping or repeating.
 */
using DataObjects;
using LazyCache;
using System;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using DataObjects.Web;

namespace Quoter.QuoteView.History
{
	public class QuoteHistoryViewModel : ViewModel
	{
		qtQuote _Quote;
		public qtQuote Quote
		{
			get { return _Quote; }
			set
			{
				// The tab is shared between quotes: another quote drops this one's history, so the
				// next visibility change loads its own.
				if (_Quote != value)
				{
					Items.Clear();
					Loaded = false;
				}
				SetValue(ref _Quote, value);
			}
		}

		ObservableCollection<QuoteHistoryItemViewModel> _Items = new ObservableCollection<QuoteHistoryItemViewModel>();
		bool _IsBusy;
		bool _Loaded;

		public QuoteHistoryViewModel()
		{
		}

		public ObservableCollection<QuoteHistoryItemViewModel> Items
		{
			get{ return _Items; }
			set{ SetValue(ref _Items, value); }
		}

		public bool IsBusy
		{
			get{ return _IsBusy; }
			set{ SetValue(ref _IsBusy, value); }
		}

		public bool Loaded
		{
			get { return _Loaded; }
			set { SetValue(ref _Loaded, value); }
		}

		public async Task LoadQuoteHistory()
		{
			// Returns without doing anything when the history is already loaded, when a load is
			// running, or when there is no quote number to query.
			if (Loaded || IsBusy || String.IsNullOrEmpty(Quote?.QuoteNumber))
				return;

			IsBusy = true;
			try
			{
				// The quote is captured before the await, so the check after it can tell whether
				// Quote was replaced meanwhile.
				var quote = Quote;
				var versionHistoryTuple = await Global.Session.ListQuoteVersions(quote.QuoteNumber);
				// Moved to another quote during the load: that quote's next visibility change loads
				// its own history.
				if (quote != Quote)
					return;
				var versionItems = versionHistoryTuple.Item1;
				var versionApprovals = versionHistoryTuple.Item2;

				var versionItemList = versionItems.Select(i => new VersionHistoryItem { VersionInfo = i}).ToList<QuoteHistoryItemViewModel>();
				
				// One approval record can yield up to three items, because these filters are
				// independent: a record that was requested and then approved appears once as a
				// Request and once as an Approval.
				var approvedItems = versionApprovals.Where(i => i.Approved).Select(i => new ApprovalHistoryItem(i, ApprovalItemType.Approval));
				var rejectedItems = versionApprovals.Where(i => i.Rejected).Select(i => new ApprovalHistoryItem(i, ApprovalItemType.Rejection));
				var requestItems = versionApprovals.Where(i => i.ApprovalRequested.HasValue).Select(i => new ApprovalHistoryItem(i, ApprovalItemType.Request));

				// OrderByDescending is stable, so items with equal timestamps keep the
				// concatenation order: versions first, then approvals, then rejections, then
				// requests.
				var merged = versionItemList
					.Concat(approvedItems)
					.Concat(rejectedItems)
					.Concat(requestItems)
					.OrderByDescending(i => i.Timestamp);

				foreach (var item in merged)
					Items.Add(item);

				Loaded = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				// Reset in finally so that a failed or abandoned load does not block later calls;
				// Loaded stays false in both cases, so the next call tries again.
				IsBusy = false;
			}
		}
	}
}
