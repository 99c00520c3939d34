using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Extensions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    /// <summary>
    /// Catalogue subscriptions under "subscriptions".
    /// </summary>
    public class SubscriptionsRepository : RepositoryBase<Subscription>
    {
        public SubscriptionsRepository(IWebService webService) : base(webService, "subscriptions")
        {
        }

        /// <summary>
        /// Whether a published catalogue is locked for editing in the designer, and by whom.
        /// </summary>
        public async Task<DesignerCatalogLockInfo> CatalogLockStatus(string catalogIdentifier)
        {
            return await WebService.Get<DesignerCatalogLockInfo>($"{BaseResourcePath}/catalogs/{catalogIdentifier.UrlEncode()}/lock");
        }
    }
}
