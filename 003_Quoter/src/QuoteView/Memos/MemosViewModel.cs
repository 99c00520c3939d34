using SytaBex.Models;
using Quoter.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Quoter.QuoteView.Memos
{
    public class MemosViewModel : ViewModel
    {
        #region Constructor
        public MemosViewModel()
        {
            // Only events whose QuoteContext is the current Quote get through. Passing false for
            // keepSubscriberReferenceAlive makes Prism hold this view model weakly, so the
            // subscription does not keep it alive.
            Global.EventAggregator.GetEvent<NewMemoEvent>().Subscribe(async (m) => await NewMemoAdded(m),
                                                                      Prism.Events.ThreadOption.BackgroundThread,
                                                                      false,
                                                                      f => f.QuoteContext == Quote);

            Global.EventAggregator.GetEvent<MemoDeleted>().Subscribe((m) =>
            {
                Memos.Remove(m);
                Quote.Memos.Remove(m);
                RaisePropertyChanged(nameof(Count));
            }, Prism.Events.ThreadOption.UIThread,
            false,
            f => f.QuoteContext == Quote);
        }

        private async Task NewMemoAdded(MemoViewModel memo)
        {
            // This handler runs on a background thread, so the UI-bound collection is changed
            // through the dispatcher.
            Application.Current.Dispatcher.Invoke(() => Memos.Add(memo));
            RaisePropertyChanged(nameof(Count));
            await Task.Delay(50);
            // A quote with idQuote 0 has not been stored yet, so the memo is not saved. It is
            // still added to Quote.Memos below, so it stays with the quote.
            if (Quote.idQuote != 0)
            {
                memo.Memo.fidQuote = Quote.idQuote;
                memo.Memo.fidClient = (int?)Quote.Client?.ClientID;
                try
                {
                    await memo.Save();
                }
                catch (Exception ex)
                {
                    // A failed save is only logged, and the memo stays in both lists.
                    Logger.Error(ex, "Failed saving new memo");
                }
            }

            Quote.Memos.Add(memo);
        }
        #endregion

        #region Public Properties

        public qtQuote Quote { get; set; }
        public ObservableCollection<MemoViewModel> Memos { get; set; } = new ObservableCollection<MemoViewModel>();

        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public bool IsBusy
        {
            get => _IsBusy;
            set => SetValueIfChanged(ref _IsBusy, value);
        }
        private bool _IsBusy;

        public int Count
        {
            get => Memos.Count;
            set
            {

            }
        }
        #endregion

        #region Public Methods

        public async Task LoadMemos()
        {
            if (_isLoadedForQuote == Quote)
                return;

            try
            {
                await semaphoreSlim.WaitAsync();
                // Checked again after taking the semaphore, because a call that was waiting may
                // find the quote already loaded.
                if (_isLoadedForQuote == Quote)
                    return;

                IsBusy = true;
                // The list is rebuilt from this quote alone, so no memo of the last quote stays.
                // SetQuote runs this on a thread-pool thread, so the bound collection is changed
                // through the dispatcher. The emptied list holds no quote's memos, so a later call
                // for the quote last loaded loads it again.
                _isLoadedForQuote = null;
                Application.Current.Dispatcher.Invoke(() => Memos.Clear());
                if (Quote == null)
                    return;

                // No need to load anything if the quote hasn't been assigned a number yet - the QuoteMemos property
                // has already been loaded from previous activiy - which doesn't merit a DB roundtrip
                if (string.IsNullOrWhiteSpace(Quote.QuoteNumber))
                {
                    foreach (var memo in Quote.Memos)
                    {
                        Application.Current.Dispatcher.Invoke(() => Memos.Add(memo));
                    }
                }
                else
                {
                    // This quote's memos not yet saved (idMemo 0) stay with it, ahead of the loaded ones.
                    foreach (var memo in Quote.Memos.Where(m => m.Memo.idMemo == 0).ToArray())
                    {
                        Application.Current.Dispatcher.Invoke(() => Memos.Add(memo));
                    }
                    var quote = Quote;
                    var memoRecords = await Global.APIClient.Memos.GetMemosForQuote(quote.QuoteNumber);
                    // Moved to another quote during the load: that quote's own load fills the list.
                    if (quote != Quote)
                        return;
                    foreach (var memo in memoRecords)
                    {
                        var mvm = new MemoViewModel(memo);
                        mvm.QuoteContext = Quote;
                        // Loaded records start with no pending changes.
                        mvm.ClearChangedTracking();
                        Application.Current.Dispatcher.Invoke(() => Memos.Add(mvm));
                    }

                    // Quote.Memos is replaced with the same instances shown in Memos, including
                    // its unsaved ones that were kept.
                    Quote.Memos.Clear();
                    Quote.Memos.AddRange(Memos);
                }
                RaisePropertyChanged(nameof(Count));

                // This is set only after a load that completes, so a failed load is tried again on
                // the next call.
                _isLoadedForQuote = Quote;
            }
            catch (Exception ex)
            {
                Global.Session.AddNotification(new NotificationMessage("Unable to load memos", ex.Message));
            }
            finally
            {
                IsBusy = false;
                semaphoreSlim.Release();
            }
        }
        private qtQuote _isLoadedForQuote;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion
    }
}
