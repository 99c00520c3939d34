/*
 * Imports client records from a spreadsheet into the main client list in three stages. Loading a
 * file fills SheetNames, and selecting a sheet reads that sheet's first used row as headers to
 * build one FieldMapItem per column, pre-mapped where a header exactly matches a destination
 * field. The preview reads every later row and writes mapped cells onto a new ClientViewModel by
 * reflection. Columns prefixed PrimaryContact_ or AlternateContact_ go into contact records, and
 * tag names are matched against a tag list loaded fresh for each preview. PerformImport then
 * merges ImportedRows into ClientMainViewModel, updating clients with a matching nonzero idClient,
 * adding the rest, and writing one audit entry. Each stage reopens the workbook from disk instead
 * of keeping it open.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using SytaBex.ClientAPI.Caches;
using SytaBex.Models;
using NLog;
using Quoter.AdvancedCalculation.Configurators;
using Quoter.ClientView;
using Quoter.Tags;
using Telerik.Windows.Controls;
using Telerik.Documents.Spreadsheet.FormatProviders;
using Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Documents.Spreadsheet.Model;
using Telerik.Documents.Spreadsheet.Utilities;
// ReSharper disable NotResolvedInText
using TB.ComponentModel;

namespace Quoter.ImportExport.Clients
{
    public class ClientImportViewModel : ViewModel
    {
        /// <summary>
        /// Sentinel destination, offered as the last choice in DestinationFields; the preview and
        /// the import skip any column mapped to it.
        /// </summary>
        private const string NotMapped = "--not mapped--";
        private string _SelectedSheet;
        private bool _IsBusy;

        public ObservableCollection<ClientViewModel> ImportedRows { get; set; } = new ObservableCollection<ClientViewModel>();
        public ObservableCollection<FieldMapItem> FieldMapItems { get; set; } = new ObservableCollection<FieldMapItem>();
        /// <summary>
        /// Filled by LoadLists before each preview, and the same list instances are handed by
        /// reference to every preview row, so clearing and refilling them also changes what rows
        /// from an earlier preview see.
        /// </summary>
        internal List<Team> _Teams = new List<Team>();
        internal List<UserBasic> _Users = new List<UserBasic>();
        internal List<Tag> _Tags = new List<Tag>();
        public string SourceFilePath { get; set; }
        /// <summary>
        /// Changing the sheet rebuilds FieldMapItems from that sheet's header row, discarding any
        /// mappings already chosen; headers are read from SourceFilePath, not from the file passed
        /// to LoadSheetNames.
        /// </summary>
        public string SelectedSheet
        {
            get => _SelectedSheet;
            set
            {
                SetValueIfChanged(_SelectedSheet, value, v =>
                {
                    _SelectedSheet = v;
                    LoadFileHeaders(SourceFilePath, v);
                });
            }
        }
        public string[] SheetNames { get; set; } = new string[] { };
        /// <summary>
        /// Destination names come from the comma-separated ClientViewModel.CSVHeaders list, and
        /// LoadFileHeaders auto-maps only on an exact, case-sensitive header match.
        /// </summary>
        public string[] DestinationFields { get; set; } = ClientViewModel.CSVHeaders().Split(',').Append(NotMapped).ToArray();
        public ICommand PreviewCommand { get; set; }

        public ClientImportViewModel()
        {
            PreviewCommand = new DelegateCommand(PreviewCommandExecute);
            // Registered so that SelectFormatProvider can resolve ".xlsx" files by their
            // extension.
            WorkbookFormatProvidersManager.RegisterFormatProvider(new XlsxFormatProvider());
        }

        /// <summary>
        /// Each list is loaded on its own, so a failed call is logged and leaves only that list
        /// empty; the preview still runs, but nothing can be matched against the empty list, for
        /// example every tag name is dropped.
        /// </summary>
        private async Task LoadLists()
        {
            // We need to load some objects using the  Get method rather than the Query method.
            // This is so we can match them on either ID or Name (depending on what details are in the import sheet)
            _Teams.Clear();
            _Users.Clear();
            _Tags.Clear();
            try
            {
                var teams = await Global.APIClient.Teams.Get();
                _Teams.AddRange(teams);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to load teams list");
            }
            try
            {
                var users = await Global.APIClient.Users.GetUsers(CacheOption.None);
                _Users.AddRange(users);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to load users list");
            }
            try
            {
                var tags = await Global.APIClient.Tags.Get();
                _Tags.AddRange(tags);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to load tags list");
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread via PreviewCommandExecute. A missing file, a workbook that
        /// fails to load or an unknown sheet name returns early, leaving ImportedRows as it was;
        /// any exception is logged, and IsBusy is always cleared in finally.
        /// </summary>
        private async Task RunPreviewAsync()
        {
            try
            {
                IsBusy = true;
                if (File.Exists(SourceFilePath) == false) return;
                using Workbook workbook = LoadSourceFile(SourceFilePath);
                if (workbook == null) return;
                var sheet = workbook.Worksheets.FirstOrDefault(s => s.Name == SelectedSheet);
                if (sheet == null) return;
                await LoadLists();
                var newList = new ObservableCollection<ClientViewModel>();
                var usedCells = sheet.UsedCellRange;
                // Data starts one row below the first used row, because that row holds the headers
                // that LoadFileHeaders read. For example, a used range covering rows 0 to 10
                // yields rows 1 to 10, ten clients, with blank rows inside the range still
                // producing a client.
                var rowIndex = usedCells.FromIndex.RowIndex + 1;
                while (rowIndex <= usedCells.ToIndex.RowIndex)
                {
                    var clientRow = new ClientViewModel { _Users = _Users, _Teams = _Teams };
                    var primaryContactFields = new Dictionary<string, string>();
                    var alternateContactFields = new Dictionary<string, string>();
                    // Only mapped columns are read. Contact columns are gathered per row, keyed by
                    // the name after the prefix, so "PrimaryContact_Email" is stored under
                    // "Email"; blank cells are skipped, so a row with all contact cells empty
                    // creates no contact.
                    foreach (var fieldMapItem in FieldMapItems.Where(f => f.DestinationField != NotMapped))
                    {
                        var cellValue = ConfigDialog.CellValue(sheet, rowIndex, fieldMapItem.SourceColumnIndex);
                        if (fieldMapItem.DestinationField.StartsWith("PrimaryContact_"))
                        {
                            if (!string.IsNullOrWhiteSpace(cellValue))
                                primaryContactFields[fieldMapItem.DestinationField.Substring("PrimaryContact_".Length)] = cellValue;
                            continue;
                        }
                        if (fieldMapItem.DestinationField.StartsWith("AlternateContact_"))
                        {
                            if (!string.IsNullOrWhiteSpace(cellValue))
                                alternateContactFields[fieldMapItem.DestinationField.Substring("AlternateContact_".Length)] = cellValue;
                            continue;
                        }
                        // Any other destination is treated as a ClientViewModel property name;
                        // names with no such property, or read-only properties, are skipped
                        // without any message.
                        var prop = clientRow.GetType().GetProperty(fieldMapItem.DestinationField);
                        if (prop == null)
                            continue;
                        if (!prop.CanWrite)
                            continue;
                        // The cell is split on semicolons, and each trimmed name is looked up
                        // case-insensitively in _Tags. For example, "VIP; Retail" keeps VIP and
                        // drops Retail when no tag of that name was loaded. A blank cell clears
                        // the row's tags.
                        if (fieldMapItem.DestinationField == "Tags")
                        {
                            if (string.IsNullOrWhiteSpace(cellValue))
                                clientRow.Tags?.Clear();
                            else
                            {
                                var tagsToImport = cellValue.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
                                clientRow.Tags = new ObservableCollection<TagViewModel>(tagsToImport
                                    .Where(t => !string.IsNullOrWhiteSpace(t))
                                    .Select(t => _Tags.FirstOrDefault(tag => tag.Name.Equals(t.Trim(), StringComparison.OrdinalIgnoreCase)))
                                    .Where(t => t != null)
                                    .Select(t => new TagViewModel(t))
                                    .Distinct());
                            }
                        }
                        else if (prop != null && cellValue.AsSpan().IsConvertibleTo(prop.PropertyType))
                            prop.SetValue(clientRow, cellValue.AsSpan().To(prop.PropertyType));
                    }
                    BuildImportContacts(clientRow, primaryContactFields, alternateContactFields);
                    newList.Add(clientRow);
                    rowIndex++;
                }
                // The whole collection is replaced and then announced, because the auto-property
                // raises no change notification by itself.
                ImportedRows = newList;
                RaisePropertyChanged(nameof(ImportedRows));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to preview file in {0}", SourceFilePath);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds at most one primary and one alternate contact, both active, each only when at
        /// least one of its cells was non-blank. The row model's Contacts list is replaced only
        /// when a contact was built, otherwise it is left untouched.
        /// </summary>
        private static void BuildImportContacts(ClientViewModel clientRow, Dictionary<string, string> primaryFields, Dictionary<string, string> alternateFields)
        {
            var list = new List<ClientContact>();
            if (primaryFields.Count > 0)
            {
                var c = new ClientContact { IsPrimary = true, IsActive = true };
                ApplyContactFieldsFromImport(c, primaryFields);
                list.Add(c);
            }
            if (alternateFields.Count > 0)
            {
                var c = new ClientContact { IsAlternate = true, IsActive = true };
                ApplyContactFieldsFromImport(c, alternateFields);
                list.Add(c);
            }
            if (list.Count > 0)
            {
                clientRow.ClientModel.Contacts = list;
                clientRow.RefreshContactsFromModel();
            }
        }

        /// <summary>
        /// Maps the text after the prefix onto ClientContact properties; FirstName, LastName and
        /// Position go to differently named properties, and any other suffix is ignored.
        /// </summary>
        private static void ApplyContactFieldsFromImport(ClientContact contact, Dictionary<string, string> fields)
        {
            if (fields.TryGetValue("FirstName", out var val)) contact.ContactFirstName = val;
            if (fields.TryGetValue("LastName", out val)) contact.ContactLastName = val;
            if (fields.TryGetValue(nameof(ClientContact.Salutation), out val)) contact.Salutation = val;
            if (fields.TryGetValue(nameof(ClientContact.Email), out val)) contact.Email = val;
            if (fields.TryGetValue(nameof(ClientContact.Phone), out val)) contact.Phone = val;
            if (fields.TryGetValue(nameof(ClientContact.MobileNumber), out val)) contact.MobileNumber = val;
            if (fields.TryGetValue("Position", out val)) contact.ContactPosition = val;
            if (fields.TryGetValue(nameof(ClientContact.Department), out val)) contact.Department = val;
        }

        /// <summary>
        /// Fire-and-forget: RunPreviewAsync catches and logs its own exceptions, and IsBusy is the
        /// only signal of progress.
        /// </summary>
        private void PreviewCommandExecute(object obj)
        {
        #pragma warning disable 4014
            Task.Run(RunPreviewAsync);
        #pragma warning restore 4014
        }

        public bool IsBusy
        {
            get => _IsBusy;
            set => SetValue(ref _IsBusy, value);
        }

        /// <summary>
        /// Runs on the calling thread. Only mapped, non-contact fields are copied through
        /// CopyValuesFrom, so fields left unmapped keep their current values on existing clients.
        /// On failure the error is logged, shown and rethrown; clients already changed earlier in
        /// the loop stay changed.
        /// </summary>
        internal void PerformImport()
        {
            try
            {
                IsBusy = true;
                var destinationFields = FieldMapItems.Where(f => f.DestinationField != NotMapped && 
                    !f.DestinationField.StartsWith("PrimaryContact_") && 
                    !f.DestinationField.StartsWith("AlternateContact_"))
                    .Select(f => f.DestinationField).ToArray();
                var clientsMainViewmodel = ClientMainViewModel.Instance;
                int added = 0;
                int updated = 0;
                foreach (var client in ImportedRows)
                {
                    // Rows whose idClient is 0 never match and are always added. If two clients
                    // share the row's id, SingleOrDefault throws, which aborts the rest of the
                    // import through the catch below.
                    var existingClient = clientsMainViewmodel.GetAllClientsFlat().SingleOrDefault(c => client.idClient != 0 && c.idClient == client.idClient);
                    if (existingClient == null)
                    {
                        existingClient = clientsMainViewmodel.AddNewClient(clientsMainViewmodel.Clients, null, false);
                        existingClient.CopyValuesFrom(client, destinationFields);
                        // Cleared after copying because a mapped idClient column with an id that
                        // matched no client would otherwise be copied onto the new client.
                        existingClient.idClient = 0;
                        added++;
                    }
                    else
                    {
                        existingClient.CopyValuesFrom(client, destinationFields);
                        updated++;
                    }
                    existingClient.ApplyTagsToModel();
                    // An imported primary contact replaces the first existing primary, and an
                    // imported alternate replaces the first existing alternate; all other existing
                    // contacts are kept.
                    if (client.ClientModel.Contacts != null && client.ClientModel.Contacts.Count > 0)
                    {
                        existingClient.ClientModel.Contacts ??= new List<ClientContact>();
                        foreach (var c in client.ClientModel.Contacts)
                        {
                            if (c.IsPrimary)
                            {
                                var existing = existingClient.ClientModel.Contacts.FirstOrDefault(x => x.IsPrimary);
                                if (existing != null)
                                    existingClient.ClientModel.Contacts.Remove(existing);
                            }
                            if (c.IsAlternate)
                            {
                                var existing = existingClient.ClientModel.Contacts.FirstOrDefault(x => x.IsAlternate);
                                if (existing != null)
                                    existingClient.ClientModel.Contacts.Remove(existing);
                            }
                            existingClient.ClientModel.Contacts.Add(c);
                        }
                        existingClient.RefreshContactsFromModel();
                    }
                }
                // One audit entry is written after the loop, with the totals. For example, 3 added
                // and 5 matched gives "3 new records and 5 existing".
                Global.Session.WriteAudit(new AuditLog
                {
                    ActionType = AuditLog.AuditActionType.ImportClients,
                    Description = $"Imported clients: {added} new records and {updated} existing"
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to finalise import of clients");
                MessageBox.Show("Unable to finalise import of clients: " + ex.Message, "Error");
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// _SelectedSheet is cleared first so that assigning the first sheet name always counts as
        /// a change and reloads the headers, even when it equals the previously selected name. An
        /// empty workbook leaves SelectedSheet null.
        /// </summary>
        internal void LoadSheetNames(string fileName)
        {
            using var workbook = LoadSourceFile(fileName);
            if (workbook == null) return;
            SheetNames = workbook.Worksheets.Select(s => s.Name).ToArray();
            _SelectedSheet = null;
            SelectedSheet = SheetNames.FirstOrDefault();
            RaisePropertyChanged(nameof(SheetNames));
            RaisePropertyChanged(nameof(SelectedSheet));
        }

        /// <summary>
        /// The first used row is taken as the header row, giving one FieldMapItem for each column
        /// from the first to the last used column. Headers missing from DestinationFields start as
        /// NotMapped.
        /// </summary>
        internal void LoadFileHeaders(string fileName, string sheetName)
        {
            using var workbook = LoadSourceFile(fileName);
            if (workbook == null) return;
            var sheet = workbook.Worksheets.FirstOrDefault(s => s.Name == sheetName);
            if (sheet == null) return;
            var newCollection = new ObservableCollection<FieldMapItem>();
            var usedRange = sheet.UsedCellRange.GetFirstRow();
            for (var i = usedRange.FromIndex.ColumnIndex; i <= usedRange.ToIndex.ColumnIndex; i++)
            {
                var cellSelection = sheet.Cells[usedRange.FromIndex.RowIndex, i];
                var headerName = ConfigDialog.CellValue(sheet, usedRange.FromIndex.RowIndex, i);
                // If the column has no name then use the column index in place of a name
                if (string.IsNullOrWhiteSpace(headerName)) headerName = NameConverter.ConvertColumnIndexToName(i);
                newCollection.Add(new FieldMapItem
                {
                    SourceField = headerName,
                    DestinationField = DestinationFields.FirstOrDefault(s => s == headerName) ?? NotMapped,
                    SourceColumnIndex = i
                });
            }
            FieldMapItems = newCollection;
            RaisePropertyChanged(nameof(FieldMapItems));
        }

        /// <summary>
        /// The caller owns the returned workbook and disposes it. The file is opened read-only with
        /// FileShare.ReadWrite so a file held open by another program can still be read, and
        /// parsing is limited to 30 seconds. Any failure, including an extension with no registered
        /// provider, is logged, shown in a message box, and returns null.
        /// </summary>
        internal Workbook LoadSourceFile(string fileName)
        {
            try
            {
                var formatProvider = SelectFormatProvider(fileName);
                using var fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                return formatProvider.Import(fileStream, TimeSpan.FromSeconds(30));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to load client source file from {0}", fileName);
                MessageBox.Show(string.Format("Unable to load client source file from {0}. {1}", fileName, ex.Message), "Error");
                return null;
            }
        }

        private IWorkbookFormatProvider SelectFormatProvider(string fileName)
        {
            return WorkbookFormatProvidersManager.GetProviderByExtension(Path.GetExtension(fileName));
        }

        /// <summary>
        /// Replaces every character outside the 7-bit ASCII range with a space.
        /// </summary>
        private string RemoveWeirdUnicode(string val)
        {
            return System.Text.RegularExpressions.Regex.Replace(val, @"[^\u0000-\u007F]", " ");
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
