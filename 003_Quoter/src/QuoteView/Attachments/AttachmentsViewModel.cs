using System.Collections.ObjectModel;

namespace Quoter.QuoteView.Attachments
{
	/// <summary>
	/// The attachments tab of the options panel: the attachments of the quote it was given.
	/// </summary>
	public class AttachmentsViewModel : ViewModel
	{
		qtQuote _Quote;
		public qtQuote Quote
		{
			get { return _Quote; }
			set { SetValue(ref _Quote, value); }
		}

		ObservableCollection<qtAttachment> _Items = new ObservableCollection<qtAttachment>();
		public ObservableCollection<qtAttachment> Items
		{
			get { return _Items; }
			set { SetValue(ref _Items, value); }
		}

		/// <summary>
		/// Shows the quote's own attachment collection, so attachments added to the quote later
		/// appear without another load. With no quote the list is empty.
		/// </summary>
		internal void LoadFromQuote()
		{
			Items = Quote?.Attachments ?? new ObservableCollection<qtAttachment>();
		}
	}
}
