/*
 * Reads products from the web service using literal "products" paths, because the base class is
 * built here without a resource name. The three list methods differ only in sub-path and result
 * type. Each one passes an optional OData query through AddODataQuery before the request, and
 * every request is sent without compression.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    public class ProductRepository : RepositoryBase
    {
        public ProductRepository(IWebService webService) : base(webService) { }

        public virtual async Task<ProductFull> GetProduct(int productId)
        {
            string path = $"products/{productId}";
            return await WebService.Get<ProductFull>(path, CompressionOptions.None);
        }

        public virtual async Task<IEnumerable<ProductMain>> GetProducts(string oDataQuery = null)
        {
            string path = "products";
            path = AddODataQuery(path, oDataQuery);
            return await WebService.Get<IEnumerable<ProductMain>>(path, CompressionOptions.None);
        }

        public virtual async Task<IEnumerable<ProductMain>> GetProductsExpanded(string oDataQuery = null)
        {
            string path = "products/expand";
            path = AddODataQuery(path, oDataQuery);
            return await WebService.Get<IEnumerable<ProductMain>>(path, CompressionOptions.None);
        }

        public virtual async Task<IEnumerable<Product>> GetProductsFlattened(string oDataQuery = null)
        {
            string path = "products/flat";
            path = AddODataQuery(path, oDataQuery);
            return await WebService.Get<IEnumerable<Product>>(path, CompressionOptions.None);
        }

        /// <summary>
        /// A null or empty query leaves the path alone. Otherwise the query is added unchanged
        /// after "?", so "products" with "$top=10" gives "products?$top=10".
        /// </summary>
        private string AddODataQuery(string path, string oDataQuery)
        {
            if (!string.IsNullOrEmpty(oDataQuery))
            {
                path = path + $"?{oDataQuery}";
            }

            return path;
        }
    }
}
