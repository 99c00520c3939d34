/*
 * Wraps the "clients" resource of a web service as a typed repository: each method builds a path
 * from BaseResourcePath, which the base constructor is given as "clients", and calls IWebService
 * Get, Post or Delete directly or through the base class helpers. Create and Update write the id
 * the server returns back onto the model passed in and return that same instance. Client lists
 * come either from one gzip-compressed request or as an async stream paged with $top and $skip
 * query options. Contacts, tags, logos, parent links, history and merging are reached through
 * paths nested under a client id.
 */
using SytaBex.Models;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;

namespace SytaBex.ClientAPI.Repositories;

using Client = SytaBex.Models.Client;

public class ClientsRepository : RepositoryBase<Client>, IGet<Client>, IUpdate<Client>, ICreate<Client>, IDelete<Client>, IGetPagedList<Client>
{
    /// <summary>
    /// The default page size of the GetPaged overloads.
    /// </summary>
    public const int PageSize = 50;

    public ClientsRepository(IWebService webService) : base(webService, "clients")
    {
    }

    public async Task<Client> Create(Client model)
    {
        // The server answers with the new id, which is stored on the caller's own model, so the
        // caller's instance is changed as well as returned.
        model.idClient = await PostAsync<int>(model);
        return model;
    }

    public async Task<Client[]> CreateBulk(Client[] models)
    {
        var result = await WebService.Post<int[], Client[]>(BaseResourcePath + "/bulk", models);
        // Returned ids are paired with posted models by index, so a length mismatch throws before
        // any id is assigned and leaves the array unchanged.
        if (result.Length != models.Length)
        {
            throw new APICommunicationException($"Number of created records does not match the number of posted records: {result.Length} created vs {models.Length} posted");
        }

        for (var i = 0; i < result.Length; i++)
        {
            models[i].idClient = result[i];
        }

        return models;
    }

    public async Task<Client> Get(int id)
    {
        return await GetAsync(id);
    }

    public async Task<IEnumerable<Client>> Get(bool includeLogos)
    {
        return await Get(includeLogos, false, ClientListMode.Live);
    }

    public async Task<IEnumerable<Client>> Get(bool includeLogos, bool includeContacts, ClientListMode listMode = ClientListMode.Live)
    {
        // The booleans and the enum are written with their default string forms, so the query
        // reads like includeLogos=True&includeContacts=False&listMode=Live.
        return await WebService.Get<IEnumerable<Client>>($"{BaseResourcePath}?includeLogos={includeLogos}&includeContacts={includeContacts}&listMode={listMode}", CompressionOptions.Gzip);
    }

    public IAsyncEnumerable<Client> GetPaged(int pageSize = PageSize)
    {
        return GetPaged(false, false, pageSize);
    }

    public IAsyncEnumerable<Client> GetPaged(bool includeLogos, int pageSize = PageSize)
    {
        return GetPaged(includeLogos, false, pageSize);
    }

    public IAsyncEnumerable<Client> GetPaged(bool includeLogos, bool includeContacts, int pageSize = PageSize)
    {
        return GetPaged(includeLogos, includeContacts, ClientListMode.Live, pageSize);
    }

    /// <summary>
    /// Pages are fetched lazily: the next request is sent only when the consumer enumerates past
    /// the last record of the previous page.
    /// </summary>
    public async IAsyncEnumerable<Client> GetPaged(bool includeLogos, bool includeContacts, ClientListMode listMode, int pageSize = PageSize)
    {
        var skip = 0;
        var pageRecordCount = 0;

        while (true)
        {
            pageRecordCount = 0;
            // skip counts pages, not records, so the offset is skip times pageSize; with pageSize
            // 50 the requests use $skip=0, 50, 100 and so on.
            foreach (var model in await WebService.Get<IEnumerable<Client>>($"{BaseResourcePath}?includeLogos={includeLogos}&includeContacts={includeContacts}&listMode={listMode}&$top={pageSize}&$skip={skip * pageSize}", CompressionOptions.Gzip))
            {
                yield return model;
                pageRecordCount++;
            }

            skip++;
            // A page shorter than pageSize ends the stream; if the total is an exact multiple,
            // such as 100 records with pageSize 50, a third request returns an empty page and that
            // ends it.
            if (pageRecordCount != pageSize)
                yield break;
        }
    }

    public async Task<IEnumerable<Client>> Get()
    {
        return await Get(false);
    }

    public async Task<Client> Update(Client model)
    {
        // The request goes to clients/{idClient}, and the id in the response is written back onto
        // the model.
        model.idClient = await PostAsync<int>(model, $"{model.idClient}");
        return model;
    }

    public async Task Delete(int id)
    {
        await DeleteAsync(id);
    }

    public async Task Archive(int id)
    {
        // Archive posts a null body, and the response from Post<object> is discarded.
        await WebService.Post<object>($"{BaseResourcePath}/{id}/archive", null);
    }

    public async Task Restore(int id)
    {
        await WebService.Post<object>($"{BaseResourcePath}/{id}/restore", null);
    }

    public async Task<IEnumerable<Event>> GetHistory(int clientId)
    {
        return await WebService.Get<IEnumerable<Event>>($"{BaseResourcePath}/{clientId}/history", CompressionOptions.Gzip);
    }

    public async Task<MergeClientResultSet> MergeClients(int clientId, int[] clientsToMergeIn)
    {
        // The target id is sent in the body as well as in the path.
        var mergeParams = new ClientMerge
        {
            TargetClientId = clientId,
            MergeClientIds = clientsToMergeIn
        };

        return await WebService.Post<MergeClientResultSet, ClientMerge>($"{BaseResourcePath}/{clientId}/merge", mergeParams);
    }

    public async Task<IEnumerable<Tag>> GetTags(int clientId)
    {
        return await WebService.Get<IEnumerable<Tag>>($"{BaseResourcePath}/{clientId}/tags");
    }

    public async Task<Dictionary<int, byte[]>> GetLogos(int[] ids, CancellationToken cancellationToken)
    {
        // A null or empty id array throws an ArgumentException with no message, before any request
        // is sent.
        if (ids == null || ids.Length == 0)
        {
            throw new ArgumentException();
        }

        // All ids go into one query parameter, so [3, 7] becomes clientIds=3,7.
        var joinedIds = string.Join(",", ids);
        return await WebService.Get<Dictionary<int, byte[]>>($"{BaseResourcePath}/logos?clientIds=" + joinedIds, cancellationToken, CompressionOptions.Gzip);
    }

    public async Task<IEnumerable<Client>> GetChildren(int clientId)
    {
        return await WebService.Get<IEnumerable<Client>>($"{BaseResourcePath}/{clientId}/children");
    }

    public async Task SetParent(int clientId, int parentId)
    {
        await WebService.Post<object>($"{BaseResourcePath}/{clientId}/parent/{parentId}", null);
    }

    public async Task RemoveParent(int clientId)
    {
        // Removing the parent is a DELETE on the parent link itself, so no parent id is needed.
        await WebService.Delete($"{BaseResourcePath}/{clientId}/parent");
    }

    public async Task<IEnumerable<ClientContact>> GetContacts(int clientId, bool includeInactive = false)
    {
        // Unless includeInactive is true, the query asks for active contacts only.
        return await WebService.Get<IEnumerable<ClientContact>>(
            $"{BaseResourcePath}/{clientId}/contacts?includeInactive={includeInactive}");
    }

    public async Task<ClientContact> GetContact(int clientId, int contactId)
    {
        return await WebService.Get<ClientContact>($"{BaseResourcePath}/{clientId}/contacts/{contactId}");
    }

    public async Task<ClientContact> CreateContact(int clientId, ClientContact contact)
    {
        return await WebService.Post<ClientContact, ClientContact>($"{BaseResourcePath}/{clientId}/contacts", contact);
    }

    public async Task<ClientContact> UpdateContact(int clientId, int contactId, ClientContact contact)
    {
        return await WebService.Post<ClientContact, ClientContact>($"{BaseResourcePath}/{clientId}/contacts/{contactId}", contact);
    }

    public async Task DeleteContact(int clientId, int contactId)
    {
        await WebService.Delete($"{BaseResourcePath}/{clientId}/contacts/{contactId}");
    }

    public async Task SetPrimaryContact(int clientId, int contactId)
    {
        // Primary and alternate contacts are set by posting with no body to a sub-path of the
        // contact.
        await WebService.Post<object>($"{BaseResourcePath}/{clientId}/contacts/{contactId}/primary", null);
    }

    public async Task SetAlternateContact(int clientId, int contactId)
    {
        await WebService.Post<object>($"{BaseResourcePath}/{clientId}/contacts/{contactId}/alternate", null);
    }
}
