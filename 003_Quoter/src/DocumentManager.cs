/*
 * Keeps the collection of open quotes and tracks which one is active, and also reacts to custom
 * URL messages by opening or focusing a quote. Every assignment to ActiveQuote raises a property
 * change and then ActiveDocChanged on the UI thread, so Add, Close, SetActive and Activate all
 * notify listeners through that one setter. The constructor subscribes to the aggregator event and
 * Dispose removes that subscription.
 */
using Prism.Events;
using Quoter.Events;
using Quoter.Extensions;
using static Quoter.UtilityClasses.CustomURLProtocol;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Quoter
{
	public class DocumentManager : ViewModel, IDisposable
	{
        private SubscriptionToken _CustomUrlSubscriptionToken = null;

        public ObservableCollection<qtQuote> Quotes { get; }

		private qtQuote _ActiveQuote = null;
		public qtQuote ActiveQuote
		{
			get { return _ActiveQuote; }
			// The setter does not compare against the current value, so assigning the same quote
			// still raises both notifications.
			set { _ActiveQuote = value; RaisePropertyChanged(nameof(ActiveQuote)); OnActiveDocChanged(); }
		}

		public event EventHandler ActiveDocChanged;
		protected void OnActiveDocChanged()
		{
			ActiveDocChanged?.InvokeOnUIThread(this, new EventArgs());
		}

		/// <summary>
		/// Index of the ActiveQuote
		/// </summary>
		public int ActiveIndex
		{
			// Returns -1 when ActiveQuote is null or is not in Quotes.
			get
			{ int result = Quotes.IndexOf(ActiveQuote); return result; }
		}

		public DocumentManager()
		{
            Quotes = new ObservableCollection<qtQuote>();

            // The handler runs on the UI thread because the quote handling it triggers changes
            // ActiveQuote and the bound collection.
            _CustomUrlSubscriptionToken = Global.EventAggregator.GetEvent<CustomUrlMessageReceivedEvent>()
                .Subscribe(async a => await HandleCustomUrlAction(a), ThreadOption.UIThread);
        }

        private async Task HandleCustomUrlAction(CustomProtocolAction action)
        {
            if (action.Action == CustomProtocolAction.ActionType.Quote)
            {
                string quoteNumberOrId = action.Parameters;
                int quoteId = 0;
                // A parameter such as "1234" is parsed as a quote id and downloaded; any
                // non-numeric text is treated as a quote number.
                if (int.TryParse(quoteNumberOrId, out quoteId))
                {
                    Global.Session.DownloadAndOpenQuote(quoteId);
                }
                else
                {
                    if(HasQuote(quoteNumberOrId))
                    {
                        Activate(quoteNumberOrId);
                    }
                    else
                    {
                        // Any exception from the open attempt is swallowed, so a failed URL open
                        // leaves the current state as it was.
                        try
                        {
                            await action.AttemptOpenQuote();
                        }
                        catch(Exception) { }
                    }
                }
            }
        }

		private void Clear()
		{
			Quotes.Clear();
		}

		public void Close(qtQuote quote)
		{
			for (int i = 0; i < Quotes.Count; i++)
			{
				if (Quotes[i] == quote)
				{
					// The quote is notified before it is removed from the collection.
					quote.OnQuoteClosed();

					Quotes.RemoveAt(i);
				}
			}

			// After a close, the most recently added remaining quote becomes active.
			if (Quotes.Count > 0)
			{
                ActiveQuote = Quotes[Quotes.Count - 1];
			}
			else
			{
                ActiveQuote = null;

               // The calculation cache is reset only when the last quote is closed.
               Calculation.CalcEngineCache.Reset();
            }
		}

		public void Add(qtQuote quote)
		{
			Add(quote, true);
		}

		public void Add(qtQuote quote, bool bMakeActive)
		{
            Quotes.Add(quote);

            if (bMakeActive) ActiveQuote = quote;
        }

		public void SetActive(int index)
        {
            // An index outside the collection, e.g. -1 or Quotes.Count, clears the active quote.
            if (index >= 0 && index < Quotes.Count)
            {
				ActiveQuote = Quotes[index];
			}
			else
            {
				ActiveQuote = null;
			}
		}

        public void EnsureActiveOptionSelected()
        {
            if(ActiveQuote!=null)
            {
                // Quotes without options are left untouched; otherwise a null or foreign active
                // option falls back to the first option.
                if(ActiveQuote.Options.Count > 0)
                {
                    if (ActiveQuote.Options.Contains(ActiveQuote.ActiveOption))
                        ActiveQuote.ActiveOption = ActiveQuote.ActiveOption == null ? ActiveQuote.Options[0] : ActiveQuote.ActiveOption;
                    else
                        ActiveQuote.ActiveOption = ActiveQuote.Options[0];
                }
            }
        }

        public bool HasQuote(int quoteId)
        {
            return Quotes.Any(q => q.idQuote == quoteId);
        }

        public bool HasQuote(string quoteNumber)
        {
            return Quotes.Any(q => q.QuoteNumber == quoteNumber);
        }

        public void Activate(int quoteId)
        {
            // Only the first match is used; an unknown id leaves the active quote unchanged.
            qtQuote quote = Quotes.FirstOrDefault(q => q.idQuote == quoteId);
            if (quote != null)
                ActiveQuote = quote;
        }

        public void Activate(string quoteNumber)
        {
            qtQuote quote = Quotes.FirstOrDefault(q => q.QuoteNumber == quoteNumber);
            if (quote != null)
                ActiveQuote = quote;
        }

        public void Dispose()
        {
            ///// unsubscribe from events

            if (_CustomUrlSubscriptionToken != null) Global.EventAggregator.GetEvent<CustomUrlMessageReceivedEvent>().Unsubscribe(_CustomUrlSubscriptionToken);
        }
    }
}
