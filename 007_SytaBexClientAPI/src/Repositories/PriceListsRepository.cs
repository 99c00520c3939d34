/*
 * Wraps the price list endpoints of the web service. Each method builds a resource path from the
 * base path set in the constructor and hands it to the shared IWebService, along with any body and
 * a compression choice. Reading a whole price list, or creating and updating one, goes through the
 * base class helpers GetAsync and PostAsync. Prices, user assignments and per-user lookups call
 * WebService.Get or Post directly, on paths under the price list id or the user id. Create and
 * Update check their argument before any request is made, so invalid input throws and never
 * reaches the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    public class PriceListsRepository : RepositoryBase<PriceList>
    {
        /// <summary>
        /// "pricelists" is the resource name handed to the base class, and the methods below build
        /// their paths from BaseResourcePath.
        /// </summary>
        public PriceListsRepository(IWebService webService) : base(webService, "pricelists") { }

        public virtual async Task<IEnumerable<PriceList>> Get()
        {
            return await GetAsync(CompressionOptions.None);
        }

        public virtual async Task<PriceList> Get(int id)
        {
            return await GetAsync(id, CompressionOptions.None);
        }

        public virtual async Task<PriceList> Current()
        {
            // The fixed "/current" sub-path lets the service choose the price list, so the caller
            // passes no id.
            return await WebService.Get<PriceList>(BaseResourcePath + "/current", CompressionOptions.None);
        }

        public virtual async Task<IEnumerable<PriceListPrice>> GetPrices(int id)
        {
            return await WebService.Get<IEnumerable<PriceListPrice>>($"{BaseResourcePath}/{id}/prices", CompressionOptions.Gzip);
        }

        public virtual async Task<IEnumerable<PriceListPrice>> GetPrices(int id, string productIds)
        {
            // productIds is put into the path unchanged, so the caller must already have formatted
            // it; the overload below does this with a comma-separated list.
            return await WebService.Get<IEnumerable<PriceListPrice>>($"{BaseResourcePath}/{id}/prices/{productIds}", CompressionOptions.Gzip);
        }

        public virtual async Task<IEnumerable<PriceListPrice>> GetPrices(int id, IEnumerable<int> productIds)
        {
            // Joins the ids with commas and reuses the string overload. For id 5 and ids [3, 7]
            // the path ends "/5/prices/3,7", and an empty sequence leaves an empty segment after
            // "prices/".
            return await GetPrices(id, String.Join(",", productIds));
        }

        public virtual async Task<IEnumerable<PriceListPrice>> GetPricesBulk(int id, IEnumerable<int> productIds)
        {
            // Sends the product ids as the POST body rather than in the path, so the id list does
            // not become part of the URL.
            return await WebService.Post<IEnumerable<PriceListPrice>, IEnumerable<int>>($"{BaseResourcePath}/{id}/prices/get/bulk", productIds, CompressionOptions.Gzip);
        }

        public virtual async Task UpdatePrices(int id, IEnumerable<PriceListUpdateItem> priceListUpdates)
        {
            // The two UpdatePrices overloads are chosen by element type: PriceListUpdateItem items
            // go to "update/parts", and whole PriceListPrice rows go to "update".
            await WebService.Post($"{BaseResourcePath}/{id}/prices/update/parts", priceListUpdates);
        }

        public virtual async Task UpdatePrices(int id, IEnumerable<PriceListPrice> prices)
        {
            await WebService.Post($"{BaseResourcePath}/{id}/prices/update", prices);
        }

        public virtual async Task<IEnumerable<PriceListUser>> GetUsers(int id)
        {
            return await WebService.Get<IEnumerable<PriceListUser>>($"{BaseResourcePath}/{id}/assignments", CompressionOptions.Gzip);
        }
        
        public virtual async Task AssignUsersToPriceList(int id, IEnumerable<PriceListUser> priceListUsers)
        {
            await WebService.Post($"{BaseResourcePath}/{id}/assign", priceListUsers);
        }

        public virtual async Task<IEnumerable<PriceList>> GetPriceListsForUser(int userId)
        {
            // Zero and negative ids throw ArgumentException before any request is sent;
            // GetPriceListIDsForUser applies the same check.
            if (userId <= 0)
            {
                throw new ArgumentException("User ID must be greater than zero.", nameof(userId));
            }

            return await WebService.Get<IEnumerable<PriceList>>($"{BaseResourcePath}/foruser/{userId}");
        }

        public virtual async Task<int[]> GetPriceListIDsForUser(int userId)
        {
            if (userId <= 0)
            {
                throw new ArgumentException("User ID must be greater than zero.", nameof(userId));
            }

            return await WebService.Get<int[]>($"{BaseResourcePath}/foruser/{userId}/ids");
        }

        public virtual async Task<PriceList> Create(PriceList priceList, int? copyOf = null)
        {
            if (priceList == null) { throw new ArgumentNullException(nameof(priceList)); }
            if (String.IsNullOrWhiteSpace(priceList.Name)) { throw new ArgumentException("Price list name is required.", nameof(priceList)); }
            // A new price list must carry id 0, so a nonzero id throws here and is not sent.
            if (priceList.idPriceList != 0) { throw new ArgumentException("New price list ID must be zero.", nameof(priceList)); }
            // When copyOf has a value, such as 12, the suffix "?copyOf=12" is passed to PostAsync;
            // otherwise the suffix is null.
            return await PostAsync<PriceList>(priceList, copyOf.HasValue ? $"?copyOf={copyOf.Value}" : null);
        }

        public virtual async Task<PriceList> Update(PriceList priceList)
        {
            if (priceList == null) { throw new ArgumentNullException(nameof(priceList)); }
            if (String.IsNullOrWhiteSpace(priceList.Name)) { throw new ArgumentException("Price list name is required.", nameof(priceList)); }
            if (priceList.idPriceList <= 0) { throw new ArgumentException("Price list ID must be greater than zero.", nameof(priceList)); }
            // Update needs a positive id and passes it as the suffix, so PostAsync serves both
            // calls: no suffix for Create and the id suffix for Update.
            return await PostAsync<PriceList>(priceList, $"{priceList.idPriceList}");
        }
    }
}
