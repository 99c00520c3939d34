using SytaBex.Models;
using LazyCache;
using Quoter.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// Holds the stage list in a static cache shared by every instance, so clearing through any
    /// instance empties it for all.
    /// </summary>
    public class StageCache
    {
        private readonly static IAppCache _cache = new CachingService();
        private const int StageCacheExpiryMinutes = 30;

        public StageCache()
        {
            // Only an All or StageBoard dashboard refresh drops the cache; other refresh items
            // leave it in place.
            Global.EventAggregator.GetEvent<DashboardRefresh>().Subscribe(r => Clear(), Prism.Events.ThreadOption.PublisherThread, false, ri => ri == DashboardRefresh.RefreshItem.All || ri == DashboardRefresh.RefreshItem.StageBoard);
            // Only the Start state of a package load drops the cache, so the next request fetches
            // fresh stages.
            Global.EventAggregator.GetEvent<PackageLoadEvent>().Subscribe(state => Clear(), Prism.Events.ThreadOption.PublisherThread, false, state => state.State == PackageLoadEvent.PackageLoadState.Start);
        }

        internal void Clear()
        {
            _cache.Remove("stages");
        }

        public async Task<IEnumerable<Stage>> GetStagesAsync()
        {
            // Every call uses the same "stages" key, so at most one list is cached for thirty
            // minutes from when it was added.
            // A failed fetch is passed to the caller and nothing is cached, so the next request
            // fetches again.
            return await _cache.GetOrAddAsync("stages", async () => (await Global.APIClient.Stages.Get()).ToList(),
                DateTimeOffset.Now.AddMinutes(StageCacheExpiryMinutes));
        }
    }
}
