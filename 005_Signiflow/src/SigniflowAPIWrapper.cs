/*
 * Wraps the SigniFlow REST API around one RestClient whose base URL and X-API-Key header are set
 * once in the constructor, so later assignments to APIKey or APIBaseURL do not change requests.
 * CreateNewDocument posts a NewDocument as JSON and turns every failure into a NewDocumentResponse
 * with success false: it uses the parsed JSON error body when there is one, the transport error
 * otherwise, and the exception text if one is thrown. GetUser and GetExistingDocumentAsync fetch
 * by id and return null after logging any failure. DownloadPDF returns the raw PDF stream.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.Json;
using Signiflow.SigniflowModels;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Signiflow
{
    public class SigniflowAPIWrapper
    {
        /// <summary>
        /// Shared by all calls; request paths such as "Document" or "User/{id}" are resolved
        /// against the base URL given to it.
        /// </summary>
        private RestClient _client;
        public string APIKey { get; set; }
        public string APIBaseURL { get; set; }

        private readonly ILogger logger;

        /// <summary>
        /// The client must exist before AddAPIKeyToRequest runs, because the header is attached to
        /// it.
        /// </summary>
        public SigniflowAPIWrapper(string baseUrl, string apiKey, ILogger pluginLogger)
        {
            APIBaseURL = baseUrl;
            APIKey = apiKey;
            _client = new RestClient(APIBaseURL); // Initialize _client here
            logger = pluginLogger;
            AddAPIKeyToRequest();
        }
        /// <summary>
        /// A default header is sent on every request made through _client, so no method adds the
        /// key itself.
        /// </summary>
        private void AddAPIKeyToRequest()
        {
            _client.AddDefaultHeader("X-API-Key", APIKey);
        }

        /// <summary>
        /// Callers check success on the result instead of catching. A success status returns the
        /// deserialized body, any other status goes to HandleErrorResponse, and a thrown exception
        /// becomes a failed response.
        /// </summary>
        public async Task<NewDocumentResponse> CreateNewDocument(NewDocument newDocument)
        {
            try
            {
                var request = new RestRequest("Document", Method.Post);
                request.AddJsonBody(newDocument); // Add JSON body

                logger.LogDebug("Sending new document to Signiflow: {0}", newDocument.documentName);
                logger.LogTrace("Owner email: {0}", newDocument.documentOwnerEmail);
                logger.LogTrace("Document message: {0}", newDocument.message);

                var response = await _client.ExecutePostAsync<NewDocumentResponse>(request);

                if (response.IsSuccessStatusCode)
                {
                    logger.LogDebug("New document created successfully: {0}", response.Data.documentId);

                    if (response.Data.message != null)
                    {
                        logger.LogTrace("Response message: {0}", response.Data.message);
                    }
                    if (response.Data.messageDetail != null)
                    {
                        logger.LogTrace("Response detail: {0}", response.Data.messageDetail);
                    }
                    return response.Data;
                }
                else
                {
                    // Handle error response
                    return HandleErrorResponse(response);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Error creating new document: {0}", ex.Message);
                logger.LogTrace("Error detail: {0}", ex.StackTrace);
                return new NewDocumentResponse() { message = ex.Message, messageDetail = ex.StackTrace, success = false };
            }
        }
        
        /// <summary>
        /// IsSuccessful requires a success status and a completed transport, so network failures
        /// land in the else branch. Only thrown exceptions go to the catch.
        /// </summary>
        public async Task <User?> GetUser(long UserId)
        {
            try
            {
                var request = new RestRequest($"User/{UserId}", Method.Get);
                var response = await _client.ExecuteGetAsync<User>(request);

                if (response.IsSuccessful)
                {
                    return response.Data; // Data now holds the User object
                }
                else
                {
                    // Controlled failure, don't throw new exception.

                    logger.LogError("Error getting user with ID {0} from SigniFlow API: {1}", UserId, response.ErrorMessage ?? response.StatusDescription ?? response.StatusCode.ToString());
                    // The raw body is written only at trace level, because it may be large.
                    if (response.Content != null)
                    {
                       
                       logger.LogTrace("Error detail: {0}", response.Content);
                    }
                   
                }

                
            }
            catch (Exception ex)
            {
                // Log the exception

                logger.LogError("Error getting user full name: {0}", ex.Message);
                logger.LogTrace("Error detail: {0}", ex.StackTrace);

            }
            // Reached after any logged failure, so null means "not retrieved" rather than "does
            // not exist".
            return null;
        }
        /// <summary>
        /// Parses the failed body as a JSON object and falls back to the client's ErrorMessage and
        /// raw content when parsing fails for any reason, such as HTML or an empty body.
        /// </summary>
        private NewDocumentResponse HandleErrorResponse(RestResponse<NewDocumentResponse> response)
        {
            JToken? errorJson = null; // Initialize errorJson to null
            if (response is not null)
            {
                try
                {
                    // Attempt to parse error content as JSON
                    errorJson = JObject.Parse(response.Content);

                }
                catch (Exception ex)
                {
                    logger.LogWarning("Could not parse error content as JSON: {0}", ex.Message);
                }

            }

            if (errorJson is not null)
            {
                // Error content is JSON, extract errors
                var errorTitle = errorJson["title"]?.ToString() ?? errorJson["message"]?.ToString(); // Try "title" first, then "message"
                var errorDetail = errorJson["errors"]?.ToString() ?? errorJson["messageDetail"]?.ToString(); // Try "errors" first, then "messageDetail"

                logger.LogError("Error creating new document: {0}", errorTitle);
                logger.LogError("Error detail: {0}", errorDetail);
                return new NewDocumentResponse() { message = errorTitle, messageDetail = errorDetail, success = false };
            }
            else
            {
                // Some other error, log the error
                logger.LogError("Error creating new document: {0}", response.ErrorMessage);
                logger.LogError("Error detail: {0}", response.Content);
                return new NewDocumentResponse() { message = response.ErrorMessage, messageDetail = response.Content, success = false };
            }
        }

        /// <summary>
        /// Follows the same null-on-failure pattern as GetUser, but it checks only the status code
        /// and logs non-success at warning level.
        /// </summary>
        public async Task<ExistingDocument?> GetExistingDocumentAsync(long documentId)
        {
            try
            {
                var request = new RestRequest($"Document/{documentId}", Method.Get);
                var response = await _client.ExecuteGetAsync<ExistingDocument>(request);

                if (response.IsSuccessStatusCode)
                {
                    return response.Data;
                }

                logger.LogWarning("Error getting existing document with ID {0} from SigniFlow API: {1}", documentId, response.ErrorMessage ?? response.StatusDescription ?? response.StatusCode.ToString());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error getting existing document with ID {0} from Signiflow API: {1}", documentId, ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Unlike the other methods, this one has no try/catch, so client exceptions reach the
        /// caller.
        /// </summary>
        public async Task<Stream> DownloadPDF(int documentId)
        {
            // Send a request to the SigniFlow API to get the PDF file
            var request = new RestRequest($"Document/Download/{documentId}", Method.Get);
            await _client.ExecuteGetAsync(request);
            return await _client.DownloadStreamAsync(request);
        }


    }
}
