// Stand-in for CoreWCF (CoreWCF.Primitives): the communication exceptions and
// UseServiceModel/IServiceBuilder, as plain shapes (no WCF services are hosted).
using System;
using Microsoft.AspNetCore.Builder;

namespace CoreWCF
{
    public class CommunicationException : Exception
    {
        public CommunicationException() { }
        public CommunicationException(string message) : base(message) { }
        public CommunicationException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>No endpoint answered at the address that was called.</summary>
    public class EndpointNotFoundException : CommunicationException
    {
        public EndpointNotFoundException() { }
        public EndpointNotFoundException(string message) : base(message) { }
        public EndpointNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}

namespace CoreWCF.Configuration
{
    /// <summary>What a UseServiceModel callback configures services on.</summary>
    public interface IServiceBuilder
    {
    }

    public static class ServiceModelApplicationBuilderExtensions
    {
        private sealed class ServiceBuilder : IServiceBuilder
        {
        }

        /// <summary>Runs the callback against a service builder; this stand-in hosts no services.</summary>
        public static IApplicationBuilder UseServiceModel(this IApplicationBuilder app, Action<IServiceBuilder> configureServices)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            configureServices?.Invoke(new ServiceBuilder());
            return app;
        }
    }
}
