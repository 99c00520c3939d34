/*
 * Client is the entry point for the API. It holds one injected web service and hands it to the
 * login service and to each repository. Each of these is built on the first read of its property,
 * kept in a backing field and returned on later reads. PrepareFromIntegrationMessage sets the base
 * path, null handling and token on that shared web service, so it must run before any call that
 * needs user or session data. ConfigurePluginLogger pairs a logging buffer with a log level read
 * from the server, and both go through the Plugins repository.
 */
using Microsoft.Extensions.Logging;
using SytaBex.ClientAPI.Caches;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Logging;
using SytaBex.ClientAPI.Repositories;
using SytaBex.ClientAPI.Services;
using SytaBex.ClientAPI.Utility;
using SytaBex.Models;
using SytaBex.Models.Integration;
using System;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI
{
    /// <summary>
    /// Provides all the client API access points for the SytaBex API
    /// </summary>
    /// <remarks>
    /// This class is designed to be created as a singleton and reused,
    /// although it is not thread safe and uses static fields in the Logging namespace
    /// which will get shared across all instances.
    /// </remarks>
    public class Client : IDisposable, IClient
    {
        private readonly ILogger logger;

        /// <summary>
        /// This constructor requires IWebService as a dependency to be injected
        /// and is not generally intended to be used from within a plugin. Instead
        /// <see cref="PrepareFromIntegrationMessage(IntegrationMessage, ClientConfigurationOptions)"/>
        /// should be used.
        /// </summary>
        public Client(ILoggerFactory loggerFactory, IWebService webService)
        {
            // The factory is set first so that the class logger on the next line is obtained from
            // it. The provider is static, so each new Client replaces the factory used by the
            // provider.
            SytaBex.ClientAPI.Logging.LogProvider.SetCurrentLoggerFactory(loggerFactory);
            this.logger = SytaBex.ClientAPI.Logging.LogProvider.GetCurrentClassLogger();
            _webService = webService;
        }

        /// <summary>
        /// Every repository and the login service are constructed with this same instance. They
        /// therefore all talk to the base path and token that are set on it later.
        /// </summary>
        private readonly IWebService _webService;
        public IWebService WebService { get { return _webService; } }

        private LoginService _loginService;
        /// <summary>
        /// Unlike the repositories, the login service also receives this client. It has no setter,
        /// so it cannot be replaced after creation.
        /// </summary>
        public LoginService LoginService { get { return _loginService ?? (_loginService = new LoginService(_webService, this)); } }

        private Session _session;
        /// <summary>
        /// Created empty on first read. It holds nothing until the session details are populated
        /// elsewhere.
        /// </summary>
        public Session Session { get { return _session ?? (_session = new Session()); } }

        private CompanyRepository _companiesRepository;
        public CompanyRepository Companies
        {
            // The ?? assignment builds the repository only while the field is null, then returns
            // that same object on every later read. The other repository properties below follow
            // this same pattern.
            get { return _companiesRepository ?? (_companiesRepository = new CompanyRepository(_webService)); }
            // A caller can put its own repository in place of the default one. Assigning null
            // makes the next read build a fresh one from the web service.
            set { _companiesRepository = value; }
        }

        private ClientsRepository _clientsRepository;
        public ClientsRepository Clients
        {
            get { return _clientsRepository ?? (_clientsRepository = new ClientsRepository(_webService)); }
            set { _clientsRepository = value; }
        }
        
        private ProductRepository _productsRepository;
        public ProductRepository Products
        {
            get { return _productsRepository ?? (_productsRepository = new ProductRepository(_webService)); }
            set { _productsRepository = value; }
        }

        private UserRepository _usersRepository;
        public UserRepository Users
        {
            get { return _usersRepository ?? (_usersRepository = new UserRepository(_webService)); }
            set { _usersRepository = value; }
        }

        private MemosRepository _memosRepository;
        public MemosRepository Memos
        {
            get { return _memosRepository ?? (_memosRepository = new MemosRepository(_webService)); }
            set { _memosRepository = value; }
        }

        private QuotesRespository _quotesRepository;
        public QuotesRespository Quotes
        {
            get { return _quotesRepository ?? (_quotesRepository = new QuotesRespository(_webService)); }
            set { _quotesRepository = value; }
        }

        private AttachmentsRepository _attachmentsRepository;
        public AttachmentsRepository Attachments
        {
            get { return _attachmentsRepository ?? (_attachmentsRepository = new AttachmentsRepository(_webService)); }
            set { _attachmentsRepository = value; }
        }

        private TeamsRepository _teamsRepository;
        public TeamsRepository Teams
        {
            get { return _teamsRepository ?? (_teamsRepository = new TeamsRepository(_webService)); }
            set { _teamsRepository = value; }
        }

        private StagesRepository _stagesRepository;
        public StagesRepository Stages
        {
            get { return _stagesRepository ?? (_stagesRepository = new StagesRepository(_webService)); }
            set { _stagesRepository = value; }
        }

        private TagsRepository _tagsRepository;
        public TagsRepository Tags
        {
            get { return _tagsRepository ?? (_tagsRepository = new TagsRepository(_webService)); }
            set { _tagsRepository = value; }
        }

        private PluginsRepository _pluginsRepository;
        public PluginsRepository Plugins
        {
            get { return _pluginsRepository ?? (_pluginsRepository = new PluginsRepository(_webService)); }
            set { _pluginsRepository = value; }
        }

        private LeadsRepository _leadsRepository;
        public LeadsRepository Leads
        {
            get { return _leadsRepository ?? (_leadsRepository = new LeadsRepository(_webService)); }
            set { _leadsRepository = value; }
        }

        private TargetSchedulesRepository _targetSchedulesRepository;
        public TargetSchedulesRepository TargetSchedules
        {
            get { return _targetSchedulesRepository ?? (_targetSchedulesRepository = new TargetSchedulesRepository(_webService)); }
            set { _targetSchedulesRepository = value; }
        }

        private DocumentsRepository _documentsRepository;
        public DocumentsRepository Documents
        {
            get { return _documentsRepository ?? (_documentsRepository = new DocumentsRepository(_webService)); }
            set { _documentsRepository = value; }
        }

        private PriceListsRepository _priceListsRepository;
        public PriceListsRepository PriceLists
        {
            get { return _priceListsRepository ?? (_priceListsRepository = new PriceListsRepository(_webService)); }
            set { _priceListsRepository = value; }
        }

        private WebhooksRepository _webhooksRepository;

        public WebhooksRepository Webhooks
        {
            get { return _webhooksRepository ?? (_webhooksRepository = new WebhooksRepository(_webService)); }
            set { _webhooksRepository = value; }
        }

        private NewsRepository _newsRepository;
        public NewsRepository News
        {
            get { return _newsRepository ?? (_newsRepository = new NewsRepository(_webService)); }
            set { _newsRepository = value; }
        }

        private ReportsRepository _reportsRepository;
        public ReportsRepository Reports
        {
            get { return _reportsRepository ?? (_reportsRepository = new ReportsRepository(_webService)); }
            set { _reportsRepository = value; }
        }

        private AssistantUsageRepository _assistantUsageRepository;
        public AssistantUsageRepository AssistantUsage
        {
            get { return _assistantUsageRepository ?? (_assistantUsageRepository = new AssistantUsageRepository(_webService)); }
            set { _assistantUsageRepository = value; }
        }

        private AuditRepository _auditRepository;
        /// <summary>
        /// This property is named AuditRepository rather than following the plain plural names used
        /// by the other properties.
        /// </summary>
        public AuditRepository AuditRepository
        {
            get { return _auditRepository ?? (_auditRepository = new AuditRepository(_webService)); }
            set { _auditRepository = value; }
        }

        private CurrenciesRepository _currenciesRepository;

        [Obsolete("Use the Currencies property instead")]
        public CurrenciesRepository CurrenciesRepository
        {
            // This getter shares _currenciesRepository with Currencies. Setting either property
            // changes what both of them return.
            get { return _currenciesRepository ?? (_currenciesRepository = new CurrenciesRepository(_webService)); }
            set { _currenciesRepository = value; }
        }

        public CurrenciesRepository Currencies
        {
            // Reads the same field as CurrenciesRepository, so whichever property is read first
            // creates the instance that both return.
            get { return _currenciesRepository ?? (_currenciesRepository = new CurrenciesRepository(_webService)); }
            set { _currenciesRepository = value; }
        }

        private AreasRepository _AreasRepository;
        public AreasRepository Areas
        {
            get { return _AreasRepository ?? (_AreasRepository = new AreasRepository(_webService)); }
            set { _AreasRepository = value; }
        }

        private SubscriptionsRepository _subscriptionsRepository;
        public SubscriptionsRepository Subscriptions
        {
            get { return _subscriptionsRepository ?? (_subscriptionsRepository = new SubscriptionsRepository(_webService)); }
            set { _subscriptionsRepository = value; }
        }

        private CustomFieldsRepository _customFieldsRepository;

        public CustomFieldsRepository CustomFields
        {
            get { return _customFieldsRepository ?? (_customFieldsRepository = new CustomFieldsRepository(_webService)); }
            set { _customFieldsRepository = value; }
        }

        /// <summary>
        /// Prepares the client based on the settings from an integration message POSTed to a plugin endpoint,
        /// such as to an event plugin. This should be run BEFORE any user/session information is needed by the client, such
        /// as before retrieval of a logged in user.
        /// </summary>
        /// <param name="message">Integration message</param>
        /// <param name="options">
        /// An object that allows customising settings for this client.
        /// For instance, allows specifying whether the integration token or user token should be used.        
        /// Ignore null values in GETs and POSTs will be set to true, but only if not overriden in options.
        /// </param>
        public async Task<Client> PrepareFromIntegrationMessage(IntegrationMessage message, ClientConfigurationOptions options)
        {
            SytaBex.ClientAPI.Logging.LoggingExtensions.Trace(logger, "Preparing SytaBex.ClientAPI from integration message");

            // The message is checked before message.Event is read on the following lines.
            if (message == null)
                throw new ArgumentNullException(nameof(message));                       

            // A non-null OverrideBasePath wins over the event's address. If OverrideBasePath is
            // null, message.Event.ServerAddress is used instead.
            WebService.SetBasePath(options.OverrideBasePath ?? message.Event.ServerAddress);

            // Only Ignore triggers a call, and Include leaves the web service's current setting
            // alone. Ignore is the first enum member, so a freshly built options object ignores
            // nulls in both GET and POST until Include is chosen.
            if (options.NullValueHandlingValueGet == ClientConfigurationOptions.NullValueHandling.Ignore)
                WebService.IgnoreNullsInGet(true);

            if (options.NullValueHandlingValuePost == ClientConfigurationOptions.NullValueHandling.Ignore)
                WebService.IgnoreNullsInPost(true);

            // TokenToUse defaults to IntegrationToken in ClientConfigurationOptions, so that case
            // applies unless a caller changes it.
            switch (options.TokenToUse)
            {
                case ClientConfigurationOptions.TokenOption.IntegrationToken:
                    // The integration token pairs the IntegrationId from the options with the
                    // token carried by the event.
                    WebService.SetIntegrationToken(options.IntegrationId, message.Event.Token);
                    break;
                case ClientConfigurationOptions.TokenOption.UserToken:
                    // The null-conditional checks cover a missing User as well as a null or empty
                    // token. When this throws, the base path and null handling above have already
                    // been applied to the web service.
                    if (string.IsNullOrEmpty(message?.User?.Token))
                        throw new ArgumentException("No user token found in the integration message");

                    WebService.SetToken(message.User.Token);
                    break;
                // None sets no token, so the web service keeps whatever token it already had.
                case ClientConfigurationOptions.TokenOption.None:
                default:
                    break;
            }

            // Returns this same client, so a caller can await the preparation and keep using the
            // result.
            return await Task.FromResult(this);          
        }

        /// <summary>
        /// Configures a plugin logger that will correctly flush its data to the server as well as correctly obtain a log level setting
        /// that's stored in the host SytaBex instance so that log levels can be switched on and off dynamically.
        /// </summary>
        public async Task<PluginLogger> ConfigurePluginLogger<T>(
            string integrationId, ILoggerFactory loggerFactory)
        {
            // The buffer uses this client's lazily created Plugins repository to send its log
            // items.
            var pluginLogginBuffer = new PluginLoggingBuffer(integrationId, Plugins, loggerFactory);

            // The log level is fetched once at this point, with Information passed as the default
            // level.
            var logLevel = await Plugins.GetLogLevel(integrationId, LogLevel.Information);

            var settings = new PluginLoggerSettings { LogLevel = logLevel };

            // The type argument T is passed through to CreateLoggerFor along with the buffer and
            // settings.
            return PluginLogger.CreateLoggerFor<T>(pluginLogginBuffer, settings);
        }

        /// <summary>
        /// Dispose releases nothing. The injected web service and the cached repositories are left
        /// as they are.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
