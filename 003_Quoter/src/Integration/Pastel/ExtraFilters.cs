/*
 * Supplies row filters, exposed as delegates, that narrow lookup lists. Projects, sales warehouses
 * and agents are limited to the IDs in a comma-separated access column on the agents row whose
 * Email matches the current user. When no such row exists or its list is empty, every row passes.
 * Item warehouses are limited to sellable warehouses that stock a given item code, and
 * opportunities to those of a given client. Each filter is a C# iterator, so its cache queries run
 * only when the result is enumerated, and again on each new enumeration.
 */
using System;
using System.Collections.Generic;
using Quoter.Extensions;
using System.Collections;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Quoter.Integration.Pastel
{
    public static class ExtraFilters
    {
        public static Func<IEnumerable<object>, object, IEnumerable<object>> ExtraFilterProjects
        {
            get { return Func_ExtraFilterProjects; }
        }
        public static Func<IEnumerable<object>, object, IEnumerable<object>> ExtraFilterSalesWarehouses
        {
            get { return Func_ExtraFilterSalesWarehouses; }
        }
        public static Func<IEnumerable<object>, object, IEnumerable<object>> ExtraFilterItemWarehouses
        {
            get { return Func_ExtraFilterItemWarehouses; }
        }

        public static Func<IEnumerable<object>, object, IEnumerable<object>> ExtraFilterAgents
        {
            get { return Func_ExtraFilterAgents; }
        }
        public static Func<IEnumerable<object>, object, IEnumerable<object>> ExtraFilterOpportunities
        {
            get { return Func_ExtraFilterOpportunities; }
        }
        private static IEnumerable<object> Func_ExtraFilterProjects(IEnumerable<object> rows, object extravalue)
        {
            //See if there is any kind of filtering required, if not return all
            FormattingDataRow agent = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("agents", "Email = '" + Global.User.Email?.Replace("'", "''") + "'");
            // Single quotes in the user's email are doubled before it is placed inside the SQL
            // string literal.
            if (agent != null)
            {
                string sAvailable = agent["AccessProjectIDLst"].SafeToString();
                // A row passes when its ProjectId, as a string, is a key of the dictionary built
                // from AccessProjectIDLst.
                Dictionary<string, string> dctItems = sAvailable.SplitToDictionaryOnComma();
                if (dctItems.Count > 0)
                {
                    // Rows are cast to FormattingDataRow during enumeration, so any other element
                    // type throws InvalidCastException.
                    foreach (FormattingDataRow row in rows)
                    {
                        if (dctItems.ContainsKey(row["ProjectId"].SafeToString())) yield return row;
                    }
                    // yield break ends here, so the pass-all loop below runs only when no access
                    // list applies.
                    yield break;
                }
            }
            foreach (FormattingDataRow row in rows) { yield return row; }
        }
        private static IEnumerable<object> Func_ExtraFilterSalesWarehouses(IEnumerable<object> rows, object extravalue)
        {
            //See if there is any kind of filtering required, if not return all
            FormattingDataRow agent = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("agents", "Email = '" + Global.User.Email?.Replace("'", "''") + "'");
            if (agent != null)
            {
                // Same rule as for projects, keyed on iWarehouse against AccessSalesWhIDLst.
                string sAvailable = agent["AccessSalesWhIDLst"].SafeToString();
                Dictionary<string, string> dctItems = sAvailable.SplitToDictionaryOnComma();
                if (dctItems.Count > 0)
                {
                    foreach (FormattingDataRow row in rows)
                    {
                        if (dctItems.ContainsKey(row["iWarehouse"].SafeToString())) yield return row;
                    }
                    yield break;
                }
            }
            foreach (FormattingDataRow row in rows) { yield return row; }
        }
        private static IEnumerable<object> Func_ExtraFilterItemWarehouses(IEnumerable<object> rows, object extravalue)
        {
            // The extra value carries the item code. With no code, every row passes unfiltered.
            string sItemCode = extravalue.SafeTo<string>();
            if (string.IsNullOrEmpty(sItemCode))
            {
                foreach(object row in rows) yield return row;
            }
            else
            {
                //Use the item code to find all the warehouses for the item.
                string sQuery = "iItemId = (select iItemId from products where ItemID = '" + sItemCode.Replace("'", "''") + "')";
                // The subquery resolves the item code to its iItemId, so the product_warehouses
                // rows give the set of warehouse IDs that stock the item.
                HashSet<int> iwharehouses = new HashSet<int>();
                FormattingDataRow[] productwarehouses = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("product_warehouses", sQuery);
                if(productwarehouses != null)
                {
                    foreach (FormattingDataRow pw in productwarehouses)
                    {
                        iwharehouses.Add(pw["iWarehouse"].SafeToInt32());
                    }
                }
                // When the item has no product_warehouses rows the set is empty and nothing is
                // yielded. The agent-based filters instead pass everything in that case.
                if (iwharehouses.Count > 0)
                {
                    foreach (FormattingDataRow row in rows)
                    {
                        // A warehouse passes only if it both allows selling from it and stocks the
                        // item.
                        if(row["bAllowToSellFrom"].SafeToBool() && iwharehouses.Contains(row["iWarehouse"].SafeToInt32()))
                        {
                            yield return row;
                        }
                    }
                }
            }
        }
        private static IEnumerable<object> Func_ExtraFilterAgents(IEnumerable<object> rows, object extravalue)
        {
            //See if there is any kind of filtering required, if not return all
            FormattingDataRow agent = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("agents", "Email = '" + Global.User.Email?.Replace("'", "''") + "'");
            if (agent != null)
            {
                // Same rule as for projects, keyed on iSalesRep against AccessRepIDLst.
                string sAvailable = agent["AccessRepIDLst"].SafeToString();
                Dictionary<string, string> dctItems = sAvailable.SplitToDictionaryOnComma();
                if (dctItems.Count > 0)
                {
                    foreach (FormattingDataRow row in rows)
                    {
                        if (dctItems.ContainsKey(row["iSalesRep"].SafeToString())) yield return row;
                    }
                    yield break;
                }
            }
            foreach (FormattingDataRow row in rows) { yield return row; }
        }
        private static IEnumerable<object> Func_ExtraFilterOpportunities(IEnumerable<object> rows, object extravalue)
        {
            // The extra value must be a qtClient. Anything else, including null, lets every row
            // through.
            qtClient client = extravalue as qtClient;
            if (client == null)
            {
                foreach (FormattingDataRow row in rows) { yield return row; }
            }
            else
            {
                // A client whose ClientID is 0 yields no rows at all.
                if (client.ClientID != 0)
                {
                    // Prospective clients are matched on iProspectID and others on iCustNo, both
                    // compared as long values.
                    foreach (FormattingDataRow row in rows.Where(r => client.IsProspectiveClient ? ((FormattingDataRow)r)["iProspectID"].SafeToLong() == client.ClientID : ((FormattingDataRow)r)["iCustNo"].SafeToLong() == client.ClientID))
                    {
                        yield return row;
                    }
                }
            }
        }
    }
}
