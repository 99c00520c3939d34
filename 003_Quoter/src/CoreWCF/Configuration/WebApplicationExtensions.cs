using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace CoreWCF.Configuration
{
    /// <summary>
    /// This class is used to "fix" the call to UseServiceModel for ASP.NET Core applications.
    /// </summary>
    internal static class WebApplicationExtensions
    {
        /// <summary>
        /// This calls the IApplicationBuilder overload explicitly and returns the same app as IHost
        /// so calls can chain. A null app throws before any configuration is applied.
        /// </summary>
        public static IHost UseServiceModel(this WebApplication app, Action<IServiceBuilder> configureServices)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            ServiceModelApplicationBuilderExtensions.UseServiceModel(app, configureServices);
            return app;
        }
    }

}
