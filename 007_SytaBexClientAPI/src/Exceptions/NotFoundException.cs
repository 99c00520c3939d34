/*
 * Exception for HTTP 404 responses, which APICommunicationException.FromHttpResponse creates. Its
 * constructors pass straight through to the base type.
 */
using System.Net;

namespace SytaBex.ClientAPI.Exceptions
{
    public class NotFoundException : APICommunicationException
    {
        public NotFoundException() { }

        public NotFoundException(string message) : base(message) { }

        public NotFoundException(string message, Exception ex) : base(message, ex) { }

        public NotFoundException(Exception ex) : base(ex) { }

        public NotFoundException(string message, Exception ex, string path) : base(message, ex, path) { }
        
        public NotFoundException(string path, HttpStatusCode statusCode) : base(path, statusCode) { }
    }
}
