/*
 * Keeps a per-user local SQLite file as a cache of server tables, refreshes it from the server
 * page by page, and serves row, typed and reader queries from it. BackgroundRefresh starts
 * threadBackgroundRefresh on a thread-pool task, which asks the server which tables changed and
 * refreshes up to six of them at once through RefreshTable. RefreshTable downloads each page,
 * writes it through WriteToSQLLiteAsync in one transaction per page, and then commits the page's
 * hash file back to the server. FullRefresh clears the server hashes and drops every local table
 * before running the same background sync. One connection is shared by all of this, along with an
 * in-memory row cache keyed by query text and a set of open transactions keyed by table name.
 * Progress and outcome are reported through ResyncEvent publications and session notifications.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using NLog;

using System.Data;
using System.Data.SQLite;
using System.ComponentModel;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Threading;

using Quoter.Extensions;
using Quoter.Events;
using Quoter.Integration.ServerSync;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Newtonsoft.Json;


namespace Quoter.Integration
{
    /// <summary>
    /// Owns a single SQLiteConnection for its lifetime, and Dispose closes it. If opening failed in
    /// the constructor, _con stays null and IsOpen reports false.
    /// </summary>
    internal class GenericSQLiteDBCache : IDisposable
    {
        SQLiteConnection _con;
        String _integrationDBName;
        /// <summary>
        /// The default table list for a resync when no specific tables are given. OnTablesRefreshed
        /// also compares it with the refreshed list to decide whether the event should name
        /// specific tables.
        /// </summary>
        string[] _tablesToSync;
        /// <summary>
        /// When set, BuildInsertFromDataTable uses it instead of the first column as the second
        /// match column of the delete that runs before each insert. When it is non-blank,
        /// CreateSQLiteTable also adds an index on the id column.
        /// </summary>
        String _genericIndexField = null;

        #region Cached Dictionary Row Data
        /// <summary>
        /// Holds query results under keys made of "single" or "array" plus table, filter and order
        /// text. Each value is a FormattingDataRow or a FormattingDataRow[]. Every access locks on
        /// the dictionary itself, and a background resync clears it at its start and again at its
        /// end.
        /// </summary>
        Dictionary<String, Object> _internalRowCaching = new Dictionary<String, Object>();
        #endregion

        #region Basic Properties
        /// <summary>
        /// Exposes the shared connection, which is null when the constructor could not open the
        /// file.
        /// </summary>
        internal SQLiteConnection Connection {
            get { return _con; }
        }

        /// <summary>
        /// Keyed by message text, so repeated failures with the same message extend one session
        /// notification instead of adding a new one each time. It is created on first use.
        /// </summary>
        Dictionary<string, NotificationMessage> _errorNotifications;
        /// <summary>
        /// Holds open transactions by table name. The key "--all--" is the fallback
        /// GetTransactionForTable returns for any table without an entry of its own. The dictionary
        /// is created by the first StartTransactionForTable call.
        /// </summary>
        Dictionary<string, SQLiteTransaction> _transactions;
        /// <summary>
        /// Read by BuildInsertFromDataTable and CreateSQLiteTable at write time, so it must be set
        /// before a sync to affect the tables that sync creates.
        /// </summary>
        public string GenericIndexField { get => _genericIndexField; set => _genericIndexField = value; }

        // Table Column Matching from .NET Type values (system.object.gettype.ToString()) 
        // must be explicitly col if type is a reference type ending with ?
        Dictionary<System.Type, string> _mapSystemTypeToSQLite = new Dictionary<System.Type, string>
        {
            {typeof(DateTime),"DATE"},
            {typeof(string),"TEXT"},
            {typeof(Int16),"INTEGER"},
            {typeof(UInt16),"INTEGER"},
            {typeof(Int32),"INTEGER"},
            {typeof(UInt32),"INTEGER"},
            {typeof(Int64),"NUMERIC"},
            {typeof(UInt64),"NUMERIC"},
            {typeof(Double),"REAL"},
            {typeof(decimal),"REAL"},
            {typeof(float),"REAL"},
            {typeof(bool),"BOOLEAN"},
            {typeof(sbyte),"INTEGER"},
            {typeof(byte[]),"BLOB"},
            {typeof(Guid),"TEXT"}
        };

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        internal event EventHandler ResyncStarting;
        internal event EventHandler TablesRefreshed;
        internal event EventHandler FullResyncStarted;
        internal event EventHandler ResyncFailed;
        /// <summary>
        /// Captured from the running application in the constructor, so construction needs
        /// Application.Current to exist.
        /// </summary>
        internal Dispatcher _dispatcher;

        #endregion

        #region Constructors / Destructors
        /// <summary>
        /// Builds the path RootPackagePath/companyId/{idUser}_{localFileName}, creating the company
        /// folder first. For example, user 42 with "cache.db" gives ".../companyId/42_cache.db". If
        /// opening fails, the error is logged, _con is left null and _integrationDBName stays
        /// unset, so every server call made by this instance would carry a null database name.
        /// </summary>
        internal GenericSQLiteDBCache(string sCompanyID, string sIntegrationDBName, string sLocalFileName, string[] sArrayTables)
        {
            // Assume UI Thread to be able to call server
            _dispatcher = Application.Current.Dispatcher;

            // Stores the caller's array reference, so later changes the caller makes to that array
            // change what default resyncs request.
            _tablesToSync = sArrayTables;

            Logger.Trace("Ensuring cache directory in {0}", Path.Combine(Global.RootPackagePath, sCompanyID));
            // CreateDirectory does nothing when the folder already exists, so it can run on every
            // construction before the file is opened.
            Directory.CreateDirectory(Path.Combine(Global.RootPackagePath, sCompanyID));
            String sFilename = Path.Combine(Global.RootPackagePath, sCompanyID, $"{Global.User.idUser}_{sLocalFileName}");
            try
            {
                Logger.Trace("Opening connection to {0}", sFilename);
                // FailIfMissing=false makes SQLite create the file when it is absent.
                // BinaryGUID=False stores Guid values as text, which matches the Guid-to-TEXT
                // entry in the type map and the Guid.Parse path in ConvertValue.
                _con = new SQLiteConnection(@"Data Source=" + sFilename + ";FailIfMissing=false;Compression=true;BinaryGUID=False;");
                _con.Open();
                _integrationDBName = sIntegrationDBName;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed opening connection to {0}", sFilename);
                // Leaving the field null makes IsOpen false; callers are expected to check IsOpen
                // before using members that touch _con.
                _con = null;
            }
        }

        /// <summary>
        /// True only when the constructor opened the file and the connection has not been closed
        /// since, for example by Dispose.
        /// </summary>
        internal bool IsOpen
        {
            get { return _con != null && _con.State == System.Data.ConnectionState.Open; }
        }

        /// <summary>
        /// Cancel any running refresh
        /// </summary>
        internal void CancelRefresh()
        {
            // The source is null until a refresh has started. Cancelling it is seen by the
            // parallel table loop, the two-second progress-removal delays and the
            // IsCancellationRequested checks in the refresh methods.
            if (m_refreshCancellation != null)
                m_refreshCancellation.Cancel();
        }

        /// <summary>
        /// Drops and recreates the local cache - forcing a full resync
        /// </summary>
        internal void FullRefresh()
        {
            // Runs threadFullRefresh as a separate task, and FullRefresh returns without waiting
            // for it.
            m_refreshTask = new Task(threadFullRefresh);
            // Gives this full refresh its own token, which threadFullRefresh checks after dropping
            // tables. The BackgroundRefresh call it then makes replaces the source again.
            m_refreshCancellation = new CancellationTokenSource();
            m_refreshTask.Start();
        }

        /// <summary>
        /// Only forgets the dictionary entries; notifications already handed to the session stay
        /// visible. The next failure with the same message therefore creates a fresh notification
        /// rather than extending an old one.
        /// </summary>
        private void ClearErrorNotifications()
        {
            if (_errorNotifications != null)
                _errorNotifications.Clear();
        }

        private readonly object _errorNotificationsLock = new object();

        /// <summary>
        /// Called concurrently from the parallel table refreshes, hence the lock. The first call
        /// with a given message adds a new session notification. Later calls append ", detail" to
        /// it, so two table failures give the detail "products (x), clients (y)" under one header.
        /// </summary>
        private void AddMessageToErrorNotification(string message, string detail)
        {
            lock (_errorNotificationsLock)
            {
                if (_errorNotifications == null)
                    _errorNotifications = new Dictionary<string, NotificationMessage>();

                NotificationMessage notification = null;
                if (!_errorNotifications.ContainsKey(message))
                {
                    notification = new NotificationMessage(message, detail);
                    Global.Session.AddNotification(notification);
                    _errorNotifications[message] = notification;
                }
                else
                {
                    notification = _errorNotifications[message];
                    notification.Detail = notification.Detail + ", " + detail;
                }
            }
        }
        #endregion

        #region Refresh Tables

        /// <summary>
        /// The steps run in a fixed order. First the server hashes are cleared; if that fails, the
        /// notification is removed, a Failed event is published and local data is left as it was.
        /// Next, every table not starting with "sqlite_" is dropped. Last, unless cancellation was
        /// requested, BackgroundRefresh(true) starts the sync.
        /// </summary>
        private void threadFullRefresh()
        {
            Logger.Trace("Running full cache refresh");
            NotificationMessage message = new NotificationMessage("Full Refresh", "Clearing sync data...");
            Global.Session.AddNotification(message);
            // First, clear the hash cache on the server and wait for success
            if (!(Global.Session.ClearUserHashes(_integrationDBName)))
            {
                Global.Session.RemoveNotification(message);
                Global.EventAggregator.GetEvent<ResyncEvent>().Publish(new ResyncEvent { EventType = ResyncEvent.ResyncEventType.Failed });
                return;
            }

            // Next clear out our local cache
            Logger.Trace("Clearing local cache");
            message.Detail = "Clearing local cache...";
            using (SQLiteCommand cmd = _con.CreateCommand())
            {
                cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table';";
                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    // important so table structure doesn't change mid 
                    List<string> tablesToRemove = new List<string>();
                    // All names are collected and the reader is closed before any DROP runs, so
                    // the schema is not altered while the reader over sqlite_master is still open.
                    while (rdr.Read())
                    {
                        tablesToRemove.Add(rdr[0].SafeToString());
                    }

                    rdr.Close();

                    foreach (var table in tablesToRemove)
                    {
                        // SQLite reserves names beginning with "sqlite_" for its internal tables,
                        // such as sqlite_sequence, and refuses to drop them, so these are skipped.
                        if (!table.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase))
                        {
                            cmd.CommandText = @"drop table " + table;
                            Logger.Trace("Executing {0}", cmd.CommandText);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }

            // The notification is removed before the background sync starts, because that sync
            // adds its own "Refreshing sync tables..." notification.
            Global.Session.RemoveNotification(message);

            if (!m_refreshCancellation.IsCancellationRequested)
            {
                // Not the first resync, since we've cleared hashes
                BackgroundRefresh(true);
            }
        }
        #endregion

        #region Refresh Background Worker



        /// <summary>
        /// Only FullRefresh assigns this field; BackgroundRefresh does not.
        /// </summary>
        private Task m_refreshTask = null;
        /// <summary>
        /// Shared by FullRefresh, BackgroundRefresh and CancelRefresh; each refresh start replaces
        /// it with a new source.
        /// </summary>
        private CancellationTokenSource m_refreshCancellation = null;

        /// <summary>
        /// A hook that runs after the refresh notification is added and before changed tables are
        /// requested from the server. It only runs when not in offline mode, and it is empty here.
        /// </summary>
        internal virtual void OnPrepareForRefresh(NotificationMessage message)
        {

        }


        /// <summary>
        /// Publishes TablesRefreshed and fills SpecificTablesLoaded only when the list differs from
        /// _tablesToSync. SequenceEqual is order-sensitive, so a refresh of just ["products"] names
        /// that table, and the default list in a different order would too. Listeners receive the
        /// requested table list, not only the tables the server reported as changed. The price list
        /// changed notice is then raised and EditPriceList is reset to the package's current price
        /// list.
        /// </summary>
        internal virtual void OnTablesRefreshed(NotificationMessage message, string[] tablesRefreshed)
        {
            Logger.Trace("Invoking TablesRefreshed handler");
            ResyncEvent evt = new ResyncEvent { EventType = ResyncEvent.ResyncEventType.TablesRefreshed };
            if (!tablesRefreshed.AsSpan().SequenceEqual(_tablesToSync))
            {
                evt.SpecificTablesLoaded = new List<string>(tablesRefreshed);
            }

            Global.EventAggregator.GetEvent<ResyncEvent>().Publish(evt);

            Logger.Trace("Invoking PriceListChanged handler");
            Global.RaisePriceListChanged();

            //update edit price list
            Global.EditPriceList = Global.Package.PriceLists.Current();
        }



        /// <summary>
        /// Performs a background sync of our local SQLite cache if needed
        /// </summary>
        /// <param name="fromFullResync">True if the performing method is a full resync, otherwise checks for existing server hashes before running</param>
        internal void BackgroundRefresh(bool fromFullResync = false, IEnumerable<String> specificTables = null)
        {
            Logger.Trace("Performing background resync");


            // Clear row cache now for UI updates
            ClearRowCaches();
            // Clearing the map here means this run's first failure of each kind creates a new
            // notification instead of extending one from an earlier run.
            ClearErrorNotifications();


            // We need to cope with cancellation if the window is closed
            m_refreshCancellation = new CancellationTokenSource();

            Logger.Trace("Running BackgroundRefresh in BackgroundWorker async");
            // The returned task is not observed; the outcome reaches listeners only through the
            // ResyncEvent publications and notifications made inside threadBackgroundRefresh.
            Task.Factory.StartNew(async () => await threadBackgroundRefresh(fromFullResync, specificTables));
        }

        /// <summary>
        /// First, when not a full resync and online, checks that the server holds any hashes and
        /// falls back to FullRefresh if not. It then publishes Started, refreshes the changed
        /// tables in parallel, adds the products index, raises TablesRefreshed, clears row caches,
        /// and publishes Completed or Failed. LastPackageResyncAttempt is stamped on every path
        /// that passes the hash check.
        /// </summary>
        private async Task threadBackgroundRefresh(bool fromFullResync, IEnumerable<String> specificTables = null)
        {
            // In offline mode no server call is made at all. allRefreshedOk stays true, so
            // Started, TablesRefreshed and Completed are still published and the row caches are
            // still cleared.
            if (!fromFullResync && !Global.Session.OfflineMode)
            {
                try
                {
                    Logger.Trace("Checking any hashes on server");
                    // When the server has no hashes for this user, a full refresh runs instead and
                    // this run ends without publishing Started or Completed.
                    if (!Global.Session.AnyHashes())
                    {
                        Logger.Trace("No server hashes - needs full resync");
                        FullRefresh();
                        return;
                    }
                    else
                    {
                        Logger.Trace("Server hashes found, regular resync");
                    }

                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error checking for existing hashes");
                    // This return is outside the main try, so no Failed event is published and
                    // LastPackageResyncAttempt is not updated; only the notification reports the
                    // error.
                    Global.Session.AddNotification(new NotificationMessage("Refresh of sync tables", "An error occurred checking for existing data, please contact support"));
                    return;
                }
            }

            Logger.Trace("Raising resync starting on UI thread");

            
            var stopwatch = HelperFunctions.StartDebugStopwatch($"Starting resync (full = {fromFullResync})");
            
            try
            {                
                // ToArray enumerates specificTables once into a fixed array, so a lazy sequence is
                // not re-evaluated. For example, specificTables ["clients"] gives
                // currentSyncTables ["clients"].
                var currentSyncTables = specificTables?.ToArray() ?? _tablesToSync;
                Global.EventAggregator.GetEvent<ResyncEvent>().Publish(new ResyncEvent { EventType = ResyncEvent.ResyncEventType.Started });

                // Set false only by a table whose refresh returned false or by a failed index
                // step. It stays true when offline or when no tables changed.
                bool allRefreshedOk = true; // assume the best initially

                NotificationMessage message = new NotificationMessage("Refreshing sync tables...");
                if (!Global.Session.OfflineMode)
                {
                    Global.Session.AddNotification(message);

                    Logger.Trace("OnPrepareForRefresh");
                    OnPrepareForRefresh(message);

                    // Stays null when the check throws. The loops below then see an empty
                    // sequence, nothing is refreshed, and the run still counts as successful, with
                    // the error shown only in the notification.
                    string[] changedTables = null;
                    try
                    {
                        Logger.Trace("Checking for changed tables");
                        // The server compares its stored hashes for these tables and returns the
                        // subset to download; this is the only source of the table list used
                        // below.
                        changedTables = Global.Session.CheckForChangedTables(currentSyncTables, _integrationDBName);
                        Logger.Trace("Changed tables are: {0}", string.Join(", ", changedTables));
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Couldn't determine tables to refresh");
                        AddMessageToErrorNotification("Couldn't determine tables to refresh: ", ex.Message);
                        Global.Session.RemoteLogTrace(ex);

                        if (ex.InnerException != null)
                            Global.Session.RemoteLogTrace(ex.InnerException);
                    }

                    int iSuccesses = 0; // assume the worst
                    // Used both as the loop's MaxDegreeOfParallelism and as the semaphore count,
                    // so at most six RefreshTable calls overlap.
                    int maxParallelTables = 6;

                    var resyncProgress = new ResyncProgress();
                    // Creates one progress entry per changed table up front, with empty detail, so
                    // every pending table is listed before any work starts.
                    foreach (var table in changedTables ?? Enumerable.Empty<string>()) { resyncProgress.AddItem(table, ""); }
                    message.ResyncProgress = resyncProgress;

                    using (var semaphore = new SemaphoreSlim(maxParallelTables))
                    {
                        // Guards the success counter, which several table bodies update
                        // concurrently.
                        object successLock = new object();

                        // Refresh changed tables in parallel, limited to maxParallelTables at a time
                        await Parallel.ForEachAsync(changedTables ?? Enumerable.Empty<string>(),
                            new ParallelOptions { MaxDegreeOfParallelism = maxParallelTables, CancellationToken = m_refreshCancellation.Token },
                            async (sTable, ct) =>
                            {
                                // The slot is taken before the try, so it is only released once it
                                // was acquired. If the token is cancelled, WaitAsync or
                                // ForEachAsync throws OperationCanceledException. That exception
                                // reaches the outer catch, which publishes Failed.
                                await semaphore.WaitAsync(ct);
                                try
                                {
                                    var progressItem = resyncProgress.ProgressForTable(sTable);
                                    progressItem.IsBusy = true;
                                    // On success the progress item is removed two seconds later
                                    // through the application dispatcher. Cancelling the token
                                    // ends the delay early with an exception that the empty catch
                                    // swallows, so the item then stays in the list.
                                    if (await RefreshTable(sTable, progressItem))
                                    {
                                        Task.Run(async () =>
                                        {
                                            try
                                            {
                                                await Task.Delay(2000, m_refreshCancellation.Token);
                                                Application.Current.Dispatcher.Invoke(() => resyncProgress.Items.Remove(progressItem));
                                            }
                                            catch { }
                                        });
                                        lock (successLock)
                                        {
                                            iSuccesses++;
                                        }
                                    }
                                    else
                                    {
                                        // The item is kept in the list and marked as an error, so
                                        // the failed table stays visible after the run.
                                        progressItem.HasError = true;
                                        allRefreshedOk = false;
                                    }
                                    // Called for both outcomes, so the progress object is told
                                    // about every table that was processed.
                                    resyncProgress.FinishedWith(progressItem);
                                }
                                finally
                                {
                                    semaphore.Release();
                                }
                            });

                        // Runs after every fully successful resync. IF NOT EXISTS makes it a no-op
                        // once the index exists. Any failure here, for example when no products
                        // table exists, marks the run failed and asks the user for a Full Resync.
                        if (allRefreshedOk)
                        {
                            try
                            {
                                using (SQLiteCommand addIndexCmd = _con.CreateCommand())
                                {
                                    addIndexCmd.CommandText = @"CREATE INDEX IF NOT EXISTS [IDX_products_fidcompany_parentid] ON [products] (
                                                [fidCompany]  ASC,
                                                [ParentID]  ASC
                                                );";
                                    addIndexCmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex, "An error occurred updating the products table with new index");
                                allRefreshedOk = false;
                                AddMessageToErrorNotification("An error occurred checking the products table:", ex.Message + "\r\nPlease perform a Full Resync from the tool bar to resolve.");
                            }
                            Logger.Trace("Resync completed OK");

                            // The notification is removed only on this path. On failure it stays,
                            // with its header and detail changed below.
                            Global.Session.RemoveNotification(message);
                        }
                        else
                        {
                            // For example, 3 successes out of 5 changed tables give the header
                            // "Refreshing sync tables... incomplete" and the detail "3 of 5 tables
                            // refreshed successfully".
                            message.Header += " incomplete";
                            message.Detail = String.Format("{0} of {1} tables refreshed successfully", iSuccesses, changedTables.Length);
                            Logger.Trace("{0} {1}", message.Header, message.Detail);
                        }
                    }
                }

                // refresh related elements

                // invoke to all the listeners who just refresh gui
                if (!m_refreshCancellation.IsCancellationRequested & allRefreshedOk)
                {
                    OnTablesRefreshed(message, currentSyncTables);
                }

                // A second clear drops any rows that reads cached while the sync was still
                // writing, so later reads see the new data.
                Logger.Trace("Clearing in-memory row caches");
                // Clear row cache now for UI updates
                ClearRowCaches();

                // We check this twice, since the resync may have finished but been overridden by a cancellation token
                // which must be checked immediately afterwards for resync dialog results to return proper copy
                if (!allRefreshedOk)
                {
                    // The outcome is decided by allRefreshedOk alone. A cancellation requested
                    // after the loop finished still publishes Completed, but OnTablesRefreshed
                    // above was skipped.
                    Logger.Trace("Resync failed - raising on UI thread");
                    Global.EventAggregator.GetEvent<ResyncEvent>().Publish(new ResyncEvent { EventType = ResyncEvent.ResyncEventType.Failed });
                }
                else
                {
                    Logger.Trace("Resync completed successfully");
                    Global.EventAggregator.GetEvent<ResyncEvent>().Publish(new ResyncEvent { EventType = ResyncEvent.ResyncEventType.Completed });
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes, including cancellation of the parallel loop, is
                // logged and reported as Failed.
                Logger.Error(ex, "Exception thrown unexpectedly during resync");
                Global.EventAggregator.GetEvent<ResyncEvent>().Publish(new ResyncEvent { EventType = ResyncEvent.ResyncEventType.Failed });
            }
            finally
            {
                // Stamped in finally, so it records failed and cancelled runs as well as
                // successful ones.
                Global.Package.LastPackageResyncAttempt = DateTime.Now;
                HelperFunctions.StopDebugStopwatch(stopwatch, "Resync completed");
            }

            return;
        }



        /// <summary>
        /// Downloads a table in pages, writes each page locally and then commits that page's hash
        /// file on the server. Returns true once a short page ends the loop. Returns false when a
        /// commit fails or any other exception occurs; both cases are logged and added to the error
        /// notification.
        /// </summary>
        private async Task<bool> RefreshTable(string sTableName, ResyncProgressItem progressItem)
        {
            // all the the tables in lowercase => must be lowercase, or will cause errors
            

            sTableName = sTableName.ToLower();
            // The name has just been lowercased, so "Products" matches the "products" cases below,
            // and all server calls and local writes use the lowercase form.
            Logger.Trace("Refreshing {0}", sTableName);
            try
            {
                ////////////////////////////////////////////
                // first we get the table from the web!
                ////////////////////////////////////////////
                int rowsFetched = 0;
                // The default page size is 1000 rows, and price_list_prices is fixed at 10000. The
                // tables listed below read an override from the local resources table through
                // GetBatchSizeForTable and otherwise use the default given next to them.
                int batchSize = 1000;
                if (sTableName == "products")
                    batchSize = GetBatchSizeForTable(sTableName, 500);
                else if (sTableName == "price_list_prices")
                    batchSize = 10000;
                else if (sTableName == "resources")
                    batchSize = GetBatchSizeForTable(sTableName, 50);
                else if (sTableName == "calculation_workbooks")
                    batchSize = GetBatchSizeForTable(sTableName, 5);
                else if (sTableName == "clients")
                    batchSize = GetBatchSizeForTable(sTableName, 500);

                // Pages are numbered from 1, and the number rises after every request whether or
                // not its rows were written.
                int pageNumber = 1;
                double totalDownloadedSize = 0d;
                double totalDecompressedSize = 0d;
                double maxDownloadedSegmentSize = 0d;
                double maxDecompressedSegmentSize = 0d;
                // Paging stops when a page returns fewer rows than batchSize. For example, with
                // batchSize 500 and 1200 rows, three requests return 500, 500 and 200 rows. A page
                // of exactly batchSize leads to one more request, whose empty or null table ends
                // the loop.
                do
                {
                    var grabResponse = await Global.Session.GrabTableFromServer(sTableName, _integrationDBName, null, batchSize, pageNumber, "", progressItem);
                    // Either size may be null and then counts as 0. The totals and maxima are used
                    // only for the trace lines after the loop.
                    double? downloadedSize = grabResponse.DownloadedSizeMB;
                    double? decompressedSize = grabResponse.DecompressedSizeMB;
                    totalDownloadedSize += downloadedSize.GetValueOrDefault();
                    totalDecompressedSize += decompressedSize.GetValueOrDefault();
                    maxDownloadedSegmentSize = Math.Max(maxDownloadedSegmentSize, downloadedSize.GetValueOrDefault());
                    maxDecompressedSegmentSize = Math.Max(maxDecompressedSegmentSize, decompressedSize.GetValueOrDefault());

                    DataTable table = grabResponse.Table;
                    List<string> listRemoved = grabResponse.RemoveHashes;
                    // A null table counts as 0 rows, which also ends the loop.
                    rowsFetched = table?.Rows.Count ?? 0;

                    // Pages that arrive after cancellation are neither written nor committed, but
                    // paging continues until a short page ends the loop.
                    if (table != null && !m_refreshCancellation.IsCancellationRequested)
                    {
                        var stopwatch = HelperFunctions.StartDebugStopwatch($"Writing {table.Rows.Count} rows to {sTableName}");

                        // Awaiting the write first means the server only records the new hash file
                        // once that page is in the local database. A failed write throws to the
                        // outer catch without committing.
                        await WriteToSQLLiteAsync(table, listRemoved);

                        HelperFunctions.StopDebugStopwatch(stopwatch, $"Wrote {table.Rows.Count} rows to {sTableName}");

                        ////////////////////////////////////////////
                        // commit the grab on the server
                        ////////////////////////////////////////////
                        try
                        {
                            Stopwatch sw2 = HelperFunctions.StartDebugStopwatch($"CommitGrabTable {table.Rows.Count} rows for {sTableName}");

                            // Tells the server to move from the old hash file to the new one for
                            // this page. If it throws, the table stops with false, and pages
                            // written and committed before it stay in place.
                            Global.Session.CommitGrabTable(sTableName, grabResponse.NewHashFile, grabResponse.OldHashFile, _integrationDBName);

                            HelperFunctions.StopDebugStopwatch(sw2, $"Committed {table.Rows.Count} rows for {sTableName}");
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Error committing refresh to server");
                            AddMessageToErrorNotification("Error committing refresh to server: ", sTableName + " (" + ex.Message + ")");
                            return false;
                        }
                    }
                    pageNumber += 1;
                } while (rowsFetched >= batchSize);

                // pageNumber - 1 equals the number of requests made, because the number rises once
                // per request.
                Logger.Trace($"Total segments downloaded for {sTableName}: {pageNumber - 1}");
                Logger.Trace($"Max downloaded size for {sTableName}: {maxDownloadedSegmentSize:n2} MB");
                Logger.Trace($"Max decompressed size for {sTableName}: {maxDecompressedSegmentSize:n2} MB");
                Logger.Trace($"Total downloaded size for {sTableName}: {totalDownloadedSize:n2} MB");
                Logger.Trace($"Total decompressed size for {sTableName}: {totalDecompressedSize:n2} MB");

                return true;
            }
            catch (Exception ex)
            {
                // Reached by failures in downloading, writing or the batch-size lookup. The table
                // returns false, so the whole run is reported incomplete.
                Logger.Error(ex, "Error committing refresh to server");
                AddMessageToErrorNotification("Error during table refresh: ", sTableName + " (" + ex.Message + ")");

                Global.Session.RemoteLogTrace(ex);

                if (ex.InnerException != null)
                    Global.Session.RemoteLogTrace(ex.InnerException);

                return false;

            }
        }
        #endregion

        #region Utils
        /// <summary>
        /// Reads an override from the resources row with Type 'System' and Name
        /// "BatchSyncSize_&lt;table&gt;", for example "BatchSyncSize_products", converting it with
        /// SafeTo and using defaultSize as the fallback. It takes the write semaphore so the lookup
        /// never overlaps a page write on the shared connection. A null result or a query error,
        /// such as no resources table before the first sync, gives defaultSize.
        /// </summary>
        private int GetBatchSizeForTable(string tableName, int defaultSize)
        {
            _sqliteWriteLock.Wait();
            try
            {
                using(var cmd = _con.CreateCommand())
                {
                    cmd.CommandText = "select Text from resources where Type = 'System' and Name = @name";
                    cmd.Parameters.AddWithValue("@name", "BatchSyncSize_" + tableName);
                    var value = cmd.ExecuteScalar();
                    if (value != null)
                    {
                        // Returning from inside the try still runs the finally, so the semaphore
                        // is always released.
                        return value.SafeTo(defaultSize);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Warn(ex, "No batch custom size saved for {0}", tableName);
            }
            finally
            {
                _sqliteWriteLock.Release();
            }
            return defaultSize;
        }

        /// <summary>
        /// Returns the distinct Hash values stored in the table, or null when the query fails, for
        /// example when the table does not exist yet.
        /// </summary>
        string[] GetCurrentHashes(string sTableName)
        {
            // grab all existing hashes
            try
            {
                using (SQLiteCommand cmd = _con.CreateCommand())
                {
                    cmd.CommandText = "select distinct Hash from " + sTableName;
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        // If we get here, the table exists already so check hashes
                        List<String> sHashes = new List<String>();
                        while (rdr.Read())
                            sHashes.Add(rdr[0].SafeToString());

                        return sHashes.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                return null; 
            }
        }
        #endregion

        #region WriteToSQLLite

        /// <summary>
        /// Allows one writer at a time on the shared connection. A SemaphoreSlim is used rather
        /// than lock because it is held across an await.
        /// </summary>
        readonly SemaphoreSlim _sqliteWriteLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Waits for the semaphore without blocking, then runs the synchronous write on the thread
        /// pool. The semaphore is released in finally, so a failed write lets the next one run, and
        /// the exception passes on to RefreshTable.
        /// </summary>
        internal async Task WriteToSQLLiteAsync(DataTable dt, List<String> listRemovedHashes)
        {
            await _sqliteWriteLock.WaitAsync();
            try
            {
                // the operation must not be run on the main thread, 
                // else the UI will freeze for the entire duration of the resync
                await Task.Run(() => WriteToSQLLite(dt, listRemovedHashes));
            }
            finally
            {
                _sqliteWriteLock.Release();
            }            
        }

        /// <summary>
        /// Does the whole page in one transaction: create or rebuild the table, delete rows with
        /// removed hashes, then delete-then-insert each incoming row. If anything throws before
        /// Commit, disposing the uncommitted transaction rolls it back, so a page is either fully
        /// applied or not at all.
        /// </summary>
        internal void WriteToSQLLite(DataTable dt, List<String> listRemovedHashes)
        {
            //only ok if a single thread is called - dont use in multiples
            using SQLiteTransaction transaction = _con.BeginTransaction();

            // First, determine if we need to create/recreate the table
            if (!TableExists(dt.TableName, transaction))
                CreateSQLiteTable(transaction, dt, _con);
            else
            {
                // check if table structure changed between new package
                if (HasTableStructureChanged(dt, _con))
                {
                    // A rebuild happens only when a column name exists on one side but not the
                    // other. A change of column type alone does not trigger it.
                    RebuildTable(dt.TableName, dt, transaction, _con);
                }
            }

            // remove any removed hashes (server sync)
            if (listRemovedHashes != null && listRemovedHashes.Count > 0)
            {
                // Removals run before inserts, so a hash that is both removed and re-sent in the
                // same page ends up present.
                RemoveHashesFromTable(transaction, dt, listRemovedHashes);
            }

            // Now, replace all the hashes
            using (DataTableReader rdr = dt.CreateDataReader())
            {
                // An empty page still commits any table creation and hash removals done above.
                if (rdr.HasRows)
                {
                    // BuildInsertFromDataTable adds the parameters once, and the loop below only
                    // changes their values for each row.
                    SQLiteCommand cmdInsert = _con.CreateCommand();
                    cmdInsert.Transaction = transaction;

                    #region Build insert sql string statement
                    // Build INSERT from the data table
                    cmdInsert.CommandText = BuildInsertFromDataTable(dt, ref cmdInsert);
                    #endregion

                    while (rdr.Read())
                    {
                        foreach (DataColumn dc in dt.Columns)
                        {
                            Object rowFieldData = rdr[dc.ColumnName];

                            // REAL columns (double, decimal, float) are sent as invariant-culture
                            // strings, so 1.5 becomes "1.5" even under a comma-decimal culture,
                            // and DBNull becomes null. Every column's type must be a key of
                            // _mapSystemTypeToSQLite, or this lookup throws and the page write is
                            // rolled back.
                            if (_mapSystemTypeToSQLite[dc.DataType] == "REAL")
                                rowFieldData = rowFieldData == DBNull.Value ? null : Convert.ToString(rowFieldData, CultureInfo.InvariantCulture);

                            cmdInsert.Parameters["@" + dc.ColumnName].Value = rowFieldData;
                        }
                        // The command text holds a delete and an insert; System.Data.SQLite runs
                        // both statements in one call, binding the shared named parameters to
                        // each.
                        cmdInsert.ExecuteNonQuery();
                    }
                }
            }
            transaction.Commit();
        }

        string BuildInsertFromDataTable(DataTable dt, ref SQLiteCommand cmdInsert)
        {
            StringBuilder sbInsertBuilder = new StringBuilder();


            // Without a Hash column only the plain insert is built, so an incoming row whose first
            // column matches an existing row violates the primary key created by
            // CreateSQLiteTable.
            if (dt.Columns.Contains("Hash"))
            {
                // Replace hashes in the table, first by explicitly deleting them (SQLite replace operator doesnt work as expected)
                sbInsertBuilder.Append("delete from ");
                sbInsertBuilder.Append(dt.TableName);
                sbInsertBuilder.Append(" where Hash = @Hash ");
                // The @ parameter here is created by the loop below, so the generic index field is
                // expected to be one of the DataTable's columns.
                sbInsertBuilder.AppendFormat("or {0} = @{0}; ", _genericIndexField ?? dt.Columns[0].ColumnName);
            }

            sbInsertBuilder.Append("insert into ");
            sbInsertBuilder.Append(dt.TableName);
            sbInsertBuilder.Append(" values (");

            foreach (DataColumn dc in dt.Columns)
            {
                // Construct the first part of the insert statement

                // Unfortunately, SQLite 3's column type binding in plain C++ does not work as expected, we 
                // will insert the parameters with the @<ColumnName> structure and bind them afterwards
                sbInsertBuilder.Append("@");
                sbInsertBuilder.Append(dc.ColumnName);
                sbInsertBuilder.Append(',');


                // Build the parameter part of the command
                // We dont care what the datatype is and just insert a null placeholder to get the parameters
                cmdInsert.Parameters.AddWithValue("@" + dc.ColumnName, null);
            }
            // Drops the last comma, so "values (@id,@Name," becomes "values (@id,@Name" before the
            // closing parenthesis is added.
            sbInsertBuilder.Remove(sbInsertBuilder.Length - 1, 1); // remove trailing comma
            sbInsertBuilder.Append(")"); // add back in

            return sbInsertBuilder.ToString();
        }

        /// <summary>
        /// Reuses one command for every hash, changing only the parameter value. Each execution
        /// deletes all rows carrying that hash, inside the page's transaction.
        /// </summary>
        private void RemoveHashesFromTable(SQLiteTransaction t, DataTable dt, List<String> listRemovedHashes)
        {
            SQLiteCommand sqlDeleteCommand = _con.CreateCommand();
            sqlDeleteCommand.Transaction = t;
            sqlDeleteCommand.CommandText = "delete from " + dt.TableName + " where Hash = @hash";
            sqlDeleteCommand.Parameters.AddWithValue("@hash", null);

            foreach (string removedHash in listRemovedHashes)
            {
                // Just reuse the same command object, changing the parameter since it maintains a cache 
                sqlDeleteCommand.Parameters[0].Value = removedHash;
                sqlDeleteCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// For columns id:int, Name:string and Hash:string it builds "Create TABLE [clients] ([id]
        /// INTEGER NOT NULL PRIMARY KEY, [Name] TEXT, [Hash] TEXT);" followed by the index
        /// statements, all run as one command in the caller's transaction. The first column is
        /// always the primary key. The DataTable must have a Hash column, because the Hash index is
        /// always created and SQLite rejects an index on a missing column.
        /// </summary>
        private void CreateSQLiteTable(SQLiteTransaction t, DataTable dt, SQLiteConnection con)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Create TABLE [{0}] (", dt.TableName);
            string notNullPrimaryKey = " NOT NULL PRIMARY KEY";
            for (int x = 0; x < dt.Columns.Count; x++)
            {
                DataColumn dc = dt.Columns[x];
                // The column's .NET type must be a key of the map, or the lookup throws and the
                // whole page transaction is rolled back.
                sb.AppendFormat("[{0}] {1}", dc.ColumnName, _mapSystemTypeToSQLite[dc.DataType]);
                if (x == 0) sb.Append(notNullPrimaryKey);
                sb.Append(", ");
            } // for each column statement 
            // Removes the trailing ", " left by the last column.
            sb.Remove(sb.Length - 2, 2);
            sb.Append(");");

            // create an index for the tables in question, if primary index is not the first bit


            if(!string.IsNullOrWhiteSpace(_genericIndexField))
                sb.AppendFormat("CREATE INDEX [IDX_{0}_ID] ON [{0}]([id]  DESC);", dt.TableName);

            // The id index is added only when _genericIndexField is set, and it is always on a
            // column named id, whatever that field holds.
            sb.AppendFormat("CREATE INDEX [IDX_{0}_HASH] ON [{0}]([Hash]  DESC);", dt.TableName);

            // The products composite index is created with the table; threadBackgroundRefresh runs
            // the same IF NOT EXISTS statement again after each successful resync.
            if (dt.TableName == "products")
            {
                sb.Append(@"CREATE INDEX IF NOT EXISTS[IDX_products_fidcompany_parentid] ON[products](
[fidCompany]  ASC,
[ParentID]  ASC
);");

            }

            SQLiteCommand cmdCreateTable = con.CreateCommand();
            cmdCreateTable.Transaction = t;
            cmdCreateTable.CommandText = sb.ToString();
            cmdCreateTable.ExecuteNonQuery();
            
        }

        /// <summary>
        /// Reads at most one row so that DataTable.Load captures the existing column set, then
        /// compares column names both ways. DataColumnCollection.Contains ignores letter case, so a
        /// column renamed only in case counts as unchanged. Any exception, such as a missing table,
        /// returns true, which leads to RebuildTable.
        /// </summary>
        private bool HasTableStructureChanged(DataTable dtNew, SQLiteConnection con)
        {
            try
            {
                String cmdText = "SELECT * from " + dtNew.TableName + " limit 1;";
                SQLiteCommand cmd = con.CreateCommand();
                cmd.CommandText = cmdText;
                DataTable objDataTable = new DataTable();
                SQLiteDataReader rdr = cmd.ExecuteReader();
                objDataTable.Load(rdr);
                rdr.Close();

                // compare the columns
                if (DataTableColumnsChanged(dtNew, objDataTable))
                    return true;

                // The second direction catches columns that exist locally but were dropped from
                // the new data.
                if (DataTableColumnsChanged(objDataTable, dtNew))
                    return true;
            }
            catch (Exception)
            {
                // Assume table doesnt exist
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only reports names in dt1 that are missing from dt2, which is why
        /// HasTableStructureChanged calls it in both directions.
        /// </summary>
        private bool DataTableColumnsChanged(DataTable dt1, DataTable dt2)
        {
            foreach (DataColumn dcTest in dt1.Columns)
            {
                if (!dt2.Columns.Contains(dcTest.ColumnName))
                {
                    // column changed
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the table into temp_&lt;name&gt;, drops it, recreates it from the new structure,
        /// copies back only the columns present in both, then drops the temp table, all in the
        /// caller's transaction. For example, old (id, Name, Hash, Old) and new (id, Name, Hash,
        /// Price) give "insert into t ([id],[Name],[Hash]) select [id],[Name],[Hash] from temp_t";
        /// Price starts NULL and Old is lost. It always returns true, and failures throw.
        /// </summary>
        bool RebuildTable(String tablename, DataTable dtNewStructure, SQLiteTransaction t, SQLiteConnection con)
        {
            // The old column set is read before the move, because the original table is dropped
            // next.
            String cmdText = "SELECT * from " + tablename + " limit 1;";
            SQLiteCommand cmd = con.CreateCommand();
            cmd.CommandText = cmdText;
            DataTable objDataTable = new DataTable();
            SQLiteDataReader rdr = cmd.ExecuteReader();
            objDataTable.Load(rdr);
            rdr.Close();

            // Move table
            SQLiteCommand cmdMove = con.CreateCommand();
            cmdMove.CommandText = "create table temp_" + tablename + " as select * from " + tablename;
            cmdMove.CommandText += "; drop table " + tablename + ";";
            cmdMove.Transaction = t;
            cmdMove.ExecuteNonQuery();

            // Recreate table
            CreateSQLiteTable(t, dtNewStructure, con);


            // Now Select table, only taking columns matching with old one
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into " + tablename);
            sb.Append(" (");

            // The same filter drives both column lists, so the insert and select columns line up
            // by position.
            foreach (DataColumn dc in objDataTable.Columns)
            {
                if (dtNewStructure.Columns.Contains(dc.ColumnName))
                {
                    sb.AppendFormat("[{0}]", dc.ColumnName);
                    sb.Append(',');
                }
            }

            sb.Remove(sb.Length - 1, 1);
            sb.Append(") select ");
            foreach (DataColumn dc in objDataTable.Columns)
            {
                if (dtNewStructure.Columns.Contains(dc.ColumnName))
                {
                    sb.AppendFormat("[{0}]", dc.ColumnName);
                    sb.Append(',');
                }
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append(" from temp_");
            sb.Append(tablename);
            sb.Append("; drop table temp_");
            sb.Append(tablename);
            sb.Append(";");
            SQLiteCommand cmdInsert = con.CreateCommand();
            cmdInsert.Transaction = t;
            cmdInsert.CommandText = sb.ToString();
            cmdInsert.ExecuteNonQuery();



            return true;
        }
        #endregion

        #region Row Caching Methods 

        /// <summary>
        /// Called at the start and end of each background resync, so cached query results never
        /// span a data change made by a sync.
        /// </summary>
        private void ClearRowCaches()
        {
            Logger.Trace("Locking _internalRowCaching");
            lock (_internalRowCaching) { _internalRowCaching.Clear(); }
        }

        /// <summary>
        /// Returns null on a miss; callers cast with as, so a stored value of the other shape also
        /// reads as a miss.
        /// </summary>
        Object CheckRowCache(String sKey)
        {
            Logger.Trace("Locking _internalRowCaching");
            lock (_internalRowCaching)
            {
                Object oRow;
                if (_internalRowCaching.TryGetValue(sKey, out oRow))
                    return oRow;
                else
                    return null;
            }
        }

        void AddCachedRow(String sKey, Object oRow)
        {
            Logger.Trace("Locking _internalRowCaching");
            lock (_internalRowCaching)
            {
                _internalRowCaching[sKey] = oRow;
            }
        }

        /// <summary>
        /// Always queries the database and never stores the result.
        /// </summary>
        internal FormattingDataRow GetSingleRowMatchingUncached(string sTableName, string sFilter)
        {
            return GetSingleRowMatching(sTableName, sFilter, false);
        }

        /// <summary>
        /// Caches under "single" + table + filter, for example "singleclientsid = 5". A cached hit
        /// returns the same row object as before, so a caller's edits to it are seen by later
        /// callers. A query with no match returns null and is not cached, so it queries again each
        /// time.
        /// </summary>
        internal FormattingDataRow GetSingleRowMatching(string sTableName, string sFilter, bool cached = true)
        {
            String key = "single" + sTableName + sFilter;
            if (cached)
            {
                var match = CheckRowCache(key) as FormattingDataRow;
                if (match != null)
                    return match;
            }

            // This fetch passes the same cached flag, so when cached the full array result is
            // cached under its own "array" key as well.
            var rows = GetRowsMatching(sTableName, sFilter,null,cached);
            
            // rows[0] is taken in the order SQLite returns rows, since no order is given to the
            // underlying fetch.
            if (rows != null && rows.Length > 0)
            {
                if (cached)
                {
                    AddCachedRow(key, rows[0]);
                }
                return rows[0];
            }

            return null;
        }

        /// <summary>
        /// Always queries the database and never stores the result.
        /// </summary>
        internal FormattingDataRow[] GetRowsMatchingUncached(string sTableName, string sFilter, string sOrderBy = null)
        {
            return GetRowsMatching(sTableName, sFilter, sOrderBy, false);
        }

        /// <summary>
        /// Caches under "array" + table + filter + order. It builds "select * from &lt;table&gt;
        /// where &lt;filter&gt; order by &lt;order&gt;", with filter and order inserted as SQL
        /// text. Returns null when there are no rows or on any error, and neither case is cached.
        /// </summary>
        internal FormattingDataRow[] GetRowsMatching(string sTableName, string sFilter, string sOrderBy = null, bool cached = true)
        {
            String key = "array" + sTableName + sFilter + sOrderBy.SafeToString();
            if (cached)
            {
                var match = CheckRowCache(key) as FormattingDataRow[];
                if (match != null)
                    return match;
            }

            try
            {
                using (SQLiteCommand cmd = _con.CreateCommand())
                {
                    try
                    {

                        cmd.CommandText = "select * from " + sTableName;
                        
                        if (!string.IsNullOrEmpty(sFilter))
                            cmd.CommandText += " where " + sFilter;

                        if (!string.IsNullOrEmpty(sOrderBy))
                            cmd.CommandText += " order by " + sOrderBy;
                        
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.HasRows)
                            {
                                FormattingDataTable dt = new FormattingDataTable(sTableName);

                                var rows = new List<FormattingDataRow>();

                                // Gets column definitions through a cloned command and data
                                // adapter while the reader on the original command stays open.
                                // Values are then copied by position into rows made with NewRow;
                                // those rows are never added to dt.Rows, so each stays Detached.
                                // The cast needs FormattingDataTable.NewRow to return a
                                // FormattingDataRow.
                                SQLiteCommand cmd2 = cmd.Clone() as SQLiteCommand;
                                SQLiteDataAdapter da2 = new SQLiteDataAdapter(cmd2);
                                da2.FillSchema(dt, System.Data.SchemaType.Mapped);
                                int colCount = dt.Columns.Count;

                                while (rdr.Read())
                                {
                                    var mydr = (FormattingDataRow)dt.NewRow();
                                    for (int x = 0; x < colCount; x++)
                                    {
                                        mydr[x] = rdr[x];
                                    }
                                    rows.Add(mydr);
                                }

                                rdr.Close();

                                var result = rows.ToArray();
                                if (cached)
                                {
                                    AddCachedRow(key, result);
                                }

                                return result;
                            }
                        }
                    }
                    catch { }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion

        #region Readers and Typed Queries

        /// <summary>
        /// Returns an open reader that the caller owns and must dispose, or null on error. The
        /// command is not disposed here. A null filter reads the whole table.
        /// </summary>
        internal IDataReader GetDefaultReader(string sTableName, string sFilter = null)
        {
            try
            {
                SQLiteCommand cmd = _con.CreateCommand();
                cmd.CommandText = "select * from " + sTableName;
                if (sFilter != null)
                {
                    cmd.CommandText += " where " + sFilter;
                }
                return cmd.ExecuteReader();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Both this method and the one it wraps are lazy iterators. Nothing runs until enumeration
        /// starts, and the command and reader stay open until enumeration ends or the enumerator is
        /// disposed.
        /// </summary>
        internal IEnumerable<T> ExecuteAs<T>(string statement, params object[] parameters)
        {
            foreach (T val in ExecuteAsPerformanceMode<T>(statement, parameters))
            {
                yield return val;
            }
        }

        internal IEnumerable<T> ExecuteAsPerformanceMode<T>(string statement, params object[] parameters)
        {
            using (SQLiteCommand cmd = _con.CreateCommand())
            {
                // Replace {n} placeholders with named parameters
                for (int p = 0; p < parameters.Length; p++)
                {
                    string paramName = string.Format("@p{0}", p);
                    statement = statement.Replace("{" + p.ToString() + "}", paramName);
                    cmd.Parameters.AddWithValue(paramName, parameters[p]);
                }
                cmd.CommandText = statement;

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        Type targetType = typeof(T);
                        // The column-to-property map is built once per query. Columns with no
                        // matching property are ignored, and NULL values are skipped, so those
                        // properties keep their constructor defaults.
                        Dictionary<int, PropertyInfo> propertyMap = BuildPropertyMap(reader, targetType);

                        while (reader.Read())
                        {
                            // Activator.CreateInstance(Type) needs T to have a public
                            // parameterless constructor.
                            T instance = (T)Activator.CreateInstance(targetType);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                PropertyInfo propInfo;
                                if (propertyMap.TryGetValue(i, out propInfo) && !reader.IsDBNull(i))
                                {
                                    propInfo.SetValue(instance, ConvertValue(reader[i], propInfo.PropertyType));
                                }
                            }

                            // IsDirty is reset only after every property setter has run, so each
                            // record starts out clean.
                            SyncedRecord syncedRecord = instance as SyncedRecord;
                            if (syncedRecord != null)
                                syncedRecord.IsDirty = false;

                            yield return instance;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps column ordinals to public writable instance properties, skipping properties marked
        /// JsonIgnore by either JSON library. A property is keyed by its DataMember name and its
        /// JsonProperty name when these are set, and by its own name only when neither is. Matching
        /// ignores case, so a property with [JsonProperty("client_name")] receives column
        /// "CLIENT_NAME". When two properties claim the same name, the later one wins.
        /// </summary>
        private Dictionary<int, PropertyInfo> BuildPropertyMap(IDataReader reader, Type targetType)
        {
            Dictionary<int, PropertyInfo> propertyMap = new Dictionary<int, PropertyInfo>(reader.FieldCount);
            IEnumerable<PropertyInfo> writableProperties = targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanWrite);
            Dictionary<string, PropertyInfo> propertiesByName = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);

            foreach (PropertyInfo property in writableProperties)
            {
                if (property.GetCustomAttribute<Newtonsoft.Json.JsonIgnoreAttribute>() != null)
                    continue;

                if (property.GetCustomAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>() != null)
                    continue;

                bool useOwnName = true;

                System.Runtime.Serialization.DataMemberAttribute dataMember = property.GetCustomAttribute<System.Runtime.Serialization.DataMemberAttribute>();
                if (dataMember != null && !string.IsNullOrEmpty(dataMember.Name))
                {
                    propertiesByName[dataMember.Name] = property;
                    useOwnName = false;
                }

                JsonPropertyAttribute jsonProperty = property.GetCustomAttribute<JsonPropertyAttribute>();
                if (jsonProperty != null && !string.IsNullOrEmpty(jsonProperty.PropertyName))
                {
                    propertiesByName[jsonProperty.PropertyName] = property;
                    useOwnName = false;
                }

                if (useOwnName)
                {
                    propertiesByName[property.Name] = property;
                }
            }

            for (int i = 0; i < reader.FieldCount; i++)
            {
                PropertyInfo property;
                if (propertiesByName.TryGetValue(reader.GetName(i), out property))
                {
                    propertyMap[i] = property;
                }
            }

            return propertyMap;
        }

        /// <summary>
        /// Converts a database value to the property type, unwrapping Nullable first, so an int?
        /// receives 5 from a stored long 5. Null or DBNull gives the type's default value, or null
        /// for reference types. Doubles and decimals convert with the invariant culture, and
        /// everything not handled earlier falls to Convert.ChangeType with the current culture.
        /// </summary>
        private object ConvertValue(object value, Type targetType)
        {
            if (value == null || value == DBNull.Value)
                return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;

            Type underlyingType = Nullable.GetUnderlyingType(targetType) ?? targetType;

            // Enum text is parsed by name, ignoring case, and then as a number, so "active" and
            // "2" both work. Non-text values go through IsInteger and then long. Text that fails
            // both parses falls through to Convert.ChangeType.
            if (underlyingType.IsEnum)
            {
                string enumText = value as string;
                if (enumText != null)
                {
                    object enumValue;
                    if (Enum.TryParse(underlyingType, enumText, true, out enumValue))
                        return enumValue;

                    int enumNumber;
                    if (int.TryParse(enumText, out enumNumber))
                        return Enum.ToObject(underlyingType, enumNumber);
                }
                else
                {
                    if (value.IsInteger())
                        return Enum.ToObject(underlyingType, Convert.ToInt32(value));

                    if (value is long longEnumValue)
                        return Enum.ToObject(underlyingType, longEnumValue);
                }
            }

            if (underlyingType == typeof(double) || underlyingType == typeof(decimal))
                return Convert.ChangeType(value, underlyingType, CultureInfo.InvariantCulture);

            // SQLite stores booleans as integers, so a stored 1 becomes true and 0 becomes false.
            // Other value types fall through to Convert.ChangeType.
            if (underlyingType == typeof(bool))
            {
                if (value is long longValue)
                    return longValue != 0L;

                if (value is int intValue)
                    return intValue != 0;
            }

            // Guids are stored as text because of BinaryGUID=False, so string values are parsed
            // here.
            if (underlyingType == typeof(Guid))
            {
                string guidText = value as string;
                if (guidText != null)
                    return Guid.Parse(guidText);
            }

            return Convert.ChangeType(value, underlyingType);
        }

        /// <summary>
        /// Writes each row as a JSON object into a memory buffer, then lets Json.NET deserialise it
        /// into T, or into the type returned by selectorFunction(typeof(T), reader). The reader is
        /// still on the current row when the selector is called, so it can inspect columns to
        /// choose a subtype per row. Placeholders are handled as in ExecuteAsPerformanceMode, and
        /// the result is lazy in the same way.
        /// </summary>
        internal IEnumerable<T> ExecuteAsWithSelector<T>(string statement, Func<Type, IDataReader, Type> selectorFunction, params object[] parameters)
        {
            using (SQLiteCommand cmd = _con.CreateCommand())
            {
                // Replace {n} placeholders with named parameters
                for (int p = 0; p < parameters.Length; p++)
                {
                    string paramName = string.Format("@p{0}", p);
                    statement = statement.Replace("{" + p.ToString() + "}", paramName);
                    cmd.Parameters.AddWithValue(paramName, parameters[p]);
                }
                cmd.CommandText = statement;

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        // With NullValueHandling.Ignore, a JSON null leaves the property at its
                        // constructor default instead of setting it.
                        serializer.NullValueHandling = NullValueHandling.Ignore;

                        using (MemoryStream memStream = new MemoryStream(1024))
                        {
                            using (StreamWriter sw = new StreamWriter(memStream, Encoding.UTF8))
                            {
                                using (JsonWriter jsonWriter = new JsonTextWriter(sw))
                                {
                                    jsonWriter.Culture = CultureInfo.InvariantCulture;
                                    // Column names are read once, before the first Read, and
                                    // become the JSON property names for every row.
                                    string[] colNames = ColumnNamesFromReader(reader).ToArray();
                                    int colCount = reader.FieldCount;

                                    while (reader.Read())
                                    {
                                        // Write the row as a json object, then deserialize it into the target type
                                        jsonWriter.WriteStartObject();
                                        for (int x = 0; x < colCount; x++)
                                        {
                                            jsonWriter.WritePropertyName(colNames[x]);
                                            object fieldVal = reader[x];
                                            Type valType = fieldVal.GetType();
                                            // Doubles are written as doubles and integer values as
                                            // int through SafeCultureConvertTo, with 0 as the
                                            // fallback. Everything else is written as it was read.
                                            if (valType == typeof(double))
                                            {
                                                jsonWriter.WriteValue(fieldVal.SafeCultureConvertTo<double>(0d));
                                            }
                                            else if (fieldVal.IsInteger())
                                            {
                                                jsonWriter.WriteValue(fieldVal.SafeCultureConvertTo<int>(0));
                                            }
                                            else
                                            {
                                                jsonWriter.WriteValue(fieldVal);
                                            }
                                        }
                                        jsonWriter.WriteEndObject();
                                        // Flushing pushes the StreamWriter's buffer into memStream
                                        // before it is rewound and read back.
                                        sw.Flush();

                                        memStream.Seek(0, SeekOrigin.Begin);
                                        // leaveOpen is true, so disposing this reader keeps
                                        // memStream open for the next row.
                                        using (StreamReader streamReader = new StreamReader(memStream, Encoding.UTF8, true, 1024, true))
                                        {
                                            using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                                            {
                                                object returnClass = serializer.Deserialize(jsonReader, selectorFunction == null ? typeof(T) : selectorFunction(typeof(T), reader));
                                                if (returnClass is SyncedRecord)
                                                {
                                                    ((SyncedRecord)returnClass).IsDirty = false;
                                                }
                                                yield return (T)returnClass;
                                            }
                                        }
                                        // Rewinding after the yield makes the next row start
                                        // writing from the beginning of the same buffer.
                                        memStream.Seek(0, SeekOrigin.Begin);
                                    }
                                }
                            }
                        }
                    }
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Yields names in ordinal order, so position x matches reader[x].
        /// </summary>
        private IEnumerable<string> ColumnNamesFromReader(IDataReader reader)
        {
            for (int x = 0; x < reader.FieldCount; x++)
                yield return reader.GetName(x);
        }

        /// <summary>
        /// Returns the column's distinct values as strings, in the order first seen, or null on any
        /// error. The dictionary only serves as a set of values already added.
        /// </summary>
        internal string[] GetAutoComplete(string sTableName, string sField)
        {
            using (SQLiteCommand cmd = _con.CreateCommand())
            {
                try
                {
                    cmd.CommandText = "select " + sField + " from " + sTableName;
                    Dictionary<string, bool> seenValues = new Dictionary<string, bool>();
                    List<string> values = new List<string>();
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            string value = rdr[0].SafeToString();
                            if (!seenValues.ContainsKey(value))
                            {
                                values.Add(value);
                                seenValues[value] = true;
                            }
                        }
                        rdr.Close();
                    }
                    return values.ToArray();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// SQLite compares the stored name exactly here, so "Products" does not find a table stored
        /// as "products". Passing the transaction lets the lookup run inside the caller's open
        /// transaction. Any error returns false.
        /// </summary>
        internal bool TableExists(string tableName, SQLiteTransaction transaction = null)
        {
            try
            {
                using (SQLiteCommand cmd = _con.CreateCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name=@name;";
                    cmd.Parameters.AddWithValue("@name", tableName);
                    object result = cmd.ExecuteScalar();
                    return result != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// With schemaOnly, only the mapped columns are filled and no rows. Otherwise the source
        /// schema, including keys, is filled along with every row, and the rows are accepted so
        /// they start Unchanged. Returns null on any error.
        /// </summary>
        internal DataTable TableStructure(string tableName, bool schemaOnly = true)
        {
            try
            {
                DataTable dt = new DataTable(tableName);
                using (SQLiteCommand cmd = _con.CreateCommand())
                {
                    cmd.CommandText = "select * from " + tableName;
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    if (schemaOnly)
                    {
                        da.FillSchema(dt, SchemaType.Mapped);
                    }
                    else
                    {
                        da.AcceptChangesDuringFill = true;
                        da.FillSchema(dt, SchemaType.Source);
                        da.Fill(dt);
                    }
                    return dt;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Runs inside the table's open transaction, or the "--all--" one, or none when neither is
        /// open. Exceptions reach the caller unchanged.
        /// </summary>
        internal void Execute(string statement, string specificTable = null)
        {
            try
            {
                using (SQLiteCommand cmd = _con.CreateCommand())
                {
                    cmd.Transaction = GetTransactionForTable(specificTable);
                    cmd.CommandText = statement;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only closes the connection; open transactions are not committed here.
        /// </summary>
        public void Dispose()
        {
            if (_con != null)
            {
                _con.Close();
            }
        }

        internal int UpdateTable(DataTable dataTable)
        {
            SQLiteDataAdapter da = new SQLiteDataAdapter("SELECT * FROM " + dataTable.TableName, _con);
            if (dataTable.Rows.Count == 0)
                return 0;

            DataRow firstRow = dataTable.Rows[0];

            // Insert command
            SQLiteCommand cmdInsert = new SQLiteCommand("", _con);
            StringBuilder sb = new StringBuilder("insert into " + dataTable.TableName + " values (");
            foreach (DataColumn dc in dataTable.Columns)
            {
                sb.AppendFormat("@{0}, ", dc.ColumnName);
                object value = firstRow[dc.ColumnName];
                // The first row's values are only initial parameter values; the adapter overwrites
                // them from SourceColumn for each row it applies.
                cmdInsert.Parameters.Add(new SQLiteParameter("@" + dc.ColumnName, null) { SourceColumn = dc.ColumnName, Value = value });
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append(")");
            cmdInsert.CommandText = sb.ToString();

            // Update command
            SQLiteCommand cmdUpdate = new SQLiteCommand("", _con);
            sb = new StringBuilder("update " + dataTable.TableName + " set ");
            foreach (DataColumn dc in dataTable.Columns)
            {
                sb.AppendFormat("[{0}] = @{0}, ", dc.ColumnName);
                object value = firstRow[dc.ColumnName];
                cmdUpdate.Parameters.Add(new SQLiteParameter("@" + dc.ColumnName, null) { SourceColumn = dc.ColumnName, Value = value });
            }
            sb.Remove(sb.Length - 2, 2);
            sb.AppendFormat(" WHERE [{0}] = @{0}", dataTable.Columns[0].ColumnName);
            cmdUpdate.CommandText = sb.ToString();

            // Delete command
            SQLiteCommand cmdDelete = new SQLiteCommand("", _con);
            sb = new StringBuilder("delete from " + dataTable.TableName);
            sb.AppendFormat(" WHERE [{0}] = @{0}", dataTable.Columns[0].ColumnName);
            cmdDelete.Parameters.Add(new SQLiteParameter("@" + dataTable.Columns[0].ColumnName, null) { SourceColumn = dataTable.Columns[0].ColumnName });
            cmdDelete.CommandText = sb.ToString();

            try
            {
                // Uses the table's open transaction, or the "--all--" one, so the changes commit
                // or roll back with that transaction.
                SQLiteTransaction transaction = GetTransactionForTable(dataTable.TableName);
                da.SelectCommand.Transaction = transaction;
                cmdUpdate.Transaction = transaction;
                cmdInsert.Transaction = transaction;
                cmdDelete.Transaction = transaction;
                da.UpdateCommand = cmdUpdate;
                da.InsertCommand = cmdInsert;
                da.DeleteCommand = cmdDelete;
                return da.Update(dataTable);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Transactions

        /// <summary>
        /// Returns the transaction already open for the table, or the "--all--" fallback, and
        /// otherwise begins a new one stored under the table name. For example, after
        /// StartTransactionForTable("--all--"), Execute(..., "clients") runs inside that
        /// transaction.
        /// </summary>
        internal SQLiteTransaction StartTransactionForTable(string tableName)
        {
            SQLiteTransaction transaction = GetTransactionForTable(tableName);
            if (transaction == null)
            {
                transaction = _con.BeginTransaction();
                if (_transactions == null)
                    _transactions = new Dictionary<string, SQLiteTransaction>();
                _transactions[tableName] = transaction;
            }
            return transaction;
        }

        /// <summary>
        /// Commits and disposes the transaction found for the table, then removes the table's own
        /// entry. It does nothing when none is found.
        /// </summary>
        internal void CommitTransactionForTable(string tableName)
        {
            SQLiteTransaction transaction = GetTransactionForTable(tableName);
            if (transaction != null)
            {
                transaction.Commit();
                transaction.Dispose();
                _transactions.Remove(tableName);
            }
        }

        /// <summary>
        /// Rolls back and disposes the transaction found for the table, then removes the table's
        /// own entry. It does nothing when none is found.
        /// </summary>
        internal void AbortTransactionForTable(string tableName)
        {
            SQLiteTransaction transaction = GetTransactionForTable(tableName);
            if (transaction != null)
            {
                transaction.Rollback();
                transaction.Dispose();
                _transactions.Remove(tableName);
            }
        }

        /// <summary>
        /// Copies the keys with ToArray because each commit removes its entry, which would break a
        /// live enumeration of the dictionary.
        /// </summary>
        internal void CommitAll()
        {
            if (_transactions != null)
            {
                foreach (string tableName in _transactions.Keys.ToArray())
                {
                    CommitTransactionForTable(tableName);
                }
            }
        }

        /// <summary>
        /// Copies the keys with ToArray for the same reason as CommitAll, since each abort removes
        /// its entry.
        /// </summary>
        internal void AbortAll()
        {
            if (_transactions != null)
            {
                foreach (string tableName in _transactions.Keys.ToArray())
                {
                    AbortTransactionForTable(tableName);
                }
            }
        }

        /// <summary>
        /// Looks up the table's own entry first and then "--all--". It returns null when no
        /// transactions were ever started or tableName is null.
        /// </summary>
        private SQLiteTransaction GetTransactionForTable(string tableName)
        {
            if (_transactions != null && tableName != null)
            {
                SQLiteTransaction transaction = null;
                _transactions.TryGetValue(tableName, out transaction);
                if (transaction == null)
                {
                    _transactions.TryGetValue("--all--", out transaction);
                }
                return transaction;
            }
            return null;
        }
        #endregion
    }
}
