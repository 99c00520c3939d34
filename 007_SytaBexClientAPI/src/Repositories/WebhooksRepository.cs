/*
 * Client for webhooks at the "webhooks" root. It lists, gets, creates and deletes through the
 * generic helpers, and adds REST hook subscribe and unsubscribe posts that each send a
 * RestHookSubscription. Every method is virtual, so callers can substitute their own behaviour.
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using SytaBex.Models.Zapier;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public class WebhooksRepository : RepositoryBase<Webhook>, IGet<Webhook>, ICreate<Webhook>, IDelete<Webhook>
    {
        public WebhooksRepository(IWebService webService)
            : base(webService, "webhooks")
        {
        }

        public virtual async Task<IEnumerable<Webhook>> Get()
        {
            return await GetAsync();
        }

        public virtual async Task<Webhook> Get(int id)
        {
            return await GetAsync(id);
        }

        public virtual async Task<Webhook> Create(Webhook webhook)
        {
            // Returns the server's copy of the webhook from a POST to "webhooks/".
            return await PostAsync<Webhook>(webhook);
        }

        public virtual async Task Delete(int id)
        {
            await DeleteAsync(id);
        }

        public virtual async Task<Webhook> Subscribe(RestHookSubscription restHookSubscription)
        {
            // Subscribe returns the Webhook the server creates for the subscription.
            return await WebService.Post<Webhook, RestHookSubscription>($"{BaseResourcePath}/subscribe", restHookSubscription);
        }

        public virtual async Task Unsubscribe(RestHookSubscription restHookSubscription)
        {
            // Posts to "webhooks/unsubscribe" and reads no data back.
            await WebService.Post($"{BaseResourcePath}/unsubscribe", restHookSubscription);
        }
    }
}
