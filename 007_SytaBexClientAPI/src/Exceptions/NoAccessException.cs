/*
 * Exception for HTTP 403 responses, which APICommunicationException.FromHttpResponse creates. Its
 * constructors pass straight through to the base type.
 */
using System.Net;

namespace SytaBex.ClientAPI.Exceptions
{
    public class NoAccessException : APICommunicationException
    {
        public NoAccessException() { }

        public NoAccessException(string message) : base(message) { }

        public NoAccessException(string message, Exception ex) : base(message, ex) { }

        public NoAccessException(Exception ex) : base(ex) { }

        public NoAccessException(string message, Exception ex, string path) : base(message, ex, path) { }

        public NoAccessException(string path, HttpStatusCode statusCode) : base(path, statusCode) { }
    }
}
