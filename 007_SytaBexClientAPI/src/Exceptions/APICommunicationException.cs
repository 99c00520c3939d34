/*
 * Base exception for failed API calls. It carries the requested path, the HTTP status code and,
 * when set, the raw response so its error text can be read later. FromHttpResponse turns a failed
 * HttpResponseMessage into the matching subclass by status code. GetResponseErrorMessageAsync
 * hands the stored response to HttpResponseExtensions.GetContentErrorMessage to pull out a
 * message.
 */
using SytaBex.ClientAPI.Extensions;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;

namespace SytaBex.ClientAPI.Exceptions
{
    public class APICommunicationException : Exception
    {
        private const string GenericFormat = "Unable to communicate with API. {0}";
        public APICommunicationException() { }

        public APICommunicationException(string message) : base(message) { }

        /// <summary>
        /// Prefixes the message with GenericFormat, so "timeout" becomes "Unable to communicate
        /// with API. timeout".
        /// </summary>
        public APICommunicationException(string message, Exception ex) : base(string.Format(GenericFormat, message), ex)
        {
        }

        /// <summary>
        /// The text after the prefix is the inner exception's ToString, which includes its type,
        /// message and stack trace.
        /// </summary>
        public APICommunicationException(Exception ex) : base(string.Format(GenericFormat, ex), ex)
        {
        }

        public APICommunicationException(string message, Exception ex, string path): this(string.Format(GenericFormat, message), ex)
        {
            RequestedResource = path;
        }
            
        /// <summary>
        /// The message is built from the path and code only, without the generic prefix.
        /// </summary>
        public APICommunicationException(string path, HttpStatusCode statusCode) : this(MessageFromPathAndCode(path, statusCode))
        {
            StatusCode = statusCode;
            RequestedResource = path;
        }

        public string RequestedResource { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public HttpResponseMessage ResponseMessge { get; set; }

        public async Task<string> GetResponseErrorMessageAsync()
        {
            // Null unless ResponseMessge was set, which FromHttpResponse does.
            if(ResponseMessge == null)
                return null;

            return await ResponseMessge.GetContentErrorMessage();
        }

        /// <summary>
        /// Example: ("/api/leads/5", NotFound) gives "NotFound (404) returned when calling
        /// /api/leads/5."; a null path leaves the end as "calling .".
        /// </summary>
        private static string MessageFromPathAndCode(string path, HttpStatusCode code) =>
            $"{code} ({(int)code}) returned when calling {path}.";

        public static APICommunicationException FromHttpResponse(HttpResponseMessage response)
        {
            // 401, 403, 404 and 400 map to UnauthorizedException, NoAccessException,
            // NotFoundException and BadRequestException, and every other code yields the base
            // type. The path is the request URI, or null when the response has no request message
            // or URI.
            return response.StatusCode switch
            {
                HttpStatusCode.Unauthorized => new UnauthorizedException(response.RequestMessage?.RequestUri?.ToString(), response.StatusCode) { ResponseMessge = response },
                HttpStatusCode.Forbidden => new NoAccessException(response.RequestMessage?.RequestUri?.ToString(), response.StatusCode) { ResponseMessge = response },
                HttpStatusCode.NotFound => new NotFoundException(response.RequestMessage?.RequestUri?.ToString(), response.StatusCode) { ResponseMessge = response },
                HttpStatusCode.BadRequest => new BadRequestException(response.RequestMessage?.RequestUri?.ToString(), response.StatusCode) { ResponseMessge = response },
                _ => new APICommunicationException(response.RequestMessage?.RequestUri?.ToString(), response.StatusCode) { ResponseMessge = response },
            };
        }
    }
}
