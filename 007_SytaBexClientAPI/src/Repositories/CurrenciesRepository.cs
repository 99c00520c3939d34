/*
 * Exposes currency create, read, update and delete by forwarding to the generic helpers of the
 * base class, which is set up with the currencies resource name. Create and Update both post the
 * whole model through the same helper. Lookups by id and the full list request no compression.
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public class CurrenciesRepository: RepositoryBase<Currency>, IGet<Currency>, IGetList<Currency>, IUpdate<Currency>, ICreate<Currency>, IDelete<Currency>
    {
        public CurrenciesRepository(IWebService webService) : base(webService, "currencies")
        {
        }

        public async Task<Currency> Create(Currency model)
        {
            return await PostAsync<Currency>(model);
        }

        public async Task Delete(int id)
        {
            await DeleteAsync(id).ConfigureAwait(false);
        }

        public async Task<Currency> Get(int id)
        {
            return await GetAsync(id, CompressionOptions.None).ConfigureAwait(false);
        }

        public async Task<Currency> Get(string code)
        {
            // Looking up by currency code builds the path by hand, adding the code as one more
            // segment after the base resource path. The code is inserted exactly as given.
            return await WebService.Get<Currency>(BaseResourcePath+"/"+code, CompressionOptions.None).ConfigureAwait(false);
        }
        public async Task<IEnumerable<Currency>> Get()
        {
            return await GetAsync(CompressionOptions.None).ConfigureAwait(false);
        }

        public async Task<Currency> Update(Currency model)
        {
            return await PostAsync<Currency>(model);
        }
    }
}
