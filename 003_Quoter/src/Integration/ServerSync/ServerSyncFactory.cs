/*
 * Chooses the sync targets from the static ServerSyncAvailability field, which is OnlineAndOffline
 * unless assigned because that is the enum's first value. Each call builds new instances, so every
 * returned array has its own LocalSync table caches and OnlineSync saving state.
 */
using System;
using Quoter.Integration.ServerSync;
using SytaBex.Models;
using System.Collections.Concurrent;

namespace Quoter.Integration.ServerSync
{
    internal static class ServerSyncFactory
    {
        internal static ServerSyncAvailable ServerSyncAvailability;

        internal static IServerSync[] GetSyncs()
        {
            switch (ServerSyncAvailability)
            {
                case ServerSyncAvailable.OfflineOnly:
                    return new IServerSync[] { new LocalSync() } ;
                case ServerSyncAvailable.OnlineAndOffline:
                    // In this mode, the online sync comes first in the array, followed by the
                    // local one.
                    return new IServerSync[] { new OnlineSync(), new LocalSync() };
                case ServerSyncAvailable.OnlineOnly:
                    return new IServerSync[] { new OnlineSync() };
                default:
                    // This is reached only when the field holds a value outside the three named
                    // members.
                    throw new InvalidOperationException("No server syncs are available in the current configuration.");
            }
        }

        internal enum ServerSyncAvailable
        {
            OnlineAndOffline,
            OfflineOnly,
            OnlineOnly
        }
    }
}
