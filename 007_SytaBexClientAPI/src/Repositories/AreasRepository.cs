using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    /// <summary>
    /// The company's areas (areas, regions, countries, sectors) under "areas".
    /// </summary>
    public class AreasRepository : RepositoryBase<Area>, IGetList<Area>
    {
        public AreasRepository(IWebService webService) : base(webService, "areas")
        {
        }

        public async Task<IEnumerable<Area>> Get()
        {
            return await GetAsync();
        }
    }
}
