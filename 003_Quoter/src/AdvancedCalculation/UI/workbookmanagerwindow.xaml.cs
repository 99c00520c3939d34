/*
 * Dialog for editing the package's calculation workbooks: a grid lists them, and selecting one
 * loads its content. The embedded editor's current workbook is copied onto the selected entry
 * whenever the editor reports a change. Adds and deletes change the shared collection immediately,
 * but they are also tracked in two lists so Cancel can undo them and OK can pass deletions on to
 * the package.
 */
using DataObjects;
using Prism.Events;
using Quoter.Events;
using Quoter.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


using Telerik.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Controls;
using Telerik.Documents.Spreadsheet.Model;

namespace Quoter.AdvancedCalculation.UI
{
    /// <summary>
    /// Interaction logic for WorkbookManagerWindow.xaml
    /// </summary>
    public partial class WorkbookManagerWindow : RadWindow
    {
        public WorkbookManagerWindow()
        {
            InitializeComponent();
            // Bindings in the window resolve against the shared package, so the grid works on the
            // live collection, not a copy.
            DataContext = Global.Package;

            workbookEditor.WorkbookContextChanged += Editor_WorkbookChanged;
        }

        /// <summary>
        /// A workbook's content is read when it is first selected; the editor shows it once loaded.
        /// </summary>
        private async void OnWorkbook_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (workbookGrid.SelectedItem is CalculationWorkbook cw)
                await cw.LoadWorkbook();
        }

        private void Editor_WorkbookChanged(object sender, EventArgs e)
        {
            if (workbookGrid.SelectedItem is CalculationWorkbook cp)
            {
                var wb = workbookEditor.ActiveWorkbook;
                if (cp != null && wb != null)
                {
                    // Keeps the selected entry pointing at whatever workbook the editor now holds,
                    // such as one that replaced the original.
                    cp.Workbook = wb;
                }
            }
        }

        /// <summary>
        /// Both lists record changes made since the window opened. A workbook added and then
        /// deleted appears in both.
        /// </summary>
        List<CalculationWorkbook> m_addedWorksheets = new List<CalculationWorkbook>();
        List<CalculationWorkbook> m_removedWorksheets = new List<CalculationWorkbook>();

        private void OnAdd_Click(object sender, RoutedEventArgs e)
        {
            // A new entry starts with an empty Workbook, so OK serializes it even though it was
            // never loaded.
            var wb = new CalculationWorkbook() { Workbook = new Workbook() };
            Global.Package.CalculationWorkbooks.Add(wb);
            m_addedWorksheets.Add(wb);
        }

        private void OnDeleteWorkbook_Click(object sender, RoutedEventArgs e)
        {
            // If the sender yields no CalculationWorkbook, nothing happens and no prompt is shown.
            var wb = sender.GetDataContextObject<CalculationWorkbook>();
            if (wb != null)
            {
                if (MessageBox.Show($"Are you sure you want to delete this workbook: {wb.Name}?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    Global.Package.CalculationWorkbooks.Remove(wb);
                    m_removedWorksheets.Add(wb);
                }
            }
        }

        /// <summary>
        /// Removed entries are restored first and added ones removed after. A workbook added and
        /// then deleted in this session is therefore re-added and removed again, leaving it absent
        /// as before the window opened.
        /// </summary>
        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            foreach (var wb in m_removedWorksheets)
            {
                Global.Package.CalculationWorkbooks.Add(wb);
            }
            m_removedWorksheets.Clear();
            foreach (var wb in m_addedWorksheets)
            {
                Global.Package.CalculationWorkbooks.Remove(wb);
            }
            m_addedWorksheets.Clear();

            // Setting DialogResult to false lets the caller tell cancellation apart from OK.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Every workbook loaded in this window is written to XML (one that failed to load keeps its
        /// stored bytes) and marked for the next package save, while deleted ones are only recorded
        /// for deletion.
        /// </summary>
        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            foreach (var wb in Global.Package.CalculationWorkbooks.Where(w => w.Workbook != null))
            {
                wb.SaveWorkbookToXml();
                wb.IsDirty = true;
            }
            // Deletions are handed to the package here rather than at delete time, so Cancel can
            // still undo them.
            Global.Package.AddRecordsForDeletion(m_removedWorksheets);

            DialogResult = true;
            Close();
        }
    }
}
