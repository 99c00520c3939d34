/*
 * Builds the dependency-injection setup used across the client. A Unity container receives the API
 * client registrations from a Microsoft.Extensions service collection, with the web service
 * registration replaced and signing and access-control services added. PerformStartupConfiguration
 * then resolves the API client, sets its base path and publishes the client, container and
 * realtime bridge through Global, before registering the custom URL protocol handlers. It is meant
 * to run once, after the server address is known.
 */
using System;
using System.Configuration;
using System.Drawing.Text;
using System.Linq;
using System.Windows;
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Extensions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using Quoter.DigitalSigning;
using Quoter.Services;
using Unity;
using Unity.Microsoft.DependencyInjection;
using Velopack;
using Quoter.Events;
using System.Diagnostics;
using System.Net.Mail;
using System.Net.Http;
using NLog.Extensions.Logging;
using Microsoft.Extensions.Logging;
using LazyCache.Providers;

namespace Quoter
{
    public class AppStartup
    {
        private readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public void PerformStartupConfiguration()
        {
            UnityContainer container;

            try
            {
                Logger.Debug("Creating Unity container");
                container = new UnityContainer();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed creating Unity container");
                throw ex;
            }

            // Microsoft.Extensions.DependencyInjection dependency injection
            IServiceCollection services = new ServiceCollection();
            Logger.Trace("Adding SytaBex client API");
            //Local support
            services.AddSytaBexAPIClient();

            // First throws if the API client registrations contain no IWebService. Removing it
            // leaves exactly one registration, the WebService added next.
            services.Remove(services.First(s => s.ServiceType == typeof(IWebService)));

            // Registered as a singleton through a factory, so every consumer shares one
            // parameterless WebService instance.
            services.AddSingleton<IWebService, WebService>(s => new WebService());
            services.AddSingleton<SigningSelector>();
            services.AddSingleton<AccessControlService>();

            container.RegisterInstance<ILoggerProvider>(new NLogLoggerProvider());

            container.RegisterInstance<ILoggerFactory>(new NLogLoggerFactory());
            // Copies the service collection into the Unity container so that the Resolve calls
            // below can build these types; the returned provider is not kept.
            container.BuildServiceProvider(services);

            // A failure here shows a warning and startup carries on, leaving any Global value
            // after the failing step unset.
            try
            {
                Logger.Trace("Setting Global.Client");
                // Set the property that defines the Client used everywhere across the application
                Global.APIClient = container.Resolve<Client>();

                Logger.Trace("Getting API Base Path");
                string apiBaseAddress = HelperFunctions.GetAPIBasePath();
                Logger.Trace("Base path for API: {0}", apiBaseAddress);
                WebService.AllowSelfSignedCertificates();
                Global.APIClient.WebService.SetBasePath(apiBaseAddress);
                Logger.Trace("Setting Global.Container");
                // The container is published only after the client's base path is configured.
                Global.Container = container;
                Logger.Trace("Creating RealtimeEventBridge");
                Global.RealtimeBridge = new RealtimeEventBridge(container.Resolve<RealtimeNotificationService>());
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed setting Unity container");
                MessageBox.Show($"Warning: an error occurred during itialisation: {e.Message}");
            }

            // Register custom URL protocol
            UtilityClasses.CustomURLProtocol.RegisterLoginListener();
            UtilityClasses.CustomURLProtocol.RegisterURLProtocol();
        }

    }
}
