/*
 * Reads a product sheet from a CSV or .xlsx file and compares each row with the catalogue product
 * that has the same ID, under the price list chosen in the combo box. It then applies the accepted
 * changes to the product list. LineInImportFile turns each data row into a dictionary keyed by
 * column letter. btnImport_Click builds a tree of ImportChangeProduct records from those rows,
 * using CompareValues and AddIfChanged, and shows the tree in icChanges. btnConfirm_Click later
 * applies the records in changeproducts, so an import has to run before Confirm does anything.
 * Confirm is enabled only after an import finds changes.
 */
using ClosedXML.Excel;
using SytaBex.Models;
using Microsoft.VisualBasic.FileIO;
using Quoter.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Telerik.Windows.Controls;

namespace Quoter.ImportExport;

public partial class ImportDialog : RadWindow
{
    /// <summary>
    /// Holds only the top-level (level 1) change records. Deeper rows hang off these as children.
    /// Import fills this list and Confirm reads it.
    /// </summary>
    List<ImportChangeProduct> changeproducts = new();
    /// <summary>
    /// Sets how many columns are read from each .xlsx row. Columns 1 to 29 are A to AC, and AC is
    /// the last column CompareValues reads (the style).
    /// </summary>
    const int ProductImportColumnCount = 29;

    public ImportDialog()
    {
        // Switches to software rendering only if the window already has an HwndSource. If it has
        // none, the check skips this.
        if (PresentationSource.FromVisual(this) is System.Windows.Interop.HwndSource source)
            source.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        InitializeComponent();

        Telerik.Windows.Controls.Navigation.RadWindowInteropHelper.SetShowInTaskbar(this, true);

        // The control is bound to this same list instance. The list sends no change notifications,
        // so the import code rebinds it after filling it.
        icChanges.ItemsSource = changeproducts;
        comboPriceList.ItemsSource = Global.Package.PriceLists;

        // SingleOrDefault throws if more than one price list is marked current, and leaves the
        // selection empty if none is.
        var pl = Global.Package.PriceLists.SingleOrDefault(p => p.IsCurrent);
        if (pl != null)
            comboPriceList.SelectedItem = pl;
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// An iterator, so the file is opened only when the caller starts enumerating. It is closed
    /// when enumeration ends. A missing file or any other extension yields no rows, so the import
    /// finds no changes.
    /// </summary>
    IEnumerable<Dictionary<string, XLCellValue>> LineInImportFile(string importFile)
    {
        if (!File.Exists(importFile))
            yield break;

        if (importFile.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
        {
            // FileShare.ReadWrite lets the file be read while another program has it open for
            // writing.
            using (var fsImport = new FileStream(importFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var tfp = new TextFieldParser(fsImport))
            {
                tfp.Delimiters = new string[] { "," };
                tfp.HasFieldsEnclosedInQuotes = true;
                tfp.TrimWhiteSpace = true;

                //Skip header
                tfp.ReadLine();

                // Only the header line is skipped. Each later record becomes one dictionary unless
                // its third field is empty.
                while (!tfp.EndOfData)
                {
                    var sVals = tfp.ReadFields();
                    // Strips non-ASCII characters from every field before the emptiness check and
                    // before the values are stored.
                    for (var i = 0; i < sVals.Length; i++)
                        sVals[i] = RemoveWeirdUnicode(sVals[i]);

                    //The product name is in column 2 - so if this is
                    //empty we are reading past the end of the file
                    if (sVals[2].SafeToString().Length == 0)
                        continue;

                    // CSV keys come from field position, so field 0 becomes "A" and field 2
                    // becomes "C". These match the letters the .xlsx branch produces.
                    Dictionary<string, ClosedXML.Excel.XLCellValue> result = new Dictionary<string, XLCellValue>();
                    for (var i = 0; i < sVals.Length; i++)
                    {
                        result.Add(IndexToColumnLetter(i), XLCellValue.FromObject(sVals[i]));
                    }
                    yield return result;
                }
            }
        }
        else if (importFile.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
        {
            using (var fsImport = new FileStream(importFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var wb = new XLWorkbook(fsImport);
                // Only the first worksheet is read. Any other sheets are ignored.
                var ws = wb.Worksheet(1); //Assume first worksheet is the one with data to import

                // RowsUsed skips empty rows. No header row is skipped here, so a header row
                // reaches the caller like any other row.
                var rows = ws.RowsUsed();

                foreach (var row in rows)
                {
                    Dictionary<string, ClosedXML.Excel.XLCellValue> result = new Dictionary<string, XLCellValue>();

                    //Colums are not sequential for each file - so we read by column
                    foreach (var cell in row.Cells(1, ProductImportColumnCount))
                    {
                        // Keys come from each cell's own address. A row therefore always offers
                        // the letters A to AC, whatever the cells contain.
                        result.Add(cell.Address.ColumnLetter, cell.Value);
                    }
                    yield return result;
                }
            }
        }
    }


    /// <summary>
    /// Go through and determine the changes to the product list
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnImport_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            //Check we have a correct price list
            var pl = comboPriceList.SelectedItem as qtPriceList;
            // A price list is needed because price columns are compared against that list's
            // prices.
            if (pl == null)
                throw new Exception("Please select a price list to update");

            // Clears earlier results so that a repeated import starts from an empty change set.
            changeproducts.Clear();

            //Store off the current hierarchy so we can
            //add child nodes to their parent as needed
            List <ImportChangeProduct> impcprodtree = new List<ImportChangeProduct>(20);

            // There is one slot per level, and slot n holds the most recent row seen at level n.
            // Level 0 rows are skipped, so slot 0 stays unused. A level of 20 or more fails when
            // the slot is assigned.
            for (short i1 = 0; i1 < 20; i1++)
                impcprodtree.Add(null!);

            ImportChangeProduct impcprod;

            foreach (var data in LineInImportFile(txtImportFile.Text))
            {
                // The level comes from column B. A blank or missing cell gives 0.
                var level = GetValue<int>("B", data);

                if (level == 0) //No level specified - must be a continuation of the previous line
                    continue;

                //If there's no modifications then we don't take any action
                if (GetValue<string>("C", data) == null || GetValue<string>("C", data).Length == 0)
                    continue;

                // The ID comes from column A. A blank ID gives 0, which cannot match an existing
                // product, so Confirm treats it as new.
                var itemid = GetValue<int>("A", data);

                impcprod = new ImportChangeProduct()
                {
                    ItemID = itemid,
                    Level = level,
                };

                var product = Global.ProductList.GetByID(impcprod.ItemID);
                // Saves the product's own price so the finally block can restore it after the
                // comparison.
                var previousPrice = product?.PriceListPrice;
                if (product == null)
                {
                    // No catalogue match, so the row is a new product named from column C.
                    impcprod.ChangeType = (int)ImportChangeItem.ImportChangeType.New;
                    impcprod.ProductName = GetValue<string>("C", data);
                }
                else
                {
                    // The catalogue product's PriceListPrice is switched to the selected price
                    // list before CompareValues, so the price columns are compared against that
                    // list, and is restored afterwards.
                    product.PriceListPrice = pl.PriceForProduct(product, false);
                    impcprod.ProductName = product.ProductName;
                }


                // Example with levels 1, 2, 3, 2, 1. The first row goes to changeproducts. The
                // level-2 row becomes its child, and the level-3 row becomes that row's child. The
                // second level-2 row also attaches to the first row, and the final level-1 row
                // starts a new top-level entry. A level-2 row before any level-1 row finds a null
                // parent, and the exception ends up in the message box.
                impcprodtree[level] = impcprod;
                if (level > 1)
                {
                    var parent = impcprodtree[level - 1];
                    parent.AddChild(impcprod);
                }
                else
                {
                    changeproducts.Add(impcprod);
                }

                // The finally block puts the price back even if a comparison throws, so the
                // catalogue is not left pointing at the chosen list.
                try
                {
                    CompareValues(product, data, impcprod);
                }
                finally
                {
                    if (product != null)
                        product.PriceListPrice = previousPrice;
                }
                impcprod.ValidateType(level);
            }

            //Remove any items from the changeproducts list if they don't add anything to the change set
            foreach (var t in changeproducts.ToArray())
            {
                if (!t.MustInclude())
                    changeproducts.Remove(t);
            }

            // Setting the source to null and then back forces the control to re-read the list,
            // because it would not notice the list's changes.
            icChanges.ItemsSource = null;
            icChanges.ItemsSource = changeproducts;

            if (changeproducts.Count > 0)
                btnConfirm.IsEnabled = true;
        }
        catch (Exception ex)
        {
            // Any failure is shown as a message. changeproducts may be left partly built.
            MessageBox.Show(ex.Message);
        }
    }


    /// <summary>
    /// A new product (p is null) records every field, blanks included. The selector is called only
    /// when p exists, because the lambdas dereference p. Blank cells reach here as the type's
    /// default. For example, a blank Monthly cell arrives as 0, and against a current value of 12.5
    /// it is recorded as a change.
    /// </summary>
    private void AddIfChanged<T>(qtProduct p, T value, ImportChangeProduct cp, Func<T> valSelector, string field, string propertyName)
    {
        var addit = false;

        if (p == null)
            addit = true;
        else
        {
            var v = valSelector();

            if (p == null)
                addit = true;
            //This is null when we are excluding the field from the update 
            //e.g. debug output so there's no value in the import
            else if (value != null || v != null)
            {
                if (typeof(T) == typeof(string))
                {
                    // For strings, null, "" and whitespace all count as equal. Other strings must
                    // match exactly, including case.
                    if (string.IsNullOrWhiteSpace(value.SafeToString()) && string.IsNullOrWhiteSpace(v.SafeToString()))
                        addit = false;
                    else
                        addit = !Object.Equals(value, v);
                }
                else if (typeof(T).IsEnum)
                {
                    try
                    {
                        // The text is parsed into the enum. If it cannot be parsed, the value is
                        // recorded as a change.
                        addit = !((T)Enum.Parse(typeof(T), value.SafeToString())).Equals(v);
                    }
                    catch (Exception)
                    { addit = true; }
                }
                else
                    addit = !value.Equals(v);
            }
        }

        if (addit)
            cp.AddChange(field, propertyName, value.SafeToString(), Quoter.ImportExport.ImportChangeItem.ImportChangeType.Changed);
    }
    /// <summary>
    /// A blank style cell leaves the style alone. Otherwise the name is resolved through
    /// GetProductStyleByName, and its name is compared with the current style's name, which may be
    /// null.
    /// </summary>
    void AddStyleIfChanged(qtProduct p, string styleName, ImportChangeProduct cp)
    {
        if (string.IsNullOrWhiteSpace(styleName))
            return;

        var newstyle = ImportChangeProduct.GetProductStyleByName(styleName, cp.ProductName);

        AddIfChanged<string?>(p, newstyle.Name, cp, () => p.ProductStyle?.Name, "Style", "ProductStyle");
    }

    /// <summary>
    /// Reads columns in a fixed order. col++ is post-increment, so the first read uses index 2
    /// ("C") and the style reads index 28 ("AC"). Inserting or moving a column here shifts every
    /// field after it.
    /// </summary>
    private void CompareValues(qtProduct p, Dictionary<string, ClosedXML.Excel.XLCellValue> vals, ImportChangeProduct cp)
    {
        var col = 2;

        //Column 1 is the Product ID - skip it

        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.ProductName, "Product Name", "ProductName");
        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.PartNumber, "Part Number", "PartNumber");
        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.ItemCode, "Item Code", "ItemCode");
        // The price getters read PriceListPrice, which btnImport_Click has switched to the
        // selected list for this call.
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.CostPrice, "Base Price", "BasePrice");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.OnceOff, "Once Off", "OnceOff");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.Monthly, "Monthly", "Monthly");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.SourceCost, "Cost", "SourceCost");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.OnceOffCost, "Once Off Cost", "OnceOffCost");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.MonthlyCost, "Monthly Cost", "MonthlyCost");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.RetailPrice, "Retail Price", "RetailPrice");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.OnceOffRetail, "Once Off Retail", "OnceOffRetail");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.MonthlyRetail, "Monthly Retail", "MonthlyRetail");
        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.Description, "Description", "Description");
        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.Type.ToString(), "Type", "Type");
        AddIfChanged(p, GetValue<bool>(IndexToColumnLetter(col++), vals), cp, () => p.Selected, "Selected", "Selected");
        AddIfChanged(p, GetValue<bool>(IndexToColumnLetter(col++), vals), cp, () => p.Mandatory, "Mandatory", "Mandatory");
        AddIfChanged(p, GetValue<double>(IndexToColumnLetter(col++), vals), cp, () => p.Quantity, "Quantity", "Quantity");
        AddIfChanged(p, GetValue<bool>(IndexToColumnLetter(col++), vals), cp, () => p.NoModifyUnits, "Fixed unit count", "NoModifyUnits");
        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.Category, "Category", "Category");
        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.TreeCategory, "Tree Category", "TreeCategory");
        AddIfChanged(p, GetValue<bool>(IndexToColumnLetter(col++), vals), cp, () => p.ShowOnQuote, "Show on Quote", "ShowOnQuote");
        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.CustomSortString, "Custom Sort String", "CustomSortString");
        AddIfChanged(p, GetValue<bool>(IndexToColumnLetter(col++), vals), cp, () => p.PriceListPrice.Disabled, "Discontinued", "PriceDisabled");
        AddIfChanged(p, GetValue<bool>(IndexToColumnLetter(col++), vals), cp, () => p.EditableDetails, "Editable Details", "EditableDetails");
        AddIfChanged(p, GetValue<bool>(IndexToColumnLetter(col++), vals), cp, () => p.EditablePrices, "Editable Prices", "EditablePrices");
        AddIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp, () => p.Tags, "Tags", "Tags");
        AddStyleIfChanged(p, GetValue<string>(IndexToColumnLetter(col++), vals), cp);
        // Sort is compared from the change record itself, not from any file column.
        AddIfChanged(p, cp.Sort, cp, () => p.Sort, "Sort", "Sort");
    }


    /// <summary>
    /// Converts a zero-based index to Excel letters in bijective base 26. Index 0 gives "A". Index
    /// 27 gives dividend 28: the first pass (27) yields 'B' and leaves 1, and the second pass (0)
    /// yields 'A', giving "AB". A negative index gives "".
    /// </summary>
    static string IndexToColumnLetter(int index)
    {
        string columnLetter = "";
        int dividend = index + 1;

        while (dividend > 0)
        {
            dividend--;
            columnLetter = (char)('A' + dividend % 26) + columnLetter;
            dividend /= 26;
        }

        return columnLetter;
    }

    /// <summary>
    /// A missing key, a blank cell or an error cell returns default(T), meaning null, 0 or false.
    /// Other cells are converted from their typed value through SafeTo, and text is cleaned first.
    /// </summary>
    T? GetValue<T>(string col, Dictionary<string, XLCellValue> vals)
    {
        if (vals.TryGetValue(col, out var value))
        {
            if (value.IsBlank || value.IsError)
                return default(T);

            if (value.IsBoolean)
                return value.GetBoolean().SafeTo<T>();

            if (value.IsDateTime)
                return value.GetDateTime().SafeTo<T>();

            if (value.IsNumber)
                return value.GetNumber().SafeTo<T>();

            if (value.IsText)
                return RemoveWeirdUnicode(value.GetText()).SafeTo<T>();

            return value.SafeTo<T>();
        }

        return default(T);
    }


    private string RemoveWeirdUnicode(string val)
    {
        if (val == null)
            return null;

        // Replaces each character outside U+0000–U+007F, except the bullet U+2022, with a space.
        // For example, "café" becomes "caf ".
        return Regex.Replace(val, @"[^\u0000-\u007F\u2022]", " ");
    }


    /// <summary>
    /// Save and update the product list and redraw the UI
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnConfirm_Click(object sender, RoutedEventArgs e)
    {
        var success = true;
        try
        {
            //Check we have a correct price list
            var pl = comboPriceList.SelectedItem as qtPriceList;
            // The selection is checked again because it can be changed after the import.
            if (pl == null)
                throw new Exception("Please select a price list to update");

            //Do the changes

            foreach (var ipr in changeproducts)
            {
                qtProduct product;
                // An ID of 0 is never looked up. It always creates a new product.
                if (ipr.ItemID != 0)
                    product = Global.ProductList.GetByID(ipr.ItemID);
                else
                    product = null;
                if (product != null)
                {
                    success = ipr.ChangeProduct(ref product, pl);
                }
                else
                {
                    // A new product is tied to the package and the chosen price list before the
                    // changes are applied. It is added to the list only after ChangeProduct
                    // returns.
                    product = new qtProduct();
                    product.m_ProductOfPackage = true;
                    product.CurrentPriceListChanged(pl);
                    product.EnsurePriceListPrice();
                    success = ipr.ChangeProduct(ref product, pl);
                    Global.ProductList.Add(product);
                }

                // Stops at the first failure. Products already changed stay changed, the steps
                // below still run, and the dialog stays open.
                if (!success)
                    break;
            }

            //Ensure all top-level products are included and visible
            foreach (var prod in Global.ProductList.Where(p => p.Type == ProductType.Product))
            {
                // Runs over every top-level product in the list, not just the imported ones.
                Global.Package.EnsureFixedProperties(prod);
            }


            foreach (qtProduct pr in Global.ProductList.Where((p) => p.Type == ProductType.Product))
            {
                pr.ReorderChildrenBySortField();
            }

            //Audit the changes
            var plname = pl.Name;
            // This counts top-level entries only. Child records are not included.
            var changecount = changeproducts.Count;
            // Any path not ending in .csv is labelled Excel.
            var importtype = txtImportFile.Text.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) ? "CSV" : "Excel";

            Global.Session.WriteAudit(new AuditLog
            {
                ActionType = AuditLog.AuditActionType.PriceImport,
                Description = $"Imported products from {importtype} file - changed {changecount} products and updated the {plname} price list"
            });
        }
        catch (Exception ex)
        {
            success = false;
            MessageBox.Show(ex.Message);
        }
        // The dialog closes only when every change succeeded and no exception occurred.
        if (success) Close();
    }

    private void btnBrowse_Click(object sender, RoutedEventArgs e)
    {
        // The filter limits the choice to the two extensions LineInImportFile reads.
        var dlg = new Microsoft.Win32.OpenFileDialog
        {
            // Set filter for file extension and default file extension 
            DefaultExt = ".csv",
            Filter = "CSV or Excel files (*.csv or *.xlsx)|*.csv;*.xlsx"
        };

        // Display OpenFileDialog by calling ShowDialog method 
        var result = dlg.ShowDialog() == true;

        // Get the selected file name and display in a TextBox.
        if (result == true)
        {
            txtImportFile.Text = dlg.FileName;
        }

    }

    private void btnUseCurrentPriceList_Click(object sender, RoutedEventArgs e)
    {
        // Same selection rule as the constructor. If no list is current, the current choice stays.
        var pl = Global.Package.PriceLists.SingleOrDefault(p => p.IsCurrent);

        if (pl != null)
            comboPriceList.SelectedItem = pl;
    }
}
