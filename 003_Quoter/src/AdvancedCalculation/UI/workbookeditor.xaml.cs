/*
 * Wraps a Telerik RadSpreadsheet in a user control whose ribbon, application menu and formula bar
 * can be hidden through boolean properties, and each of those setters reapplies all three
 * visibilities at once. The control takes its workbook from its DataContext when that context is a
 * Workbook. It exposes the spreadsheet's current workbook and worksheet editor to its own
 * assembly. Whenever the spreadsheet reports a workbook change, it raises WorkbookContextChanged
 * so a host can pick up the new instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Spreadsheet.Worksheets;
using Telerik.Documents.Spreadsheet.Model;
using DocsFormats = Telerik.Documents.Spreadsheet.FormatProviders;

namespace Quoter.AdvancedCalculation.UI
{
    /// <summary>
    /// Interaction logic for WorkbookEditor.xaml
    /// </summary>
    public partial class WorkbookEditor : UserControl
    {
        private bool m_bAllowOpen = true;
        public bool AllowOpen
        {
            get { return m_bAllowOpen; }
            set
            {
                m_bAllowOpen = value;
                UpdateVisibility();
            }
        }

        private bool m_bAllowSave = true;
        public bool AllowSave
        {
            get { return m_bAllowSave; }
            set
            {
                m_bAllowSave = value;
                UpdateVisibility();
            }
        }

        /// <summary>
        /// Every flag starts true, so all parts stay visible unless the host turns them off.
        /// </summary>
        private bool m_bShowRibbon = true;
        public bool ShowRibbon
        {
            get { return m_bShowRibbon; }
            set
            {
                m_bShowRibbon = value;
                UpdateVisibility();
            }
        }

        private bool m_bShowApplicationMenu = true;
        public bool ShowApplicationMenu
        {
            get { return m_bShowApplicationMenu; }
            set
            {
                m_bShowApplicationMenu = value;
                UpdateVisibility();
            }
        }

        private bool m_bShowFormulaBar = true;
        public bool ShowFormulaBar
        {
            get { return m_bShowFormulaBar; }
            set
            {
                m_bShowFormulaBar = value;
                UpdateVisibility();
            }
        }

        public WorkbookEditor()
        {
            // needed for .xlsx saving
            Telerik.Documents.Spreadsheet.FormatProviders.WorkbookFormatProvidersManager.RegisterFormatProvider(new Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx.XlsxFormatProvider());

            // InitializeComponent must come first, because UpdateVisibility touches ribbonView,
            // appMenu and formulaBar, which the XAML creates.
            InitializeComponent();
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            this.ribbonView.Visibility = m_bShowRibbon ? Visibility.Visible : Visibility.Collapsed;
            this.appMenu.Visibility = m_bShowApplicationMenu ? Visibility.Visible : Visibility.Collapsed;
            this.formulaBar.Visibility = m_bShowFormulaBar ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Reads the spreadsheet's live workbook each time instead of caching it, so callers see
        /// any replacement the spreadsheet has made.
        /// </summary>
        internal Workbook ActiveWorkbook
        {
            get { return radSpreadsheet.Workbook; }
        }

        internal RadWorksheetEditor ActiveEditor
        {
            get { return radSpreadsheet.ActiveWorksheetEditor; }
        }

        internal event EventHandler WorkbookContextChanged;

        /// <summary>
        /// A null DataContext is ignored, so clearing the context leaves the current workbook on
        /// screen.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // The as-cast gives null for a non-Workbook value. The inner type check then keeps
                // such a value from being assigned, and an equal reference skips a redundant
                // reassignment.
                if (radSpreadsheet.Workbook != e.NewValue as Telerik.Documents.Spreadsheet.Model.Workbook)
                {
                    if (e.NewValue is Telerik.Documents.Spreadsheet.Model.Workbook)
                        radSpreadsheet.Workbook = e.NewValue as Telerik.Documents.Spreadsheet.Model.Workbook;
                }
            }
        }
        /// <summary>
        /// Forwards the spreadsheet's change with null event args, so handlers must not rely on the
        /// args.
        /// </summary>
        private void radSpreadsheet_WorkbookChanged(object sender, EventArgs e)
        {
            if (WorkbookContextChanged != null)
                WorkbookContextChanged(this, null);
        }
    }
}
