/*
 * Writes every product in Global.ProductList, each followed by its children depth-first, to a CSV
 * file or an Excel workbook at a path the user picks in a save dialog. Export runs the fixed
 * sequence: choose the path, open the output, write the header row, write the rows, close or save,
 * then open the file. Open, write and close all branch on Format and share the stream, writer,
 * workbook and worksheet fields, so those steps must run in that order within one Export call.
 * Each column's value comes either from a header-to-lambda map or from a same-named readable and
 * writable property.
 */
using ClosedXML.Excel;
using SytaBex.Models;
using CommonExtensions;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Quoter.ImportExport
{
    internal class ProductExporter
    {
        internal enum ExportFormat
        {
            CSV,
            XLSX
        }

        /// <summary>
        /// Export overwrites this before showing the dialog, so the dialog filter and the output
        /// type always agree.
        /// </summary>
        internal ExportFormat Format { get; set; } = ExportFormat.CSV;

        // Fixed column headers
        private const string _Headers = "ProductNumber,Level,Name,PartNumber,ItemCode,BasePrice,OnceOff,Monthly,CostPrice,OnceOffCost,MonthlyCost,Retail,OnceOffRetail,MonthlyRetail,Description,Type,Selected,Mandatory,Quantity,FixedUnitCount,Category,TreeCategory,ShowOnQuote,CustomSortString,Discontinued,EditableDetails,EditablePrices,Tags,Style";

        /// <summary>
        /// The header string's order is the column order in both formats, 29 columns in all, and
        /// WriteProduct walks this array so each row lines up with the header row.
        /// </summary>
        private static readonly string[] _HeaderArray = _Headers.Split(',');
        /// <summary>
        /// Keeps only properties whose type is a primitive or a string, which excludes decimal,
        /// enum and class-typed properties. A header that needs such a value has to be in the
        /// remapping table.
        /// </summary>
        private static readonly PropertyInfo[] _Properties = typeof(qtProduct).GetProperties().Where(p => p.CanRead && p.CanWrite && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string))).ToArray();
        /// <summary>
        /// Entries here take priority over the property lookup. Most of the price headers read from
        /// PriceToEdit rather than from a product property of the same name.
        /// </summary>
        private static readonly Dictionary<string, Func<qtProduct, object>> _PropertyHeaderRemapping = new Dictionary<string, Func<qtProduct, object>>
        {
            { "ProductNumber", p => p.idProduct },
            { "Name", p => p.ProductName },
            { "Level", p => p.ParentCount + 1 },
            { "Type", p => p.Type },
            { "FixedUnitCount", p => p.NoModifyUnits },
            { "Discontinued", p => p.PriceToEdit.Disabled },
            { "BasePrice", p => p.PriceToEdit.CostPrice},
            { "Monthly", p => p.PriceToEdit.Monthly },
            { "OnceOff", p => p.PriceToEdit.OnceOff },
            { "CostPrice", p => p.PriceToEdit.SourceCost},
            { "OnceOffCost", p => p.PriceToEdit.OnceOffCost },
            { "MonthlyCost", p => p.PriceToEdit.MonthlyCost },
            { "Retail", p => p.PriceToEdit.RetailPrice },
            { "OnceOffRetail", p => p.PriceToEdit.OnceOffRetail },
            { "MonthlyRetail", p => p.PriceToEdit.MonthlyRetail },
            { "ItemCode", p => p.ItemCode },
            { "Style", p => p.ProductStyle?.Name }
        };

        /// <summary>
        /// Only the CSV pair or the Excel pair of the fields below is set, depending on Format, and
        /// those fields remain set after Export returns.
        /// </summary>
        private string _ExportFilePath;
        private FileStream _ExportCSVStream;
        private StreamWriter _ExportCSVStreamWriter;
        private XLWorkbook _ExportExcelWorkbook;
        private IXLWorksheet _ExportExcelWorksheet;

        internal async Task Export(ExportFormat format)
        {
            try
            {
                Format = format;
                // The save dialog is shown on the UI thread through the dispatcher. A cancelled
                // dialog returns null, which skips the whole export.
                _ExportFilePath = await Application.Current.Dispatcher.InvokeAsync(() => GetExportPath());
                if(!string.IsNullOrEmpty(_ExportFilePath))
                {
                    OpenOutput();
                    await WriteHeaders();
                    await WriteRows();
                    await CloseOutput();
                    LaunchOutputFile();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above ends the export at that point and is reported in
                // a message box on the UI thread.
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show("An error occurred while exporting the products: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error));
            }
        }

        private void OpenOutput()
        {
            switch (Format)
            {
                case ExportFormat.CSV:
                    // FileMode.Create replaces an existing file at the chosen path.
                    _ExportCSVStream = new FileStream(_ExportFilePath, FileMode.Create);
                    _ExportCSVStreamWriter = new StreamWriter(_ExportCSVStream);
                    break;
                case ExportFormat.XLSX:
                    _ExportExcelWorkbook = new XLWorkbook();
                    _ExportExcelWorksheet = _ExportExcelWorkbook.AddWorksheet("Products");
                    break;
            }
        }

        private async Task CloseOutput()
        {
            switch (Format)
            {
                case ExportFormat.CSV:
                    await _ExportCSVStreamWriter.FlushAsync();
                    _ExportCSVStreamWriter.Close();
                    _ExportCSVStream.Close();
                    break;
                case ExportFormat.XLSX:
                    // Nothing reaches disk in XLSX mode until this call, because every cell is
                    // held in memory until then.
                    _ExportExcelWorkbook.SaveAs(_ExportFilePath);
                    break;
            }
        }

        private void LaunchOutputFile()
        {
            if (string.IsNullOrEmpty(_ExportFilePath))
                return;
            _ExportFilePath.OpenFileInDefaultApp();            
        }

        private async Task WriteHeaders()
        {
            switch (Format)
            {
                case ExportFormat.CSV:
                    // Excel reads a leading "sep=," line as its field-separator directive, so the
                    // header names are on the second line of the file.
                    await _ExportCSVStreamWriter.WriteLineAsync("sep=,");
                    await _ExportCSVStreamWriter.WriteLineAsync(_Headers);
                    break;
                case ExportFormat.XLSX:                    
                    int col = 1;
                    // Headers go in row 1, columns 1 to 29. This makes row 1 used before any
                    // product row is computed.
                    foreach(var header in _Headers.Split(','))
                    {
                        _ExportExcelWorksheet.Cell(1, col++).SetValue(header);
                    }
                    break;
            }
        }

        private async Task WriteRows()
        {
            // Only top-level entries are visited here. Children are written by the recursion
            // inside WriteProduct.
            foreach (var product in Global.ProductList)
            {               
                if (product is null)
                    continue;
                await WriteProduct(product);
            }    
        }

        private async Task WriteProduct(qtProduct product)
        {
            if (product is null)
                return;

            int col = 1;            
            // In XLSX mode the next row is the one after the last used row, so the first product
            // lands in row 2 and each child follows its parent. In CSV mode the worksheet is null,
            // so row is 1 and goes unused.
            int row = (_ExportExcelWorksheet?.LastRowUsed().RowNumber() ?? 0) + 1;

            bool first = true;
            foreach (var header in _HeaderArray)
            {
                // A comma is written before every field except the first, so a row ends without a
                // trailing comma.
                if (!first && Format == ExportFormat.CSV)
                    await _ExportCSVStreamWriter.WriteAsync(",");
                first = false;

                var value = ValueForField(product, header);
                string stringvalue = value?.ToString() ?? string.Empty;
                switch (Format)
                {
                    case ExportFormat.CSV:
                        // Quotes are doubled first, and a field containing a comma, CR, LF or
                        // quote is then wrapped in quotes. For example, a"b,c becomes a""b,c and
                        // then "a""b,c".
                        if (stringvalue.Contains("\""))
                            stringvalue = stringvalue.Replace("\"", "\"\"");
                        if (stringvalue.Contains(",") || stringvalue.Contains("\r") || stringvalue.Contains("\n") || stringvalue.Contains("\""))
                            stringvalue = "\"" + stringvalue + "\"";
                        await _ExportCSVStreamWriter.WriteAsync(stringvalue);
                        break;
                    case ExportFormat.XLSX:                        
                        // The raw value, not its string form, is stored, so numbers and booleans
                        // keep their types in the cell.
                        _ExportExcelWorksheet.Cell(row, col++).SetValue(XLCellValue.FromObject(value));
                        break;
                }
            }
            if (Format == ExportFormat.CSV)
                await _ExportCSVStreamWriter.WriteLineAsync();

            // Each child is written right after its parent, before the parent's next sibling, so
            // the Level column (ParentCount + 1) shows where the row sits in the tree.
            foreach (var child in product.Children)
            {
               await WriteProduct(child);
            }
        }

        private object ValueForField(qtProduct product, string fieldName)
        {
            if (_PropertyHeaderRemapping.ContainsKey(fieldName))
                return _PropertyHeaderRemapping[fieldName](product);
            else
            {
                // The header must equal the property name exactly, with the same case. A header
                // with neither a mapping nor a matching property yields null, which becomes an
                // empty field.
                var propInfo = _Properties.FirstOrDefault(p => p.Name == fieldName);
                if (propInfo == null)
                    return null;
                else
                    return propInfo.GetValue(product);
            }
        }

        private string GetExportPath()
        {
            var dlg = new SaveFileDialog();
            switch(Format)
            {
                case ExportFormat.CSV:
                    dlg.DefaultExt = ".csv";
                    dlg.Filter = "Comma Separated Values (CSV)|*.csv";
                    break;

                case ExportFormat.XLSX:
                    dlg.DefaultExt = ".xlsx";
                    dlg.Filter = "Excel Workbook (XLSX)|*.xlsx";
                    break;
            }
            // ShowDialog returns a nullable bool, so both false and null count as cancelled.
            if (dlg.ShowDialog() == true)
                return dlg.FileName;
            else
                return null;
        }
    }
}
