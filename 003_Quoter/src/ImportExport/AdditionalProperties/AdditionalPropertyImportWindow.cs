/*
 * A dialog shows the additional-property rows in a grid and lets the user edit them directly or
 * round-trip them through Excel. Values reach the products only when Apply is clicked. Export and
 * import are handed to the view model, and after an import or apply the grid is rebound so cell
 * highlighting is recomputed from each row's modified state. Cells whose value differs from the
 * last committed value are painted pale yellow.
 */
using Microsoft.Win32;
using Quoter.Extensions;
using System;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Quoter.ImportExport.AdditionalProperties;

public partial class AdditionalPropertyImportWindow : RadWindow
{
    private AdditionalPropertyEditorViewModel ViewModel;
    private static readonly SolidColorBrush ModifiedCellBrush = new SolidColorBrush(Color.FromRgb(255, 255, 204));

    public AdditionalPropertyImportWindow()
    {
        InitializeComponent();
        // Obtained with "as", so ViewModel is null when the DataContext is of another type.
        ViewModel = this.DataContext as AdditionalPropertyEditorViewModel;
        HelperFunctions.ShowInTaskbar(this, $"{this.Header}");
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        // Edits that have not been applied never reach the products, and changes applied earlier
        // stay on them.
        this.DialogResult = false;
        this.Close();
    }

    private void RadGridView_Pasted(object sender, RadRoutedEventArgs e)
    {

    }

    private void RadGridView_Loaded(object sender, RoutedEventArgs e)
    {
    }

    private void GridContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        try
        {
            RadContextMenu contextMenu = (RadContextMenu)sender;
            GridViewCell cell = contextMenu.GetClickedElement<GridViewCell>();

            if (cell != null)
            {
                // Moves the selection to the right-clicked cell so menu commands act on that cell
                // rather than on an earlier selection. Any failure is swallowed so the menu still
                // opens.
                gridView.SelectedCells.Clear();
                cell.IsCurrent = true;
                cell.IsSelected = true;
                gridView.SelectedCells.Add(new GridViewCellInfo(cell));
            }
        }
        catch (Exception) { }
    }

    private void Accept_Click(object sender, RoutedEventArgs e)
    {
        // After Commit each row's snapshot equals its values, so the rebind clears every
        // highlight. The cancel button becomes Close because nothing is left to discard.
        ViewModel.ApplyChanges();
        gridView.Rebind();
        btnCancel.Text = "Close";
    }

    private void ExportToExcel_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "Excel Files (*.xlsx)|*.xlsx",
                DefaultExt = ".xlsx",
                FileName = "AdditionalProperties"
            };

            if (dlg.ShowDialog() == true)
            {
                ViewModel.ExportToExcel(dlg.FileName);
                MessageBox.Show("Export completed successfully.", "Export", MessageBoxButton.OK, MessageBoxImage.Information);
				MyExtensions.OpenFileInDefaultApp(dlg.FileName);
			}
		}
        catch (Exception ex)
        {
            MessageBox.Show("Export failed: " + ex.Message, "Export Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void ImportFromExcel_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = "Excel Files (*.xlsx)|*.xlsx",
                DefaultExt = ".xlsx"
            };

            if (dlg.ShowDialog() == true)
            {
                int updatedCount = ViewModel.ImportFromExcel(dlg.FileName);
                // Rebinding shows the imported values and lets CellLoaded highlight them, but they
                // live only in the rows until Apply.
                gridView.Rebind();
                MessageBox.Show($"Import completed. {updatedCount} value(s) updated.\nReview the changes and click 'Apply Changes' to save.",
                    "Import", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (InvalidOperationException ex)
        {
            // This type carries the view model's validation messages and is shown as a warning.
            // Other failures, such as an unreadable file, fall through to the error box.
            MessageBox.Show("The selected file cannot be imported:\n\n" + ex.Message, "Import Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Import failed: " + ex.Message, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // Highlight modified cells when they're loaded into view
    private void GridView_CellLoaded(object sender, CellEventArgs e)
    {
        if (e.Cell is GridViewCell cell)
            this.ApplyModifiedCellHighlight(cell);
    }

    // Highlight a cell immediately when the user finishes editing it
    private void GridView_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
    {
        // e.Cell is the editor cell that ended editing
        var cell = e.Cell;
        if (cell != null)
            this.ApplyModifiedCellHighlight(cell);
    }

    // -------------------------------------------------------------------------
    // Cell dirty highlighting
    // -------------------------------------------------------------------------

    private void ApplyModifiedCellHighlight(GridViewCell cell)
    {
        if (cell.DataContext is DataRow dataRow
            && cell.Column is GridViewBoundColumnBase column)
        {
            // The column's UniqueName must equal the row's safe property name for the lookup to
            // find a value.
            string columnName = column.UniqueName;
            if (dataRow.IsModified(columnName))
            {
                cell.Background = ModifiedCellBrush;
            }
            else
            {
                // ClearValue restores the styled background instead of painting a colour, so an
                // unmodified cell drops any leftover highlight.
                cell.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
            }
        }
    }
}
