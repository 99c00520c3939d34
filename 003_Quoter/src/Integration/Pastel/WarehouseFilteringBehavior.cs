/*
 * Filters the warehouse suggestions of a RadAutoCompleteBox for the product bound to the box. It
 * queries the cached warehouses table, sorted by Code, for warehouses that stock the product's
 * part number, allow selling from them, and whose Description or Code contains the typed text.
 * Each row is set to display its Code, and an optional extra filter can narrow the result further.
 */
using Quoter.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace Quoter.Integration.Pastel
{
    class WarehouseFilteringBehavior : IFilteringBehavior
    {
        RadAutoCompleteBox _Parent;
        Func<IEnumerable<object>, IEnumerable<object>> _ExtraFilter;
        object[] _EmptyReturn = new object[0];
        internal WarehouseFilteringBehavior(RadAutoCompleteBox parent, Func<IEnumerable<object>, IEnumerable<object>>  extrafilter=null)
        {
            _Parent = parent;
            _ExtraFilter = extrafilter;
        }
        public IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            // When the DataContext is not a qtProduct, or the query returns null, the same shared
            // empty array is returned.
            qtProduct product = _Parent.DataContext as qtProduct;
            if (product != null)
            {
                string sItemCode = product.PartNumber;
                string sQuery = "iWarehouse IN (select iWarehouse from product_warehouses where iItemId = (select iItemId from products where ItemID = '" + sItemCode?.Replace("'", "''") + "')) AND bAllowToSellFrom = 1 AND (Description like '%{0}%' OR Code like '%{0}%')";
                // Single quotes in the search text are doubled, and the text fills both {0}
                // placeholders, so LIKE matches it anywhere in Description or Code.
                sQuery = string.Format(sQuery, searchText?.Replace("'", "''"));
                FormattingDataRow[] Rows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("warehouses", sQuery,"Code");
                if (Rows == null) return _EmptyReturn;
                foreach(FormattingDataRow row in Rows)
                {
                    row.DisplayMemberPath = "Code";
                }
                return _ExtraFilter == null ? (IEnumerable<object>)Rows : _ExtraFilter(Rows);
            }
            else
            {
                return _EmptyReturn;
            }
        }
    }
}
