/*
 * View model for editing one client's contacts. It keeps them in an observable list that the
 * commands change in memory, using ContactSelectionHelper to manage the primary and alternate
 * roles. Saving first validates the list. With no client id, the active contacts go straight into
 * ResultContacts. Otherwise the stored client is fetched, its contact list is replaced by the
 * active contacts, the client is updated and the list is reloaded. Both paths set Confirmed and
 * raise RequestClose so the window can close with a result.
 */
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quoter.ClientView;

public partial class ContactManagementViewModel : ViewModel
{
    private int _ClientId;
    public int ClientId
    {
        get => _ClientId;
        set => this.SetValueIfChanged(ref _ClientId, value, nameof(ClientId));
    }

    private string _ClientName;
    public string ClientName
    {
        get => _ClientName;
        set => this.SetValueIfChanged(ref _ClientName, value, nameof(ClientName));
    }

    private ObservableCollection<qtClientContact> _Contacts = new();
    public ObservableCollection<qtClientContact> Contacts
    {
        get => _Contacts;
        set => this.SetValue(ref _Contacts, value, nameof(Contacts));
    }

    private qtClientContact _SelectedContact;
    public qtClientContact SelectedContact
    {
        get => _SelectedContact;
        set
        {
            this.SetValueIfChanged(ref _SelectedContact, value, nameof(SelectedContact));
            // HasSelectedContact is computed from SelectedContact, so it needs its own
            // notification, which is raised on every assignment.
            RaisePropertyChanged(nameof(HasSelectedContact));
        }
    }

    public bool HasSelectedContact => SelectedContact is not null;

    private bool _IsBusy;
    public bool IsBusy
    {
        get => _IsBusy;
        set => this.SetValueIfChanged(ref _IsBusy, value, nameof(IsBusy));
    }

    private string _StatusMessage;
    public string StatusMessage
    {
        get => _StatusMessage;
        set => this.SetValueIfChanged(ref _StatusMessage, value, nameof(StatusMessage));
    }

    public ICommand AddContactCommand { get; }
    public ICommand DeleteContactCommand { get; }
    public ICommand SetPrimaryCommand { get; }
    public ICommand SetAlternateCommand { get; }
    public ICommand SaveCommand { get; }
    public ICommand RefreshCommand { get; }

    public event EventHandler RequestClose;
    public ObservableCollection<qtClientContact> ResultContacts { get; private set; }
    public bool Confirmed { get; private set; }

    public ContactManagementViewModel()
    {
        AddContactCommand = new DelegateCommand(AddContact);
        // Delete needs a selection and more than one entry in the list; Contacts.Count counts
        // every entry, including ones already marked inactive.
        DeleteContactCommand = new DelegateCommand(DeleteContact, () => HasSelectedContact && Contacts.Count > 1)
            .ObservesProperty(() => SelectedContact);
        SetPrimaryCommand = new DelegateCommand(SetPrimary, () => HasSelectedContact)
            .ObservesProperty(() => SelectedContact);
        SetAlternateCommand = new DelegateCommand(SetAlternate, () => HasSelectedContact)
            .ObservesProperty(() => SelectedContact);
        // The async work runs from a void delegate, so Execute returns before the save or load
        // finishes; both methods catch their own exceptions.
        SaveCommand = new DelegateCommand(async () => await SaveAsync());
        RefreshCommand = new DelegateCommand(async () => await LoadContactsAsync());
    }

    /// <summary>
    /// Contacts starts empty here, so the window's Loaded handler fetches them when ClientId is
    /// above zero.
    /// </summary>
    public ContactManagementViewModel(int clientId, string clientName) : this()
    {
        ClientId = clientId;
        ClientName = clientName;
    }

    public ContactManagementViewModel(qtClient client) : this()
    {
        ClientId = (int)client.ClientID;
        ClientName = client.ClientName;
        // Only active contacts are seeded, and a non-empty list makes the window skip its API
        // load.
        foreach (var contact in client.Contacts.Where(c => c.IsActive))
        {
            Contacts.Add(qtClientContact.FromApiModel(contact.ToApiModel()));
        }
    }

    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    public async Task LoadContactsAsync()
    {
        // A zero id has no stored client to read from, so the in-memory list is left as it is.
        if (ClientId == 0) return;

        try
        {
            IsBusy = true;
            StatusMessage = "Loading contacts...";

            var apiContacts = await Global.APIClient.Clients.GetContacts(ClientId, false);

            // The bound collection is changed on the UI dispatcher; it is cleared only after the
            // fetch succeeded, so a failed call leaves the old list.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Contacts.Clear();
                foreach (var contact in apiContacts)
                {
                    Contacts.Add(qtClientContact.FromApiModel(contact));
                }
            });

            StatusMessage = $"{Contacts.Count} contact(s) loaded";
        }
        catch (Exception ex)
        {
            // Errors are reported in StatusMessage and not rethrown, so SaveAsync goes on to
            // confirm and close even when this reload fails.
            Logger.Error(ex, "Failed to load contacts for client {ClientId}", ClientId);
            StatusMessage = $"Failed to load contacts: {ex.Message}";
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void AddContact()
    {
        var newContact = new qtClientContact
        {
            IsActive = true,
            IsPrimary = !Contacts.Any(c => c.IsPrimary)
        };
        Contacts.Add(newContact);
        SelectedContact = newContact;
    }

    private void DeleteContact()
    {
        if (SelectedContact == null) return;

        // The roles are captured before they are cleared, so the vacated role can be filled
        // afterwards.
        bool wasPrimary = SelectedContact.IsPrimary;
        bool wasAlternate = SelectedContact.IsAlternate;

        // A contact with a positive id is kept but marked inactive, and SaveAsync leaves it out of
        // the list it sends. A contact without one is dropped from the list.
        if (SelectedContact.idClientContact > 0)
        {
            SelectedContact.IsActive = false;
            SelectedContact.IsPrimary = false;
            SelectedContact.IsAlternate = false;
        }
        else
        {
            Contacts.Remove(SelectedContact);
        }

        if (wasPrimary)
            ContactSelectionHelper.AutoSelectNewPrimary(Contacts);
        if (wasAlternate)
            ContactSelectionHelper.AutoSelectNewAlternate(Contacts);

        // The selection moves to the first active contact, or to null if there is none, which
        // disables the selection-based commands.
        SelectedContact = Contacts.FirstOrDefault(c => c.IsActive);
    }

    private void SetPrimary()
    {
        // Inactive contacts cannot take a role.
        if (SelectedContact == null || !SelectedContact.IsActive) return;
        ContactSelectionHelper.SetPrimary(Contacts, SelectedContact);
    }

    private void SetAlternate()
    {
        if (SelectedContact == null || !SelectedContact.IsActive) return;
        ContactSelectionHelper.SetAlternate(Contacts, SelectedContact);
    }

    /// <summary>
    /// Throws on the first rule broken; its message becomes the status text in SaveAsync. A contact
    /// passes the name rule with only a first or only a last name.
    /// </summary>
    private void ValidateContacts()
    {
        if (Contacts.Count(c => c.IsPrimary) > 1)
            throw new InvalidOperationException("Multiple primary contacts are not allowed.");
        if (Contacts.Count(c => c.IsAlternate) > 1)
            throw new InvalidOperationException("Multiple alternate contacts are not allowed.");
        if (Contacts.Any(c => c.IsPrimary && c.IsAlternate))
            throw new InvalidOperationException("A contact cannot be both primary and alternate.");
        if (Contacts.Any(c => c.IsActive &&
            (string.IsNullOrWhiteSpace(c.ContactFirstName) && string.IsNullOrWhiteSpace(c.ContactLastName))))
            throw new InvalidOperationException("All active contacts must have a name.");
    }

    private async Task SaveAsync()
    {
        try
        {
            ValidateContacts();
        }
        catch (InvalidOperationException ex)
        {
            Logger.Warn(ex, "Validation failed for contacts of client {ClientId}", ClientId);
            StatusMessage = $"Please fix the following issues before saving:\n{ex.Message}";
            return;
        }

        // No API call is made here, and role auto-selection is not applied on this path.
        if (ClientId == 0)
        {
            Confirmed = true;
            ResultContacts = new ObservableCollection<qtClientContact>(Contacts.Where(c => c.IsActive));
            RequestClose?.Invoke(this, EventArgs.Empty);
            return;
        }

        // Fills an empty primary or alternate role before the payload is built, such as after the
        // primary was deleted.
        ContactSelectionHelper.AutoSelectNewPrimary(Contacts);
        ContactSelectionHelper.AutoSelectNewAlternate(Contacts);

        try
        {
            IsBusy = true;
            StatusMessage = "Saving contacts...";

            var activeContacts = Contacts.Where(c => c.IsActive).ToList();

            // The whole client is fetched and only its Contacts replaced, so the other fields go
            // back as the API returned them.
            var clientModel = await Global.APIClient.Clients.Get(ClientId);
            clientModel.Contacts = activeContacts.Select(c => c.ToApiModel()).ToList();
            await Global.APIClient.Clients.Update(clientModel);

            await LoadContactsAsync();

            // Confirmed and ResultContacts must be set before RequestClose, because the window's
            // handler reads Confirmed for DialogResult.
            Confirmed = true;
            ResultContacts = new ObservableCollection<qtClientContact>(Contacts.Where(c => c.IsActive));
            StatusMessage = "Contacts saved successfully";

            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to save contacts for client {ClientId}", ClientId);
            StatusMessage = $"Failed to save: {ex.Message}";
            // On failure the window stays open and Confirmed keeps its earlier value.
            await Application.Current.Dispatcher.InvokeAsync(() =>
                MessageBox.Show($"Failed to save contacts: {ex.Message}",
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error));
        }
        finally
        {
            IsBusy = false;
        }
    }
}
