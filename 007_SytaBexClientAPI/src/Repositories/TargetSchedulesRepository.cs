/*
 * Client for target schedules under "targets/schedules": list, create, update, delete and a
 * bulk-create post, with no get by id. Create and Update post the model and write the integer the
 * server returns into idTargetSchedule.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models.Targets;

namespace SytaBex.ClientAPI.Repositories
{
    public class TargetSchedulesRepository : RepositoryBase<TargetSchedule>, IGetList<TargetSchedule>, IDelete<TargetSchedule>, IUpdate<TargetSchedule>, ICreate<TargetSchedule>
    {
        public TargetSchedulesRepository(IWebService webService) 
            : base(webService, "targets/schedules")
        { }

        public async Task<TargetSchedule> Create(TargetSchedule model)
        {
            // The caller's instance is mutated and returned, so the caller's reference now carries
            // the server-assigned id.
            model.idTargetSchedule = await PostAsync<int>(model);
            return model;
        }

        public async Task Delete(int id)
        {
            await DeleteAsync(id);
        }

        public async Task<IEnumerable<TargetSchedule>> Get()
        {
            return await GetAsync();
        }

        public async Task<TargetSchedule> Update(TargetSchedule model)
        {
            // Update posts to the same path as Create and overwrites the id with whatever integer
            // the server returns.
            model.idTargetSchedule = await PostAsync<int>(model);
            return model;
        }

        public async Task<BulkCreate> BulkCreate(BulkCreate model)
        {
            // Posts to "targets/schedules/bulkcreate" and returns the server's BulkCreate rather
            // than the argument.
            return await WebService.Post<BulkCreate, BulkCreate>(BaseResourcePath + "/bulkcreate", model);
        }
    }
}
