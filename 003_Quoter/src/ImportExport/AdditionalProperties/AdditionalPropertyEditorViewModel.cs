/*
 * Backs the editor grid for additional product properties by building one editable DataRow per
 * top-level product and listing the property names of those products as columns. It moves values
 * between those rows and an .xlsx sheet. Export writes the rows out, while import validates the
 * whole sheet first and only then writes changed cells into the rows, leaving the products
 * untouched. ApplyChanges is the step that commits row values back to the products, so imported
 * values persist only after it runs.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace Quoter.ImportExport.AdditionalProperties;

public class AdditionalPropertyEditorViewModel : ViewModelBase
{
    /// <summary>
    /// Built once in the constructor; Products is re-queried on every access, so the two can drift
    /// if the global list changes.
    /// </summary>
    private readonly List<DataRow> m_Rows;
    /// <summary>
    /// Caps each list of unknown columns, unknown ProductIDs and row messages during validation, so
    /// a badly broken file still yields a bounded message.
    /// </summary>
    private const int MaxValidationErrors = 10;

    public AdditionalPropertyEditorViewModel()
    {
        // First, enumerate the list of parent products...
        m_Rows = [];
        foreach (var p in this.Products)
        {
            m_Rows.Add(new DataRow(p));
        }
    }

    public IEnumerable<qtProduct> Products
    {
        get
        {
            // Only top-level products (Parent == null) appear here, so child products get no row
            // and add no columns.
            return Global.ProductList
                .Where( p => p.Parent == null );
        }
    }

    public IEnumerable<string> AdditionalProperties
    {
        get
        {
            // This makes sure that the properties are unique and that they are in the same order each time
			HashSet<string> properties = [];
			List<string> result = [];
			// Order is product order, then Sort within a product, and the first occurrence of a
			// trimmed name wins. If product A has Width (sort 1) and Color (sort 2) and B has
			// Color and Finish, the result is Width, Color, Finish. The HashSet uses the default
			// comparer, so names differing only in case become separate columns.
			foreach (var p in this.Products)
			{
				foreach (string name in p.CustomProperties
					.Where(o => !string.IsNullOrWhiteSpace(o.Name))
					.OrderBy(o => o.Sort)
					.Select(o => o.Name.Trim()))
				{
					if (properties.Add(name))
						result.Add(name);
				}
			}

			return result;
		}
    }

    public IEnumerable<DataRow> Rows
    {
        get
        {
            return m_Rows;
        }
    }

    internal void ApplyChanges()
    {
        // Each row writes only values that differ from its product's properties and then resets
        // its own modified state.
        foreach (var row in m_Rows)
        {
            row.Commit();
        }
    }

    internal void ExportToExcel(string filePath)
    {
        // Materialised once so the header loop and the data loop use the same column order and
        // count.
        var columns = this.AdditionalProperties.ToList();

        using (var wb = new XLWorkbook())
        {
            var ws = wb.Worksheets.Add("Additional Properties");

            // Headers ...
            ws.Cell(1, 1).Value = "ProductID";
            ws.Cell(1, 2).Value = "ProductName";
            ws.Cell(1, 3).Value = "PartNumber";
            for (int c = 0; c < columns.Count; c++)
            {
                ws.Cell(1, 4 + c).Value = columns[c];
            }

            // Style the header row: bold + shade (header rows are locked)
            var headerRange = ws.Range(1, 1, 1, 3 + columns.Count);
            headerRange.Style.Font.Bold = true;
            headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
            headerRange.Style.Protection.Locked = true;

            // Data ...
            int r = 2;
            foreach (var row in m_Rows)
            {               
                ws.Cell(r, 1).Value = row.Product.idProduct;
                ws.Cell(r, 2).Value = row.Product.ProductName ?? string.Empty;
                ws.Cell(r, 3).Value = row.Product.PartNumber ?? string.Empty;
                // Lock the product and part number columns: these are reference data, not editable
                ws.Cell(r, 1).Style.Protection.Locked = true;
                ws.Cell(r, 2).Style.Protection.Locked = true;
                ws.Cell(r, 3).Style.Protection.Locked = true;
                ws.Cell(r, 1).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                ws.Cell(r, 2).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                ws.Cell(r, 3).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                for (int c = 0; c < columns.Count; c++)
                {
                    // Rows are keyed by the safe name, so the header shows the real property name
                    // while the lookup uses the slash-free form. A product lacking the property
                    // gets an empty cell.
                    string safeName =DataRow.SafeName(columns[c]);
                    object val = row[safeName];
                    ws.Cell(r, 4 + c).Value = val?.ToString() ?? string.Empty;

                    // Unlock only the additional property columns so they're editable
                    ws.Cell(r, 4 + c).Style.Protection.Locked = false;
                }

                r++;
            }

            ws.Columns().AdjustToContents();

            // Protect the sheet so locked cells can't be edited; unlocked cells remain editable.
            // No protection password is set: the user should be able to unprotect the sheet freely.
            ws.Protect(XLProtectionAlgorithm.Algorithm.SimpleHash)
              .AllowElement(XLSheetProtectionElements.SelectUnlockedCells, true);

            wb.SaveAs(filePath);
        }
    }

    internal int ImportFromExcel(string filePath)
    {
        int updatedCount = 0;

        // Opened read-only with FileShare.ReadWrite so the file can be read while another program
        // holds it open for editing.
        using (var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
        using (var wb = new XLWorkbook(stream))
        {
            var ws = wb.Worksheet(1);

            // Read header row: column 1 = ProductID, column 2 = ProductName (ignored),
            // column 3 = PartNumber (ignored), columns 4+ = additional property names
            var headerRow = ws.Row(1);
            var columnMap = new Dictionary<int, string>();
            // LastCellUsed is null on an empty header row. The fallback of 0 makes the loop run
            // zero times, which leaves no property columns.
            int lastCol = headerRow.LastCellUsed()?.Address.ColumnNumber ?? 0;
            for (int c = 4; c <= lastCol; c++)
            {
                string colName = headerRow.Cell(c).GetString().Trim();
                if (!string.IsNullOrEmpty(colName))
                {
                    columnMap[c] = colName;
                }
            }

            // Validate the file before attempting to import
            var validationErrors = this.ValidateImportFile(ws, columnMap);
            if (validationErrors.Count > 0)
            {
                // All validation messages are joined into one exception. Nothing has been written
                // to the rows yet, so a rejected file leaves them untouched.
                throw new InvalidOperationException(string.Join(Environment.NewLine, validationErrors));
            }

            // Read data rows
            var dataRows = ws.RowsUsed().Skip(1); // skip header row
            foreach (var xlRow in dataRows)
            {
                // Column 1 is the ProductID
                var idCell = xlRow.Cell(1);
                if (idCell.IsEmpty())
                {
                    continue;
                }
                int productId;
                // A numeric cell is cast to int, which truncates a value such as 12.7 to 12. A
                // text cell must parse as a whole integer, or the row is skipped.
                if (idCell.Value.IsNumber)
                    productId = (int)idCell.Value.GetNumber();
                else if (!int.TryParse(idCell.GetString(), out productId))
                    continue;

                var dataRow = m_Rows.FirstOrDefault(r => r.Product.idProduct == productId);
                if (dataRow == null)
                {
                    continue;
                }

                foreach (var kvp in columnMap)
                {
                    string propName = kvp.Value;
                    string safeName = DataRow.SafeName(propName);
                    // Skips a column the product doesn't have, so an import never adds a new
                    // property to a product.
                    if (!dataRow.PropertyMap.ContainsKey(safeName))
                    {
                        continue;
                    }

                    string newValue = xlRow.Cell(kvp.Key).GetString();
                    string currentValue = dataRow[safeName]?.ToString() ?? string.Empty;
                    // Ordinal comparison against the current text, with null treated as empty.
                    // updatedCount counts changed cells, not rows, so one row with three changed
                    // properties adds 3.
                    if (!string.Equals(currentValue, newValue))
                    {
                        dataRow[safeName] = newValue;
                        updatedCount++;
                    }
                }
            }
        }

        return updatedCount;
    }

    /// <summary>
    /// Returns an empty list when the sheet can be imported. Header names must match
    /// AdditionalProperties exactly, and both sides are trimmed.
    /// </summary>
    private List<string> ValidateImportFile(IXLWorksheet ws, Dictionary<int, string> columnMap)
    {
        var errors = new List<string>();
        var knownProperties = new HashSet<string>(this.AdditionalProperties);

        // Check for property columns that don't match any known property
        var unknownColumns = new List<string>();
        foreach (var kvp in columnMap)
        {
            if (!knownProperties.Contains(kvp.Value))
            {
                unknownColumns.Add(kvp.Value);
            }
        }
        if (unknownColumns.Count > 0)
        {
            var preview = unknownColumns.Take(MaxValidationErrors);
            string extra = unknownColumns.Count > MaxValidationErrors
                ? $", and {unknownColumns.Count - MaxValidationErrors} more"
                : string.Empty;
            errors.Add("The following columns do not match any known additional properties: " + string.Join(", ", preview) + extra);
        }

        // Check for unrecognized ProductIDs
        var dataRows = ws.RowsUsed().Skip(1);
        var knownProductIDs = new HashSet<int>(m_Rows.Select(r => r.Product.idProduct));
        // Counts used rows from 2 for the messages. errorCount tracks every row problem, but only
        // the first MaxValidationErrors blank, non-numeric or zero IDs get their own message.
        int rowNum = 1; // header is row 1
        var unknownProductIDs = new List<string>();
        int errorCount = 0;
        foreach (var xlRow in dataRows)
        {
            rowNum++;
            var idCell = xlRow.Cell(1);
            if (idCell.IsEmpty() || string.IsNullOrWhiteSpace(idCell.GetString()))
            {
                if (errorCount < MaxValidationErrors) errors.Add($"Row {rowNum}: ProductID is blank or empty.");
                errorCount++;
                continue;
            }
            int productId;
            if (idCell.Value.IsNumber)
                productId = (int)idCell.Value.GetNumber();
            else if (!int.TryParse(idCell.GetString(), out productId))
            {
                if (errorCount < MaxValidationErrors) errors.Add($"Row {rowNum}: ProductID '{idCell.GetString()}' is not a valid number.");
                errorCount++;
                continue;
            }
            if (productId == 0)
            {
                if (errorCount < MaxValidationErrors) errors.Add($"Row {rowNum}: ProductID is zero.");
                errorCount++;
            }
            else if (!knownProductIDs.Contains(productId))
            {
                // Unknown IDs go into one summary line that is capped separately, but each one
                // still adds to errorCount.
                if (unknownProductIDs.Count < MaxValidationErrors) unknownProductIDs.Add($"{productId} (row {rowNum})");
                errorCount++;
            }
        }
        if (unknownProductIDs.Count > 0)
        {
            errors.Add("The following ProductIDs do not match any products: " + string.Join(", ", unknownProductIDs));
        }
        // For example, 12 blank ProductID cells give 10 row messages followed by "... and 2 more
        // row error(s) not shown."
        if (errorCount > MaxValidationErrors)
        {
            errors.Add($"... and {errorCount - MaxValidationErrors} more row error(s) not shown.");
        }

        return errors;
    }
}
