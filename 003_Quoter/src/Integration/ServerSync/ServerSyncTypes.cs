/*
 * Contract for a server-sync back end. It saves and deletes SyncedRecord items singly or in
 * batches, reports batch progress through an event, and groups work into transactions keyed by a
 * Guid. Context holds an object set by the caller.
 */
using DataObjects.Web;
using System;
using System.Collections.Generic;

namespace Quoter.Integration.ServerSync
{
    interface IServerSync
    {
        event EventHandler<ServerSyncSaveProgressEventArgs> SaveRecordsProgress;

        List<SyncSaveResult> SaveRecord(SyncedRecord record);
        List<SyncSaveResult> SaveRecords(IEnumerable<SyncedRecord> records);
        bool DeleteRecord(SyncedRecord record);
        bool DeleteRecords(IEnumerable<SyncedRecord> records);
        bool StartTransaction(Guid transactionId);
        bool CommitTransaction(Guid transactionId);
        bool AbortTransaction(Guid transactionId);

        object Context { get; set; } 
    }
}
