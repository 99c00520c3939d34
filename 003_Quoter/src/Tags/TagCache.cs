/*
 * Caches the tag list fetched from the API client, plus TagViewModel wrappers built from it, in
 * one static LazyCache store shared by every instance. GetTagViewModelsAsync builds on
 * GetTagsAsync, and LoadViewModelsIntoCollectionAsync appends that result to a caller's
 * collection. Clear drops both entries and publishes TagCacheReset; each instance also runs Clear
 * when DashboardRefresh fires for All or StageBoard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using SytaBex.Models;
using SytaBex.Models.Extensions;
using LazyCache;
using Prism.Events;
using Quoter.Events;
using Telerik.Windows.Controls;
using Tag=SytaBex.Models.Tag;

namespace Quoter.Tags
{
	public class TagCache
	{
		private static readonly IAppCache _cache = new CachingService();

		public TagCache()
		{
			Global.EventAggregator.GetEvent<DashboardRefresh>().Subscribe((e) => Clear(), ThreadOption.PublisherThread, false, (ri) => ri == DashboardRefresh.RefreshItem.All || ri == DashboardRefresh.RefreshItem.StageBoard);
		}

		public void Clear()
		{
			_cache.Remove("tags");
			_cache.Remove("tagvms");
			Global.EventAggregator.GetEvent<TagCacheReset>().Publish();
		}

		public async Task<IEnumerable<Tag>> GetTagsAsync()
		{
			// A failed fetch yields an empty list, which is then cached like a real result until
			// the ten-minute expiry or Clear.
			return await _cache.GetOrAddAsync("tags",
				async () =>
				{
					try
					{
						return (await Global.APIClient.Tags.Get()).ToList();
					}
					catch (Exception)
					{
						return Enumerable.Empty<Tag>().ToList();
					}
				},
				DateTimeOffset.Now.AddMinutes(10));
		}

		public async Task<IEnumerable<TagViewModel>> GetTagViewModelsAsync()
		{
			return await _cache.GetOrAddAsync("tagvms",
			async () =>
			{
				var tags = await GetTagsAsync();
				return (tags.InDisplayOrder().Select((t) => new TagViewModel(t)));
			});
		}

		public async Task LoadViewModelsIntoCollectionAsync(ICollection<TagViewModel> targetTagCollection)
		{
			var tagVms = await GetTagViewModelsAsync();
			foreach (var tag in tagVms) targetTagCollection.Add(tag);
		}

	}
}
