/*
 * Turns a spreadsheet of client contacts into contact records on the clients already loaded in the
 * application. LoadSheetNames lists the workbook's sheets, and choosing a sheet rebuilds
 * FieldMapItems from that sheet's header row, matching headers to DestinationFields where the
 * names agree. PreviewCommand reads every data row through the current mappings into ImportedRows
 * and flags rows without a usable ClientID. PerformImport takes the unflagged rows, updates or
 * adds contacts on each matching client model, corrects primary and alternate flags, and marks the
 * client changed so a later save persists it. Each step reopens the file through LoadSourceFile
 * instead of keeping a workbook between steps.
 */
using SytaBex.Models;
using Quoter.AdvancedCalculation.Configurators;
using Quoter.ClientView;
using Quoter.ImportExport.Clients;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Documents.Spreadsheet.FormatProviders;
using Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Documents.Spreadsheet.Model;
using Telerik.Documents.Spreadsheet.Utilities;
using Telerik.Windows.Controls;

namespace Quoter.ImportExport.Contacts
{
    /// <summary>
    /// Holds state across the mapping, preview and import steps; FieldMapItems and ImportedRows are
    /// replaced as whole collections rather than edited, with RaisePropertyChanged so bindings pick
    /// up the new instances.
    /// </summary>
    public class ContactImportViewModel : ViewModel
    {
        /// <summary>
        /// Sentinel destination meaning a source column is ignored; it is appended to
        /// DestinationFields so it shows as a choice, and RunPreviewAsync filters it out.
        /// </summary>
        private const string NotMapped = "--not mapped--";

        /// <summary>
        /// Must be set before SelectedSheet changes, because the setter reads headers from this
        /// path.
        /// </summary>
        public string SourceFilePath { get; set; }
        private string _SelectedSheet;
        public string SelectedSheet
        {
            get => _SelectedSheet;
            set
            {
                // Changing the sheet rebuilds FieldMapItems from the new sheet's header row, so
                // mappings chosen for the previous sheet are discarded.
                SetValueIfChanged(_SelectedSheet, value, v =>
                {
                    _SelectedSheet = v;
                    LoadFileHeaders(SourceFilePath, v);
                });
            }
        }

        public ICommand PreviewCommand { get; set; }

        /// <summary>
        /// Replaced on each preview; PerformImport reads whatever the last preview produced, so
        /// mapping changes made after previewing take effect only once preview runs again.
        /// </summary>
        public ObservableCollection<ContactImportRow> ImportedRows { get; set; } = new ObservableCollection<ContactImportRow>();
        /// <summary>
        /// One entry per source column; the column index stored in each entry is what the preview
        /// reads from.
        /// </summary>
        public ObservableCollection<FieldMapItem> FieldMapItems { get; set; } = new ObservableCollection<FieldMapItem>();

        private bool _IsBusy;
        public bool IsBusy { get => _IsBusy; set => SetValue(ref _IsBusy, value); }

        private string _StatusMessage;
        public string StatusMessage { get => _StatusMessage; set => SetValue(ref _StatusMessage, value); }

        public string[] SheetNames { get; set; } = Array.Empty<string>();

        /// <summary>
        /// DestinationFields is the list of fields that can be mapped
        /// from the source file. They are derived from the Contacts CSV header string
        /// defined in <see cref="ContactExportImportHelper"/>.
        /// </summary>
        public string[] DestinationFields { get; set; } = ContactExportImportHelper.CSVHeaders()
            .Split(',')
            .Append(NotMapped)
            .ToArray();

        public ContactImportViewModel()
        {
            PreviewCommand = new DelegateCommand(PreviewCommandExecute);
            // Registers the xlsx reader so that GetProviderByExtension in LoadSourceFile can
            // resolve ".xlsx" files.
            WorkbookFormatProvidersManager.RegisterFormatProvider(new XlsxFormatProvider());
        }

        /// <summary>
        /// Runs on a thread-pool thread through PreviewCommandExecute. If the file, workbook or
        /// sheet is missing it returns without touching ImportedRows.
        /// </summary>
        private async Task RunPreviewAsync()
        {
            try
            {
                IsBusy = true;
                StatusMessage = "Loading preview...";
                if (File.Exists(SourceFilePath))
                {
                    using Workbook workbook = LoadSourceFile(SourceFilePath);
                    if (workbook == null) return;
                    // The sheet is matched by exact name against SelectedSheet.
                    Worksheet sheet = workbook.Worksheets.FirstOrDefault(s => s.Name == SelectedSheet);
                    if (sheet == null) return;

                    ObservableCollection<ContactImportRow> newList = new();
                    CellRange usedCells = sheet.UsedCellRange;

                    // Starts one past the first used row because that row holds the headers; a
                    // used range of rows 0 to 5 gives data rows 1 to 5, five rows. A blank row
                    // inside the range still yields a row, which then fails the ClientID check.
                    for (var rowIndex = usedCells.FromIndex.RowIndex + 1; rowIndex <= usedCells.ToIndex.RowIndex; rowIndex++)
                    {
                        var row = new ContactImportRow();
                        // Columns are applied in FieldMapItems order, so if two columns map to the
                        // same destination, a later non-blank cell overwrites an earlier one.
                        foreach (var fieldMapItem in FieldMapItems.Where(f => f.DestinationField != NotMapped))
                        {
                            // SourceColumnIndex was taken from the header scan, so it points at
                            // the same column in every row.
                            string cellValue = ConfigDialog.CellValue(sheet, rowIndex, fieldMapItem.SourceColumnIndex);
                            ApplyField(row, fieldMapItem.DestinationField, cellValue);
                        }
                        // Flag rows without a valid client ID
                        if (row.ClientID <= 0)
                        {
                            // A non-numeric ClientID cell fails TryParse and leaves ClientID at 0,
                            // so it is flagged here as well; flagged rows stay in the preview but
                            // PerformImport ignores them.
                            row.ValidationError = "ClientID is required and must be > 0";
                        }
                        newList.Add(row);
                    }
                    // Building a fresh collection and swapping it in gives bound views one change
                    // notification instead of one per row.
                    ImportedRows = newList;
                    RaisePropertyChanged(nameof(ImportedRows));

                    int errorCount = newList.Count(r => r.ValidationError != null);
                    // For example, 12 rows with 2 flagged gives "12 row(s) loaded, 2 with
                    // validation errors".
                    StatusMessage = errorCount > 0 ? $"{newList.Count} row(s) loaded, {errorCount} with validation errors" : $"{newList.Count} row(s) loaded";
                }
            }
            catch (Exception ex)
            {
                // Failures are reported only through StatusMessage; nothing is rethrown because
                // the task started in PreviewCommandExecute is not awaited.
                Logger.Error(ex, "Unable to preview contacts file in {0}", SourceFilePath);
                StatusMessage = "Error: " + ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Blank or whitespace cells return early and are not added to AppliedFields, so they leave
        /// the row's defaults in place; PerformImport relies on this to keep stored values for
        /// those fields.
        /// </summary>
        private static void ApplyField(ContactImportRow row, string fieldName, string cellValue)
        {
            if (string.IsNullOrWhiteSpace(cellValue)) return;
            // Recorded before parsing, so a ClientID or ContactID cell that fails to parse still
            // counts as applied.
            row.AppliedFields.Add(fieldName);

            // A destination name with no case below is still recorded in AppliedFields but sets
            // nothing.
            switch (fieldName)
            {
                case "ClientID":
                    if (int.TryParse(cellValue, out int cid)) row.ClientID = cid;
                    break;
                case "ClientName":
                    row.ClientName = cellValue;
                    break;
                case "ContactID":
                    // An unparseable ContactID stays 0, which PerformImport treats as a request to
                    // create a new contact.
                    if (int.TryParse(cellValue, out int conid)) row.ContactID = conid;
                    break;
                case "ContactFirstName":
                    row.Contact.ContactFirstName = cellValue;
                    break;
                case "ContactLastName":
                    row.Contact.ContactLastName = cellValue;
                    break;
                case "Salutation":
                    row.Contact.Salutation = cellValue;
                    break;
                case "Email":
                    row.Contact.Email = cellValue;
                    break;
                case "Phone":
                    row.Contact.Phone = cellValue;
                    break;
                case "MobileNumber":
                    row.Contact.MobileNumber = cellValue;
                    break;
                case "ContactPosition":
                    row.Contact.ContactPosition = cellValue;
                    break;
                case "Department":
                    row.Contact.Department = cellValue;
                    break;
                case "PhysicalAddress":
                    row.Contact.PhysicalAddress = cellValue;
                    break;
                case "PostalAddress":
                    row.Contact.PostalAddress = cellValue;
                    break;
                case "DeliveryAddress":
                    row.Contact.DeliveryAddress = cellValue;
                    break;
                case "Notes":
                    row.Contact.Notes = cellValue;
                    break;
                case "IsPrimary":
                    // Only "true" in any casing or "1" counts as true; any other non-blank text,
                    // such as "yes" or "0", sets false.
                    row.Contact.IsPrimary = cellValue.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || cellValue == "1";
                    break;
                case "IsAlternate":
                    row.Contact.IsAlternate = cellValue.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || cellValue == "1";
                    break;
                case "IsActive":
                    row.Contact.IsActive = cellValue.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || cellValue == "1";
                    break;
            }
        }

        private void PreviewCommandExecute(object obj)
        {
            // The returned task is not awaited, so the command returns at once and the preview
            // reports back through IsBusy and StatusMessage.
            Task.Run(RunPreviewAsync);
        }

        /// <summary>
        /// PerformImport applies the preview data to the live client collection.
        /// Returns a human-readable summary of how many contacts were created
        /// and updated. Marks the client as <c>Changed</c> in ClientMainViewModel
        /// so the save flow picks up the updates — it does not call the API
        /// directly.
        /// </summary>
        internal async Task<string> PerformImport()
        {
            try
            {
                // IsBusy is cleared in the finally block whether the import succeeds or throws.
                IsBusy = true;
                var clientView = ClientMainViewModel.Instance;
                if (clientView?.Clients == null)
                    throw new InvalidOperationException("Client list is not loaded.");

                // Contacts have to be present on every client model before ContactIDs can be
                // matched against them.
                await clientView.EnsureContactsLoaded();

                int countCreated = 0;
                int countUpdated = 0;
                int countSkipped = 0;
                var errors = new List<string>();

                // Only rows that passed preview validation take part. Grouping lets each client be
                // looked up, corrected and marked changed once, even when its rows are scattered
                // through the sheet.
                var grouped = ImportedRows.Where(r => r.ValidationError == null).GroupBy(r => r.ClientID);

                foreach (var clientGroup in grouped)
                {
                    int clientId = clientGroup.Key;
                    // Matches on idClient; an ID with no match skips its whole group with a single
                    // entry in errors.
                    var clientVM = clientView.GetAllClientsFlat().FirstOrDefault(c => c.idClient == clientId);
                    if (clientVM == null)
                    {
                        errors.Add($"ClientID {clientId}: not found in loaded clients — {clientGroup.Count()} row(s) skipped");
                        // For example, 4 rows for an unknown client add 4 to countSkipped but only
                        // one line to errors.
                        countSkipped += clientGroup.Count();
                        continue;
                    }

                    SytaBex.Models.Client clientModel = clientVM.ClientModel;
                    // Creating the list lets new contacts be added to a client that had none.
                    clientModel.Contacts ??= new List<SytaBex.Models.ClientContact>();

                    foreach (var row in clientGroup)
                    {
                        var apiContact = row.Contact.ToApiModel();
                        // The group key sets the client link, overriding whatever the converted
                        // contact carried.
                        apiContact.fidClient = clientId;

                        // A positive ContactID must belong to this same client; one found only on
                        // another client is skipped, not moved.
                        if (row.ContactID > 0)
                        {
                            var existing = clientVM.ClientModel.Contacts.FirstOrDefault(c => c.idClientContact == row.ContactID);
                            if (existing == null)
                            {
                                errors.Add($"ContactID {row.ContactID}: does not belong to ClientID {clientId} — skipped");
                                countSkipped++;
                                continue;
                            }
                            // Update existing contact — preserve the already-attached model instance
                            // Fields the row left blank or unmapped keep their stored values.
                            existing.ContactFirstName = apiContact.ContactFirstName ?? existing.ContactFirstName;
                            existing.ContactLastName = apiContact.ContactLastName ?? existing.ContactLastName;
                            existing.Salutation = apiContact.Salutation ?? existing.Salutation;
                            existing.Email = apiContact.Email ?? existing.Email;
                            existing.Phone = apiContact.Phone ?? existing.Phone;
                            existing.MobileNumber = apiContact.MobileNumber ?? existing.MobileNumber;
                            existing.ContactPosition = apiContact.ContactPosition ?? existing.ContactPosition;
                            existing.Department = apiContact.Department ?? existing.Department;
                            existing.PhysicalAddress = apiContact.PhysicalAddress ?? existing.PhysicalAddress;
                            existing.PostalAddress = apiContact.PostalAddress ?? existing.PostalAddress;
                            existing.DeliveryAddress = apiContact.DeliveryAddress ?? existing.DeliveryAddress;
                            existing.Notes = apiContact.Notes ?? existing.Notes;
                            // Booleans cannot use ?? because they are never null, so AppliedFields
                            // decides whether the sheet supplied them; without this check an
                            // unmapped column would overwrite stored flags with the row's
                            // defaults.
                            if (row.AppliedFields.Contains("IsPrimary")) existing.IsPrimary = apiContact.IsPrimary;
                            if (row.AppliedFields.Contains("IsAlternate")) existing.IsAlternate = apiContact.IsAlternate;
                            if (row.AppliedFields.Contains("IsActive")) existing.IsActive = apiContact.IsActive;
                            // Two rows with the same ContactID both update the contact, with later
                            // rows winning field by field, and each row counts as an update.
                            countUpdated++;
                        }
                        else
                        {
                            // Zeroing the ID marks the record as new, so each such row adds a
                            // separate contact even if its details repeat another row.
                            apiContact.idClientContact = 0; // Ensure new record
                            clientVM.ClientModel.Contacts.Add(apiContact);
                            countCreated++;
                        }
                    }

                    // Enforce a single primary and alternate contact per client.
                    var contactsCollection = new ObservableCollection<qtClientContact>(
                        clientVM.ClientModel.Contacts
                            .Where(c => c.IsActive)
                            .Select(c => qtClientContact.FromApiModel(c)));
                    // Inactive contacts are left out of this collection, so their primary and
                    // alternate flags are not corrected here.
                    ContactSelectionHelper.AutoSelectNewPrimary(contactsCollection);
                    ContactSelectionHelper.AutoSelectNewAlternate(contactsCollection);

                    // Sync the corrected flags back onto the live objects and refresh.
                    var activeModels = clientVM.ClientModel.Contacts.Where(c => c.IsActive).ToList();
                    int position = 0;
                    foreach (var corrected in contactsCollection)
                    {
                        // Matching is by position, since contactsCollection was built from the
                        // active contacts in the same order.
                        var apiModel = position < activeModels.Count ? activeModels[position] : null;
                        position++;
                        if (apiModel != null)
                        {
                            apiModel.IsPrimary = corrected.IsPrimary;
                            apiModel.IsAlternate = corrected.IsAlternate;
                        }
                    }
                    // Called after the flags are synced, so the client's view shows both the new
                    // contacts and the corrected flags.
                    clientVM.RefreshContactsFromModel();

                    // Reached for every client found in the loaded list, including one whose rows
                    // were all skipped for wrong ContactIDs.
                    clientVM.SetChanged(true);
                }

                // Written once per import with the totals, even when nothing was created or
                // updated.
                Global.Session.WriteAudit(new AuditLog
                {
                    ActionType = AuditLog.AuditActionType.ImportContacts,
                    Description = $"Imported contacts: {countCreated} created, {countUpdated} updated, {countSkipped} skipped"
                });

                string summary = $"Created: {countCreated}, Updated: {countUpdated}, Skipped: {countSkipped}";
                if (errors.Count > 0)
                {
                    // At most ten issues go into the summary; with 13 errors, 10 are listed and
                    // remaining is 3. With ten or fewer, remaining is zero or negative and no
                    // trailing line is added.
                    var displayedErrors = errors.Take(MaxErrorsToDisplay);
                    int remaining = errors.Count - MaxErrorsToDisplay;
                    summary += "\n\nIssues:\n" + string.Join("\n", displayedErrors);
                    if (remaining > 0)
                        summary += $"\n...and {remaining} more issue(s). Check the application log for the full list.";
                }

                return summary;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to finalise contact import");
                // Rethrown after logging so the caller can show the failure; contacts already
                // changed on earlier clients keep those changes.
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        internal void LoadSheetNames(string fileName)
        {
            // If the file cannot be read, SheetNames and SelectedSheet keep their previous values.
            using var wb = LoadSourceFile(fileName);
            if (wb == null) return;
            SheetNames = wb.Worksheets.Select(s => s.Name).ToArray();
            // Setting SelectedSheet triggers LoadFileHeaders through its setter; clearing it first
            // makes that happen even when the new file's first sheet has the same name.
            _SelectedSheet = null;
            SelectedSheet = SheetNames.FirstOrDefault();
            // SheetNames is a plain property with no notification of its own, so the change is
            // raised here after assignment.
            RaisePropertyChanged(nameof(SheetNames));
            RaisePropertyChanged(nameof(SelectedSheet));
        }

        /// <summary>
        /// Treats only the first row of the used range as headers and creates one FieldMapItem per
        /// column, from the first to the last used column.
        /// </summary>
        internal void LoadFileHeaders(string fileName, string sheetName)
        {
            using var wb = LoadSourceFile(fileName);
            if (wb == null) return;
            Worksheet sheet = wb.Worksheets.FirstOrDefault(s => s.Name == sheetName);
            if (sheet == null) return;

            var newList = new ObservableCollection<FieldMapItem>();
            // This is the first used row, which need not be row 0 if the data starts lower;
            // RunPreviewAsync reads data from the row after it.
            CellRange firstRow = sheet.UsedCellRange.GetFirstRow();

            for (var colIndex = firstRow.FromIndex.ColumnIndex; colIndex <= firstRow.ToIndex.ColumnIndex; colIndex++)
            {
                string headerName = ConfigDialog.CellValue(sheet, firstRow.FromIndex.RowIndex, colIndex);
                // A blank header cell falls back to the spreadsheet column letter, so index 2
                // becomes "C" and the column can still be mapped by hand.
                if (string.IsNullOrWhiteSpace(headerName))
                    headerName = NameConverter.ConvertColumnIndexToName(colIndex);

                // Auto-mapping is an exact, case-sensitive match, so a header that differs from a
                // destination only in letter case starts as not mapped.
                newList.Add(new FieldMapItem
                {
                    SourceField = headerName,
                    // Auto-map by header name; fall back to "not mapped"
                    DestinationField = DestinationFields.FirstOrDefault(s => s == headerName) ?? NotMapped,
                    SourceColumnIndex = colIndex
                });
            }
            FieldMapItems = newList;
            RaisePropertyChanged(nameof(FieldMapItems));
        }

        /// <summary>
        /// On any failure it logs, shows a message box and returns null, and callers treat null as
        /// nothing to load. Each caller disposes the returned workbook.
        /// </summary>
        internal Workbook LoadSourceFile(string fileName)
        {
            try
            {
                IWorkbookFormatProvider provider = WorkbookFormatProvidersManager.GetProviderByExtension(Path.GetExtension(fileName));
                // ReadWrite sharing lets the file be read while another program has it open for
                // writing.
                using var fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                return provider.Import(fs, TimeSpan.FromSeconds(30));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to load contacts source file from {0}", fileName);
                System.Windows.MessageBox.Show("Unable to load contacts source file from " + fileName + ". " + ex.Message, "Error");
                return null;
            }
        }

        /// <summary>
        /// Caps the number of issue lines included in the PerformImport summary.
        /// </summary>
        private const int MaxErrorsToDisplay = 10;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// ContactImportRow is a wrapper that combines client identification
    /// fields with a full qtClientContact for contact-specific mapping.
    /// </summary>
    public class ContactImportRow
    {
        /// <summary>
        /// Stays 0 until a parseable ClientID cell is applied; 0 or below fails preview validation.
        /// </summary>
        public int ClientID { get; set; }
        public string ClientName { get; set; }
        /// <summary>
        /// 0 means create a new contact; a positive value means update that contact on the same
        /// client.
        /// </summary>
        public int ContactID { get; set; }
        /// <summary>
        /// The row's contact starts active, so it stays active unless an IsActive column says
        /// otherwise.
        /// </summary>
        public qtClientContact Contact { get; set; } = new qtClientContact { IsActive = true };
        // Destination fields that a non-blank cell set on this row.
        public HashSet<string> AppliedFields { get; } = new HashSet<string>();
        /// <summary>
        /// Null means the row is valid; PerformImport imports only rows where this stays null.
        /// </summary>
        public string ValidationError { get; set; }
    }
}
