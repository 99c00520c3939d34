/*
 * CRUD client for stages at the "stages" root, built on the generic base helpers. It adds a bulk
 * create that rejects the reply unless it holds one record per posted record.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    public class StagesRepository : RepositoryBase<Stage>, IGet<Stage>, IUpdate<Stage>, ICreate<Stage>, IDelete<Stage>
    {
        public StagesRepository(IWebService webService)
            : base(webService, "stages")
        { }

        public async Task<Stage> Create(Stage model)
        {
            // The caller's object is not changed; the variable is rebound to the server's copy.
            model = await PostAsync<Stage>(model);
            return model;
        }

        public async Task<Stage> Get(int id)
        {
            return await GetAsync(id);
        }

        public async Task<IEnumerable<Stage>> Get()
        {
            return await GetAsync();
        }

        public async Task<Stage> Update(Stage model)
        {
            // Update posts to the same "stages/" path as Create, so the request body alone tells
            // the server which one is meant.
            model = await PostAsync<Stage>(model);
            return model;
        }

        public async Task<Stage[]> CreateBulk(Stage[] models)
        {
            var createdModels = await WebService.Post<Stage[], Stage[]>(BaseResourcePath + "/bulk", models);

            // A count mismatch is treated as a communication failure, e.g. 5 posted and 4 returned
            // throws.
            if (createdModels.Length != models.Length)
            {
                throw new APICommunicationException($"Number of created records does not match the number of posted records: {createdModels.Length} created vs {models.Length} posted");
            }

            // The server's copy is returned, so server-assigned fields are included.
            return createdModels;
        }

        public async Task Delete(int id)
        {
            await DeleteAsync(id);
        }
    }
}
