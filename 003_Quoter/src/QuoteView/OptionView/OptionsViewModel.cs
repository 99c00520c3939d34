using Quoter.DigitalSigning;
using Quoter.QuoteView.Approval;
using Quoter.QuoteView.Attachments;
using Quoter.QuoteView.ClientView;
using Quoter.QuoteView.DigitalSigning;
using Quoter.QuoteView.History;
using Quoter.QuoteView.Memos;
using System.Collections.ObjectModel;

namespace Quoter.QuoteView.OptionView
{
    /// <summary>
    /// Used by the view <see cref="OptionsView"/> to bin its views to.
    /// Has a single collection of view-models, <see cref="Items"/> which
    /// are the view-models for the pages within the options panel.
    /// </summary>
    public class OptionsViewModel : ViewModel
    {
        ///<summary>
        ///If non-<see langword="null"/> this property links the editor back to the loaded quote
        ///</summary>
        private qtQuote? _quote;

        // Attachments fields
        ObservableCollection<object> m_Items = new ObservableCollection<object>();
        private AttachmentsViewModel? m_Attachments;

        //Client fields
        private ClientViewModel? m_Client;
        //History Fields
        private QuoteHistoryViewModel? _HistoryViewModel;
        //Approval fields
        private ApprovalViewModel? m_ApprovalViewModel;

        //Memo Fields
        private MemosViewModel? _MemosViewModel;
        //Digital Signing Fields
        private DigitalSigningViewModel? m_DigitalSigningViewModel;
        
        private object? m_SelectedTabObject;
        #region Properties
        public ObservableCollection<object> Items
        {
            get => m_Items;
            set => SetValueIfChanged(ref m_Items, value, nameof(Items));
        }
        public AttachmentsViewModel? Attachments
        {
            get => m_Attachments;
            set => SetValueIfChanged(ref m_Attachments, value, nameof(Attachments));
        }
        public ClientViewModel? Client
        {
            get => m_Client;
            set => SetValueIfChanged(ref m_Client, value, nameof(Client));
        }
        public QuoteHistoryViewModel? HistoryViewModel
        {
            get => _HistoryViewModel;
            set => SetValue(ref _HistoryViewModel, value);
        }
        public ApprovalViewModel? ApprovalViewModel
        {
            get => m_ApprovalViewModel;
            set => SetValue(ref m_ApprovalViewModel, value);
        }
        public MemosViewModel? MemosViewModel
        {
            get => _MemosViewModel;
            set => SetValue(ref _MemosViewModel, value);
        }

        private SigningSelector m_SigningSelector = new();
        public DigitalSigningViewModel? DigitalSigningViewModel
        {
            get => m_DigitalSigningViewModel;
            set => SetValue(ref m_DigitalSigningViewModel, value);
        }

        /// <summary>
        /// Get and set the selected tab that is being shown.
        /// When being set also updates the active option in <see cref="_quote"/> as well.
        /// </summary>
        public object? SelectedTabObject
        {
            get => m_SelectedTabObject;
            set
            {
                SetValueIfChanged(ref m_SelectedTabObject, value, nameof(SelectedTabObject));
                // The active option is assigned whenever an option is set, even if it was already
                // selected. Non-option tabs leave the active option unchanged.
                if (value is qtOption option)
                {
                    // Update the active option based on the selected tab
                    _quote!.ActiveOption = option;
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes all of the views.  Defaults the selected view to the <see cref="ClientViewModel"/>.
        /// </summary>
        public OptionsViewModel()
        {
            // Always available
            Attachments = new AttachmentsViewModel();
            Client = new ClientViewModel();
            HistoryViewModel = new QuoteHistoryViewModel();
            ApprovalViewModel = new ApprovalViewModel();
            MemosViewModel = new MemosViewModel();
            // Add order sets the tab order. Client must stay at index 0 because AddOption inserts
            // the first option at index 1.
            Items.Add(Client);
            Items.Add(Attachments);
            Items.Add(MemosViewModel);
            Items.Add(ApprovalViewModel);
            Items.Add(HistoryViewModel);

            // Digital Signing view-model gets added later when a provider is active

            SelectedTabObject = Client;
        }
        #endregion

        #region Mehtods
        /// <summary>
        /// Associates all of the views with the specified quote.
        /// </summary>
        /// <param name="quote">The quote to show</param>
        internal void SetQuote(qtQuote quote)
        {
            bool NewQuote = false;
            // Attachments reload, and the signing document count refreshes, only when the quote
            // differs from the one Attachments already holds. Calling again with the same quote
            // skips both.
            if (Attachments!.Quote != quote)
            {
                Attachments.Quote = quote;
                Attachments.LoadFromQuote();
                NewQuote = true;
            }

            _quote = quote;
            Client!.Quote = quote;
            HistoryViewModel!.Quote = quote;
            // A history tab already showing gets no visibility change, so it loads the new quote's here.
            if (SelectedTabObject == HistoryViewModel) _ = HistoryViewModel.LoadQuoteHistory();
            ApprovalViewModel!.Quote = quote;
            MemosViewModel!.Quote = quote; 
            // Memos load on a thread-pool thread without being awaited, so this method returns
            // before they are loaded.
            _ = Task.Run(() => MemosViewModel!.LoadMemos());



            // Digital signing VM (ensure build)
            if (m_SigningSelector != null && m_SigningSelector.SelectActiveService() != null)
            {
                // The signing tab is built once and appended after History. Later quotes only
                // reassign its Quote. Because options are inserted after the last option or at
                // index 1, this tab stays at the end.
                if (DigitalSigningViewModel == null)
                {
                    DigitalSigningViewModel = new DigitalSigningViewModel(quote, m_SigningSelector.SelectActiveService()!);
                    Items.Add(DigitalSigningViewModel);
                }
                DigitalSigningViewModel.Quote = quote;

                if (NewQuote)
                {
                    _ = Task.Run(() => DigitalSigningViewModel!.RefreshDocumentCountAsync());
                }
            }

            UpdateOptions(quote.Options);
        }
        /// <summary>
        /// Adds and removes all of the options to the left-hand pane
        /// </summary>
        /// <param name="options">The new options to show</param>
        internal void UpdateOptions(IEnumerable<qtOption> options)
        {
            // List of option or template tabs
            // Add tabs in the document order for options that are not already tabs
            foreach (qtOption option in options)
            {
                // Options that already have a tab are kept as they are, so a selected option tab
                // is not removed and re-added.
                if (!Items.Contains(option)) AddOption(option);
            }

            // Remove any options that may have been removed
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                // The loop runs from the end so that RemoveAt(i) only shifts items already
                // checked.
                if (Items[i] is qtOption option && !options.Contains(option))
                {
                    Items.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Adds an option using the specified quote-object (<see cref="qtOption"/>)
        /// </summary>
        /// <param name="option"></param>
        internal void AddOption(qtOption option)
        {
            // Options form one block in document order. With Items as [Client, Attachments, Memos,
            // Approval, History], the first option goes to index 1 and the next to index 2, both
            // before Attachments.
            int insertAt = 1;   // insert after client selection
            var last = Items.LastOrDefault(i => i is qtOption) as qtOption;
            if (last != null)
            {
                insertAt = Items.IndexOf(last) + 1;
            }
            Items.Insert(insertAt, option);
        }
        /// <summary>
        /// Removes all of the options from the view-model
        /// </summary>
        internal void ClearOptions()
        {
            // ToArray takes a snapshot, because removing from Items while enumerating it directly
            // would throw.
            foreach (object option in Items.Where(o => o is qtOption).ToArray())
            {
                Items.Remove(option);
            }
        }
        #endregion
    }
}
