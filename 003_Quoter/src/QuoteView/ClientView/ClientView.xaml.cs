/*
 * Lets a user pick, type, or edit the client of the quote currently open, along with that client's
 * logo and GPS coordinates, and writes each choice straight into the shared quote object. A picked
 * row goes through an assignment check, then an archived-client confirmation, then contact and
 * logo loading; typed text that matches no stored client becomes a new client. Message boxes shown
 * during these checks steal focus, so guard flags and dispatcher-queued callbacks stop selection
 * and lost-focus handlers from acting on the same choice twice. The view follows whichever quote
 * its view model holds, and re-syncs the picker and resets confirmation state on each switch.
 */
using DataObjects;
using Quoter.Extensions;
using Quoter.Integration;
using Quoter.Maps;
using Quoter.QuoteView.ClientView;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Quoter.QuoteView.ClientView
{
  public partial class ClientView : UserControl
  {
    /// <summary>
    /// The quote being edited, taken from the view model in FollowQuote; handlers read and write
    /// its client fields directly.
    /// </summary>
    private qtQuote quote;
    /// <summary>
    /// Address most recently sent to the geocoder, kept so the same address is not searched again.
    /// </summary>
    private string m_lastGoogleSearchAddress;
    /// <summary>
    /// Filter text shorter than this shows the whole client list; replaced at load time from the
    /// ClientAutoCompleteMinChars resource.
    /// </summary>
    private int _minFilterCharacters = 2;
    /// <summary>
    /// Full client list behind the dropdown, loaded only outside the Pastel integration; stays null
    /// under Pastel, so name lookups against it find nothing.
    /// </summary>
    private List<ClientDropdownItem>? _allClientItems;
    /// <summary>
    /// Filtered view over _allClientItems; its being non-null shows the dropdown was set up, and
    /// RefreshClientDropdownItems checks for that.
    /// </summary>
    private ICollectionView? _clientsView;
    private string _clientFilterText = string.Empty;
    /// <summary>
    /// Debounce timer for filtering, created on the first keystroke and restarted on each one after
    /// that.
    /// </summary>
    private DispatcherTimer? _filterTimer;
    /// <summary>
    /// Text box inside the Telerik combo, found after it loads; it stays null until then, and the
    /// get/set helpers tolerate that.
    /// </summary>
    private RadWatermarkTextBox? _actClientEditor;
    /// <summary>
    /// Id of the archived client the user agreed to restore, so selecting it again does not ask a
    /// second time.
    /// </summary>
    private long? _confirmedArchivedClientId;
    /// <summary>
    /// Id of an archived client whose confirmation prompt is queued but not yet shown, so repeated
    /// events do not queue a second prompt.
    /// </summary>
    private long? _pendingArchivedClientId;
    /// <summary>
    /// Set while the picker is being set from code, so selection and lost-focus handlers ignore the
    /// changes this makes.
    /// </summary>
    private bool _syncingClientPickerFromQuote;
    /// <summary>
    /// Set while a warning or confirmation box is pending or shown; the focus loss that box causes
    /// must not rerun the client checks.
    /// </summary>
    private bool _handlingUnavailableClient;

    /// <summary>
    /// Fills the country, area, region and sector combos from the package areas, placing each name
    /// by its area type; areas of any other type are skipped. In design mode it stops after
    /// InitializeComponent, so Global.Package is never read.
    /// </summary>
    public ClientView()
    {
      InitializeComponent();

      // If we're in design mode, just leave...
      if (this.InDesignMode())
        return;

      // Populate the combo boxes based on what's available in the package...
      foreach (qtPackageArea area in Global.Package.Areas)
      {
        switch (area.AreaType)
        {
          case PackageAreaType.Country:
            this.cmbCountry.Items.Add(area.AreaName);
            break;

          case PackageAreaType.Area:
            this.cmbArea.Items.Add(area.AreaName);
            break;

          case PackageAreaType.Region:
            this.cmbRegion.Items.Add(area.AreaName);
            break;

          case PackageAreaType.Sector:
            this.cmbSector.Items.Add(area.AreaName);
            break;
        }
      }
    }

    private string GetClientEditorText()
    {
      return _actClientEditor?.Text ?? string.Empty;
    }

    private void SetClientEditorText(string text)
    {
      if (_actClientEditor != null)
        _actClientEditor.Text = text;
    }

    /// <summary>
    /// Runs when the user chooses a dropdown row or commits typed text. A row matching the current
    /// client is ignored. A row the user may not quote triggers a deferred warning. An archived row
    /// is written into the quote, but loading its details waits for the confirmation prompt. A
    /// plain string becomes a new client with id 0. Any other row is written into the quote and its
    /// logo and contacts are loaded.
    /// </summary>
    private void radClientBox_SelectionChanged(object sender, SelectionChangeEventArgs e)
    {
      if (_syncingClientPickerFromQuote)
        return;

      // An empty selection means the picker was cleared, so any earlier archived confirmation no
      // longer applies.
      if (e.AddedItems == null || e.AddedItems.Count() == 0)
      {
        if (e.RemovedItems != null && e.RemovedItems.Count() > 0)
          _confirmedArchivedClientId = null;

        return;
      }

      if (e.AddedItems != null && e.AddedItems.Count() > 0)
      {
        FormattingDataRow? selectedRow = null;
        object selectedItem = e.AddedItems.Cast<object>().First();

        if (selectedItem is ClientDropdownItem clientDropdownItem)
          selectedRow = clientDropdownItem.DataRow;
        else if (selectedItem is FormattingDataRow formattingDataRow)
          selectedRow = formattingDataRow;

        // Choosing the client the quote already has must not reset fields or show the archived
        // prompt again.
        if (selectedRow != null && IsSelectedRowCurrentQuoteClient(selectedRow))
          return;

        if (selectedRow != null && !CheckClientAssignment(selectedRow))
        {
          // The guard goes up before the warning is queued, so the lost focus that follows the
          // selection skips its own assignment check.
          _handlingUnavailableClient = true;
          Dispatcher.BeginInvoke(new Action(NotifyUserCannotQuoteClient));
          return;
        }

        // Decided before the quote fields change, because it compares against the confirmed and
        // pending ids that the selected row may affect.
        bool confirmArchivedSelection = ShouldConfirmArchivedClientSelection(selectedRow);
        if (confirmArchivedSelection)
          BeginConfirmArchivedClientSelection(selectedRow);

        // A string item means the user typed a name that matches no row, so the quote switches to
        // a new client with no integration id.
        if (selectedRow == null && selectedItem is string newClientName)
        {
          _confirmedArchivedClientId = null;
          quote.IsNewClient = true;
          quote.IntegrationCustomerID = 0;
          quote.Client.ClientID = 0;
          quote.Client.ClientName = newClientName;
        }
        else if (selectedRow != null)
        {
          // A non-archived row makes any earlier archived confirmation stale.
          if (!CheckClientArchived(selectedRow))
            _confirmedArchivedClientId = null;

          quote.IsNewClient = false;
          quote.IntegrationCustomerID = selectedRow["idClient"].SafeToLong();
          quote.Client.ClientName = selectedRow["CompanyName"].SafeToString();
          quote.Client.ClientID = quote.IntegrationCustomerID;
          quote.Client.Salutation = selectedRow["Salutation"].SafeToString();
        }

        // ConfirmArchivedClientSelection loads or clears the details once the user answers, so
        // they are not loaded here.
        if (confirmArchivedSelection)
          return;

        LoadSelectedClientDetails();
      }
    }

    /// <summary>
    /// Clears the picked client and warns the user. The guard is cleared only at ApplicationIdle,
    /// after queued focus and selection events have run, so those events still see it while the box
    /// closes.
    /// </summary>
    private void NotifyUserCannotQuoteClient()
    {
      _handlingUnavailableClient = true;
      ClearSelectedClientDetails();
      MessageBox.Show(
        "This client is assigned to another user or team. You cannot quote this client.",
        "Client Assignment",
        MessageBoxButton.OK,
        MessageBoxImage.Warning
      );
      Dispatcher.BeginInvoke(new Action(() => _handlingUnavailableClient = false), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Records the pending id and queues the prompt, so the current selection event finishes before
    /// a modal box opens.
    /// </summary>
    private void BeginConfirmArchivedClientSelection(FormattingDataRow row)
    {
      _handlingUnavailableClient = true;
      _pendingArchivedClientId = GetClientId(row);
      Dispatcher.BeginInvoke(new Action(() => ConfirmArchivedClientSelection(row)));
    }

    /// <summary>
    /// Shows the archived-client prompt queued by BeginConfirmArchivedClientSelection. The row is
    /// checked again, because by the time this runs it may no longer be archived. OK records the id
    /// as confirmed and loads the client; Cancel clears the selection. Both paths release the guard
    /// at idle time.
    /// </summary>
    private void ConfirmArchivedClientSelection(FormattingDataRow row)
    {
      _handlingUnavailableClient = true;
      long clientId = GetClientId(row);
      _pendingArchivedClientId = null;

      if (!CheckClientArchived(row))
      {
        ResetClientSelectionMessageGuard();
        return;
      }

      MessageBoxResult result = MessageBox.Show(
        "This client is archived. Quoting an archived client will restore the client to make it a live client.\r\n\r\nDo you want to continue?",
        "Archived Client",
        MessageBoxButton.OKCancel,
        MessageBoxImage.Warning
      );

      if (result == MessageBoxResult.OK)
      {
        _confirmedArchivedClientId = clientId;
        LoadSelectedClientDetails();
      }
      else
      {
        _confirmedArchivedClientId = null;
        ClearSelectedClientDetails();
      }

      ResetClientSelectionMessageGuard();
    }

    /// <summary>
    /// Empties the editor and the selection and gives the quote a fresh client object. Turning off
    /// name edit mode puts the picker back on screen.
    /// </summary>
    private void ClearSelectedClientDetails()
    {
      SetClientEditorText(string.Empty);
      actClient.SelectedItem = null;
      quote.Client = new qtClient();

      if (DataContext is ClientViewModel vm)
      {
        vm.IsClientNameEditMode = false;
        // Assigns the same quote again so the view model can re-notify its bindings; if that
        // raises PropertyChanged, OnViewModel_PropertyChanged sees the quote this view already
        // follows and does not call FollowQuote.
        vm.Quote = vm.Quote;
      }
    }

    private void ResetClientSelectionMessageGuard()
    {
      Dispatcher.BeginInvoke(new Action(() => _handlingUnavailableClient = false), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Reads the logo cached for the quote's client, then starts loading contacts without waiting
    /// for them.
    /// </summary>
    private void LoadSelectedClientDetails()
    {
      quote.Client.LoadClientLogoFromCache();
      LoadContactsForSelectedClient();
    }

    /// <summary>
    /// Settles the client when the picker loses focus, whether or not a row was chosen. A selected
    /// row is checked the same way as in SelectionChanged. Typed text is looked up by exact name in
    /// the local cache table for the integration style. If nothing is found, the text becomes a new
    /// client name. The option summary is then recalculated.
    /// </summary>
    private void actClient_LostFocus(object sender, RoutedEventArgs e)
    {
      if (_handlingUnavailableClient)
        return;

      if (_syncingClientPickerFromQuote)
        return;

      RadMultiColumnComboBox cmbClient = sender as RadMultiColumnComboBox;
      if (cmbClient == null)
        return;

      FormattingDataRow? dataRow = null;
      if (cmbClient.SelectedItem is ClientDropdownItem clientDropdownItem)
        dataRow = clientDropdownItem.DataRow;
      else if (cmbClient.SelectedItem is FormattingDataRow formattingDataRow)
        dataRow = formattingDataRow;

      if (dataRow != null)
      {
        // The quote's current client, with its own name still in the editor, needs no further
        // checks.
        if (IsSelectedRowCurrentQuoteClient(dataRow) && IsEditorShowingCurrentQuoteClient(GetClientEditorText()))
        {
          quote.IsNewClient = false;
        }
        else if (!CheckClientAssignment(dataRow))
        {
          NotifyUserCannotQuoteClient();
          return;
        }
        else
        {
          if (ShouldConfirmArchivedClientSelection(dataRow))
            BeginConfirmArchivedClientSelection(dataRow);

          quote.IsNewClient = false;
        }
      }
      else
      {
        bool foundRecord = false;
        string searchText = GetClientEditorText();

        // The editor still shows the current client's name, so nothing was retyped.
        if (IsEditorShowingCurrentQuoteClient(searchText))
        {
          quote.IsNewClient = false;
        }
        else
        {
          if (!searchText.IsNullOrWhiteSpace())
          {
            // Each apostrophe is doubled so that a name such as O'Neil stays inside the quoted
            // literal of the match condition.
            string escapedSearchText = searchText.Replace("'", "''");

            switch (Global.IntegrationManager.IntegrationStyle)
            {
              case IntegrationType.Pastel:
                // Under Pastel, the prospective-client flag decides whether the prospects table or
                // the customers table is searched.
                if (quote.Client.IsProspectiveClient == true)
                {
                  FormattingDataRow? row = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("prospects", "companyname = '" + escapedSearchText + "'", true);
                  if (row != null)
                  {
                    row.DisplayMemberPath = "CompanyName";
                    var match = _allClientItems?.FirstOrDefault(i => i.CompanyName == row["CompanyName"].SafeToString());
                    if (match != null) cmbClient.SelectedItem = match;
                    foundRecord = true;
                  }
                }
                else
                {
                  FormattingDataRow? row = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("customers", "name = '" + escapedSearchText + "'", true);
                  if (row != null)
                  {
                    row.DisplayMemberPath = "Name";
                    foundRecord = true;
                  }
                }
                break;

              case IntegrationType.None:
                // Without an integration, clients are looked up in the local clients table, and a
                // match must pass the assignment check like a picked row.
                FormattingDataRow? newClientRow = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("clients", "CompanyName = '" + escapedSearchText + "'", true);

                if (newClientRow != null && !CheckClientAssignment(newClientRow))
                {
                  NotifyUserCannotQuoteClient();
                  return;
                }

                if (newClientRow != null)
                {
                  // The dropdown match here ignores case, while the cache lookup used the exact
                  // typed text.
                  var match = _allClientItems?.FirstOrDefault(i => string.Equals(i.CompanyName, searchText, StringComparison.OrdinalIgnoreCase));
                  if (match != null)
                  {
                    cmbClient.SelectedItem = match;
                  }
                  foundRecord = true;
                }
                break;
            }
          }
          // No stored record matched, so the typed text becomes a new client: the account number
          // and both ids are cleared, and contacts are reloaded for the blank client.
          if (foundRecord == false)
          {
            quote.IsNewClient = true;
            quote.Client.AccountNumber = string.Empty;
            quote.IntegrationCustomerID = 0;
            quote.Client.ClientID = 0;
            quote.Client.ClientName = searchText;
            LoadContactsForSelectedClient();
          }

          // The client selection has obviously changed, so we need to re-calculate
          // the grand totals for this quote...
          if (Global.DocManager.ActiveQuote != null)
            Global.DocManager.ActiveQuote.ActiveOption.CalcSummary(false);
        }
      }
    }

    /// <summary>
    /// Closes the dropdown once keyboard focus leaves the combo and everything inside it.
    /// </summary>
    private void OnActClientFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if ((bool)e.NewValue == false && actClient.IsDropDownOpen)
        actClient.CloseDropDown();
    }

    /// <summary>
    /// Decides whether the current user may quote the client in a row. A null row fails, and users
    /// who can manage clients always pass. Otherwise the row must be assigned to this user,
    /// assigned to this user's team, or assigned to no user and no team. A row with AssignedToTeam
    /// 5 passes only for a session whose team id is 5; with no session team, the team test fails.
    /// </summary>
    private bool CheckClientAssignment(FormattingDataRow? dataRow)
    {
      if (dataRow == null)
        return false;

      if (Global.CurrentSecurity.ManageClients == true)
        return true;

      bool isUserClient = dataRow["AssignedToUser"].SafeToInt32() == Global.APIClient.Session.User.UserID;
      bool isTeamClient = dataRow["AssignedToTeam"].SafeToInt32() == Global.APIClient.Session.Team?.idTeam && Global.APIClient.Session.Team?.idTeam != null;
      bool isPublicClient = dataRow["AssignedToUser"] == DBNull.Value && dataRow["AssignedToTeam"] == DBNull.Value;

      if (isUserClient || isTeamClient || isPublicClient)
        return true;

      return false;
    }

    /// <summary>
    /// Asks only for an archived row with a nonzero id that is neither already confirmed nor
    /// waiting on a queued prompt.
    /// </summary>
    private bool ShouldConfirmArchivedClientSelection(FormattingDataRow? dataRow)
    {
      long clientId = GetClientId(dataRow);
      return CheckClientArchived(dataRow) && clientId != 0 && _confirmedArchivedClientId != clientId && _pendingArchivedClientId != clientId;
    }

    /// <summary>
    /// Rows without an Archived column count as not archived.
    /// </summary>
    private bool CheckClientArchived(FormattingDataRow? dataRow)
    {
      return dataRow?.Table?.Columns.Contains("Archived") == true && dataRow["Archived"].SafeToBool();
    }

    /// <summary>
    /// Returns 0 for a null row or one without an idClient column; callers treat 0 as having no id.
    /// </summary>
    private long GetClientId(FormattingDataRow? dataRow)
    {
      return dataRow?.Table?.Columns.Contains("idClient") == true ? dataRow["idClient"].SafeToLong() : 0;
    }

    /// <summary>
    /// Stores the opportunity id from the first newly selected sales or opportunity row in the
    /// quote.
    /// </summary>
    private void PastelSalesOpportunity_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count > 0)
      {
        FormattingDataRow salesOrOpportunityRow = e.AddedItems[0] as FormattingDataRow;
        int opportunityID = salesOrOpportunityRow["iOpportunityId"].SafeTo<int>();
        quote.OpportunityID = opportunityID;
      }
    }

    /// <summary>
    /// Finds the combo's inner text box and shows the quote's client name in it. Under Pastel the
    /// shared client list is not built. Otherwise it loads the client list, wraps it in a filtered
    /// view, and wires up debounced filtering, closing on focus loss, and opening on click. It ends
    /// by pointing the picker at the quote's client.
    /// </summary>
    private void actClient_Loaded(object sender, RoutedEventArgs e)
    {
      RadMultiColumnComboBox cmb = sender as RadMultiColumnComboBox;
      if (cmb == null) return;

      _actClientEditor = cmb.ChildrenOfType<RadWatermarkTextBox>().FirstOrDefault();
      if (_actClientEditor != null && quote?.Client?.ClientName != null)
        _actClientEditor.Text = quote.Client.ClientName;

      switch (Global.IntegrationManager.IntegrationStyle)
      {
        case IntegrationType.Pastel:
          UpdateClientBoxTemplate();
          break;

        case IntegrationType.None:
        default:
          _allClientItems = ClientDropdownItem.LoadHierarchical();
          _clientsView = System.Windows.Data.CollectionViewSource.GetDefaultView(_allClientItems);
          _clientsView.Filter = new Predicate<object>(ClientDropdownFilter);

          if (cmb.ItemsSourceProvider is Telerik.Windows.Controls.MultiColumnComboBox.GridViewItemsSourceProvider provider)
          {
            provider.ItemsSource = _clientsView;
          }

          // Falls back to 2 characters if the resource resolves to null.
          _minFilterCharacters = (int)(FindResource("ClientAutoCompleteMinChars") ?? 2);
          // Passing true subscribes to TextChanged events even after the inner text box has marked
          // them handled.
          cmb.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnClientComboTextChanged), true);
          cmb.IsKeyboardFocusWithinChanged += OnActClientFocusWithinChanged;

          // A click on the text part opens the dropdown; clicks on the toggle button are left
          // alone because that button opens the dropdown itself.
          cmb.PreviewMouseLeftButtonDown += (s, me) =>
          {
            if (!actClient.IsDropDownOpen)
            {
              var originalSource = me.OriginalSource as DependencyObject;
              if (originalSource is System.Windows.Controls.Primitives.ToggleButton ||
                  originalSource?.ParentOfType<System.Windows.Controls.Primitives.ToggleButton>() != null)
                return;

              _actClientEditor?.Focus();

              // Queued so the dropdown opens after the mouse press is handled, and checked again
              // in case it opened in between.
              Dispatcher.BeginInvoke(new Action(() =>
              {
                if (!actClient.IsDropDownOpen)
                  actClient.OpenDropDown();
              }));
            }
          };
          break;
      }

      SyncClientPickerFromQuote();
    }

    /// <summary>
    /// Switches to name edit mode and queues the focus call at Input priority, so the edit box
    /// shown by that mode receives focus and has its text selected.
    /// </summary>
    private void EditClientName_Click(object sender, RoutedEventArgs e)
    {
      ClientViewModel? vm = DataContext as ClientViewModel;
      if (vm?.Quote?.Client == null)
        return;

      actClient.CloseDropDown();
      vm.IsClientNameEditMode = true;

      Dispatcher.BeginInvoke(new Action(() =>
      {
        clientNameEditBox.Focus();
        clientNameEditBox.SelectAll();
      }), System.Windows.Threading.DispatcherPriority.Input);
    }

    /// <summary>
    /// Leaves edit mode, re-selects the quote's client in the picker, then focuses it and opens the
    /// dropdown.
    /// </summary>
    private void SelectClientName_Click(object sender, RoutedEventArgs e)
    {
      ClientViewModel? vm = DataContext as ClientViewModel;
      if (vm == null)
        return;

      vm.IsClientNameEditMode = false;
      SyncClientPickerFromQuote();

      Dispatcher.BeginInvoke(new Action(() =>
      {
        _actClientEditor?.Focus();

        if (!actClient.IsDropDownOpen)
          actClient.OpenDropDown();
      }), System.Windows.Threading.DispatcherPriority.Input);
    }

    /// <summary>
    /// Points the picker and its text at the quote's client. While the flag is set, selection and
    /// lost-focus handlers stay idle; the finally block clears the flag even if a step throws. An
    /// archived client already on the quote counts as confirmed, so it is not prompted for again.
    /// </summary>
    private void SyncClientPickerFromQuote()
    {
      if (quote?.Client == null)
        return;

      _syncingClientPickerFromQuote = true;
      try
      {
        ClientDropdownItem? selectedItem = FindCurrentQuoteClientDropdownItem();
        actClient.SelectedItem = selectedItem;
        SetClientEditorText(quote.Client.ClientName ?? string.Empty);
        _confirmedArchivedClientId = selectedItem != null && CheckClientArchived(selectedItem.DataRow)
          ? GetClientId(selectedItem.DataRow)
          : (long?)null;
      }
      finally
      {
        _syncingClientPickerFromQuote = false;
      }
    }

    /// <summary>
    /// Finds the quote's client in the loaded list, by id when the id is positive, else by
    /// case-insensitive name for a client that is not new; it returns null when there is no list or
    /// no match.
    /// </summary>
    private ClientDropdownItem? FindCurrentQuoteClientDropdownItem()
    {
      if (_allClientItems == null || quote?.Client == null)
        return null;

      long clientId = GetCurrentQuoteClientId();
      if (clientId > 0)
        return _allClientItems.FirstOrDefault(i => GetClientId(i.DataRow) == clientId);

      if (!quote.IsNewClient && !quote.Client.ClientName.IsNullOrWhiteSpace())
      {
        return _allClientItems.FirstOrDefault(i =>
          string.Equals(i.CompanyName, quote.Client.ClientName, StringComparison.OrdinalIgnoreCase));
      }

      return null;
    }

    private long GetCurrentQuoteClientId()
    {
      if (quote?.Client == null)
        return 0;
      return quote.Client?.ClientID ?? 0;
    }

    /// <summary>
    /// With a known id, only the ids are compared, so a row with id 12 matches client 12 even if
    /// the names differ; without an id, the company names are compared ignoring case. A new client
    /// never matches.
    /// </summary>
    private bool IsSelectedRowCurrentQuoteClient(FormattingDataRow? dataRow)
    {
      if (dataRow == null || quote?.Client == null || quote.IsNewClient)
        return false;

      long currentClientId = GetCurrentQuoteClientId();
      long selectedClientId = GetClientId(dataRow);
      if (currentClientId > 0)
        return selectedClientId == currentClientId;

      return string.Equals(dataRow["CompanyName"].SafeToString(), quote.Client.ClientName,
        StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True only for a stored client with an id above zero whose name equals the editor text,
    /// ignoring case; an edited name makes it false.
    /// </summary>
    private bool IsEditorShowingCurrentQuoteClient(string editorText)
    {
      if (quote?.Client == null || quote.IsNewClient || GetCurrentQuoteClientId() <= 0)
        return false;

      return string.Equals(editorText ?? string.Empty, quote.Client.ClientName ?? string.Empty,
        StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Rebuilds the client list and its filtered view, reattaches the view to the combo, and
    /// re-syncs the selection; it does nothing until Loaded has set up the list.
    /// </summary>
    internal void RefreshClientDropdownItems()
    {
      if (_clientsView == null)
        return;
      _allClientItems = ClientDropdownItem.LoadHierarchical();
      _clientsView = System.Windows.Data.CollectionViewSource.GetDefaultView(_allClientItems);
      _clientsView.Filter = new Predicate<object>(ClientDropdownFilter);
      if (actClient.ItemsSourceProvider is Telerik.Windows.Controls.MultiColumnComboBox.GridViewItemsSourceProvider provider)
        provider.ItemsSource = _clientsView;
      SyncClientPickerFromQuote();
    }

    /// <summary>
    /// Each keystroke restarts a 300 ms timer, so the view is filtered once typing pauses; typing
    /// "acm" quickly refreshes it once, with the full text.
    /// </summary>
    private void OnClientComboTextChanged(object sender, TextChangedEventArgs e)
    {
      if (_filterTimer == null)
      {
        _filterTimer = new DispatcherTimer
        {
          Interval = TimeSpan.FromMilliseconds(300)
        };
        _filterTimer.Tick += (s, args) =>
        {
          _filterTimer.Stop();
          _clientFilterText = GetClientEditorText();
          _clientsView?.Refresh();
        };
      }

      _filterTimer.Stop();
      _filterTimer.Start();
    }

    /// <summary>
    /// Items that are not client entries are hidden. Text shorter than the minimum shows
    /// everything: with the default of 2, "a" shows all clients, while "ac" keeps only items whose
    /// MatchesSearch accepts it.
    /// </summary>
    private bool ClientDropdownFilter(object item)
    {
      var row = item as ClientDropdownItem;
      if (row == null)
        return false;

      if (string.IsNullOrWhiteSpace(_clientFilterText) || _clientFilterText.Length < _minFilterCharacters)
        return true;

      return row.MatchesSearch(_clientFilterText);
    }

    private void UpdateClientBoxTemplate()
    {
    }

    private void ProspectiveClient_Checked(object sender, RoutedEventArgs e)
    {
      if (quote != null)
        quote.Client.IsProspectiveClient = true;

      UpdateClientBoxTemplate();
    }

    private void ProspectiveClient_Unchecked(object sender, RoutedEventArgs e)
    {
      if (quote != null)
        quote.Client.IsProspectiveClient = false;

      UpdateClientBoxTemplate();
    }

    #region Client Logo

    /// <summary>
    /// Turns the dropped image into bytes and loads it again through SetClientLogo, so the logo is
    /// size-limited and cached the same way as a logo chosen from a file, and passes the result
    /// back to the drop behaviour.
    /// </summary>
    private void ClientLogo_OnImageDragged(object sender, DragImageTargetBehavior.DragImageTargetEventArgs e)
    {
      byte[] bytes = HelperFunctions.BytesFromImage(e.DraggedImage);
      MemoryStream stream = new MemoryStream(bytes);

      BitmapImage bmg = SetClientLogo(stream);
      e.DraggedImage = bmg;
      e.Updated = true;
    }

    private void clientLogo_Click(object sender, RoutedEventArgs e)
    {
      // Moves focus off the logo button before the file dialog opens.
      this.clientLogo.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

      // Configure open file dialog box...
      Microsoft.Win32.OpenFileDialog openFileDialog = new();
      // Any exception while opening or reading the chosen file is reported as a probably non-image
      // file.
      if (openFileDialog.ShowDialog() == true)
      {
        try
        {
          // Load the selected image file as the client logo...
          SetClientLogo(System.IO.File.OpenRead(openFileDialog.FileName));
        }
        catch (Exception)
        {
          MessageBox.Show("An error occurred loading the client logo. Please ensure that you have selected an image file.",
            "Invalid Image", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
      }
    }

    /// <summary>
    /// Decodes the stream into a bitmap, limits it to 512 by 512, freezes it when possible, and
    /// stores it on the view model's quote client and in the logo cache. Returns null if the stream
    /// does not decode.
    /// </summary>
    private BitmapImage? SetClientLogo(Stream stream)
    {
      // Setup the image source...
      BitmapImage bmgImage = new BitmapImage();

      try
      {
        bmgImage.BeginInit();
        // OnLoad makes the image read all of its data during EndInit instead of on later access.
        bmgImage.CacheOption = BitmapCacheOption.OnLoad;
        bmgImage.StreamSource = stream;
        bmgImage.EndInit();
      }
      catch (Exception)
      {
        bmgImage = null;
        return null;
      }

      // Shrink the size of the client logo...
      bmgImage = HelperFunctions.ClampBitmapImage(bmgImage, 512, 512);

      // A frozen bitmap can no longer change and can be shared across threads.
      if (bmgImage.CanFreeze)
        bmgImage.Freeze();

      // Assign the logo to the image source and the quote...
      var vm = DataContext as ClientViewModel;
      vm.Quote.Client.Logo = bmgImage;
      vm.Quote.Client.StoreClientLogoInCache();
      return bmgImage;
    }

    /// <summary>
    /// Tries a geocode search once the view loads, in case the quote has an address but no
    /// coordinates.
    /// </summary>
    private void OnUserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // If we're in design mode, just leave...
      if (this.InDesignMode())
        return;
      PerformGPSSearch();
    }

    #endregion Client Logo

    /// <summary>
    /// Moves the PropertyChanged subscription from the old view model to the new one, so only the
    /// current model drives the view, and starts following the new model's quote.
    /// </summary>
    private void OnDataContext_Changed(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (e.OldValue is ClientViewModel oldVm)
        oldVm.PropertyChanged -= OnViewModel_PropertyChanged;
      ClientViewModel? vm = e.NewValue as ClientViewModel;
      if (vm != null)
      {
        vm.PropertyChanged += OnViewModel_PropertyChanged;
        FollowQuote(vm);
      }
    }

    /// <summary>
    /// One view serves every open quote's tab, so the quote is followed when the view model is
    /// given another.
    /// </summary>
    private void OnViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(ClientViewModel.Quote) && sender is ClientViewModel vm && vm.Quote != quote)
        FollowQuote(vm);
    }

    /// <summary>
    /// Adopts the view model's quote and resets per-quote state. Edit mode is switched off, the
    /// picker is synced, and a missing logo is filled from the cache. Contacts are loaded only for
    /// a stored client whose id is above zero.
    /// </summary>
    private void FollowQuote(ClientViewModel vm)
    {
      quote = vm.Quote;
      // Confirmation state belongs to the previous quote, so it is reset when the quote changes.
      _confirmedArchivedClientId = null;
      _pendingArchivedClientId = null;
      vm.IsClientNameEditMode = false;
      SyncClientPickerFromQuote();
      quote?.Client?.LoadClientLogoFromCacheIfNull();
      if (quote?.IsNewClient == false && quote?.Client?.ClientID > 0)
      {
        LoadContactsForSelectedClient();
      }
    }

    /// <summary>
    /// A changed physical address may now be geocoded.
    /// </summary>
    private void OnPhysicalAddress_LostFocus(object sender, RoutedEventArgs e)
    {
      PerformGPSSearch();
    }

    /// <summary>
    /// Geocodes the client's address only when a coordinate is zero, the address is not blank, and
    /// it differs from the last address searched. The address is recorded as soon as the search
    /// starts.
    /// </summary>
    private void PerformGPSSearch()
    {
      // If we already have Google GPS data for this client, we don't need
      // to search...
      if (this.quote == null)
        return;

      if ((this.quote.Longitude == 0 || this.quote.Latitude == 0) &&
        this.quote.Client.PhysicalAddress != m_lastGoogleSearchAddress &&
        !string.IsNullOrWhiteSpace(this.quote.Client.PhysicalAddress))
      {
        GeoCodeSearch search = new GeoCodeSearch();
        search.SearchComplete += new EventHandler<GeoCodeSearch.GeoCodeSearchSuccessEventArgs>(OnGeoCodeSearchSuccess);
        search.Search(this.quote.Client.PhysicalAddress);
        m_lastGoogleSearchAddress = this.quote.Client.PhysicalAddress;
      }
    }

    /// <summary>
    /// Opens the coordinate picker seeded with the client's address, and with the quote's
    /// coordinates when both are nonzero. The point carries latitude in X and longitude in Y, and
    /// the result is read back the same way.
    /// </summary>
    private void OnGPSSearch_Click(object sender, RoutedEventArgs e)
    {
      GPSDialog dlg = new GPSDialog
      {
        Owner = Global.TheMainWindow.ParentOfType<Window>(),

        // Try to set the physical address found as initial search data...
        InitialSearch = this.quote.Client.PhysicalAddress
      };

      // If we have already captured coordinates for this quote, we will
      // also pass these as initial values to the dialog...
      if (this.quote.Longitude != 0.0M && this.quote.Latitude != 0.0M)
      {
        dlg.InitialCoordinates = new Point((double)this.quote.Latitude, (double)this.quote.Longitude);
      }

      if (dlg.ShowDialog() == true)
      {
        this.quote.Latitude = (decimal)dlg.SelectedCoordinates.X;
        this.quote.Longitude = (decimal)dlg.SelectedCoordinates.Y;
      }
    }

    /// <summary>
    /// Stores the first result's latitude and longitude on the quote when the geocode status is
    /// "OK"; any other status leaves the coordinates unchanged.
    /// </summary>
    private void OnGeoCodeSearchSuccess(object sender, GeoCodeSearch.GeoCodeSearchSuccessEventArgs args)
    {
      // Check the response for a valid result...
      GoogleGeoCodeResponse response = args.Response;
      if (response.status == "OK")
      {
        // Pluck out the first result that was returned. We don't
        // really need to check for any more than the first result,
        // because we already, hopefully captured the Place ID or
        // other location identify with the address we did our search on...
        if (response.results != null && response.results.Length > 0)
        {
          results result = response.results[0];
          this.quote.Latitude = (decimal)result.geometry.location.lat;
          this.quote.Longitude = (decimal)result.geometry.location.lng;
        }
      }
    }

    /// <summary>
    /// Async void, so callers continue at once and contacts arrive later; without a ClientViewModel
    /// context, nothing loads.
    /// </summary>
    private async void LoadContactsForSelectedClient()
    {
      ClientViewModel vm = DataContext as ClientViewModel;
      if (vm != null)
        await vm.LoadContactsForClientAsync();
    }

    private void RemoveLogo_Click(object sender, RoutedEventArgs e)
    {
      quote.Client.Logo = null;
    }

    /// <summary>
    /// Clicking the card tag toggles the tag label between visible and collapsed.
    /// </summary>
    private void OnCardTag_LeftMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      (DataContext as ClientViewModel).TagLabelVisibility = (DataContext as ClientViewModel).TagLabelVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Scrolls the view's ScrollViewer by the raw wheel delta, unless the wheel is over a combo
    /// box, a multi-line text box or a child of one. The ScrollViewer is found through the parent
    /// ClientView when the sender is a layout control or layout group. With offset 300 and one
    /// upward notch of delta 120, the new offset is 300 - 120 = 180.
    /// </summary>
    private void RadLayoutControl_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      // Check if the event has already been handled or if the source is a TextBox or ComboBox,
      // in which case we do nothing.
      if (e.Handled || (e.Source as System.Windows.Controls.TextBox)?.AcceptsReturn == true || e.Source is System.Windows.Controls.ComboBox || e.Source is Telerik.Windows.Controls.RadComboBox)
        return;

      // Attempt to cast the OriginalSource of the event to FrameworkElement.
      // OriginalSource represents the source of the event prior to the processing and bubbling of the event.
      if (e.OriginalSource is System.Windows.FrameworkElement frameworkElement)
      {
        // Check if the source element has a parent of types ComboBox or TextBox.
        // If yes, return without handling the event.
        if (frameworkElement.ParentOfType<System.Windows.Controls.ComboBox>() != null)
          return;

        if (frameworkElement.ParentOfType<Telerik.Windows.Controls.RadComboBox>() != null)
          return;

        var textBoxParent = frameworkElement.ParentOfType<System.Windows.Controls.TextBox>();
        if (textBoxParent != null && textBoxParent.AcceptsReturn)
          return;
      }

      System.Windows.Controls.ScrollViewer? scrollViewer = null;
      if (sender is Telerik.Windows.Controls.RadLayoutControl layoutControl)
      {
        var clientView = HelperFunctions.TryFindParent<ClientView>(layoutControl);
        if (clientView == null)
          return;

        scrollViewer = clientView.FindChildByType<System.Windows.Controls.ScrollViewer>();
        if (scrollViewer == null)
          return; // Exit if no ScrollViewer child is found.
      }
      else if (sender is Telerik.Windows.Controls.LayoutControlGroup layout)
      {
        var clientView = HelperFunctions.TryFindParent<ClientView>(layout);
        if (clientView == null)
          return;

        scrollViewer = clientView.FindChildByType<System.Windows.Controls.ScrollViewer>();
        if (scrollViewer == null)
          return; // Exit if no ScrollViewer child is found.
      }

      // Calculate the new vertical offset based on the mouse wheel delta.
      double verticalOffset = e.Delta;

      // Get the current vertical scroll offset of the ScrollViewer.
      double currentOffset = scrollViewer.VerticalOffset;

      // Set the new vertical scroll offset. This causes the ScrollViewer to scroll vertically.
      scrollViewer.ScrollToVerticalOffset(currentOffset - verticalOffset);

      // Mark the event as handled so no further processing happens.
      e.Handled = true;
    }
  }
}
