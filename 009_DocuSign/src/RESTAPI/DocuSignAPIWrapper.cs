/*
 * Wraps one RestSharp client for the account-scoped v2.1 envelope endpoints: create, fetch, list
 * recipients, download a document and void. The constructor fixes the base URL and the bearer
 * header on that client once, and every method sends through it. Setting APIBaseURL or AccessToken
 * afterwards does not change where requests go or which token they carry, though AccountId is read
 * fresh into each route. No public method lets an exception escape. Failures are logged and turned
 * into null, false, or an EnvelopeResponse whose success is false; for failed creates this runs
 * through HandleErrorResponse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using RestSharp;

using Newtonsoft.Json.Linq;


using Newtonsoft.Json;

namespace DocuSign.RESTAPI;

public class DocuSignAPIWrapper
{
    /// <summary>
    /// Assigned in the constructor before any method can run. The null-forgiving initializer only
    /// silences the compiler.
    /// </summary>
    private RestClient client = null!;
    private readonly ILogger logger;

    public string? APIBaseURL { get; set; }
    public string? AccountId { get; set; }
    public string? AccessToken { get; set; }

    public DocuSignAPIWrapper(string? baseUrl, string? accountId, string? accessToken, ILogger pluginLogger)
    {
        // Trailing slashes are stripped from the base before the client is built from it.
        APIBaseURL = baseUrl?.TrimEnd('/');
        AccountId = accountId;
        AccessToken = accessToken;
        client = new RestClient(APIBaseURL!);
        logger = pluginLogger;

        // Must come after the client exists, since the header is attached to that client.
        AddAuthorizationToRequest();
    }

    private void AddAuthorizationToRequest()
    {
        // A default header rides on every request from this client. It is added once, so a token
        // assigned later is not used, and a null token yields a bare "Bearer " value.
        client.AddDefaultHeader("Authorization", $"Bearer {AccessToken}");
    }

    /// <summary>
    /// Create a new envelope in DocuSign
    /// </summary>
    /// <param name="envelopeRequest">The envelope request object</param>
    /// <returns>Envelope response with envelopeId and status</returns>
    public async Task<DocuSignModels.EnvelopeResponse> CreateEnvelope(DocuSignModels.EnvelopeRequest envelopeRequest)
    {
        try
        {
            var request = new RestRequest($"/v2.1/accounts/{AccountId}/envelopes", Method.Post);
            // The model's lowercase property names are what end up as JSON field names in the
            // body.
            request.AddJsonBody(envelopeRequest);

            logger.LogDebug("Sending new envelope to DocuSign: {0}", envelopeRequest.emailSubject);
            logger.LogTrace("Recipients: {0}", envelopeRequest.recipients?.signers?.Count ?? 0);
            logger.LogTrace("Documents: {0}", envelopeRequest.documents?.Count ?? 0);

            var response = await client.ExecutePostAsync<DocuSignModels.EnvelopeResponse>(request);

            // Both a 2xx status and a deserialized body are required. A 2xx whose body cannot be
            // read into EnvelopeResponse is still routed to HandleErrorResponse.
            if (response.IsSuccessStatusCode && response.Data != null)
            {
                logger.LogDebug("Envelope created successfully: {0}", response.Data.envelopeId);
                // success is not part of the API reply; it is set here so callers can test one
                // flag.
                response.Data.success = true;
                return response.Data;
            }
            else
            {
                return HandleErrorResponse(response);
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Error creating envelope: {0}", ex.Message);
            logger.LogTrace("Error detail: {0}", ex.StackTrace);
            // Exceptions become a failed response: message holds the exception text and
            // errorMessage holds the stack trace.
            return new DocuSignModels.EnvelopeResponse
            {
                message = ex.Message,
                errorMessage = ex.StackTrace,
                success = false
            };
        }
    }

    /// <summary>
    /// Get information about an envelope
    /// </summary>
    /// <param name="envelopeId">ID of the envelope to retrieve</param>
    /// <returns>Envelope information or null if not found</returns>
    public async Task<DocuSignModels.Envelope?> GetEnvelope(string envelopeId)
    {
        // Returns null both for a non-2xx reply and for a thrown exception, so a caller cannot
        // tell "not found" from a transport failure.
        try
        {
            var request = new RestRequest($"/v2.1/accounts/{AccountId}/envelopes/{envelopeId}", Method.Get);

            logger.LogDebug("Getting envelope from DocuSign: {0}", envelopeId);

            var response = await client.ExecuteGetAsync<DocuSignModels.Envelope>(request);

            if (response.IsSuccessStatusCode)
            {
                logger.LogDebug("Envelope retrieved successfully: {0}", envelopeId);
                return response.Data;
            }
            else
            {
                // The logged reason falls back from the client error message to the status
                // description, then to the status code.
                logger.LogWarning("Error getting envelope with ID {0} from DocuSign API: {1}",
                    envelopeId, response.ErrorMessage ?? response.StatusDescription ?? response.StatusCode.ToString());
                if (response.Content != null)
                {
                    logger.LogTrace("Error detail: {0}", response.Content);
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error getting envelope with ID {0} from DocuSign API: {1}",
                envelopeId, ex.Message);
        }
        return null;
    }

    /// <summary>
    /// Get recipients for an envelope
    /// </summary>
    /// <param name="envelopeId">ID of the envelope</param>
    /// <returns>List of recipients</returns>
    public async Task<List<DocuSignModels.RecipientStatus>?> GetEnvelopeRecipients(string envelopeId)
    {
        try
        {
            var request = new RestRequest($"/v2.1/accounts/{AccountId}/envelopes/{envelopeId}/recipients", Method.Get);

            logger.LogDebug("Getting recipients for envelope: {0}", envelopeId);

            // Fetched untyped, because the body is an object holding a separate array for each
            // recipient type.
            var response = await client.ExecuteGetAsync(request);

            if (response.IsSuccessStatusCode)
            {
                logger.LogDebug("Recipients retrieved successfully for envelope: {0}", envelopeId);
                var recipients = new List<DocuSignModels.RecipientStatus>();
                if (!string.IsNullOrEmpty(response.Content))
                {
                    // Flattens every array-valued top-level property into one list and skips
                    // scalar ones. For example,
                    // {"signers":[a,b],"carbonCopies":[c],"recipientCount":"3"} gives [a,b,c] in
                    // property order. The type then lives only in each item's recipientType.
                    foreach (var property in JObject.Parse(response.Content).Properties())
                    {
                        if (property.Value is JArray items)
                        {
                            foreach (var item in items)
                            {
                                var recipient = item.ToObject<DocuSignModels.RecipientStatus>();
                                if (recipient != null)
                                {
                                    recipients.Add(recipient);
                                }
                            }
                        }
                    }
                }
                // An empty body gives an empty list; null is returned only on failure.
                return recipients;
            }
            else
            {
                logger.LogWarning("Error getting recipients for envelope {0}: {1}",
                    envelopeId, response.ErrorMessage ?? response.StatusCode.ToString());
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error getting recipients for envelope {0}: {1}",
                envelopeId, ex.Message);
        }
        return null;
    }

    /// <summary>
    /// Download the completed document from an envelope
    /// </summary>
    /// <param name="envelopeId">ID of the envelope</param>
    /// <param name="documentId">ID of the document (usually "combined" for all documents)</param>
    /// <returns>Stream containing the document or null if failed</returns>
    public async Task<Stream?> DownloadDocument(string envelopeId, string documentId = "combined")
    {
        try
        {
            var request = new RestRequest($"/v2.1/accounts/{AccountId}/envelopes/{envelopeId}/documents/{documentId}", Method.Get);

            logger.LogDebug("Downloading document from envelope: {0}, document: {1}", envelopeId, documentId);

            // This first call only checks the status and its body is discarded. The same request
            // is then sent again by DownloadStreamAsync to obtain the stream that is returned.
            var response = await client.ExecuteGetAsync(request);

            if (response.IsSuccessStatusCode)
            {
                logger.LogDebug("Document downloaded successfully from envelope: {0}", envelopeId);
                // The caller receives this stream and should dispose it. It may be null.
                return await client.DownloadStreamAsync(request);
            }
            else
            {
                logger.LogError("Error downloading document: {0}", response.ErrorMessage ?? response.StatusCode.ToString());
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error downloading document from envelope {0}: {1}",
                envelopeId, ex.Message);
        }
        return null;
    }

    /// <summary>
    /// Get user information to retrieve account details
    /// </summary>
    /// <returns>User information or null if failed</returns>
    public async Task<DocuSignModels.UserInfo?> GetUserInfo()
    {
        try
        {
            logger.LogDebug("Getting user info from DocuSign");
            logger.LogWarning("GetUserInfo not yet fully implemented - developer needs to complete this method");
            return null;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error getting user info: {0}", ex.Message);
        }
        return null;
    }

    /// <summary>
    /// Void an envelope
    /// </summary>
    /// <param name="envelopeId">ID of the envelope to void</param>
    /// <param name="voidedReason">Reason for voiding the envelope</param>
    /// <returns>True if successful</returns>
    public async Task<bool> VoidEnvelope(string envelopeId, string voidedReason)
    {
        try
        {
            var request = new RestRequest($"/v2.1/accounts/{AccountId}/envelopes/{envelopeId}", Method.Put);
            // Serialized as {"status":"voided","voidedReason":...}, sent as a PUT to the envelope
            // itself.
            request.AddJsonBody(new { status = "voided", voidedReason = voidedReason });

            logger.LogDebug("Voiding envelope: {0}, reason: {1}", envelopeId, voidedReason);

            var response = await client.ExecutePutAsync(request);

            if (response.IsSuccessStatusCode)
            {
                logger.LogInformation("Envelope voided successfully: {0}", envelopeId);
                return true;
            }
            else
            {
                logger.LogError("Error voiding envelope: {0}", response.ErrorMessage ?? response.StatusCode.ToString());
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error voiding envelope {0}: {1}", envelopeId, ex.Message);
        }
        // false covers both a non-2xx reply and an exception.
        return false;
    }

    /// <summary>
    /// Handle error responses and extract useful information
    /// </summary>
    private DocuSignModels.EnvelopeResponse HandleErrorResponse(RestResponse<DocuSignModels.EnvelopeResponse> response)
    {
        // Tries to read the body as a JSON object. A null body, HTML, or a top-level array makes
        // JObject.Parse throw; that is caught and logged, and the transport fallback below is used
        // instead.
        JToken? errorContent = null;
        if (response != null)
        {
            try
            {
                errorContent = JObject.Parse(response.Content!);
            }
            catch (Exception ex)
            {
                logger.LogWarning("Could not parse error content as JSON: {0}", ex.Message);
            }
        }

        if (errorContent != null)
        {
            // Keys absent from the body come out as null rather than throwing. A body like
            // {"errorCode":"E","message":"M"} gives errorCode "E", with both message and
            // errorMessage set to "M".
            var errorCode = errorContent["errorCode"]?.ToString();
            var message = errorContent["message"]?.ToString();

            logger.LogError("Error creating envelope: {0}", message);
            logger.LogError("Error code: {0}", errorCode);

            return new DocuSignModels.EnvelopeResponse
            {
                message = message,
                errorCode = errorCode,
                errorMessage = message,
                success = false
            };
        }
        else
        {
            logger.LogError("Error creating envelope: {0}", response!.ErrorMessage);
            logger.LogError("Status: {0}, Content: {1}", response.StatusCode, response.Content);

            // With no parseable body, message falls back to "Unknown error" and errorMessage
            // carries the raw content, which may itself be null.
            return new DocuSignModels.EnvelopeResponse
            {
                message = response.ErrorMessage ?? "Unknown error",
                errorMessage = response.Content,
                success = false
            };
        }
    }
}
