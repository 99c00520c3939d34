/*
 * Rebuilds data derived from the local SQLite cache around a refresh. Before a refresh, and again
 * after the tables are refreshed, it reloads BaseProducts from the products table. After a refresh
 * it also adds currencies and sets their rates from the latest history rows. Progress text goes
 * into the NotificationMessage's Detail before each step. Collection changes are sent through
 * dispatchers with Invoke, so the bound collections are only changed on their dispatcher's thread,
 * whichever thread runs the reader loops.
 */
using Prism.Events;
using Quoter.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Net.Http;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Quoter.Integration.Pastel
{
    class DatabaseCache : GenericSQLiteDBCache
    {
        /// <summary>
        /// Single calculator instance shared by all callers. Its result fields hold only the most
        /// recent EvolutionPriceCalc call, so callers must read them before the next call.
        /// </summary>
        PriceCalc _evolutionCalc = new PriceCalc();
        internal PriceCalc EvolutionCalc
        {
            get { return _evolutionCalc; }
        }
        /// <summary>
        /// Filled by LoadBaseProducts with one qtProduct per row of the products table.
        /// </summary>
        internal ObservableCollection<qtProduct> _baseProducts = new ObservableCollection<qtProduct>();
        internal ObservableCollection<qtProduct> BaseProducts
        {
            get { return _baseProducts; }
        }
        internal DatabaseCache(string sCompanyID, string sIntegrationDBName, string sLocalFileName, string[] sArrayTables): base(sCompanyID, sIntegrationDBName, sLocalFileName, sArrayTables)
        {
        }
        internal override void OnPrepareForRefresh(NotificationMessage message)
        {
            // The base preparation runs first, then the current product list is loaded.
            base.OnPrepareForRefresh(message);
            message.Detail = "Loading base products...";
            LoadBaseProducts();
        }
        internal override void OnTablesRefreshed(NotificationMessage message, string[] tablesRefreshed)
        {
            base.OnTablesRefreshed(message, tablesRefreshed);
            message.Detail = "Reloading new base products...";
            LoadBaseProducts();
            message.Detail = "Adding currencies...";
            // Maps iCurrencyId to currency code so that history rows, which carry only the ID, can
            // be matched to codes. A repeated ID keeps the last code read.
            Dictionary<int, string> currencies = new Dictionary<int, string>();
            Dictionary<string, double> currencyrates = new Dictionary<string, double>();
            Action<qtCurrency> AddToUIThread = new Action<qtCurrency>((qtCurrency newcurrency) => { Global.Package.Currencies.Add(newcurrency); });
            using (IDataReader DR = GetDefaultReader("currency"))
            {
                if (DR != null)
                {
                    while (DR.Read())
                    {
                        qtCurrency newcurrency = new qtCurrency() { Symbol = DR["Symbol"].SafeToString(), Code = DR["CurrencyCode"].SafeToString() };
                        currencies[DR["iCurrencyId"].SafeToInt32()] = newcurrency.Code;
                        // Invoke blocks until the dispatcher has added the currency, so currencies
                        // are added in reader order.
                        _dispatcher.Invoke(AddToUIThread, newcurrency);
                    }
                    DR.Close();
                }
            }
            message.Detail = "Updating currency values...";
            // History rows are requested newest first by dRateDate, so the first row seen for each
            // code supplies its latest rate.
            FormattingDataRow[] rows = GetRowsMatching("currencyhist", "", "dRateDate DESC", true);
            if ((rows != null) && (rows.Length > 0))
            {
                foreach (FormattingDataRow histRow in rows)
                {
                    int id = histRow["iCurrencyId"].SafeToInt32();
                    if(currencies.ContainsKey(id))
                    {
                        string code = currencies[id];
                        // Later, older rows for a code are skipped here. The stored rate is the
                        // inverse of the buy rate; for example, fBuyRate 0.05 gives a rate of 20.
                        if (!currencyrates.ContainsKey(code))
                            currencyrates[code] = 1.0/histRow["fBuyRate"].SafeToDouble();
                    }
                }
                // Only currencies that have a history row get a new Rate; the others keep the
                // value they already had.
                foreach (qtCurrency currency in Global.Package.Currencies)
                {
                    if(currencyrates.ContainsKey(currency.Code))
                    {
                        currency.Rate = currencyrates[currency.Code];
                    }
                }
            }
        }
        void LoadBaseProducts()
        {
            Dispatcher _ndsp = Global.Session.notifyGrid.Dispatcher;
            // The list is cleared on the notify grid's dispatcher before reading, so each load
            // replaces the list rather than appending to it.
            _ndsp.Invoke(new Action(() => { BaseProducts.Clear(); }));
            Action<qtProduct> AddToUIThread = new Action<qtProduct>((qtProduct newproduct) => { BaseProducts.Add(newproduct); });
            using (IDataReader DR = GetDefaultReader("products"))
            {
                if (DR != null)
                {
                    while (DR.Read())
                    {
                        qtProduct newproduct = new qtProduct(DR["Description"].ToString(), String.Empty, DR["CostLatest"].SafeToDouble());
                        newproduct.NoModifyUnits = false;
                        newproduct.PartNumber = DR["ItemId"].ToString();
                        newproduct.IsWarehouseItem = DR["bWarehouseItem"].SafeToBool();
                        // IsDirty is reset only after all the setters above have run.
                        newproduct.IsDirty = false;
                        _ndsp.Invoke(AddToUIThread, newproduct);
                        // Every product already in use whose PartNumber equals this row's ItemId
                        // gets the fresh warehouse flag, with property change notification
                        // suppressed around the assignment.
                        Global.ApplyChangesToMatchingProducts(pc =>
                        {
                            pc.SuppressPropertyChange(true);
                            pc.IsWarehouseItem = newproduct.IsWarehouseItem;
                            pc.SuppressPropertyChange(false);
                        }, ps=>ps.PartNumber.Equals(newproduct.PartNumber));
                    }
                    DR.Close();
                }
            }
        }        
    }
}
