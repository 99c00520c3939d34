/*
 * Code-behind for a dialog that links a product's calculation fields to workbook cells. The user
 * toggles each field's direction and, after pressing a field's pick button, clicks a cell; the
 * selection and mouse handlers on the active worksheet editor then store that sheet and cell
 * address on the field and mark the product dirty. Handlers move to each new editor as the active
 * sheet changes. Choosing a workbook loads it before the spreadsheet shows it.
 */
using DataObjects;
using SytaBex.Models;
using LazyCache;
using Prism.Events;
using Quoter.Extensions;
using System;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TB.ComponentModel;
using Telerik.Documents.Spreadsheet.Model;
using Telerik.Documents.Spreadsheet.Utilities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Spreadsheet.Worksheets;
using Telerik.Documents.Spreadsheet.Formatting;
using Telerik.Documents.Spreadsheet.Expressions.Functions;
using Telerik.Documents.Spreadsheet.Expressions;
using Telerik.Windows.Data;
using System.Data.Common;

namespace Quoter.AdvancedCalculation.UI
{
	/// <summary>
	/// Interaction logic for ProductCalculationSetupDialog.xaml
	/// </summary>
	public partial class ProductCalculationSetupDialog
	{
		/// <summary>
		/// selectionMode and selectionField together describe a pending cell pick; the handlers act
		/// only when both are set.
		/// </summary>
		private bool selectionMode = false;
		/// <summary>
		/// The worksheet editor whose events are currently subscribed.
		/// </summary>
		private RadWorksheetEditor? editor = null;
		private CalcField? selectionField = null;
		public ProductCalculationSetupDialog()
		{
			InitializeComponent();
			radSpreadsheet.ActiveSheetEditorChanged += ActiveSheetEditorChanged;
			AttachToSelectionChanges();
		}

		private void OnDirectionToggle_Click(object sender, RoutedEventArgs e)
		{
			var context = sender.GetDataContextObject<CalcField>();
			if (context != null)
			{
				// Cycles the direction forward and wraps back to None after Output.
				context.Direction++;
				if (context.Direction > CalcFieldDirection.Output) context.Direction = CalcFieldDirection.None;
			}

			var ctx = DataContext as qtProduct;
			if (ctx != null)
			{
				// A product counts as calculated while at least one field has a direction other
				// than None.
				ctx.IsCalculated = ctx.CalcCollection.CalculationFields.Any(f => f.Direction != CalcFieldDirection.None);
				// The fields are stored in CalculationString, which raises no change of its own.
				ctx.IsDirty = true;
			}
		}

		private void OnPickCell_Click(object sender, RoutedEventArgs e)
		{
			// Hand cursors show pick mode, and ForceCursor keeps the editor's child elements from
			// showing their own cursors.
			Cursor = Cursors.Hand;
			radSpreadsheet.Cursor = Cursors.Hand;
			if (editor != null)
			{
				editor.Cursor = Cursors.Hand;
				editor.ForceCursor = true;
			}

			selectionMode = true;
			// The field comes from the button's data context; if it is null, the handlers ignore
			// clicks.
			selectionField = sender.GetDataContextObject<CalcField>();
		}

		/// <summary>
		/// The chosen workbook's content is read (once) before the spreadsheet shows it.
		/// </summary>
		private async void OnWorkbook_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Only the first newly selected item is used, and only when it is a calculation
			// workbook; if loading leaves Workbook null, the spreadsheet keeps its current
			// workbook.
			if (e.AddedItems != null && e.AddedItems.Count > 0 && e.AddedItems[0] is CalculationWorkbook cw)
			{
				await cw.LoadWorkbook();
				if (cw.Workbook != null)
					radSpreadsheet.Workbook = cw.Workbook;
			}
		}

		private void ActiveSheetEditorChanged(object? sender, EventArgs e)
		{
			AttachToSelectionChanges();
		}

		private void AttachToSelectionChanges()
		{
			// Unsubscribing from the previous editor first stops a sheet switch from leaving
			// handlers on an old editor or attaching them twice.
			if (editor != null)
			{
				editor.Selection.SelectionChanged -= SelectionChanged;
				editor.PreviewMouseLeftButtonDown -= EditorMouseDown;
			}

			editor = radSpreadsheet.ActiveWorksheetEditor;
			if (editor != null)
			{
				editor.Selection.SelectionChanged += SelectionChanged;
				editor.PreviewMouseLeftButtonDown += EditorMouseDown;
			}
		}

		private void SelectionChanged(object? sender, EventArgs e)
		{
			if (editor != null)
			{
				if (selectionMode && selectionField != null)
				{
					ProcessCellClick(true);
				}
			}
		}

		/// <summary>
		/// Covers a click on the cell that is already active: the mouse point is shifted by the
		/// scroll offsets and a fixed margin, mapped to a cell index, and recorded only if it
		/// matches the active cell.
		/// </summary>
		private void EditorMouseDown(object? sender, EventArgs e)
		{
			if (editor != null)
			{
				if (selectionMode && selectionField != null)
				{
					var p = Mouse.GetPosition(radSpreadsheet);
					p.Offset(editor.ActivePresenter.HorizontalOffset * -1 - 20, editor.ActivePresenter.VerticalOffset * -1 - 20);
					var clickIndex = editor.ActivePresenter.GetCellIndexFromViewPoint(p);
					if (clickIndex == editor.Selection.ActiveCellIndex)
					{
						ProcessCellClick(true);
					}
				}
			}
		}

		private void ProcessCellClick(bool resetSelectionMode)
		{
			// Relies on editor and selectionField being set, which both callers check first; the
			// address is in A1 style, so row 0, column 1 gives B1.
			selectionField.Sheet = radSpreadsheet.ActiveWorksheet.Name;
			selectionField.Cell = NameConverter.ConvertCellIndexToName(editor.Selection.ActiveCellIndex);
			if (DataContext is qtProduct product)
				product.IsDirty = true;

			if (resetSelectionMode)
			{
				selectionMode = false;
				Cursor = Cursors.Arrow;
				editor.Cursor = Cursors.Arrow;
				editor.ForceCursor = false;
				radSpreadsheet.Cursor = Cursors.Arrow;
			}
		}

		private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var ctx = e.NewValue as qtProduct;
			if (ctx != null)
			{
				// A product without a workbook gets the package's first one, or stays null when
				// the package has none.
				if (ctx.CalculationWorkbook == null)
					ctx.CalculationWorkbook = Global.Package.CalculationWorkbooks.FirstOrDefault();
			}
		}
	}
}
