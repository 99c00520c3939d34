/*
 * Shows a product's current-vs-proposed rows for editing in a grid with lettered columns A to Z
 * and writes the edits back to the product when OK is clicked. At runtime the constructor adds a
 * column only for letters found in the package's column header map, each titled with its mapped
 * header and bound to a property named after the letter. When the DataContext becomes a qtProduct,
 * each row is flattened into an ExpandoObject keyed "A" to "Z", the list is padded with blank rows
 * to 100, and it becomes the grid's ItemsSource. OK clears the product's rows and rebuilds them
 * from the grid's non-blank rows and cells, then closes the window with DialogResult true. Cancel
 * closes it with false.
 */
using System.Dynamic;
using Quoter.Extensions;

namespace Quoter.QuoteView.OptionView
{
    /// <summary>
    /// Interaction logic for CurrentVsProposed.xaml
    /// </summary>
    public partial class CurrentVsProposed : Window
    {
        public CurrentVsProposed()
        {
            InitializeComponent();

            if (!this.IsInDesignMode())
            {
                // Column Mapping
                qtPackageColumnHeaderMap map = Global.Package.GetColumnHeaderMap();
                List<char> vals = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToList();
                foreach (char val in vals)
                {
                    if (map.HeaderMap.ContainsKey(val.ToString()))
                    {
                        // The binding path is the bare letter, which resolves against the keys
                        // that OnDataContext_Changed adds to each ExpandoObject.
                        grid.Columns.Add(new Telerik.Windows.Controls.GridViewDataColumn
                        {
                            Header = map.HeaderMap.ContainsKey(val.ToString()) ? map.HeaderMap[val.ToString()] : val.ToString(),
                            DataMemberBinding = new System.Windows.Data.Binding(val.ToString())
                        }
                        );
                    }
                }
            }
            else
            {
                // Column Mapping
                List<char> vals = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToList();
                foreach (char val in vals)
                {
                    // In the designer no header map is read, so all 26 letters are shown under
                    // their plain letter headers.
                    grid.Columns.Add(new Telerik.Windows.Controls.GridViewDataColumn
                    {
                        Header = val.ToString(),
                        DataMemberBinding = new System.Windows.Data.Binding("Value")
                    }
                        );

                }
            }
        }

        private void OnDataContext_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is null or not a qtProduct leaves the grid's current ItemsSource
            // untouched.
            qtProduct prod = e.NewValue as qtProduct;
            if (prod != null)
            {
                List<ExpandoObject> items = new List<ExpandoObject>();

                foreach (qtCurrentVsProposedRow row in prod.CurrentVsProposed)
                {
                    dynamic item = new ExpandoObject();
                    // ExpandoObject implements IDictionary<string, object>, so letter keys can be
                    // added by string and are then read by the column bindings as dynamic
                    // properties.
                    IDictionary<string, object> dict = item as IDictionary<string, object>;

                    List<char> vals = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToList();
                    foreach (char val in vals)
                    {
                        qtCurrentVsProposedEntry entry = row.GetAt(val);
                        // A letter with no entry in the row is stored as null, so every item
                        // carries all 26 keys.
                        dict.Add(val.ToString(), entry?.Value);
                    }

                    items.Add(item);
                }

                // If there are less than 100 items, add blanks
                for (int i = items.Count; i < 100; i++)
                {
                    // Padding brings the list up to 100 rows and never trims it. With 3 product
                    // rows, 97 blank rows are added. With 120 rows, none are added.
                    dynamic item = new ExpandoObject();
                    IDictionary<string, object> dict = item as IDictionary<string, object>;

                    List<char> vals = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToList();
                    foreach (char val in vals)
                    {
                        dict.Add(val.ToString(), null);
                    }

                    items.Add(item);
                }

                this.grid.ItemsSource = items;
            }
        }

        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            qtProduct prod = this.DataContext as qtProduct;
            // The product's rows are rebuilt from scratch, so a row deleted in the grid drops out
            // and the earlier entries are not merged.
            prod.CurrentVsProposed.Clear();

            qtPackageColumnHeaderMap map = Global.Package.GetColumnHeaderMap();

            List<ExpandoObject> items = this.grid.ItemsSource as List<ExpandoObject>;
            foreach (ExpandoObject item in items)
            {
                IDictionary<string, object> dict = item as IDictionary<string, object>;
                // A row whose cells are all null or whitespace is skipped, so the blank padding
                // rows never become product rows.
                if (dict.Values.Any(o => o != null && !o.ToString().IsNullOrWhiteSpace()))
                {
                    qtCurrentVsProposedRow row = new qtCurrentVsProposedRow();
                    prod.CurrentVsProposed.Add(row);

                    foreach (string key in dict.Keys)
                    {
                        if (dict[key] != null && !dict[key].ToString().IsNullOrWhiteSpace())
                        {
                            // Only non-blank cells become entries. Each keeps its letter and takes
                            // its header from the map, or the letter itself when the map has no
                            // header for it.
                            row.Entries.Add(new qtCurrentVsProposedEntry
                            {
                                Column = key,
                                Value = dict[key].ToString(),
                                ColumnHeader = map.HeaderMap.ContainsKey(key) ? map.HeaderMap[key] : key,
                            });
                        }
                    }

                }
            }
            this.DialogResult = true;
            // The count is taken after the rebuild, so it matches the number of non-blank rows
            // that were saved.
            prod.CurrentVsProposedCount = prod.CurrentVsProposed.Count;
            this.Close();
        }

        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Telerik.Windows.Controls.RadGridView grid = sender as Telerik.Windows.Controls.RadGridView;
            if (grid == null) return;

            // Delete acts only outside edit mode, so inside a cell editor the key still deletes
            // text as usual.
            if (e.Key == Key.Delete && grid.CurrentCell != null && !grid.CurrentCell.IsInEditMode)
            {
                foreach (Telerik.Windows.Controls.GridViewCellInfo cellInfo in grid.SelectedCells)
                {
                    IDictionary<string, Object> row = cellInfo.Item as IDictionary<string, Object>;
                    if (row != null)
                    {
                        // The cell is cleared by writing null under the column's UniqueName in the
                        // row dictionary. A blank cell is then skipped when OK saves the rows.
                        row[cellInfo.Column.UniqueName] = null;
                    }
                }
            }
        }
    }
}
