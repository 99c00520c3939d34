/*
 * Holds the package editor's payment-option grid as one flat, observable list in which each
 * factor-level row is followed by the payment options that share its brackets. Load builds that
 * list, then fetches the teams on the thread pool and gives each option its own copies of the team
 * links. Save, the test value and Validate all walk the same list in order, so an option takes its
 * levels from the nearest level row above it. Commands let the user insert, delete and reorder
 * rows, export or import the options as indented JSON or through ExcelExporter, and revert to the
 * options passed to the constructor.
 */
using CommonExtensions;
using DataObjects.Web;
using LazyCache;
using Newtonsoft.Json;
using Quoter.PackageEditor.PaymentOptions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Telerik.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;

namespace Quoter.PackageEditor.PaymentOptions
{
    public class PaymentOptionsContainerViewModel : ViewModel
    {
        /// <summary>
        /// Kept as a list so Revert can reload the options the editor started with, even after an
        /// import has cleared Rows.
        /// </summary>
        private List<PaymentOption> _originalPaymentOptions;
        /// <summary>
        /// Starts true so the view shows no error before the first Validate.
        /// </summary>
        private bool _isValid = true;
        public PaymentOptionsContainerViewModel(IEnumerable<PaymentOption> paymentOptions)
        {
            _originalPaymentOptions = paymentOptions.ToList();
            m_Rows = new ObservableCollection<object>();

            // The package editor's grid binds Rows, so they are filled here on the calling (UI)
            // thread; only the team lookup runs on the thread pool.
            _ = Load(paymentOptions);
        }

        /// <summary>
        /// Rebuilds Rows from scratch and is shared by the constructor, JSON import and Revert. The
        /// part before the first await fills the grid. Team links are attached afterwards, so
        /// option rows briefly exist without them.
        /// </summary>
        private async Task Load(IEnumerable<PaymentOption> paymentOptions)
        {
            m_Rows.Clear();

            var initialList = new List<PaymentOptionViewModel>();
            // Each OrderBy re-sorts the whole sequence, and LINQ sorting is stable, so the result
            // is ordered by Periods, then Escalation, then Category. The grouping below keeps this
            // order inside each group.
            foreach (var po in paymentOptions.OrderBy(p => p.Category).OrderBy(p => p.Escalation).OrderBy(p => p.Periods))
            {
                initialList.Add(new PaymentOptionViewModel(po));
            }

            var categoryGroups = initialList.GroupBy(p => p.PaymentOption.Category);
            foreach (var categoryGroup in categoryGroups)
            {
                // Options in one category are grouped by equal brackets, as judged by the
                // FactorLevels comparer, so each distinct bracket set yields one level row.
                var grouped = categoryGroup.GroupBy(p => p.Brackets, new FactorLevels());
                foreach (var group in grouped)
                {
                    var row = new FactorLevelsRow();
                    // Copies the bracket values by index into the new row's own Levels, so that
                    // row must have at least as many slots as the key has levels.
                    for (var i = 0; i < group.Key.Levels.Count; i++) row.Levels[i] = group.Key.Levels[i];

                    // The level row goes in before its options. SaveAllLevels and TestValueChange
                    // rely on this order to pair each option with its level row.
                    m_Rows.Add(row);

                    foreach (var payOptionVM in group)
                    {
                        m_Rows.Add(payOptionVM);
                    }

                    row.Category = categoryGroup.Key;
                }
            }

            // Task.Run unwraps the async delegate, so this awaits the team list itself. A null
            // result means the lookup failed, and the options are then left without team links.
            IList<PaymentOptionTeamLink> teamsList = await Task.Run(ResolveAvailableTeams);

            if (teamsList != null)
            {                
                foreach (var payOptionVM in m_Rows.Where(r => r is PaymentOptionViewModel))
                {
                    var pvm = (PaymentOptionViewModel)payOptionVM;
                    // Each option gets fresh copies of the links, so ticking a team on one option
                    // does not change another option's IsSelected.
                    pvm.AvailableTeamLinks = teamsList
                        .Select(t => new PaymentOptionTeamLink(t))
                        .ToList();

                    // Called only once this option holds its own link list.
                    pvm.ApplyTeamSelection();
                }
            }
        }



        internal void Save()
        {
            SaveAllLevels();
        }

        /// <summary>
        /// Checks each payment option row for a non-blank name and stops at the first failure,
        /// which sets the message. IsValid is updated either way, so a bound view can react.
        /// </summary>
        internal bool Validate()
        {
            var isValid = true;
            foreach (var paymentOption in GetPaymentOptions())
            {
                if (string.IsNullOrWhiteSpace(paymentOption.Name))
                {
                    isValid = false;
                    ValidationMessage = "Please ensure that all payment options have a name";
                    break;
                }
            }

            IsValid = isValid;
            return isValid;
        }

        /// <summary>
        /// A lazy query over Rows that skips level rows, so each enumeration reflects the rows as
        /// they are at that moment.
        /// </summary>
        internal IEnumerable<PaymentOption> GetPaymentOptions()
        {
            return Rows.Where(p => p is PaymentOptionViewModel).Select(p => ((PaymentOptionViewModel)p).PaymentOption);
        }

        /// <summary>
        /// Walks Rows from top to bottom, remembering the last level row seen. Each option saves
        /// its levels from that row, or from null if no level row precedes it, and then saves its
        /// team links.
        /// </summary>
        private void SaveAllLevels()
        {
            FactorLevelsRow currentRow = null;

            foreach (var r in m_Rows)
            {
                if (r is FactorLevelsRow)
                {
                    currentRow = (FactorLevelsRow)r;
                }
                else if (r is PaymentOptionViewModel)
                {
                    var pay = r as PaymentOptionViewModel;
                    pay.SaveLevels(currentRow);
                    pay.SaveTeams();
                }
            }
        }

        /// <summary>
        /// The same walk as SaveAllLevels, except that each option is tested against newValue with
        /// the level row above it instead of being saved.
        /// </summary>
        private void TestValueChange(double newValue)
        {
            FactorLevelsRow currentRow = null;
            foreach (var r in m_Rows)
            {
                if (r is FactorLevelsRow)
                {
                    currentRow = (FactorLevelsRow)r;
                }
                else if (r is PaymentOptionViewModel)
                {
                    var pay = r as PaymentOptionViewModel;
                    pay.Test(currentRow, newValue);
                }
            }
        }


        #region Backing Fields

        private ObservableCollection<object> m_Rows;
        /// <summary>
        /// A mixed list of FactorLevelsRow and PaymentOptionViewModel items. Their order, not any
        /// field, ties options to their levels.
        /// </summary>
        public ObservableCollection<object> Rows
        {
            get
            {
                return m_Rows;
            }
            set
            {
                if (m_Rows != value)
                {
                    m_Rows = value;
                    this.OnPropertyChanged("Rows");
                }
            }
        }

        private double m_TestValue;
        public double TestValue
        {
            get => m_TestValue;
            // Only a changed value re-runs the test; TestCommand reruns it with the same value.
            set
            {
                if (m_TestValue != value)
                {
                    m_TestValue = value;
                    this.OnPropertyChanged("TestValue");

                    TestValueChange(m_TestValue);
                }
            }
        }

        public bool IsValid { get => _isValid; set => this.SetValue(ref _isValid, value); }

        private string _validationMessage;
        public string ValidationMessage { get => _validationMessage; set => this.SetValue(ref _validationMessage, value); }

        private DelegateCommand m_AddPaymentOptionCommand;
        public DelegateCommand AddPaymentOptionCommand
        {
            get
            {
                if (m_AddPaymentOptionCommand == null)
                    m_AddPaymentOptionCommand = new DelegateCommand(AddPaymentOptionCommand_Execute);
                return m_AddPaymentOptionCommand;
            }
        }
        /// <summary>
        /// Inserts a blank option just after the clicked row. If the parameter is not in Rows,
        /// IndexOf gives -1 and the option goes at the top.
        /// </summary>
        private void AddPaymentOptionCommand_Execute(object commandObject)
        {
            int indx = m_Rows.IndexOf(commandObject);
            m_Rows.Insert(indx + 1, new PaymentOptionViewModel());
        }

        private DelegateCommand m_DeletePaymentOptionCommand;
        public DelegateCommand DeletePaymentOptionCommand
        {
            get
            {
                if (m_DeletePaymentOptionCommand == null)
                    m_DeletePaymentOptionCommand = new DelegateCommand(DeletePaymentOptionCommand_Execute);
                return m_DeletePaymentOptionCommand;
            }
        }
        /// <summary>
        /// Removes only the clicked row. Deleting a level row leaves its options under whichever
        /// level row now precedes them.
        /// </summary>
        private void DeletePaymentOptionCommand_Execute(object commandObject)
        {
            m_Rows.Remove(commandObject);
        }

        private DelegateCommand m_AddLevelCommand;
        public DelegateCommand AddLevelCommand
        {
            get
            {
                if (m_AddLevelCommand == null)
                    m_AddLevelCommand = new DelegateCommand(AddLevelCommand_Execute);
                return m_AddLevelCommand;
            }
        }
        /// <summary>
        /// New level rows go at the end of the list, so options added or moved below them take
        /// their levels from it.
        /// </summary>
        private void AddLevelCommand_Execute(object commandObject)
        {
            m_Rows.Add(new FactorLevelsRow());
        }

        private DelegateCommand m_MoveUpCommand;
        public DelegateCommand MoveUpCommand
        {
            get
            {
                if (m_MoveUpCommand == null)
                    m_MoveUpCommand = new DelegateCommand(MoveUpCommand_Execute);
                return m_MoveUpCommand;
            }
        }
        /// <summary>
        /// Moves the row up one place. The first row, and a parameter not in Rows (index -1), are
        /// left where they are. Moving an option above a level row changes which levels it saves
        /// with.
        /// </summary>
        private void MoveUpCommand_Execute(object commandObject)
        {
            int indx = m_Rows.IndexOf(commandObject);
            if (indx > 0) m_Rows.Move(indx, indx - 1);
        }

        private DelegateCommand m_TestCommand;
        public DelegateCommand TestCommand
        {
            get
            {
                if (m_TestCommand == null)
                    m_TestCommand = new DelegateCommand(TestCommand_Execute);
                return m_TestCommand;
            }
        }
        private void TestCommand_Execute(object commandObject)
        {
            TestValueChange(m_TestValue);
        }

        private DelegateCommand m_ExportCommand;
        public DelegateCommand ExportCommand
        {
            get
            {
                if (m_ExportCommand == null)
                    m_ExportCommand = new DelegateCommand(ExportCommand_Execute);
                return m_ExportCommand;
            }
        }
        private void ExportCommand_Execute(object commandObject)
        {
            // Writes the current options as an indented JSON array to a .qtf file, creating it or
            // overwriting it.
            SaveFileDialog fileSaveDialog = new SaveFileDialog()
            {
                Title = "Save Transfer File As",
                AddExtension = true,
                DefaultExt = ".QTF",
                Filter = "SytaBex Transfer File|*.qtf",
            };

            if (fileSaveDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (FileStream xlsStream = new FileStream(fileSaveDialog.FileName,
                                                                    FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    {
                        using (var file = new StreamWriter(xlsStream))
                        {
                            var serializer = new JsonSerializer { Formatting = Formatting.Indented };
                            serializer.Serialize(file, GetPaymentOptions());

                        }
                        MessageBox.Show($"Exported {GetPaymentOptions().Count()} payment options to {fileSaveDialog.FileName} successfully.", "Export Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while opening or writing the file is shown to the user rather
                    // than thrown.
                    MessageBox.Show("An error occurred exporting to the transfer file: " + ex.Message, "Error Exporting", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }


        private DelegateCommand m_ImportCommand;
        public DelegateCommand ImportCommand
        {
            get
            {
                if (m_ImportCommand == null)
                    m_ImportCommand = new DelegateCommand(ImportCommand_Execute);
                return m_ImportCommand;
            }
        }
        private void ImportCommand_Execute(object commandObject)
        {
            var ofd = new OpenFileDialog
            {
                Filter = "SytaBex Transfer Files (.qtf)|*.qtf"
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (StreamReader file = File.OpenText(ofd.FileName))
                    {
                        var serializer = new JsonSerializer();
                        // The file must hold a JSON array of payment options. Other shapes throw
                        // and are reported by the catch below.
                        var importedPaymentOptions = (PaymentOption[])serializer.Deserialize(file, typeof(PaymentOption[]));
                        if (importedPaymentOptions != null && importedPaymentOptions.Length > 0)
                        {
                            // Clears each identifier so that no imported option carries an id from
                            // the file.
                            foreach (var po in importedPaymentOptions) po.idPaymentOption = 0;

                            // Rows are cleared and refilled here on the UI thread; team links
                            // are applied once the teams have been resolved.
                            _ = Load(importedPaymentOptions);
                        }
                        else
                        {
                            // A null or empty array leaves the current rows untouched.
                            MessageBox.Show("No payment options to import in this transfer file", "Not Importing", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to import: " + ex.Message, "Error Importing", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Export Payment Options to Excel
        /// </summary>
        private DelegateCommand m_ExportExcelCommand;
        public DelegateCommand ExportExcelCommand => m_ExportExcelCommand ?? (m_ExportExcelCommand = new DelegateCommand(ExportExcelCommand_Execute));

        /// <summary>
        /// Hands the whole view model to ExcelExporter, then opens the saved file in its default
        /// application before confirming.
        /// </summary>
        private void ExportExcelCommand_Execute(object data)
        {
            var fileSaveDialog = new SaveFileDialog
            {
                Title = "Save Excel File As",
                AddExtension = true,
                DefaultExt = ".xlsx",
                Filter = "Excel Files|*.xlsx"
            };

            if (fileSaveDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    var excelExport = new ExcelExporter();
                    excelExport.Export(fileSaveDialog.FileName, this);
                    fileSaveDialog.FileName.OpenFileInDefaultApp();

                    MessageBox.Show($"Exported {GetPaymentOptions().Count()} payment options to {fileSaveDialog.FileName} successfully.", "Export Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred exporting to the Excel file: " + ex.Message, "Error Exporting", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private DelegateCommand m_ImportExcelCommand;
        public DelegateCommand ImportExcelCommand => m_ImportExcelCommand ?? (m_ImportExcelCommand = new DelegateCommand(ImportExcelCommand_Execute));

        private void ImportExcelCommand_Execute(object data)
        {
            var fileOpenDialog = new OpenFileDialog
            {
                Title = "Open Excel File",
                DefaultExt = ".xlsx",
                Filter = "Excel Files|*.xlsx"
            };

            if (fileOpenDialog.ShowDialog() == DialogResult.OK)
            {
                // The import runs on the thread pool, so each change to Rows and each message box
                // is sent back to the UI thread through the dispatcher. A bound
                // ObservableCollection must be changed on that thread.
                Task.Run(async () =>
                {
                    try
                    {
                        var excelExport = new ExcelExporter();
                        var importedRows = await excelExport.Import(fileOpenDialog.FileName, this);

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Unlike the JSON import, the imported rows replace the list exactly
                            // as given, with no grouping, sorting or team resolution from Load.
                            Rows.Clear();
                            foreach (var row in importedRows) Rows.Add(row);
                        });

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show($"Imported {importedRows.Count} payment options from {fileOpenDialog.FileName} successfully.", "Import Success", MessageBoxButton.OK, MessageBoxImage.Information);
                        });
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show("An error occurred importing from the Excel file: " + ex.Message, "Error Importing", MessageBoxButton.OK, MessageBoxImage.Warning);
                        });
                    }
                });
            }
        }

        private DelegateCommand m_RevertCommand;
        public DelegateCommand RevertCommand
        {
            get
            {
                if (m_RevertCommand == null)
                    m_RevertCommand = new DelegateCommand(RevertCommand_Execute);
                return m_RevertCommand;
            }
        }
        /// <summary>
        /// Rebuilds the grid from the options given to the constructor, discarding rows that were
        /// added, deleted or reordered.
        /// </summary>
        private void RevertCommand_Execute(object data)
        {
            _ = Load(_originalPaymentOptions);
        }

        #endregion


        #region Available Teams Resolution

        /// <summary>
        /// Yields first, so the rest runs as a continuation rather than synchronously in the
        /// caller. Any exception from the team lookup is swallowed and returned as null, which Load
        /// treats as no teams.
        /// </summary>
        internal async Task<IList<PaymentOptionTeamLink>> ResolveAvailableTeams()
        {
            await Task.Yield();

            try
            {
                var teams = Global.Session.GetTeams();
                var teamList = teams
                    .Select(t => new PaymentOptionTeamLink { TeamID = t.idTeam, TeamName = t.TeamName })
                    .ToList();

                return teamList;
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// A selectable team entry attached to a payment option. Two links are equal when their TeamID
    /// matches, whatever their name or selection.
    /// </summary>
    public class PaymentOptionTeamLink : ViewModel
    {
        private bool _IsSelected;

        public int TeamID { get; set; }
        public string TeamName { get; set; }

        /// <summary>
        /// Raises the change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsSelected { get => _IsSelected; set { _IsSelected = value; RaisePropertyChanged("IsSelected"); } }

        public PaymentOptionTeamLink() { }

        /// <summary>
        /// Copy constructor that Load uses to give each option its own link objects.
        /// </summary>
        public PaymentOptionTeamLink(PaymentOptionTeamLink source)
        {
            this.TeamID = source.TeamID;
            this.TeamName = source.TeamName;
            this.IsSelected = source.IsSelected;
        }

        /// <summary>
        /// Hash and equality both use TeamID alone, so links behave as keys by team in sets and
        /// lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return this.TeamID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is PaymentOptionTeamLink)
            {
                return (obj as PaymentOptionTeamLink).TeamID == TeamID;
            }
            return false;
        }
    }

    /// <summary>
    /// Follows the same pattern as PaymentOptionTeamLink, but for users. Equality and hashing use
    /// UserID only, and the copy constructor duplicates id, name and selection.
    /// </summary>
    public class PaymentOptionUserLink : ViewModel
    {
        private bool _IsSelected;

        public int UserID { get; set; }
        public string UserName { get; set; }

        public bool IsSelected { get => _IsSelected; set { _IsSelected = value; RaisePropertyChanged("IsSelected"); } }

        public PaymentOptionUserLink() { }

        public PaymentOptionUserLink(PaymentOptionUserLink source)
        {
            this.UserID = source.UserID;
            this.UserName = source.UserName;
            this.IsSelected = source.IsSelected;
        }

        public override int GetHashCode()
        {
            return this.UserID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is PaymentOptionUserLink)
            {
                return (obj as PaymentOptionUserLink).UserID == UserID;
            }
            return false;
        }
    }
}
