/*
 * Provides lead access for the leads resource: single and list reads, counts for several lead
 * subsets, paged streaming, create, update, delete with a rejection, and assignment. Each count
 * method requests a path with a $count query appended. Create and Update write the integer
 * returned by the service into the model they were given and return that same instance.
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public class LeadsRepository : RepositoryBase<Lead>, IGet<Lead>, IUpdate<Lead>, ICreate<Lead>, IGetPagedList<Lead>
    {
        /// <summary>
        /// GetPaged does not use this constant; it takes its page size from the caller.
        /// </summary>
        public const int PageSize = 50;

        public LeadsRepository(IWebService webService) : base(webService, "leads")
        {
        }

        public async Task<Lead> Create(Lead model)
        {
            // The post result is read as an int and stored as the lead's id. The object returned
            // is therefore the caller's own instance with its id filled in.
            model.idLead = await PostAsync<int>(model).ConfigureAwait(false);

            return model;
        }

        public async Task Delete(int id, LeadRejection leadRejection)
        {
            await DeleteAsync(id, leadRejection).ConfigureAwait(false);
        }

        public async Task<Lead> Get(int id)
        {
            return await GetAsync(id, CompressionOptions.None).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Lead>> Get()
        {
            return await GetAsync(CompressionOptions.Gzip).ConfigureAwait(false);
        }

        public async Task<int> GetCount()
        {
            return await WebService.Get<int>(BaseResourcePath + "?$count", CompressionOptions.None).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Lead>> GetAll(bool unconvertedOnly = false)
        {
            // When unconvertedOnly is false, no query string is added and the request goes to the
            // plain all path.
            var filterClause = unconvertedOnly ? "?$filter=Converted eq false": string.Empty;

            return await WebService.Get<IEnumerable<Lead>>(BaseResourcePath + "/all" + filterClause, CompressionOptions.Gzip).ConfigureAwait(false);
        }

        public async Task<int> GetAllCount()
        {
            return await WebService.Get<int>(BaseResourcePath + "/all?$count", CompressionOptions.None).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Lead>> GetUnassigned()
        {
            return await WebService.Get<IEnumerable<Lead>>(BaseResourcePath + "/unassigned", CompressionOptions.Gzip).ConfigureAwait(false);
        }

        public async Task<int> GetUnassignedCount()
        {
            return await WebService.Get<int>(BaseResourcePath + "/unassigned?$count", CompressionOptions.None).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Lead>> GetForUser(int userId)
        {
            return await WebService.Get<IEnumerable<Lead>>($"{BaseResourcePath}/user/{userId}", CompressionOptions.None).ConfigureAwait(false);
        }

        public async Task<int> GetForUserCount(int userId)
        {
            return await WebService.Get<int>($"{BaseResourcePath}/user/{userId}?$count", CompressionOptions.None).ConfigureAwait(false);
        }

        public async IAsyncEnumerable<Lead> GetPaged(int pageSize)
        {
            // The loop has no exit condition of its own and ends only through the break below.
            // Pages start at zero and $skip is page times pageSize: with a size of 50, page 2
            // skips 100 leads.
            for(int page = 0; /*continue*/; ++page)
            {
                var count = 0;

                foreach (var lead in await WebService.Get<IEnumerable<Lead>>($"{BaseResourcePath}?$top={pageSize}&$skip={page * pageSize}", CompressionOptions.Gzip))
                {
                    yield return lead;

                    ++count;
                }

                // A page with fewer items than pageSize marks the end. For example, a page that
                // returns 37 leads yields them all and then stops, and an empty page stops without
                // yielding anything.
                if (count != pageSize)
                {
                    break;
                }
            }
        }

        public async Task<Lead> Update(Lead model)
        {
            // The id in the path comes from the model as passed in; the int the service returns
            // then replaces it.
            model.idLead = await WebService.Post<int, Lead>($"{BaseResourcePath}/{model.idLead}", model).ConfigureAwait(false);

            return model;
        }

        /// <summary>
        /// Assigns a lead to the sales rep user with userId assignTo. Returns the updated Lead object
        /// </summary>
        /// <param name="id"></param>
        /// <param name="assignTo"></param>
        /// <returns></returns>
        public async Task<Lead> AssignTo(int id, int? assignTo)
        {
            // A null assignTo formats as nothing, so the path ends in assign/ with no user id.
            return await WebService.Post<Lead, object>($"{BaseResourcePath}/{id}/assign/{assignTo}", null).ConfigureAwait(false);
        }
    }
}
