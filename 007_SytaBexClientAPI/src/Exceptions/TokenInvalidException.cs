/*
 * Subclass of APICommunicationException whose constructors pass straight through to the base type.
 * FromHttpResponse never produces it, so it only appears when built explicitly.
 */
using System.Net;

namespace SytaBex.ClientAPI.Exceptions
{
    public class TokenInvalidException : APICommunicationException
    {
        public TokenInvalidException() { }

        public TokenInvalidException(string message) : base(message) { }

        public TokenInvalidException(string message, Exception ex) : base(message, ex) { }

        public TokenInvalidException(Exception ex) : base(ex) { }

        public TokenInvalidException(string message, Exception ex, string path) : base(message, ex, path) { }

        public TokenInvalidException(string path, HttpStatusCode statusCode) : base(path, statusCode) { }
    }
}
