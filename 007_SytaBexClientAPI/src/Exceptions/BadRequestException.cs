/*
 * Exception for HTTP 400 responses that can also classify the error from the response body.
 * BadRequestTypeAsync reads the stored response and looks for a "Type" property whose value parses
 * as a BadRequestType. It falls back to Generic when the response, the property or a parseable
 * value is missing.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Exceptions
{
    public class BadRequestException : APICommunicationException
    {
        public BadRequestException() { }

        public BadRequestException(string message) : base(message) { }

        public BadRequestException(string message, Exception ex) : base(message, ex) { }

        public BadRequestException(Exception ex) : base(ex) { }

        public BadRequestException(string message, Exception ex, string path) : base(message, ex, path) { }

        public BadRequestException(string path, HttpStatusCode statusCode) : base(path, statusCode) { }

        public async Task<string> ErrorMessageAsync()
        {
            // Gives the same text as GetResponseErrorMessageAsync: the body's "Message" value, the
            // raw body, or null.
            return await GetResponseErrorMessageAsync();
        }

        public enum BadRequestType
        {
            Generic,
            Routing,
            Validation
        }

        public async Task<BadRequestType> BadRequestTypeAsync()
        {
            var response = ResponseMessge;
            if(response == null) return BadRequestType.Generic;

            // Reading the body sits outside the try, so a failure there propagates to the caller
            // instead of yielding Generic.
            var r = await response.Content.ReadAsStringAsync();
            try
            {
                var json = JObject.Parse(r);
                if(json.ContainsKey("Type"))
                {
                    // Enum.TryParse is case-sensitive here and also accepts numbers, so
                    // "Validation" or "2" gives Validation while "validation" gives Generic.
                    if(Enum.TryParse<BadRequestType>(json["Type"].ToString(), out var type))
                    {
                        return type;
                    }

                    return BadRequestType.Generic;
                }
                else return BadRequestType.Generic;
            }
            catch (Exception)
            {
                // Bodies that are not a JSON object, such as plain text or an array, make
                // JObject.Parse throw and end up here.
                return BadRequestType.Generic;
            }
        }
    }
}
