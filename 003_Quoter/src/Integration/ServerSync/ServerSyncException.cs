/*
 * Exception that carries the record whose save failed; OnlineSync.SaveRecord wraps server failures
 * in it and keeps the original error as the inner exception.
 */
using SytaBex.Models;
using DataObjects.Web;
using System;

namespace Quoter.Integration.ServerSync
{
    internal class ServerSyncException : Exception
    {
        internal SyncedRecord SourceRecord;
        internal ServerSyncException(SyncedRecord sourceRecord, string message, Exception innerException)
        : base(message, innerException)
        {
            SourceRecord = sourceRecord;
        }
    }
}
