/*
 * Registers the client API types in a Microsoft dependency injection container in one chained
 * call. It returns the same collection so further registrations can follow.
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Logging;
using SytaBex.ClientAPI.Repositories;
using SytaBex.ClientAPI.Services;
using SytaBex.ClientAPI.Utility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

namespace SytaBex.ClientAPI.Extensions
{
    public static class DIExtensions
    {
        // Add the client API to the DI container
        public static IServiceCollection AddSytaBexAPIClient(this IServiceCollection services)
        {
            // Lifetimes differ: IClient is created per scope, IWebService and
            // RealtimeNotificationService are single shared instances, and the three services are
            // created anew on each resolution. State set on the IWebService, such as tokens or the
            // base path, is therefore seen by every scope.
            return services
                .AddScoped<IClient, Client>()
                .AddSingleton<IWebService, WebService>()
                .AddSingleton<RealtimeNotificationService>()
                .AddTransient<LoginService>()
                .AddTransient<AccountService>()
                .AddTransient<ServerService>();
        }
    }
}
