/*
 * Helpers that decide whether a failed response carries an API error message and extract it. The
 * response overloads return early on success status codes, read the body through
 * WebService.GetContentStringUncompressed, and pass the text to the string overloads.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Text.Json;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Extensions
{
    public static class HttpResponseExtensions
    {
        public static async Task<bool> IsContentErrorMessageResponse(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return false;

            var contentString = await WebService.GetContentStringUncompressed(response);

            return IsContentErrorMessage(contentString);
        }

        public static bool IsContentErrorMessage(this string responseContent) {
            if (string.IsNullOrEmpty(responseContent))
                return false;

            // A plain substring test: any body containing the quoted word "Message" counts,
            // whether or not it is valid JSON or the word is a property name.
            return responseContent.Contains("\"Message\"");
        }

        public static async Task<string> GetContentErrorMessage(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return null;

            try
            {
                var contentString = await WebService.GetContentStringUncompressed(response);
                return GetContentErrorMessage(contentString);
            }
            catch (Exception)
            {
                // Any failure while reading or decompressing the body gives null rather than an
                // exception.
                return null;
            }
        }

        public static string GetContentErrorMessage(this string responseContent)
        {
            try
            {
                var jObject = JObject.Parse(responseContent);
                // {"Message":"Bad id"} returns "Bad id". A missing Message property makes ToString
                // throw on null, so that case and non-JSON text both fall through to the catch.
                return jObject["Message"].ToString();
            }
            catch (Exception)
            {
                // Returns the raw body unchanged, so plain text "oops" comes back as "oops"; a
                // null input also comes back null.
                return responseContent;
            }
        }
    }
}
