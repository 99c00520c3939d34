/*
 * Drives the client panel of a quote: client-name editing, logo editing, tags and the client's
 * contacts. Setting Quote is the entry point. It rewires the contacts collection listener, resets
 * edit mode and recomputes the contact selections. Contacts reload from the API, or from the
 * SQLite cache as a fallback, after a successful save of this quote and after loads that a shared
 * sequence counter can cancel. Contact selection lives in IsPrimary/IsAlternate flags on each
 * contact. The Selected* properties and the quote's flat client fields are always re-derived from
 * those flags.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using SytaBex.ClientAPI;
using SytaBex.Models;
using Quoter.Controls;
using Quoter.Events;
using Quoter.Tags;
using Telerik.Windows.Controls;
using Quoter.ClientView;

namespace Quoter.QuoteView.ClientView
{
	public class ClientViewModel : ViewModel
	{
		private qtQuote _Quote;
		private bool _IsClientNameEditMode;
		private TagPalette _TagPalette;
		private System.Windows.Media.Color _NewTagColour;
		private string _NewTagName;
		private ObservableCollection<TagViewModel> _AvailableTags;
		private System.Windows.Input.ICommand _EditClientLogoCommand;
		private System.Windows.Input.ICommand _ClearClientLogoCommand;
		private NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
		
		public ClientViewModel()
		{
			// The UIThread option means OnQuoteSaved runs on the UI thread, where the contacts
			// collection and bound properties are changed.
			Global.EventAggregator.GetEvent<QuoteSaved>().Subscribe(OnQuoteSaved, ThreadOption.UIThread);
		}

        public qtQuote Quote { get => _Quote; set
			{
                // The handler is detached from the old quote's contacts before the field is
                // replaced. Otherwise edits to a quote no longer shown would still refresh this
                // view model.
                if (_Quote?.Client?.Contacts != null)
                    _Quote.Client.Contacts.CollectionChanged -= OnQuoteContactsChanged;
                // Bumping the counter makes any contact load still running for the previous quote
                // fail its sequence check and drop its results. Assigning the same instance again
                // does not cancel a load.
                if (!ReferenceEquals(_Quote, value))
                    System.Threading.Interlocked.Increment(ref _contactLoadSequence);
                _Quote = value;
                if (_Quote?.Client?.Contacts != null)
                    _Quote.Client.Contacts.CollectionChanged += OnQuoteContactsChanged;
				RaisePropertyChanged("Quote");
				IsClientNameEditMode = false;
				RefreshContactsFromQuote();
			}
		}

		public bool IsClientNameEditMode
		{
			get => _IsClientNameEditMode;
			set
			{
				SetValueIfChanged(ref _IsClientNameEditMode, value);
				RaisePropertyChanged(nameof(ClientInputVisibility));
				RaisePropertyChanged(nameof(ClientTypeVisibility));
			}
		}

		/// <summary>
		/// The client-name box shows while the name is edited; the client picker shows otherwise.
		/// </summary>
		public System.Windows.Visibility ClientInputVisibility => IsClientNameEditMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
		/// <summary>
		/// Inverse of ClientInputVisibility. Setting Visible leaves edit mode, and setting
		/// Collapsed or Hidden enters it.
		/// </summary>
		public System.Windows.Visibility ClientTypeVisibility
		{
			get => IsClientNameEditMode ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
			set => IsClientNameEditMode = value != System.Windows.Visibility.Visible;
		}

		private bool _ClientMode = true;
		/// <summary>
		/// The client box's toggle: while off, the buttons that edit and confirm the client name are hidden.
		/// </summary>
		public bool ClientMode { get => _ClientMode; set => SetValueIfChanged(ref _ClientMode, value); }

		/// <summary>
		/// Created on first read and kept for the view model's lifetime.
		/// </summary>
		public TagPalette TagPalette => _TagPalette ?? (_TagPalette = new TagPalette());

		public System.Windows.Media.Color NewTagColour { get => _NewTagColour; set => SetValue(ref _NewTagColour, value); }
		public string NewTagName { get => _NewTagName; set => SetValue(ref _NewTagName, value); }

		private System.Windows.Visibility _TagLabelVisibility = System.Windows.Visibility.Visible;
		/// <summary>
		/// The setter also raises TagTextBoxVisibility, because that property is computed from this
		/// one and has no field of its own.
		/// </summary>
		public System.Windows.Visibility TagLabelVisibility { get => _TagLabelVisibility;
			set
			{
				SetValueIfChanged(ref _TagLabelVisibility, value);
				RaisePropertyChanged(nameof(TagTextBoxVisibility));
			}
		}

		/// <summary>
		/// The new-tag box shows while the tag label is hidden, and the other way round.
		/// </summary>
		public System.Windows.Visibility TagTextBoxVisibility
		{
			get => TagLabelVisibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
			// Any value other than Visible on the text box shows the label. Setting Hidden here
			// therefore makes TagLabelVisibility Visible.
			set => TagLabelVisibility = value == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
		}

		public ObservableCollection<TagViewModel> AvailableTags
		{
			// Returns null until LoadTags finishes, and each read while still null starts another
			// load. Bindings pick up the list when the setter raises the change.
			get
			{
				if (_AvailableTags != null)
					return _AvailableTags;
				Task.Run(LoadTags);
				return null;

			}
			set => SetValue(ref _AvailableTags, value);
		}

		/// <summary>
		/// Since we are allowed a maximum of 5 tags only, there's no "optimization" hit by loading them all into a new collection.
		/// It does help with flickering when used in a container (split button).
		/// </summary>
		/// <returns></returns>
		private async Task LoadTags()
		{
			await Task.Delay(1);
			// The collection is filled completely before it is assigned, so bound controls see one
			// swap instead of one change per tag.
			var newCollection = new ObservableCollection<TagViewModel>();
			await Global.Package.Tags.LoadViewModelsIntoCollectionAsync(newCollection);
			AvailableTags = newCollection;
		}
		
		/// <summary>
		/// Returns the view model itself. Raising a change for this name makes every binding that
		/// uses it re-evaluate after a tag is toggled.
		/// </summary>
		public object TagVisibilityBinding => this;

		private System.Windows.Input.ICommand _ToggleTagCommand;
		public System.Windows.Input.ICommand ToggleTagCommand => _ToggleTagCommand ?? (_ToggleTagCommand = new Prism.Commands.DelegateCommand<TagViewModel>(async t=> await ToggleTagCommandExecute(t)));

		/// <summary>
		/// Requires a non-null Quote. The quote's id, number and tag list are passed to
		/// TagManagement, which toggles the tag.
		/// </summary>
		public async Task ToggleTagCommandExecute(TagViewModel tag)
		{
			var tagManagement = new TagManagement();
			await tagManagement.ToggleTagForQuote(Quote.idQuote, Quote.QuoteNumber, tag, Quote.Tags);
			RaisePropertyChanged("TagVisibilityBinding");
		}
		
		private System.Windows.Input.ICommand _AddNewTagCommand;
		public System.Windows.Input.ICommand AddNewTagCommand => _AddNewTagCommand ??= new Prism.Commands.DelegateCommand(async () => 
			await AddNewTagExecute());

		public System.Windows.Input.ICommand EditClientLogoCommand => _EditClientLogoCommand ?? (_EditClientLogoCommand = new Prism.Commands.DelegateCommand(EditClientLogo));
		public System.Windows.Input.ICommand ClearClientLogoCommand => _ClearClientLogoCommand ?? (_ClearClientLogoCommand = new Prism.Commands.DelegateCommand(ClearClientLogo));

		private void EditClientLogo()
		{
			var logo = Controls.ImageEditorWindow.EditImage(Quote?.Client?.Logo);
			if (logo == null) return;
			Quote.Client.Logo = logo;
			Quote.Client.StoreClientLogoInCache();
		}

		private void ClearClientLogo()
		{
			if (Quote?.Client == null) return;
			Quote.Client.Logo = null;
		}

		private async Task AddNewTagExecute()
		{
			if (string.IsNullOrWhiteSpace(NewTagName))
			{
				System.Windows.MessageBox.Show("Please provide a name for the tag");
				return;
			}

			// Names are compared trimmed and in lower case, so " Urgent" counts as a duplicate of
			// "urgent".
			if (AvailableTags?.Any(t => t.Name.Trim().ToLower() == NewTagName.Trim().ToLower()) == true)
			{
				System.Windows.MessageBox.Show($"{NewTagName} already exists");
				return;
			}

			try
			{
				var tagsRepo = Global.APIClient.Tags;
				// Sort goes one past the highest existing value. With sorts 0, 1 and 3 the new tag
				// gets 4, and with no tags or no loaded list it gets 0.
				var tag = new Tag
				{
					Colour = NewTagColour.ToString(),
					fidUser = Global.APIClient.Session.User.UserID,
					Name = NewTagName,
					Sort = AvailableTags?.Any() == true ? AvailableTags.Max(t => t.Sort) + 1 : 0
				};
				var newTag = await tagsRepo.Create(tag);
				var newTagModel = new TagViewModel(newTag);
				AvailableTags?.Add(newTagModel);
				// A newly created tag is applied to the current quote at once.
				await ToggleTagCommandExecute(newTagModel);
            }
			catch (SytaBex.ClientAPI.Exceptions.APICommunicationException ex)
			{
				// API failures try to read the server's error text first. When that text is null,
				// the notification falls back to the exception message.
				var message = await ex.GetResponseErrorMessageAsync();
				Logger.Error(ex, "Error adding new tag: " + message);
				Global.Session.AddNotification(new NotificationMessage("Unable to add tag", message ?? ex.Message));
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error adding new tag");
				Global.Session.AddNotification(new NotificationMessage("Unable to add tag", ex.Message));
			}
		}

		#region Contacts

		/// <summary>
		/// When a contact is added/removed/toggled, refresh the dropdowns + flat fields.
		/// </summary>
		private void OnQuoteContactsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			RefreshContactsFromQuote();
		}

		/// <summary>
		/// When a quote is saved (e.g. Save As to a different client), refresh contacts
		/// so they reflect what was just saved to the database.
		/// </summary>
		private async void OnQuoteSaved(QuoteSaved.QuoteSaveDetails details)
		{
			if (details?.Success == true && details.Quote == Quote
			    && Quote?.Client?.ClientID > 0
			    && !Quote.Client.Contacts.Any(c => c.idClientContact == 0))
			{
				await LoadContactsForClientAsync();
			}
		}

		/// <summary>
		/// True when the quoted client has at least one contact.
		/// </summary>
		public bool HasContacts
		{
			get => _HasContacts;
			private set => SetValueIfChanged(ref _HasContacts, value);
		}

		private bool _HasContacts;
		private qtClientContact _SelectedPrimaryContact;
		private qtClientContact _SelectedAlternateContact;

		/// <summary>
		/// Sets HasContacts and raises PropertyChanged.  Call after any
		/// administrative change to the Contacts collection so the
		/// Client Info panel visibility updates immediately.
		/// </summary>
		internal void RefreshContactsFromQuote()
		{
			// With no quote, client or contact list, only HasContacts is reset. The previous
			// selections are kept.
			if (Quote?.Client?.Contacts == null)
			{
				HasContacts = false;
				return;
			}
			HasContacts = Quote.Client.Contacts.Count > 0;
			_SelectedPrimaryContact = Quote.Client.Contacts.FirstOrDefault(c => c.IsPrimary);
			_SelectedAlternateContact = Quote.Client.Contacts.FirstOrDefault(c => c.IsAlternate);
			RaisePropertyChanged("SelectedPrimaryContact");
			RaisePropertyChanged("SelectedAlternateContact");
			Quote.Client.SyncFlatContactFieldsFromContacts();
		}

		/// <summary>
		/// Load all contacts for the quote's client from the API (fallback to SQLite cache).
		/// Clears the existing contacts and repopulates.
		/// </summary>
		private long _contactLoadSequence;

		internal async Task LoadContactsForClientAsync()
		{
			if (Quote?.Client == null) return;

			// Each load takes a new sequence number, so a later load, or a change of Quote,
			// supersedes this one.
			var sequence = System.Threading.Interlocked.Increment(ref _contactLoadSequence);
			var clientId = Quote.Client.ClientID;
			// A client without a positive id has nothing stored to load, so its contacts and
			// selections are simply cleared.
			if (clientId <= 0)
			{
				Quote.Client.Contacts.Clear();
				HasContacts = false;
				_SelectedPrimaryContact = null;
				_SelectedAlternateContact = null;
				RaisePropertyChanged("SelectedPrimaryContact");
				RaisePropertyChanged("SelectedAlternateContact");
				return;
			}

			System.Collections.Generic.List<ClientContact> loaded = null;
			try
			{
				// Offline mode skips the API and goes straight to the cache. An API exception is
				// logged as a warning and also falls through to the cache.
				if (!Global.Session.OfflineMode)
				{
					try
					{
						var result = await Global.APIClient.Clients.GetContacts(
							(int)clientId, includeInactive: false);
						loaded = result?.ToList();
					}
					catch (Exception remoteEx)
					{
						Logger.Warn(remoteEx,
							"Failed fetching contacts from API for client {0}, falling back to SQLite",
							clientId);
					}
				}
				if (loaded == null)
					loaded = LoadContactsFromSQLite(clientId);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error loading contacts for client {0}", clientId);
			}

			// Checked after all awaits. If another load started or the quote changed meanwhile,
			// this result is discarded without touching the collection.
			if (System.Threading.Volatile.Read(ref _contactLoadSequence) != sequence) return;

			// If the outer catch fired, loaded is null and the contacts end up empty. Only active
			// contacts are copied in either case.
			Quote.Client.Contacts.Clear();
			if (loaded != null)
			{
				foreach (var c in loaded.Where(c => c.IsActive))
					Quote.Client.Contacts.Add(qtClientContact.FromApiModel(c));
			}
			RefreshContactsFromQuote();
			if (HasContacts)
				ApplyContactSelectionsFromFlags();
		}

		/// <summary>
		/// A missing cache or table, or any read error, yields an empty list rather than null.
		/// After a fallback the caller therefore always clears and refills.
		/// </summary>
		private System.Collections.Generic.List<ClientContact> LoadContactsFromSQLite(long clientId)
		{
			try
			{
				var cache = Global.IntegrationManager.SQLiteDBCache;
				if (cache == null || !cache.TableExists("client_contacts"))
					return new System.Collections.Generic.List<ClientContact>();

				var rows = cache.ExecuteAs<ClientContact>(
					"SELECT * FROM client_contacts WHERE fidClient = {0}", clientId);
				return rows.ToList();
			}
			catch (Exception ex)
			{
				Logger.Warn(ex, "Error reading client_contacts from SQLite for client {0}", clientId);
				return new System.Collections.Generic.List<ClientContact>();
			}
		}

		#endregion

		#region Contact Selection (flag-driven, drives flat ClientCompany/Name/etc)

		public qtClientContact SelectedPrimaryContact
		{
			get => _SelectedPrimaryContact;
			set
			{
				// The backing field is not set here. The helper updates the flags, and
				// ApplyContactSelectionsFromFlags reads the selection back from them.
				if (_SelectedPrimaryContact == value) return;
				// Requires Quote and its Client to be set.
				ContactSelectionHelper.SetPrimary(Quote.Client.Contacts, value);
				ApplyContactSelectionsFromFlags();
			}
		}

		public qtClientContact SelectedAlternateContact
		{
			get => _SelectedAlternateContact;
			set
			{
				if (_SelectedAlternateContact == value) return;
				ContactSelectionHelper.SetAlternate(Quote.Client.Contacts, value);
				ApplyContactSelectionsFromFlags();
			}
		}

		/// <summary>
		/// Re-resolves Primary/Alternate selections from the flags and copies the primary
		/// contact into the quote's flat Client* fields as a cached snapshot.  The flag
		/// on the contact is the source of truth; the flat fields exist only for printing.
		/// </summary>
		private void ApplyContactSelectionsFromFlags()
		{
			var list = Quote?.Client?.Contacts;
			if (list == null) return;

			// When several contacts carry a flag, the first one in collection order wins.
			var newPrimary = list.FirstOrDefault(c => c.IsPrimary);
			var newAlt = list.FirstOrDefault(c => c.IsAlternate);

			// Change events are raised only for a selection that actually moved, which limits
			// re-entry into the bound combo boxes.
			if (newPrimary != _SelectedPrimaryContact)
			{
				_SelectedPrimaryContact = newPrimary;
				RaisePropertyChanged("SelectedPrimaryContact");
			}
			if (newAlt != _SelectedAlternateContact)
			{
				_SelectedAlternateContact = newAlt;
				RaisePropertyChanged("SelectedAlternateContact");
			}

			Quote.Client.SyncFlatContactFieldsFromContacts();
		}

		#endregion

		#region Manage Contacts... command

		private System.Windows.Input.ICommand _ManageContactsCommand;
		public System.Windows.Input.ICommand ManageContactsCommand =>
			_ManageContactsCommand ?? (_ManageContactsCommand = new Prism.Commands.DelegateCommand(ManageContacts));

		private void ManageContacts()
		{
			if (Quote?.Client == null) return;

			// The dialog works on its own view model. The quote's contacts change only if the user
			// confirms.
			var vm = new Quoter.ClientView.ContactManagementViewModel(Quote.Client);
			var win = new Quoter.ClientView.ContactManagementWindow(vm);
			var parentWindow = Global.TheMainWindow.ParentOfType<System.Windows.Window>();
			// The owner is set only when a main window was found and is not the dialog itself.
			if (parentWindow != null && parentWindow != win)
				win.Owner = parentWindow;
			win.ShowDialog();

			if (vm.Confirmed && vm.ResultContacts != null)
			{
				// Replace the contacts collection with the result of the dialog
				Quote.Client.Contacts.Clear();
				// The confirmed result replaces the collection, keeping only active contacts.
				// Selections are then re-derived from their flags.
				foreach (var c in vm.ResultContacts.Where(c => c.IsActive))
					Quote.Client.Contacts.Add(c);
				RefreshContactsFromQuote();
				ApplyContactSelectionsFromFlags();
			}
		}

		#endregion
	}
}
