/*
 * Shows a spreadsheet editor in a WPF dialog, reads its rows back as PartRow records, and applies
 * them to a quote product. SetProduct must run first, because OnOK_Click and the column helpers
 * all read m_Product. SetProduct decides where rows come from. A product with a loaded
 * configuration workbook uses that workbook and the product's own column letters. A custom product
 * gets a prefilled sheet and eleven column mappings. Any other product gets a part-number and
 * quantity mapping. On OK, FetchPartRows or FetchCustomPartRows reads cells through
 * FetchProductRows, CellValue and CellValueDouble, and ProcessParts updates children or replaces
 * the product. The selection handlers let the user assign a mapping's column by clicking a cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Documents.Spreadsheet.Model;
using Telerik.Documents.Spreadsheet.Utilities;
using Quoter.Extensions;

namespace Quoter.AdvancedCalculation.Configurators
{

    public partial class ConfigDialog : Window
    {
        /// <summary>
        /// Product being configured, set by SetProduct; workbook choice, column lookup and
        /// OnOK_Click all depend on it being non-null.
        /// </summary>
        qtProduct m_Product;

        /// <summary>
        /// True from a mapping's select-button click until ProcessCellClick handles the next cell
        /// pick; the editor handlers do nothing while it is false.
        /// </summary>
        private bool selectionMode = false;
        /// <summary>
        /// Mapping whose Column receives the letter of the picked cell; set from the clicked
        /// button's data context.
        /// </summary>
        private ColumnMapItem selectionMap = null;


        /// <summary>
        /// Column mappings filled by SetProduct and bound to wrapMapping. ColIndex finds entries by
        /// exact name with SingleOrDefault, which throws when a name appears more than once, so
        /// each name must be added only once.
        /// </summary>
        public List<ColumnMapItem> Maps { get { return m_Maps; } }
        private List<ColumnMapItem> m_Maps = new List<ColumnMapItem> { };

        public ConfigDialog()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Parses comma-separated text with TextFieldParser, which handles quoted fields and trims
        /// whitespace. Each field is written as cell text from A1 downward, one sheet row per
        /// record. For example, a,"b,c" fills A1 with a and B1 with b,c. Cells outside the written
        /// range keep their contents. Any failure shows a message and is logged rather than
        /// rethrown.
        /// </summary>
        internal void SetCSVData(string csvData)
        {
            try
            {
                var sr = new System.IO.StringReader(csvData);
                var parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(sr);
                parser.SetDelimiters(",");
                parser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                parser.TrimWhiteSpace = true;
                parser.HasFieldsEnclosedInQuotes = true;
                // Writes into the editor's own active worksheet, not into a product configuration
                // workbook.
                Worksheet sheet = editor.ActiveWorkbook.ActiveWorksheet;
                int rowIndex = 0;
                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();
                    int colIndex = 0;
                    foreach (var field in fields)
                    {
                        sheet.Cells[rowIndex, colIndex].SetValue(field);
                        colIndex++;
                    }
                    rowIndex++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error processing data from the clipboard.");
                Global.Session.RemoteLogTrace(ex);
            }
        }

        /// <summary>
        /// Chooses one of three layouts, depending on whether the product has a configuration
        /// workbook and on its type. The two mapping branches add to Maps.
        /// </summary>
        internal void SetProduct(qtProduct p)
        {
            m_Product = p;
            // The product's configuration workbook is read when first needed, as the calculation reads its own.
            var configurationWorkbook = m_Product.ConfigurationWorkbook;
            // Blocks on the asynchronous load so that ProductWorkbookExists below sees the
            // workbook; the dialog waits until loading ends.
            if (configurationWorkbook != null && configurationWorkbook.Workbook == null) configurationWorkbook.LoadWorkbook().GetAwaiter().GetResult();
            // With a product workbook, the sheet and the part and quantity columns come from the
            // product's Config settings, so the mapping panel and instructions are hidden.
            if (ProductWorkbookExists())
            {
                editor.DataContext = m_Product.ConfigurationWorkbook.Workbook;
                wrapMapping.Visibility = System.Windows.Visibility.Collapsed;
                instructionsBlock1.Visibility = System.Windows.Visibility.Collapsed;
                instructionsBlock2.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (m_Product.Type == ProductType.Custom)
            {
                // Custom product: row 0 holds the product itself and each following row holds one
                // child, in columns A to K. The columns match the mappings added below, so
                // pressing OK without edits reads back the same values.
                Worksheet sheet = editor.ActiveWorkbook.ActiveWorksheet;
                // Keeps only the first sheet, so the editor shows a single sheet.
                while (editor.ActiveWorkbook.Sheets.Count > 1) { editor.ActiveWorkbook.Sheets.RemoveAt(1); }
                sheet.DefaultColumnWidth = new Telerik.Documents.Spreadsheet.Model.ColumnWidth(100, true);

                int idx = 0;
                sheet.Cells[idx, 0].SetValue(m_Product.ProductName);
                sheet.Cells[idx, 1].SetValue(m_Product.PartNumber);
                sheet.Cells[idx, 2].SetValue(m_Product.Description);
                sheet.Cells[idx, 3].SetValue(m_Product.Quantity);
                sheet.Cells[idx, 4].SetValue(m_Product.BasePrice);
                sheet.Cells[idx, 5].SetValue(m_Product.Monthly);
                sheet.Cells[idx, 6].SetValue(m_Product.OnceOff);
                // Markup and discount amounts go only into the column matching their type, and the
                // other column gets 0; a null markup becomes 0. For example, MarkupType Fixed with
                // MarkupValue 5 writes 0 to H and 5 to I.
                sheet.Cells[idx, 7].SetValue(m_Product.MarkupType == LineDiscountType.Percent ? m_Product.MarkupPercent ?? 0 : 0);
                sheet.Cells[idx, 8].SetValue(m_Product.MarkupType == LineDiscountType.Fixed ? m_Product.MarkupValue ?? 0 : 0);
                sheet.Cells[idx, 9].SetValue(m_Product.DiscountType == LineDiscountType.Percent ? m_Product.LineDiscountPercent : 0);
                sheet.Cells[idx, 10].SetValue(m_Product.DiscountType == LineDiscountType.Fixed ? m_Product.LineDiscountValue : 0);
                // Children start on row 1, directly below the product row.
                idx += 1;
                foreach (var acc in m_Product.Children)
                {
                    sheet.Cells[idx, 0].SetValue(acc.ProductName);
                    sheet.Cells[idx, 1].SetValue(acc.PartNumber);
                    sheet.Cells[idx, 2].SetValue(acc.Description);
                    sheet.Cells[idx, 3].SetValue(acc.Quantity);
                    sheet.Cells[idx, 4].SetValue(acc.BasePrice);
                    sheet.Cells[idx, 5].SetValue(acc.Monthly);
                    sheet.Cells[idx, 6].SetValue(acc.OnceOff);
                    sheet.Cells[idx, 7].SetValue(acc.MarkupType == LineDiscountType.Percent ? acc.MarkupPercent ?? 0 : 0);
                    sheet.Cells[idx, 8].SetValue(acc.MarkupType == LineDiscountType.Fixed ? acc.MarkupValue ?? 0 : 0);
                    sheet.Cells[idx, 9].SetValue(acc.DiscountType == LineDiscountType.Percent ? acc.LineDiscountPercent : 0);
                    sheet.Cells[idx, 10].SetValue(acc.DiscountType == LineDiscountType.Fixed ? acc.LineDiscountValue : 0);
                    idx++;
                }


                // Names must match the ones FetchCustomPartRows looks up, and letters must match
                // the cell layout written above.
                Maps.AddRange(new ColumnMapItem[] {
                    new ColumnMapItem("Product Name", "A"),
                    new ColumnMapItem("Part Number", "B"),
                    new ColumnMapItem("Description", "C"),
                    new ColumnMapItem("Quantity", "D"),
                    new ColumnMapItem("Unit Price", "E"),
                    new ColumnMapItem("Monthly", "F"),
                    new ColumnMapItem("Once Off", "G"),
                    new ColumnMapItem("Markup %", "H"),
                    new ColumnMapItem("Markup Value", "I"),
                    new ColumnMapItem("Discount %", "J"),
                    new ColumnMapItem("Discount Value", "K")
                });

                wrapMapping.ItemsSource = Maps;
            }
            else
            {
                // Other products without a workbook get an empty sheet; the user enters part
                // numbers and quantities, so only two mappings exist.
                while (editor.ActiveWorkbook.Sheets.Count > 1) { editor.ActiveWorkbook.Sheets.RemoveAt(1); }
                editor.ActiveWorkbook.ActiveWorksheet.DefaultColumnWidth = new Telerik.Documents.Spreadsheet.Model.ColumnWidth(100, true);
                instructionsBlock2.Visibility = System.Windows.Visibility.Collapsed;
                Maps.AddRange(new ColumnMapItem[] {
                    new ColumnMapItem("Part Number", "A"),
                    new ColumnMapItem("Quantity", "B")
                });
                wrapMapping.ItemsSource = Maps;
                // The style is fixed and the combo disabled; ProcessParts ignores the style for
                // non-custom products.
                comboStyle.SelectedIndex = (int)ImportStyle.AllRowsAccessories;
                comboStyle.IsEnabled = false;
            }            
        }

        /// <summary>
        /// One imported row. The nullable markup and discount fields stay null when their column is
        /// unmapped, which ApplyPartDisountsAndMarkups treats as not given.
        /// </summary>
        internal class PartRow
        {
            internal string ProductName;
            internal string PartNumber;
            internal string Description;
            internal double Quantity;
            internal double UnitPrice;
            internal double Monthly;
            internal double OnceOff;
            internal double? MarkupPercent;
            internal double? MarkupValue;
            internal double? DiscountPercent;
            internal double? DiscountValue;
        }

        /// <summary>
        /// OnOK_Click casts comboStyle.SelectedIndex straight to this enum, and SetProduct sets the
        /// index from it, so the combo items must keep this order.
        /// </summary>
        internal enum ImportStyle
        {
            FirstRowIsProduct,
            AllRowsAccessories,
            AllRowsProducts
        }



        /// <summary>
        /// Recalculation on the product's option is suppressed during the changes, then turned back
        /// on and the summary recalculated once at the end. For non-custom products, rows update
        /// existing children by part number. For custom products, importStyle decides how rows
        /// replace the product or its children.
        /// </summary>
        internal static void ProcessParts(qtProduct product, List<PartRow> parts, ImportStyle importStyle)
        {
            qtOption option = product.Option;
            option.SuppressCalculation(true);
            if (product.Type != ProductType.Custom)
            {
                // 1. Remove any child products that have no product id.
                foreach (qtProduct pc in product.Children.Where(pc => pc.idProduct == 0).ToList())
                    product.RemoveChild(pc);

                // 2. Go through the list and assign quantities to those that exist, and create those that don't unless Only Update is ticked.
                foreach (PartRow part in parts)
                {
                    // A row carrying the parent's own part number sets the parent quantity; it is
                    // then still looked up among the children.
                    if (product.PartNumber == part.PartNumber && !String.IsNullOrEmpty(part.PartNumber))
                    {
                        product.Quantity = part.Quantity;
                    }
                    // A blank part number never matches a child.
                    var child = String.IsNullOrEmpty(part.PartNumber) ? null : product.FindChildByPart(part.PartNumber);
                    if (child != null && child.idProduct != 0)
                    {
                        // A child stays selected when its quantity is non-zero or it is mandatory;
                        // a mandatory child given 0 is selected with quantity 0.
                        child.Selected = part.Quantity != 0 || child.Mandatory;
                        child.Quantity = part.Quantity;
                        // Prices change only when ConfigUpdatePrices is set. The row's unit price
                        // goes to both BasePrice and the price-list CostPrice.
                        if (product.ConfigUpdatePrices)
                        {
                            child.BasePrice = part.UnitPrice;
                            child.Monthly = part.Monthly;
                            child.OnceOff = part.OnceOff;
                            if (child.PriceListPrice != null)
                            {
                                child.PriceListPrice.CostPrice = part.UnitPrice;
                                child.PriceListPrice.Monthly = part.Monthly;
                                child.PriceListPrice.OnceOff = part.OnceOff;
                            }

                            ApplyPartDisountsAndMarkups(part, child);
                        }
                        child.UnselectSiblingRadios();
                    }
                    else if (!product.ConfigOnlyUpdate && part.Quantity > 0)
                    {
                        // Unmatched rows become new, non-editable check children, but only with a
                        // positive quantity and when ConfigOnlyUpdate is off.
                        product.AddChild(CreateCheckProductFromPart(part, false));
                    }
                }
            }
            else
            {
                // With no rows, the custom product is left unchanged, but calculation is still
                // re-enabled and the summary recalculated.
                var row = parts.Take(1).FirstOrDefault();
                if (row != null)
                {
                    switch (importStyle)
                    {
                        // The first row overwrites the product's own fields; every later row
                        // replaces the children as an editable check product.
                        case ImportStyle.FirstRowIsProduct:
                            product.ProductName = row.ProductName;
                            product.PartNumber = row.PartNumber;
                            product.Description = row.Description;
                            product.Quantity = row.Quantity;
                            product.BasePrice = row.UnitPrice;
                            product.Monthly = row.Monthly;
                            product.OnceOff = row.OnceOff;
                            ApplyPartDisountsAndMarkups(row, product);
                            product.NoModifyUnits = false;
                            product.Children.Clear();
                            foreach (PartRow acc in parts.Skip(1))
                            {
                                qtProductCheck check = CreateCheckProductFromPart(acc, true);
                                product.AddChild(check);
                            }
                            break;
                        // Every row, including the first, becomes an editable child; the product's
                        // own fields are untouched.
                        case ImportStyle.AllRowsAccessories:
                            product.Children.Clear();
                            foreach (PartRow acc in parts)
                            {
                                qtProductCheck check = CreateCheckProductFromPart(acc, true);
                                product.AddChild(check);
                            }
                            break;
                        case ImportStyle.AllRowsProducts:
                            // The option is captured before the product is removed from it, then
                            // every row is added to it as a separate selected custom product.
                            var opt = product.Option;
                            product.Option.RemoveProduct(product);
                            foreach (PartRow p in parts)
                            {
                                qtProductCustom custom = new qtProductCustom(p.ProductName, p.Description, p.UnitPrice)
                                {
                                    Selected = true,
                                    PartNumber = p.PartNumber,
                                    Quantity = p.Quantity,
                                    OnceOff = p.OnceOff,
                                    Monthly = p.Monthly,
                                    NoModifyUnits = false
                                };
                                ApplyPartDisountsAndMarkups(p, custom);
                                opt.AddProduct(custom, null, null, false);
                            }
                            break;
                    }
                }
            }
            option.SuppressCalculation(false);
            option.CalcSummary(false);
        }

        /// <summary>
        /// Zero and null both count as not given. When both percent and fixed are given, the fixed
        /// type wins because it is assigned second. For example, discount 10 percent and value 5
        /// gives type Fixed while storing both 10 and 5. Null discounts are stored as 0, but markup
        /// amounts are copied as they are, null included.
        /// </summary>
        private static void ApplyPartDisountsAndMarkups(PartRow p, qtProduct product)
        {
            bool isPercMarkup = p.MarkupPercent != null && p.MarkupPercent != 0;
            bool isFixedMarkup = p.MarkupValue != null && p.MarkupValue != 0;
            bool isPercDiscount = p.DiscountPercent != null && p.DiscountPercent != 0;
            bool isFixedDiscount = p.DiscountValue != null && p.DiscountValue != 0;
            LineDiscountType discountTy = LineDiscountType.None;
            if (isPercDiscount) discountTy = LineDiscountType.Percent;
            if (isFixedDiscount) discountTy = LineDiscountType.Fixed;
            LineDiscountType markupTy = LineDiscountType.None;
            if (isPercMarkup) markupTy = LineDiscountType.Percent;
            if (isFixedMarkup) markupTy = LineDiscountType.Fixed;

            product.LineDiscountPercent = p.DiscountPercent ?? 0;
            product.LineDiscountValue = p.DiscountValue ?? 0;
            product.MarkupPercent = p.MarkupPercent;
            product.MarkupValue = p.MarkupValue;
            product.MarkupType = markupTy;
            product.DiscountType = discountTy;
        }
        /// <summary>
        /// Builds a selected check child with a fresh price-list price. The initializer's discount
        /// fields are written again by ApplyPartDisountsAndMarkups, which also sets the markup and
        /// the types.
        /// </summary>
        private static qtProductCheck CreateCheckProductFromPart(PartRow p, bool editable)
        {
            var check = new qtProductCheck(p.ProductName, p.Description, p.UnitPrice)
            {
                PriceListPrice = new qtPriceListPrice(),
                Selected = true,
                PartNumber = p.PartNumber,
                BasePrice = p.UnitPrice,
                Quantity = p.Quantity,
                OnceOff = p.OnceOff,
                Monthly = p.Monthly,
                LineDiscountPercent = p.DiscountPercent ?? 0,
                LineDiscountValue = p.DiscountValue ?? 0
            };
            // Editable children unlock units, details and prices; children added by the non-custom
            // import keep their defaults.
            if (editable) { check.NoModifyUnits = false; check.EditableDetails = true; check.EditablePrices = true; }
            ApplyPartDisountsAndMarkups(p, check);
            return check;
        }

        /// <summary>
        /// Reads the rows, applies them, and closes with DialogResult true. On failure it shows and
        /// logs the error and sets DialogResult false; in WPF this also closes a window shown with
        /// ShowDialog.
        /// </summary>
        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            ImportStyle style = (ImportStyle)comboStyle.SelectedIndex;
            try
            {
                // Non-custom products read only the part and quantity columns; custom products
                // read every mapped column.
                List<PartRow> parts = m_Product.Type != ProductType.Custom ? FetchPartRows() : FetchCustomPartRows();
                ProcessParts(m_Product, parts, style);
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred processing the products: " + ex.Message);
                Global.Session.RemoteLogTrace(ex);
                DialogResult = false;
            }
        }

        /// <summary>
        /// True only when the product has a configuration workbook and its Workbook is loaded; the
        /// workbook, sheet and column helpers switch on this.
        /// </summary>
        private bool ProductWorkbookExists()
        {
            return m_Product.ConfigurationWorkbook != null && m_Product.ConfigurationWorkbook.Workbook != null;
        }

        private Workbook GetWorkbook()
        {
            return ProductWorkbookExists() ? m_Product.ConfigurationWorkbook.Workbook : editor.ActiveWorkbook;
        }

        private Worksheet GetWorkSheet(Workbook book)
        {
            // With a product workbook, the sheet is looked up by the product's ConfigSheet name. A
            // null sheet makes both fetch methods return no rows.
            return ProductWorkbookExists() ? book.Worksheets.GetByName(this.m_Product.ConfigSheet) : book.ActiveWorksheet;
        }

        private int PartColumn()
        {
            // The product's column letter is converted to a zero-based index (A is 0). Otherwise
            // the mapping is used, giving -1 when unmapped.
            return ProductWorkbookExists() ? NameConverter.ConvertColumnNameToIndex(m_Product.ConfigPartColumn) : ColIndex("Part Number");
        }

        private int QuantityColumn()
        {
            return ProductWorkbookExists() ? NameConverter.ConvertColumnNameToIndex(m_Product.ConfigQuantityColumn) : ColIndex("Quantity");
        }

        /// <summary>
        /// Name and description are passed as -1, so with allowBlankNames a row counts as non-blank
        /// only when it has a part number. An unmapped quantity column gives every row quantity 1.
        /// </summary>
        private List<PartRow> FetchPartRows()
        {
            var parts = new List<PartRow>();
            var book = GetWorkbook();
            var sheet = GetWorkSheet(book);
            if (sheet != null)
            {
                int partColumn = PartColumn();
                int qtyColumn = QuantityColumn();
                parts = FetchProductRows(sheet, 0, -1, partColumn, -1, qtyColumn, -1, -1, -1, -1, -1, -1, -1, allowBlankNames: true);
            }
            return parts;
        }

        /// <summary>
        /// Returns the zero-based column of the named mapping. It returns -1 when the name is
        /// absent or its letter fails to convert, because the conversion exception is swallowed.
        /// </summary>
        private int ColIndex(string mapName)
        {
            var col = this.Maps.SingleOrDefault(m => m.Name == mapName);
            int colIdx;
            try
            {
                colIdx = col != null ? NameConverter.ConvertColumnNameToIndex(col.Column) : -1;
            }
            catch (Exception)
            {
                colIdx = -1;
            }
            return colIdx;
        }

        /// <summary>
        /// Column arguments are zero-based, and -1 means unmapped. An unmapped column gives the
        /// default: empty text, quantity 1, 0 for prices, and null for markup and discount. Unless
        /// allowBlankNames is set, name or description must be mapped, otherwise this throws before
        /// reading any row. Without allowBlankNames, a row with only a part number counts as blank
        /// and is skipped.
        /// </summary>
        internal static List<PartRow> FetchProductRows(Worksheet sheet, int startRow, int nameColumn, int partColumn, int descColumn, int qtyColumn, int priceColumn, int monthlyColumn, int onceOffColumn, int markupPercentColumn, int markupValueColumn, int discountPercentColumn, int discountValueColumn, bool allowBlankNames = false)
        {
            List<PartRow> items = new List<PartRow>();
            int blanks = 0;
            if (sheet != null)
            {
                if (!allowBlankNames && nameColumn == -1 && descColumn == -1) throw new Exception("You need to provide at least one of the Name or Description columns (they can't both be blank).");
                // Scanning stops after 300 rows in a row with blank name and description (and
                // blank part number when blank names are allowed). Any row with text resets the
                // count, so gaps shorter than 300 rows are skipped, not treated as the end.
                for (int rowIdx = startRow; rowIdx < sheet.Cells.RowCount && blanks < 300; rowIdx++)
                {
                    if (CellValue(sheet, rowIdx, nameColumn).IsNullOrWhiteSpace() && CellValue(sheet, rowIdx, descColumn).IsNullOrWhiteSpace()
                        && (!allowBlankNames || CellValue(sheet, rowIdx, partColumn).IsNullOrWhiteSpace()))
                    {
                        blanks++;
                    }
                    else
                    {
                        blanks = 0;
                        items.Add(new PartRow
                        {
                            PartNumber = partColumn != -1 ? CellValue(sheet, rowIdx, partColumn) : "",
                            ProductName = nameColumn != -1 ? CellValue(sheet, rowIdx, nameColumn) : "",
                            Description = descColumn != -1 ? CellValue(sheet, rowIdx, descColumn) : "",
                            Quantity = qtyColumn != -1 ? CellValueDouble(sheet, rowIdx, qtyColumn) : 1,
                            UnitPrice = priceColumn != -1 ? CellValueDouble(sheet, rowIdx, priceColumn) : 0,
                            Monthly = monthlyColumn != -1 ? CellValueDouble(sheet, rowIdx, monthlyColumn) : 0,
                            OnceOff = onceOffColumn != -1 ? CellValueDouble(sheet, rowIdx, onceOffColumn) : 0,
                            MarkupPercent = markupPercentColumn != -1 ? CellValueDouble(sheet, rowIdx, markupPercentColumn) : null,
                            MarkupValue = markupValueColumn != -1 ? CellValueDouble(sheet, rowIdx, markupValueColumn) : null,
                            DiscountPercent = discountPercentColumn != -1 ? CellValueDouble(sheet, rowIdx, discountPercentColumn) : null,
                            DiscountValue = discountValueColumn != -1 ? CellValueDouble(sheet, rowIdx, discountValueColumn) : null
                        });
                    }
                }
            }
            return items;
        }


        private List<PartRow> FetchCustomPartRows()
        {
            var items = new List<PartRow>();
            var book = GetWorkbook();
            var sheet = GetWorkSheet(book);
            if (sheet != null)
            {
                var nameCol = ColIndex("Product Name");
                var partCol = ColIndex("Part Number");
                var descriptionCol = ColIndex("Description");
                var qtyCol = ColIndex("Quantity");
                var priceCol = ColIndex("Unit Price");
                var monthlyCol = ColIndex("Monthly");
                var onceOffCol = ColIndex("Once Off");
                var markupPercCol = ColIndex("Markup %");
                var markupValCol = ColIndex("Markup Value");
                var discPercCol = ColIndex("Discount %");
                var discValCol = ColIndex("Discount Value");
                items = FetchProductRows(sheet, 0, nameCol, partCol, descriptionCol, qtyCol, priceCol, monthlyCol, onceOffCol, markupPercCol, markupValCol, discPercCol, discValCol);
            }
            return items;
        }

        internal static string CellValue(Telerik.Documents.Spreadsheet.Model.Worksheet sheet, int row, int col)
        {
            // Negative indexes return null, so unmapped columns read as blank. Error results also
            // give null.
            if (row < 0 || col < 0) return null;
            var cellValue = sheet.Cells[row, col].GetValue().Value;
            if (cellValue.ResultValueType == CellValueType.Error) { return null; }
            else if (cellValue.ValueType == CellValueType.Number)
            {
                var num = ((Telerik.Documents.Spreadsheet.Model.NumberCellValue)cellValue);
                // Numbers are returned as the raw value's ToString, not the displayed format; a
                // part number 12 shown as 00012 returns 12.
                return num.Value.ToString();
            }
            // Text and other results are trimmed and stripped of characters invalid in XML.
            string txt = cellValue.GetResultValueAsString(Telerik.Documents.Spreadsheet.Model.CellValueFormat.GeneralFormat);
            if (txt != null)
            {
                txt = txt.Trim();
                txt = txt.RemoveInvalidXmlChars();
            }
            return txt;
        }

        /// <summary>
        /// Unmapped columns, empty cells and error results give 0. Numbers are returned as stored,
        /// except that percentage-formatted numbers are scaled. Text is converted with SafeTo.
        /// </summary>
        internal static double CellValueDouble(Telerik.Documents.Spreadsheet.Model.Worksheet sheet, int row, int col)
        {
            if (row < 0 || col < 0) return 0;
            var cell = sheet.Cells[new Telerik.Documents.Spreadsheet.Model.CellIndex(row, col)];
            // The cell's format is read only to tell whether its number category is Percentage.
            var formatVal = cell.GetFormat();
            var format = formatVal.Value;
            var c = sheet.Cells[row, col].GetValue().Value;
            if (c.ResultValueType == CellValueType.Empty) return 0;
            if (c.ValueType == CellValueType.Number && format.FormatStringInfo.Category == Telerik.Documents.Spreadsheet.Formatting.FormatStrings.FormatStringCategory.Percentage)
            {
                var num = ((Telerik.Documents.Spreadsheet.Model.NumberCellValue)c);

                // A percentage cell stores the fraction (1.5% is stored as 0.015),
                // so multiply by 100 to return the value as displayed.
                return num.Value * 100;
            }
            else if (c.ValueType == CellValueType.Number)
            {
                var num = ((Telerik.Documents.Spreadsheet.Model.NumberCellValue)c);
                return num.Value;
            }
            string txt = c.GetResultValueAsString(new CellValueFormat(""));
            // The error check comes after the string is produced, so an error cell returns 0
            // instead of being converted.
            if (c.ResultValueType == CellValueType.Error) return 0;
            return txt.SafeTo<double>();
        }



        /// <summary>
        /// Enters selection mode for the mapping bound to the clicked button. A forced hand cursor
        /// marks the mode until a cell is picked.
        /// </summary>
        private void OnCellSelect_Click(object sender, RoutedEventArgs e)
        {
            AttachToSelectionChanges();
            Cursor = System.Windows.Input.Cursors.Hand;
            this.editor.Cursor = System.Windows.Input.Cursors.Hand;
            this.editor.ForceCursor = true;
            selectionMode = true;
            selectionMap = sender.GetDataContextObject<ColumnMapItem>();
        }

        /// <summary>
        /// Detaching before attaching keeps one handler of each kind, however many times a select
        /// button is clicked.
        /// </summary>
        private void AttachToSelectionChanges()
        {
            this.editor.ActiveEditor.Selection.SelectionChanged -= SelectionChanged;
            this.editor.ActiveEditor.PreviewMouseLeftButtonDown -= EditorMouseDown;
            this.editor.ActiveEditor.Selection.SelectionChanged += SelectionChanged;
            this.editor.ActiveEditor.PreviewMouseLeftButtonDown += EditorMouseDown;
        }

        /// <summary>
        /// Moving the selection to another cell finishes the pick at once.
        /// </summary>
        private void SelectionChanged(object sender, EventArgs e)
        {
            if (this.editor != null)
            {
                if (selectionMode && selectionMap != null)
                {
                    ProcessCellClick(true);
                }
            }
        }

        /// <summary>
        /// A click on the already active cell raises no SelectionChanged, so this hit-tests the
        /// mouse position. The position is shifted by the scroll offsets before the cell under it
        /// is found.
        /// </summary>
        private void EditorMouseDown(object sender, EventArgs e)
        {
            if (this.editor != null)
            {
                if (selectionMode && selectionMap != null)
                {
                    var mousePos = Mouse.GetPosition(editor);
                    mousePos.Offset(editor.ActiveEditor.ActivePresenter.HorizontalOffset * -1 - 20, editor.ActiveEditor.ActivePresenter.VerticalOffset * -1 - 20);
                    var cell = editor.ActiveEditor.ActivePresenter.GetCellIndexFromViewPoint(mousePos);
                    // Only a click on the active cell completes the pick here; other cells are
                    // handled by SelectionChanged.
                    if (cell == editor.ActiveEditor.Selection.ActiveCellIndex)
                    {
                        ProcessCellClick(true);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the active cell's column letter in the chosen mapping. Resetting clears selection
        /// mode and the forced cursor; the handlers stay attached but do nothing until the next
        /// select click.
        /// </summary>
        private void ProcessCellClick(bool resetSelectionMode)
        {
            selectionMap.Column = NameConverter.ConvertColumnIndexToName(editor.ActiveEditor.Selection.ActiveCellIndex.ColumnIndex);
            if (resetSelectionMode)
            {
                selectionMode = false;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                this.editor.Cursor = System.Windows.Input.Cursors.Arrow;
                this.editor.ForceCursor = false;
            }
        }

    }




    /// <summary>
    /// Shows the given names as headers for the first columns and the default letters beyond them.
    /// For example, names Part and Qty label columns 0 and 1, while column 2 keeps its default
    /// header.
    /// </summary>
    public class CustomColumnHeaderConverter : HeaderNameRenderingConverterBase
    {
        string[] m_ColumnNames;

        public CustomColumnHeaderConverter(string[] columnNames)
        {
            m_ColumnNames = columnNames;
        }

        protected override string ConvertColumnIndexToNameOverride(HeaderNameRenderingConverterContext context, int columnIndex)
        {
            if (columnIndex < m_ColumnNames.Length)
            {
                return m_ColumnNames[columnIndex];
            }
            return base.ConvertColumnIndexToNameOverride(context, columnIndex);
        }
    }





}
