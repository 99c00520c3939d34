/*
 * Wraps the HTTP endpoints of a chat assistant service in async methods, one per remote operation,
 * all sharing one RestClient rooted at the configured assistant URL. Each method builds its
 * request through BuildRestRequest, which sets the endpoint's key header and turns an anonymous
 * object's properties into query parameters. Where the endpoint takes a body, the method then adds
 * one as JSON. Most methods return null for a non-success response, and every method logs a thrown
 * exception and rethrows it as ChatAPIException, so callers must handle both outcomes. The
 * instance owns the RestClient and releases it in Dispose.
 */
using CloudiaModels;
using NLog;
using RestSharp;
using SytaBex.Models.AI;

namespace Quoter.CloudiaAssistant
{
    /// <summary>
    /// Disposable because it owns the RestClient created in the constructor, which Dispose
    /// releases.
    /// </summary>
    internal class ChatAPI : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private RestClient restClient;
        /// <summary>
        /// Holds the service base URL and a separate key for each endpoint; each call passes its
        /// own key to BuildRestRequest.
        /// </summary>
        private readonly AssistantKeys assistantKeys;

        public ChatAPI(AssistantKeys assistantKeys)
        {
            this.assistantKeys = assistantKeys;
            restClient = new RestClient(assistantKeys.AssistantUrl);
        }

        /// <summary>
        /// Posts the Context as JSON and returns the response body with its double quotes stripped,
        /// e.g. a body of "abc123" comes back as abc123. Returns null on a non-success status and
        /// throws ChatAPIException on any exception.
        /// </summary>
        internal async Task<string> OpenSession(Context context)
        {
            logger.Debug("OpenSession");
            var req = BuildRestRequest("OpenSession", Method.Post, assistantKeys.OpenSession);
            req.AddJsonBody(context);

            try
            {
                var response = await restClient.PostAsync(req);
                if (response.IsSuccessful)
                {
                    logger.Trace($"OpenSession response: {response.Content?.Replace("\"", "")}");
                    return response.Content?.Replace("\"", "");
                }
                else
                {
                    logger.Error($"OpenSession failed: {response.Content}");
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "OpenSession failed");
                throw new ChatAPIException("Failed to open chat session", ex);
            }
        }

        /// <summary>
        /// The threadId goes in the query string, while the message, reasoning level and optional
        /// file ids go in the JSON body. The result is the quote-stripped body, or null on a
        /// non-success status.
        /// </summary>
        internal async Task<string> SendChatMessage(string threadId, string message, string reasoningLevel, List<string> fileIds = null)
        {
            logger.Debug("SendChatMessage");
            var req = BuildRestRequest("SendChatMessage", Method.Post, assistantKeys.SendChatMessage, new { threadId });
            req.AddJsonBody(new ChatMessage { Message = message, ReasoningLevel = reasoningLevel, FileIds = fileIds });

            try
            {
                var response = await restClient.PostAsync(req);
                if (response.IsSuccessful)
                {
                    logger.Trace($"SendChatMessage response: {response.Content?.Replace("\"", "")}");
                    return response.Content?.Replace("\"", "");
                }
                else
                {
                    logger.Error($"SendChatMessage failed: {response.Content}");
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "SendChatMessage failed");
                throw new ChatAPIException("Failed to send chat message", ex);
            }
        }

        /// <summary>
        /// Closing a session sends DELETE to the ClearThread resource for that thread. The body
        /// comes back quote-stripped, or null on failure.
        /// </summary>
        internal async Task<string> CloseSession(string threadId)
        {
            logger.Debug("CloseSession");
            var req = BuildRestRequest("ClearThread", Method.Delete, assistantKeys.ClearThread, new { threadId });

            try
            {
                var response = await restClient.DeleteAsync(req);
                if (response.IsSuccessful)
                {
                    logger.Trace($"ClearThread response: {response.Content}");
                    return response.Content?.Replace("\"", "");
                }
                else
                {
                    logger.Error($"ClearThread failed: {response.Content}");
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "CloseSession failed");
                throw new ChatAPIException("Failed to close chat session", ex);
            }
        }

        /// <summary>
        /// fileData must be non-null: Convert.ToBase64String throws ArgumentNullException before
        /// the try block, so that error is not wrapped in ChatAPIException. The Base64 text makes
        /// the JSON body about a third larger than the file.
        /// </summary>
        internal async Task<FileUploadResult> SendFileMessage(string threadId, string message, string reasoningLevel, string fileName, byte[] fileData, List<string> fileIds = null)
        {
            logger.Debug("SendFileMessage");

            var fileMessage = new FileMessage
            {
                Message = message,
                FileName = fileName,
                FileContent = Convert.ToBase64String(fileData),
                ReasoningLevel = reasoningLevel,
                FileIds = fileIds
            };

            var req = BuildRestRequest("SendFileMessage", Method.Post, assistantKeys.SendFileMessage, new { threadId });
            req.AddJsonBody(fileMessage);

            try
            {
                // The generic overload deserializes the JSON response into FileUploadResult
                // instead of returning the raw body.
                var response = await restClient.PostAsync<FileUploadResult>(req);
                if (response != null)
                {
                    logger.Trace($"SendFileMessage response - RunId: {response.RunId}, FileId: {response.FileId}");
                    return response;
                }
                else
                {
                    logger.Error("SendFileMessage returned null response");
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "SendFileMessage failed");
                throw new ChatAPIException("Failed to send file message", ex);
            }
        }

        internal async Task<string> CancelRun(string threadId, string runId)
        {
            logger.Debug("CancelRun");
            // Both ids travel as query parameters on a DELETE request.
            var req = BuildRestRequest("CancelRun", Method.Delete, assistantKeys.CancelRun, new { threadId, runId });

            try
            {
                var response = await restClient.DeleteAsync(req);
                if (response.IsSuccessful)
                {
                    logger.Trace($"CancelRun response: {response.Content}");
                    return response.Content?.Replace("\"", "");
                }
                else
                {
                    logger.Error($"CancelRun failed: {response.Content}");
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "CancelRun failed");
                throw new ChatAPIException("Failed to cancel processing", ex);
            }
        }

        /// <summary>
        /// Unlike the other calls, there is no status or null check here; whatever the deserializer
        /// produces is returned as it is.
        /// </summary>
        internal async Task<Run> GetMessages(string threadId, string runId, string fromStepId)
        {
            logger.Debug("GetMessages");
            var req = BuildRestRequest("GetMessages", Method.Get, assistantKeys.GetMessages, new { threadId, runId, fromStepId });

            try
            {
                return await restClient.GetAsync<Run>(req);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetMessages failed");
                throw new ChatAPIException("Failed to get messages", ex);
            }
        }

        internal async Task<string> SubmitToolResults(string conversationId, List<ToolResult> toolResults)
        {
            logger.Debug("SubmitToolResults");
            // This endpoint is keyed by conversationId rather than threadId.
            var req = BuildRestRequest("SubmitToolResult", Method.Post, assistantKeys.SubmitToolResult, new { conversationId });
            // The list is wrapped in an object, so the body is a JSON object with a single
            // toolResults property, e.g. {"toolResults":[...]}.
            req.AddJsonBody(new { toolResults });

            try
            {
                var response = await restClient.PostAsync(req);
                if (response.IsSuccessful)
                {
                    logger.Trace($"SubmitToolResults response: {response.Content?.Replace("\"", "")}");
                    return response.Content?.Replace("\"", "");
                }
                else
                {
                    logger.Error($"SubmitToolResults failed: {response.Content}");
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "SubmitToolResults failed");
                throw new ChatAPIException("Failed to submit tool results", ex);
            }
        }

        /// <summary>
        /// Builds a request for the resource path under the client's base URL and attaches the key.
        /// By reflection it adds every public property of parameters as a query parameter, using
        /// the property name and its ToString value; e.g. new { threadId = "t1", runId = "r2" }
        /// yields ?threadId=t1&amp;runId=r2.
        /// </summary>
        private RestRequest BuildRestRequest(string resource, Method method, string keyRequired, object parameters = null)
        {
            var req = new RestRequest(resource, method);
            SetFunctionKey(req, keyRequired);

            if (parameters != null)
            {
                // Add all properties as query parameters
                var properties = parameters.GetType().GetProperties();
                foreach (var prop in properties)
                {
                    req.AddQueryParameter(prop.Name, prop.GetValue(parameters)?.ToString());
                }
            }

            return req;
        }

        private void SetFunctionKey(RestRequest req, string key)
        {
            // AddOrUpdateHeader replaces any earlier value of this header instead of adding a
            // second one.
            req.AddOrUpdateHeader("x-functions-key", key);
        }

        public void Dispose()
        {
            restClient?.Dispose();
        }
    }

    /// <summary>
    /// Wraps any exception raised during a ChatAPI call and keeps the original as InnerException.
    /// </summary>
    public class ChatAPIException : Exception
    {
        public ChatAPIException(string message) : base(message) { }
        public ChatAPIException(string message, Exception innerException) : base(message, innerException) { }
    }
}
