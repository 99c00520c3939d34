/*
 * CRUD client for tags at the "tags" root, plus calls that attach a tag to, or detach it from, a
 * quote, lead or client. Attaching posts with no body and detaching deletes the same path,
 * tags/tag/{id}/{kind}/{otherId}, so each apply/remove pair targets one URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    public class TagsRepository : RepositoryBase<Tag>, IGet<Tag>, IUpdate<Tag>, ICreate<Tag>, IDelete<Tag>
    {
        public TagsRepository(IWebService webService)
            : base(webService, "tags")
        { }

        public async Task<Tag> Create(Tag model)
        {
            model = await PostAsync<Tag>(model);
            return model;
        }

        public async Task Delete(int id)
        {
            await DeleteAsync(id);
        }

        public async Task<Tag> Get(int id)
        {
            return await GetAsync(id);
        }

        public async Task<IEnumerable<Tag>> Get()
        {
            return await GetAsync();
        }

        public async Task<Tag> Update(Tag model)
        {
            model = await PostAsync<Tag>(model);
            return model;
        }

        public async Task ApplyTagToQuote(int id, int quoteId)
        {
            // E.g. id 4 and quoteId 12 post to "tags/tag/4/quote/12"; the response is discarded.
            await WebService.Post<object>($"{BaseResourcePath}/tag/{id}/quote/{quoteId}");
        }

        public async Task ApplyTagToLead(int id, int leadId)
        {
            await WebService.Post<object>($"{BaseResourcePath}/tag/{id}/lead/{leadId}");
        }

        public async Task ApplyTagToClient(int id, int clientId)
        {
            await WebService.Post<object>($"{BaseResourcePath}/tag/{id}/client/{clientId}");
        }

        public async Task RemoveTagFromQuote(int id, int quoteId)
        {
            // Same path as ApplyTagToQuote, sent as DELETE.
            await WebService.Delete($"{BaseResourcePath}/tag/{id}/quote/{quoteId}");
        }

        public async Task RemoveTagFromLead(int id, int leadId)
        {
            // Mirrors ApplyTagToLead's path with DELETE.
            await WebService.Delete($"{BaseResourcePath}/tag/{id}/lead/{leadId}");
        }

        public async Task RemoveTagFromClient(int id, int clientId)
        {
            await WebService.Delete($"{BaseResourcePath}/tag/{id}/client/{clientId}");
        }

        /// <summary>
        /// Unlike the stages bulk create, the returned array's length is not checked against the
        /// posted one.
        /// </summary>
        public async Task<Tag[]> CreateBulk(Tag[] models)
        {
            var createdModels = await WebService.Post<Tag[], Tag[]>(BaseResourcePath + "/bulk", models);

            return createdModels;
        }
    }
}
