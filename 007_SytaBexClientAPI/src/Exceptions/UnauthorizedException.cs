/*
 * Exception for HTTP 401 responses, which FromHttpResponse creates. Its constructors pass through
 * to the base type, so the path and code constructor sets RequestedResource and StatusCode.
 */
using System.Net;

namespace SytaBex.ClientAPI.Exceptions
{
    public class UnauthorizedException : APICommunicationException
    {
        public UnauthorizedException() { }

        public UnauthorizedException(string message) : base(message) { }

        public UnauthorizedException(string message, Exception ex) : base(message, ex) { }

        public UnauthorizedException(Exception ex) : base(ex) { }

        public UnauthorizedException(string message, Exception ex, string path) : base(message, ex, path) { }

        public UnauthorizedException(string path, HttpStatusCode statusCode) : base(path, statusCode) { }
    }
}
