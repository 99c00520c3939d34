// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Spreadsheet): RadSpreadsheet, its worksheet editor, formula bar and ribbon galleries.
using System.Windows;
using System.Windows.Controls;
using Telerik.Documents.Spreadsheet.Model;
using Telerik.Windows.Controls.Spreadsheet.Worksheets;

namespace Telerik.Windows.Controls.Spreadsheet.Worksheets
{
    public class Selection
    {
        /// <summary>The cell that has the focus (A1 until the user moves it).</summary>
        public CellIndex ActiveCellIndex { get; set; } = new CellIndex(0, 0);

        public event EventHandler SelectionChanged;
    }

    public class WorksheetEditorPresenter
    {
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }

        /// <summary>The cell under a point of the view; the stand-in lays out no cells, so no point hits one.</summary>
        public CellIndex GetCellIndexFromViewPoint(System.Windows.Point point) => null;
    }

    /// <summary>The editor of one worksheet inside RadSpreadsheet.</summary>
    public class RadWorksheetEditor : Control
    {
        public Selection Selection { get; } = new Selection();
        public WorksheetEditorPresenter ActivePresenter { get; } = new WorksheetEditorPresenter();
    }
}

namespace Telerik.Windows.Controls.Spreadsheet.Controls
{
    public class RadSpreadsheetFormulaBar : Control
    {
        public static readonly DependencyProperty RadSpreadsheetProperty =
            DependencyProperty.Register(nameof(RadSpreadsheet), typeof(RadSpreadsheet), typeof(RadSpreadsheetFormulaBar));

        public RadSpreadsheet RadSpreadsheet { get => (RadSpreadsheet)GetValue(RadSpreadsheetProperty); set => SetValue(RadSpreadsheetProperty, value); }
    }

    public class ThemeGallery : Control
    {
    }

    public class ColorGallery : Control
    {
    }

    public class FontGallery : Control
    {
    }
}

namespace Telerik.Windows.Controls
{
    public class RadSpreadsheet : Control
    {
        /// <summary>A blank workbook until another is set.</summary>
        private Workbook workbook = new Workbook();
        private RadWorksheetEditor activeWorksheetEditor = new RadWorksheetEditor();

        public Workbook Workbook
        {
            get => workbook;
            set
            {
                if (workbook == value) return;
                workbook = value;
                WorkbookChanged?.Invoke(this, EventArgs.Empty);
                ActiveWorksheetEditor = value == null ? null : new RadWorksheetEditor();
            }
        }

        /// <summary>The worksheet shown: the workbook's active sheet.</summary>
        public Worksheet ActiveWorksheet => workbook?.ActiveWorksheet;

        public RadWorksheetEditor ActiveWorksheetEditor
        {
            get => activeWorksheetEditor;
            private set
            {
                activeWorksheetEditor = value;
                ActiveSheetEditorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler WorkbookChanged;
        public event EventHandler ActiveSheetEditorChanged;
    }
}
