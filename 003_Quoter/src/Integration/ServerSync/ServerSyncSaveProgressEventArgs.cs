/*
 * Reports a save batch's progress as the number of records saved in the batch and the number still
 * remaining; OnlineSync passes it out through SaveRecordsProgress.
 */
using SytaBex.Models;
using DataObjects.Web;
using System;

namespace Quoter.Integration.ServerSync
{
    internal class ServerSyncSaveProgressEventArgs : EventArgs
    {
        internal int SaveCountThisBatch { get; set; }
        internal int RecordsRemaining { get; set; }

        internal ServerSyncSaveProgressEventArgs(int saveCount, int recordsRemaining)
        {
            SaveCountThisBatch = saveCount;
            RecordsRemaining = recordsRemaining;
        }
    }
}
