/*
 * Contract for a disposable API client. It exposes one typed repository per resource area, plus
 * the login service, the current session and the underlying IWebService. All of them are read-only
 * properties.
 */
using SytaBex.ClientAPI.Caches;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Repositories;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using Microsoft.Extensions.Logging;
using SytaBex.ClientAPI.Logging;
using SytaBex.ClientAPI.Interfaces;
using System.Net.Http;

namespace SytaBex.ClientAPI
{
    public interface IClient : IDisposable
    {
        CompanyRepository Companies { get; }
        LoginService LoginService { get; }
        Session Session { get; }
        AttachmentsRepository Attachments { get; }
        UserRepository Users { get; }
        TeamsRepository Teams { get; }
        MemosRepository Memos { get; }
        ProductRepository Products { get; }
        StagesRepository Stages { get; }
        TagsRepository Tags { get; }
        LeadsRepository Leads { get; }
        TargetSchedulesRepository TargetSchedules { get; }
        PluginsRepository Plugins { get; }
        DocumentsRepository Documents { get; }
        PriceListsRepository PriceLists { get; }
        WebhooksRepository Webhooks { get; }
        NewsRepository News { get; }
        ReportsRepository Reports { get; }
        AssistantUsageRepository AssistantUsage { get; }
        AuditRepository AuditRepository { get; }
        /// <summary>
        /// This and Currencies are both typed CurrenciesRepository; this older name is marked
        /// obsolete, so the compiler warns wherever it is used.
        /// </summary>
        [Obsolete("Use the Currencies property instead")]
        CurrenciesRepository CurrenciesRepository { get; }
        CurrenciesRepository Currencies { get; }
        CustomFieldsRepository CustomFields { get; }
        AreasRepository Areas { get; }
        SubscriptionsRepository Subscriptions { get; }
        /// <summary>
        /// Exposes the HTTP layer with its token handling, base path and request methods.
        /// </summary>
        IWebService WebService { get; }
    }
}
