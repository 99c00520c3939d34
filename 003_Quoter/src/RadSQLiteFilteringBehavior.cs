/*
 * Turns typed text into a SQL LIKE filter over a table cache. The SearchFields setter precomputes
 * a filter template with one placeholder per field. FindMatchingItems then fills it with the
 * escaped search text, fetches matching rows through Global.IntegrationManager.SQLiteDBCache,
 * stamps the display path on each row and optionally post-filters them.
 */
#pragma warning disable CS8600, CS8601, CS8602, CS8603, CS8604, CS8605, CS8618, CS8625

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows;
using Telerik.Windows;
using System.Text;
using Quoter.Integration;

namespace Quoter
{

    internal class RadSQLiteFilteringBehavior : FilteringBehavior
    {
        /// <summary>
        /// Marker passed by RadSQLiteAutoCompleteBox.Populate for blank text. It bypasses
        /// MinCharacters and becomes an empty prefix that matches all rows.
        /// </summary>
        internal const string AllFilter = "~~all~~";

        internal string? Filter { get; set; }
        internal string? TableName { get; set; }
        internal string? OrderBy { get; set; }
        internal string DisplayMemberPath { get; set; }
        internal int MinCharacters { get; set; }
        internal object? ExtraFilterParameter { get; set; }
        internal DependencyObject Parent { get; set; }

        internal Func<IEnumerable<object>, object, IEnumerable<object>> ExtraFilterFunc { get; set; }

        private string _SearchFields;
        internal string SearchFields
        {
            get => _SearchFields;
            set
            {
                _SearchFields = value;

                // OrderBy falls back to the whole field list, so results sort by the searched
                // columns.
                if (string.IsNullOrEmpty(OrderBy)) OrderBy = _SearchFields;

                // For example, "Name,Code" gives CAST(Name as TEXT) like '{0}%' OR CAST(Code as
                // TEXT) like '{0}%'. An empty list gives an empty Filter, and the first field
                // becomes the display path only if none is set.
                var items = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder sb = new StringBuilder();

                for (short i = 0; i < items.Length; i++)
                {
                    if (i == 0 && string.IsNullOrEmpty(DisplayMemberPath))
                    {
                        DisplayMemberPath = items[i];
                    }

                    sb.Append("CAST(");
                    sb.Append(items[i]);
                    sb.Append(" as TEXT) like '{0}%'");

                    if (i < items.Length - 1)
                    {
                        sb.Append(" OR ");
                    }
                }

                Filter = sb.ToString();
            }
        }

        /// <summary>
        /// One shared empty result is returned by every short-circuit exit.
        /// </summary>
        private object[] _EmptyReturn = [];

        internal RadSQLiteFilteringBehavior(string table, string displaypath, string fields, string orderby)
        {
            TableName = table;
            DisplayMemberPath = displaypath;
            // SearchFields is assigned before OrderBy, so the orderby argument replaces whatever
            // fallback the setter wrote.
            SearchFields = fields;
            OrderBy = orderby;
        }

        public override IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            //We only want to return items if we have met the minimum character requirement
            if (MinCharacters > 0 && searchText.Length < MinCharacters && textSearchPath != "1" && searchText != AllFilter) return _EmptyReturn;

            if (searchText == AllFilter) searchText = string.Empty;
            // Contains mode adds a leading wildcard: "ab" becomes like '%ab%' instead of like
            // 'ab%'.
            if (textSearchMode == TextSearchMode.Contains) searchText = "%" + searchText;
            // Doubling apostrophes keeps the text inside the quoted SQL literal: O'Neil becomes
            // O''Neil.
            searchText = searchText?.Replace("'", "''");
            var filter = string.Format(Filter, searchText);

            var rows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching(TableName, filter, OrderBy, true);

            // A null result from the cache yields an empty list rather than null.
            if (rows == null) return _EmptyReturn;

            foreach (var row in rows)
            {
                // Each row is given the current display path before it reaches the control.
                row.DisplayMemberPath = DisplayMemberPath;
            }

            IEnumerable<object> items_to_return = null;
            // When set, ExtraFilterFunc decides the final rows using ExtraFilterParameter.
            if (ExtraFilterFunc != null)
                items_to_return = ExtraFilterFunc(rows, ExtraFilterParameter);
            else
                items_to_return = rows;

            return items_to_return;
        }
    }
}
