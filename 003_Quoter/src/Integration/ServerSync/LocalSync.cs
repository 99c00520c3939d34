/*
 * Writes synced records into the local SQLite cache through per-table DataTables that stay cached
 * for the life of the instance. SaveRecords loads each record's rows into their cached tables in
 * load-data mode, then ends that mode and pushes every table to the cache. It then looks up each
 * row that is not yet persisted by the transport ID stored in its Hash column, takes the row id
 * found, rehashes the record and writes the real hash back. Deletes find rows by ID in the same
 * cached tables. StartTransaction sets TransactionID, which stops the per-call commits so that
 * CommitTransaction or AbortTransaction decides the outcome.
 */
using SytaBex.Models;
using DataObjects.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quoter.Integration.ServerSync
{
    class LocalSync : IServerSync
    {
        /// <summary>
        /// This is captured once at construction, so a cache assigned to IntegrationManager later
        /// is not seen by this instance.
        /// </summary>
        GenericSQLiteDBCache m_cache;

        public event EventHandler<ServerSyncSaveProgressEventArgs> SaveRecordsProgress;

        internal LocalSync()
        {
            m_cache = Global.IntegrationManager.SQLiteDBCache;
        }

        internal Guid? TransactionID { get; set; }

        public object Context { get; set; }

        /// <summary>
        /// All three dictionaries are keyed by server table name. m_tableCacheLoading records
        /// whether a table is in BeginLoadData mode, so that mode is started only once and is ended
        /// by the flush in SaveRecords or DeleteRecords.
        /// </summary>
        Dictionary<string, DataTable> m_tableCache = new Dictionary<string, DataTable>();
        Dictionary<string,bool> m_tableCacheLoading = new Dictionary<string, bool>();
        Dictionary<string, Dictionary<string, PropertyInfo>> m_tablePropDictionary = new Dictionary<string, Dictionary<string, PropertyInfo>>();

        DataTable GetCachedTable(string tableName)
        {
            // A cached table is reused; if an earlier flush ended its load mode, it re-enters that
            // mode here.
            if (m_tableCache.ContainsKey(tableName))
            {
                if (!m_tableCacheLoading[tableName]) {
                    m_tableCache[tableName].BeginLoadData();
                    m_tableCacheLoading[tableName] = true;
                }
                return m_tableCache[tableName];
            }
            // On first use, the table's structure is fetched from the cache and kept for the life
            // of this instance.
            DataTable dataTable = m_cache.TableStructure(tableName, false);
            m_tableCache[tableName] = dataTable;
            dataTable.BeginLoadData(); // setting header values very slow (e.g. CalculatedSubtotal20) unless loading mode is on
            m_tableCacheLoading[tableName] = true;
            return dataTable;
        }

        Dictionary<string, PropertyInfo> GetPropInfoDictionary(string tableName, Type recType)
        {
            // The map is built once per table name from the first record type seen for that table;
            // later records reuse it.
            if (!m_tablePropDictionary.ContainsKey(tableName))
            {
                Dictionary<string, PropertyInfo> dictionary = new Dictionary<string, PropertyInfo>();
                PropertyInfo[] properties = recType.GetProperties();
                foreach (PropertyInfo property in properties) {
                    // Only properties marked with DataMemberAttribute are mapped. The key is the
                    // attribute's Name, or the property name if Name is null, and a later
                    // duplicate key overwrites an earlier one.
                    var attrs = property.GetCustomAttributes(typeof(DataMemberAttribute), true);
                    foreach (DataMemberAttribute attr in attrs)
                    {
                        dictionary[attr.Name ?? property.Name] = property;
                    }
                }
                m_tablePropDictionary[tableName] = dictionary;
            }

            return m_tablePropDictionary[tableName];
        }

        private object[] FieldValuesForTable(DataTable table, SyncedRecord record)
        {
            Type recType = record.GetType();
            Dictionary<string, PropertyInfo> dictionary = GetPropInfoDictionary(table.TableName, recType);

            var values = new List<object>();
            // Values are collected in column order because LoadDataRow takes a positional array.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                object obj = null;
                DataColumn column = table.Columns[i];
                // A column with no mapped property gets null, except fidCompany, which is filled
                // with the session's company ID.
                if (dictionary.TryGetValue(column.ColumnName, out var propertyInfo))
                {
                    obj = propertyInfo.GetValue(record);
                }
                else if (column.ColumnName.Equals("fidCompany", StringComparison.InvariantCultureIgnoreCase))
                {
                    obj = Global.Session.CompanyID;
                }
                values.Add(obj);
            }
            return values.ToArray();
        }

        public List<SyncSaveResult> SaveRecords(IEnumerable<SyncedRecord> records)
        {
            List<SyncSaveResult> results = new List<SyncSaveResult>();

            foreach (SyncedRecord record in records)
            {
                // Each item that EnumerateRecords yields goes into the cached table named by its
                // own ServerTableName.
                foreach (SyncedRecord item in record.EnumerateRecords())
                {
                    DataTable dataTable = GetCachedTable(item.ServerTableName);
                    // With acceptChanges false, LoadDataRow updates the row whose primary key
                    // matches or adds a new one, and leaves the change pending for UpdateTable to
                    // write.
                    dataTable.LoadDataRow(FieldValuesForTable(dataTable, item), false);
                }
            }

            // Every cached table is flushed here, including tables this call did not touch, such
            // as ones holding rows left marked deleted by earlier deletes.
            foreach (DataTable valueTable in m_tableCache.Values)
            {
                valueTable.EndLoadData();
                // The flag is reset so that the next GetCachedTable call begins load mode again.
                m_tableCacheLoading[valueTable.TableName] = false;
                m_cache.StartTransactionForTable(valueTable.TableName);
                m_cache.UpdateTable(valueTable);
            }

            using (SQLiteCommand sqliteCommand = m_cache.Connection.CreateCommand())
            {
                // The parameter is added once and its value is replaced for each item. The table
                // name is formatted into the SQL text because a table name cannot be passed as a
                // parameter.
                sqliteCommand.Parameters.AddWithValue("@tid", string.Empty);
                foreach (SyncedRecord record in records)
                {
                    foreach (SyncedRecord item in record.EnumerateRecords())
                    {
                        // Items that are already persisted are skipped and produce no result.
                        if (item.Persisted)
                        {
                            continue;
                        }
                        // New rows carry the transport ID in Hash until it is replaced below.
                        // ExecuteScalar returns the first column of the first row, which is used
                        // as the row id; with no row it returns null, Convert.ToInt32 gives 0, and
                        // the item is skipped.
                        sqliteCommand.CommandText = string.Format("select * from {0} where Hash = @tid", item.ServerTableName);
                        sqliteCommand.Parameters[0].Value = item.TransportID.ToString();
                        object result = sqliteCommand.ExecuteScalar();
                        int rowId = Convert.ToInt32(result);
                        if (rowId != 0)
                        {
                            item.ID = rowId;
                            item.HashRecord();
                            // Swaps the temporary transport ID in the Hash column for the record's
                            // real hash; the values are written directly into the SQL text.
                            m_cache.Execute(string.Format("update {0} set Hash = '{1}' where Hash = '{2}'", item.ServerTableName, item.Hash, item.TransportID), item.ServerTableName);
                            // Only items matched here are marked persisted and reported in the
                            // results.
                            item.PersistedWith(item.ID, item.Hash);
                            results.Add(new SyncSaveResult
                            {
                                Hash = item.Hash,
                                TransportID = item.TransportID.ToString(),
                                ID = item.ID
                            });
                        }
                    }
                }
            }

            // Inside a transaction, committing is left to CommitTransaction.
            if (!TransactionID.HasValue)
            {
                // If not in a transaction, commit each table
                m_cache.CommitAll();
            }

            return results;
        }

        public List<SyncSaveResult> SaveRecord(SyncedRecord record)
        {
            // Wraps the single record in an array so it takes the same path as a batch.
            return SaveRecords(new[] { record });
        }

        bool InternalDeleteRecord(SyncedRecord record, bool deferUpdate = false)
        {
            
            // When deferUpdate is true, rows are only marked deleted and the caller flushes and
            // commits. When it is false, the tables touched are collected so each one can be
            // updated and committed at the end.
            HashSet<string> updateTables = null;
            if (!deferUpdate) // assume we're doing lots of deleted, and will call back into this function with a false when we're ready
                updateTables = new HashSet<string>();

            foreach (SyncedRecord record2 in record.EnumerateRecords())
            {
                if (!deferUpdate)
                     updateTables.Add(record2.ServerTableName);

                DataTable cachedTable = GetCachedTable(record2.ServerTableName);
                m_cache.StartTransactionForTable(record2.ServerTableName);
                // Looks up the row by its primary key using the record's ID.
                DataRow dataRow = cachedTable.Rows.Find(record2.ID);
                if (dataRow != null)
                {
                    dataRow.Delete();
                    if (!deferUpdate)
                    {
                        // In non-deferred mode, each deletion is written at once, and the touched
                        // tables are updated again after the loop.
                        m_cache.UpdateTable(cachedTable);
                    }
                }
                else
                {
                    // One missing row ends the whole delete with false. Outside a transaction, the
                    // tables already touched are committed first, so deletions written earlier in
                    // the same record stay.
                    if (!deferUpdate && !TransactionID.HasValue)
                        foreach (var updateTable in updateTables)
                            m_cache.CommitTransactionForTable(updateTable);
                    return false;
                }
            }
            // Each touched table is flushed and, outside a transaction, committed on its own.
            if (!deferUpdate) {
                foreach (var updateTable in updateTables)
                {
                    DataTable cachedTable2 = GetCachedTable(updateTable);
                    m_cache.UpdateTable(cachedTable2);
                    if (!TransactionID.HasValue)
                        m_cache.CommitTransactionForTable(updateTable);
                }
            }
            return true;
        }

        public bool DeleteRecord(SyncedRecord record)
        {
            return InternalDeleteRecord(record);
        }

        /// <summary>
        /// Defers each delete and then flushes every cached table at once, returning false if
        /// something failed.
        /// </summary>
        public bool DeleteRecords(IEnumerable<SyncedRecord> records)
        {
            try
            {
                foreach (var record in records)
                {
                    // Each delete is deferred, so rows are only marked deleted in the cached
                    // tables until the flush below. The false result for a missing row is not
                    // checked here.
                    InternalDeleteRecord(record, true);
                }

                // Runs the same flush as SaveRecords, ending load mode and writing every cached
                // table.
                foreach (DataTable valueTable in m_tableCache.Values)
                {
                    valueTable.EndLoadData();
                    m_tableCacheLoading[valueTable.TableName] = false;
                    m_cache.StartTransactionForTable(valueTable.TableName);
                    m_cache.UpdateTable(valueTable);
                }
                // If not in a transaction, commit all at once
                if (!TransactionID.HasValue)
                    m_cache.CommitAll();
            } catch (Exception ex) {
                 // Outside a transaction, any exception aborts all pending cache work and reports
                 // false; inside one, aborting is left to AbortTransaction.
                 if (!TransactionID.HasValue)
                    m_cache.AbortAll();
                 return false;
            }
            return true;
        }

        public bool StartTransaction(Guid transactionId)
        {
            // TransactionID is set before the cache transaction starts, so later save and delete
            // calls skip their own commits.
            TransactionID = transactionId;
            m_cache.StartTransactionForTable("--all--");
            return true;
        }

        public bool CommitTransaction(Guid transactionId)
        {
            // The transactionId argument is not compared with the stored one; everything pending
            // in the cache is committed.
            m_cache.CommitAll();
            TransactionID = null;
            return true;
        }

        public bool AbortTransaction(Guid transactionId)
        {
            // Clears TransactionID after aborting, so later calls commit on their own again.
            m_cache.AbortAll();
            TransactionID = null;
            return true;
        }
    }
}
