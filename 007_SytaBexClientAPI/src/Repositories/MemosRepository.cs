/*
 * Reads and writes memos under the memos resource, either one at a time by id or as lists attached
 * to a client, quote, user or lead, plus the current user's reminders. Each per-owner list goes
 * through one private helper that builds a prefix/key path, and every list read asks for gzip.
 * Create and Update return the instance passed in, with its id replaced by the integer that the
 * service returns.
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    /// <summary>
    /// This reporitory is used to handle the creation, update or deletion of Memo objects linked to Client, Lead or Quote
    /// </summary>
    public class MemosRepository: RepositoryBase<Memo>, IGet<Memo>, IDelete<Memo>, ICreate<Memo>, IUpdate<Memo>
    {
        public MemosRepository(IWebService webService) : base(webService, "memos")
        {
        }

        public async Task<Memo> Get(int id)
        {
            return await GetAsync(id, CompressionOptions.None).ConfigureAwait(false);
        }

        public async Task Delete(int id)
        {
            await DeleteAsync(id).ConfigureAwait(false);
        }

        public async Task<Memo> Create(Memo memo)
        {
            // The id from the response is written into the caller's memo, so the same object comes
            // back and not a new copy from the server.
            memo.idMemo = await PostAsync<int>(memo).ConfigureAwait(false);
            return memo;
        }

        public async Task<IEnumerable<Memo>> GetMemosForClient(int clientId)
        {
            return await For("client", clientId).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Memo>> GetMemosForQuote(string quoteNumber)
        {
            return await For("quote", quoteNumber).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Memo>> GetMemosForUser(int userId)
        {
            return await For("user", userId).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Memo>> GetMemosForLead(int leadId)
        {
            return await For("lead", leadId).ConfigureAwait(false);
        }

        private async Task<IEnumerable<Memo>> For(string prefix, object key)
        {
            // The key is formatted with its default ToString, so an int id and a quote number both
            // become a plain path segment. For example, client id 42 gives client/42.
            return await WebService.Get<IEnumerable<Memo>>($"{BaseResourcePath}/{prefix}/{key}", CompressionOptions.Gzip).ConfigureAwait(false);
        }

        public async Task<Memo> Update(Memo model)
        {
            // Posts to the memo's current id and then overwrites that id with the integer result
            // from the service.
            model.idMemo = await WebService.Post<int, Memo>($"{BaseResourcePath}/{model.idMemo}", model).ConfigureAwait(false);

            return model;
        }

        /// <summary>
        /// Returns all active reminders for the user making the request
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Memo>> GetActiveRemindersForCurrentUser()
        {
            return await WebService.Get<IEnumerable<Memo>>(BaseResourcePath + "/user/reminders", CompressionOptions.Gzip).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns all reminders for the user making the request
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Memo>> GetAllRemindersForCurrentUser()
        {
            return await WebService.Get<IEnumerable<Memo>>(BaseResourcePath + "/user/reminders/all", CompressionOptions.Gzip).ConfigureAwait(false);
        }
    }
}
