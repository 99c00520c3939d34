/*
 * Wraps the DocuSign eSignature SDK so callers work with their own token, envelope, user and audit
 * models instead of SDK types. Every API call first builds a fresh client through CreateApiClient
 * from a base URL and access token. GetUsersAsync is the only call that runs EnsureUserTokenAsync
 * itself; it reuses the current token, else tries a refresh, else starts the interactive login.
 * Envelope creation maps the request to a definition and lets the tab processors edit it in place
 * before the single create call. Responses are copied into plain models, and date strings are
 * parsed leniently into nullable values.
 */
using Microsoft.Extensions.Logging;
using DocuSign.eSign.Client;
using DocuSign.eSign.Client.Auth;
using static DocuSign.eSign.Client.Auth.OAuth;
using DocuSign.eSign.Api;
using DocuSign.eSign.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DocuSign.Models;

namespace DocuSign
{
    public sealed class DocuSignSDKWrapper
    {
        /// <summary>
        /// Tokens are treated as expired this long before their stated expiry, so a token does not
        /// lapse while a request is in flight.
        /// </summary>
        static readonly TimeSpan TokenClockSkew = TimeSpan.FromMinutes(2);
        private const string DefaultOAuthBasePath = "account.docusign.com";
        private const string DemoOAuthBasePath = "account-d.docusign.com";
        private readonly ILogger logger;
        /// <summary>
        /// Kept so the tab processors created in CreateEnvelopeAsync can make their own loggers.
        /// </summary>
        private readonly ILoggerFactory loggerfactory;

        public string ClientId { get; set; }
        public string Secret { get; set; }

        /// <summary>
        /// Host used for OAuth calls by CreateOAuthClient and passed on to the interactive flow; it
        /// defaults to the production account host.
        /// </summary>
        public string OAuthBasePath { get; set; } = DefaultOAuthBasePath;

        public Action<string> OpenBrowserAction { get; set; }

        public DocuSignSDKWrapper(ILoggerFactory loggerFactory)
        {
            loggerfactory = loggerFactory;
            logger = loggerFactory.CreateLogger<DocuSignSDKWrapper>();
        }

        /// <summary>
        /// A token counts as usable only if it has an access token and an expiry that parses.
        /// Example: an expiry of 12:00:00 UTC is accepted only while the clock reads before
        /// 11:58:00 UTC.
        /// </summary>
        public bool IsTokenUsable(DocuSignTokenSet tokenSet)
        {
            if (tokenSet == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(tokenSet.AccessToken))
            {
                return false;
            }

            if (!DateTimeOffset.TryParse(tokenSet.ExpiresAtUtc, out var expiresAtUtc))
            {
                return false;
            }
            return DateTimeOffset.UtcNow < (expiresAtUtc - TokenClockSkew);
        }

        /// <summary>
        /// Tries three sources in order: the current token, a refresh, then the interactive login.
        /// Only the last one can involve the user or throw for missing credentials.
        /// </summary>
        public async Task<DocuSignTokenSet> EnsureUserTokenAsync(
            DocuSignTokenSet current,
            CancellationToken cancellationToken
        )
        {
            if (IsTokenUsable(current))
            {
                return current;
            }

            // A refresh is attempted only when a refresh token exists. A refresh that yields
            // nothing or an already-expiring token falls through to the interactive flow.
            if (current != null && !string.IsNullOrWhiteSpace(current.RefreshToken))
            {
                var refreshed = await TryRefreshAsync(current.RefreshToken, cancellationToken)
                    .ConfigureAwait(false);
                if (refreshed != null && IsTokenUsable(refreshed))
                {
                    return refreshed;
                }
            }

            return await InteractiveAuthCodeAsync(cancellationToken).ConfigureAwait(false);
        }

        public EnvelopeDefinition EnvelopeDefinitionFromSigningRequest(
          DocuSignEnvelopeCreateRequest request)
        {
            // The request holds one document, so its id is fixed at "1".
            var docId = "1";
            return new EnvelopeDefinition
            {
                EmailSubject = request.EmailSubject,
                EmailBlurb = request.EmailBlurb,
                Status = request.RequestedStatus, // "sent" | "created"

                Documents = new List<Document>
                {
                    new Document
                    {
                        // TransformPdfFields asks DocuSign to turn the PDF's own form fields into
                        // tabs. A blank extension falls back to "pdf".
                        DocumentBase64 = request.DocumentBase64,
                        Name = request.DocumentName,
                        FileExtension = string.IsNullOrWhiteSpace(request.FileExtension) ? "pdf" : request.FileExtension,
                        DocumentId = docId,
                        TransformPdfFields = "true"
                    }
                },

                // Map Signers -> Recipients collections (based on SignerType)
                Recipients = new Recipients
                {
                    Signers = MapToRecipients<Signer>(request.Signers, "signer"),
                    CarbonCopies = MapToRecipients<CarbonCopy>(request.Signers, "carbonCopy"),
                    Notaries = MapToRecipients<NotaryRecipient>(request.Signers, "notary"),
                    Agents = MapToRecipients<Agent>(request.Signers, "agent"),
                    Editors = MapToRecipients<Editor>(request.Signers, "editor"),
                    Witnesses = MapToRecipients<Witness>(request.Signers, "witness"),
                    Intermediaries = MapToRecipients<Intermediary>(request.Signers, "intermediary"),
                    CertifiedDeliveries = MapToRecipients<CertifiedDelivery>(request.Signers, "certifiedDelivery"),
                    InPersonSigners = MapToRecipients<InPersonSigner>(request.Signers, "inPersonSigner")
                }
            };
        }

        /// <summary>
        /// The token set is used as given and is not refreshed here. A null or blank access token
        /// makes CreateApiClient throw before any call is sent.
        /// </summary>
        public async Task<DocuSignEnvelopeSummary> CreateEnvelopeAsync(
            string apiBaseUrl,
            string accountId,
            DocuSignTokenSet tokenSet,
            DocuSignEnvelopeCreateRequest request,
            CancellationToken cancellationToken
        )
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var client = CreateApiClient(apiBaseUrl, tokenSet?.AccessToken);

            var api = new EnvelopesApi(client);
            // The definition is built first so its recipients exist before the processors below
            // add tabs to it. The processors change the definition in place.
            var envelopeDefinition = EnvelopeDefinitionFromSigningRequest(request);

            // Add tabs from the PDF form field tags
            var loader = new PDFFormFieldTagProcessor(loggerfactory);
            loader.AddTabs(request, envelopeDefinition);

            // Anchor text processor for physical coordinate positioning
            AnchorTabProcessor ap = new AnchorTabProcessor(loggerfactory);
            // Runs after the form-field pass and before the request's own anchor tabs, so every
            // tab added is present when the definition is sent.
            ap.AddFormattedAnchorTabs(request, envelopeDefinition);

            // Finaly, support add anchor tabs from request
            ap.AddAnchorTabsFromRequest(request, envelopeDefinition);

            // call API to create the envelope
            var summary = await api.CreateEnvelopeAsync(accountId, envelopeDefinition).ConfigureAwait(false);

            // A null summary gives a result whose three fields are all null.
            return new DocuSignEnvelopeSummary
            {
                EnvelopeId = summary?.EnvelopeId,
                Status = summary?.Status,
                Uri = summary?.Uri
            };
        }

        /// <summary>
        /// Parses with DateTime.TryParse under the current culture. Null, empty or unparsable text
        /// gives null instead of an exception.
        /// </summary>
        private static DateTime? DateTimeFromString(string dateTimeString)
        {
            return DateTime.TryParse(dateTimeString, out var parsed)
                            ? parsed
                            : (DateTime?)null;
        }

        /// <summary>
        /// Returns null when the API returns no envelope. Each date string that cannot be parsed
        /// becomes null on its own.
        /// </summary>
        public async Task<DocuSignEnvelopeInfo> GetEnvelopeAsync(
            string apiBaseUrl,
            string accountId,
            DocuSignTokenSet tokenSet,
            string envelopeId,
            CancellationToken cancellationToken
        )
        {
            if (string.IsNullOrWhiteSpace(envelopeId))
            {
                throw new ArgumentException("EnvelopeId is required.", nameof(envelopeId));
            }

            var client = CreateApiClient(apiBaseUrl, tokenSet?.AccessToken);

            var api = new EnvelopesApi(client);
            var envelope = await api.GetEnvelopeAsync(accountId, envelopeId).ConfigureAwait(false);
            if (envelope == null)
            {
                return null;
            }

            // The name of the first envelope document is used as the display name. The email
            // subject stands in when there are no documents.
            var docName = envelope.EnvelopeDocuments?.FirstOrDefault()?.Name;
            return new DocuSignEnvelopeInfo
            {
                EnvelopeId = envelope.EnvelopeId,
                Status = envelope.Status,
                CreatedDateTime = DateTimeFromString(envelope.CreatedDateTime),
                SentDateTime = DateTimeFromString(envelope.SentDateTime),
                CompletedDateTime = DateTimeFromString(envelope.CompletedDateTime),
                StatusChangedDateTime = DateTimeFromString(envelope.StatusChangedDateTime),
                EmailSubject = envelope.EmailSubject,
                SenderUserName = envelope.Sender?.UserName,
                DocName = docName ?? envelope.EmailSubject
            };
        }

        public async Task<Stream> DownloadCombinedAsync(
            string apiBaseUrl,
            string accountId,
            DocuSignTokenSet tokenSet,
            string envelopeId,
            CancellationToken cancellationToken
        )
        {
            if (string.IsNullOrWhiteSpace(envelopeId))
            {
                throw new ArgumentException("EnvelopeId is required.", nameof(envelopeId));
            }

            var client = CreateApiClient(apiBaseUrl, tokenSet?.AccessToken);

            var api = new EnvelopesApi(client);
            // The document id "combined" asks DocuSign for all of the envelope's documents merged
            // into one stream.
            return await api.GetDocumentAsync(accountId, envelopeId, "combined").ConfigureAwait(false);
        }

        public async Task<IReadOnlyList<DocuSignUserSummary>> GetUsersAsync(
            DocuSignTokenSet tokenSet,
            CancellationToken cancellationToken
        )
        {
            // This is the only API method that can refresh the token or prompt the user. The OAuth
            // userinfo call then finds which account and base URI to use.
            tokenSet = await EnsureUserTokenAsync(tokenSet, cancellationToken).ConfigureAwait(false);
            var oauthClient = CreateOAuthClient();
            var userInfo = oauthClient.GetUserInfo(tokenSet.AccessToken);
            // The account flagged as default is preferred; IsDefault is compared as the string
            // "true". If none is flagged, the first account is used.
            var account = userInfo?.Accounts?.FirstOrDefault(a => a.IsDefault == "true")
                          ?? userInfo?.Accounts?.FirstOrDefault();
            if (account == null || string.IsNullOrWhiteSpace(account.AccountId))
            {
                throw new Exception("DocuSign userinfo returned no accounts.");
            }

            // The REST client base is the account's BaseUri with "/restapi" appended.
            var apiClient = CreateApiClient(account.BaseUri + "/restapi", tokenSet.AccessToken);
            var usersApi = new UsersApi(apiClient);
            var result = await usersApi.ListAsync(account.AccountId).ConfigureAwait(false);
            var users = result?.Users ?? new List<UserInformation>();
            // Users without an email or a user id are dropped instead of returned half filled.
            return users
                .Where(u => !string.IsNullOrWhiteSpace(u.Email) && !string.IsNullOrWhiteSpace(u.UserId))
                .Select(u => new DocuSignUserSummary { Email = u.Email, UserId = u.UserId })
                .ToList();
        }

        public async Task<List<Models.EnvelopeAuditEvent>> GetEnvelopeHistoryAsync(
            string apiBaseUrl,
            string accountId,
            DocuSignTokenSet tokenSet,
            string envelopeId,
            CancellationToken cancellationToken
        )
        {
            if (string.IsNullOrWhiteSpace(envelopeId))
            {
                throw new ArgumentException("EnvelopeId is required.", nameof(envelopeId));
            }

            var client = CreateApiClient(apiBaseUrl, tokenSet?.AccessToken);

            var api = new EnvelopesApi(client);
            // Returns an empty list, not null, when the response is null or has no events. Events
            // that map to null are skipped.
            EnvelopeAuditEventResponse eventResult = await api.ListAuditEventsAsync(accountId, envelopeId);
            if (eventResult == null || !eventResult.AuditEvents.Any())
            {
                return new List<Models.EnvelopeAuditEvent>();
            }

            var returnList = new List<Models.EnvelopeAuditEvent>();

            foreach (var auditEvent in eventResult.AuditEvents)
            {
                var mappedEvent = MapToAuditEvent(auditEvent);
                if (mappedEvent != null)
                {
                    returnList.Add(mappedEvent);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Picks the signers whose SignerType matches, ignoring case, and maps each one to the SDK
        /// recipient type T. Example: signers [A "signer", B "carbonCopy", C "Signer"] give Signers
        /// ids "1" and "3" and a CarbonCopies id "2". A signer whose type matches none of the nine
        /// collections appears in none.
        /// </summary>
        private static List<T> MapToRecipients<T>(List<DocuSignSigner> signerList, string signerType) where T : class, new()
        {
            var filteredSigners = signerList
                .Where(s => string.Equals(s.SignerType, signerType, StringComparison.OrdinalIgnoreCase))
                .ToList();

            var result = new List<T>();

            if (filteredSigners == null || filteredSigners.Count == 0)
            {
                return result;
            }

            for (int i = 0; i < filteredSigners.Count; i++)
            {
                var signer = filteredSigners[i];
                // The position in the full signer list gives each recipient an envelope-wide unique id.
                result.Add(MapTo<T>(signer, (signerList.IndexOf(signer) + 1).ToString()));
            }

            return result;
        }

        /// <summary>
        /// Fills T by reflection, so one method serves every recipient class. Each property is
        /// looked up by name, and one that T lacks is skipped through the null-conditional call.
        /// </summary>
        private static T MapTo<T>(DocuSignSigner signer, string recipientId) where T : class, new()
        {
            if (signer == null)
            {
                throw new ArgumentNullException(nameof(signer));
            }

            var instance = new T();

            // Get properties from the target type
            var targetType = typeof(T);

            var emailProp = targetType.GetProperty("Email");
            var nameProp = targetType.GetProperty("Name");
            var recipientIdProp = targetType.GetProperty("RecipientId");
            var routingOrderProp = targetType.GetProperty("RoutingOrder");

            // Map values
            emailProp?.SetValue(instance, signer.Email);
            nameProp?.SetValue(instance, signer.Name);
            recipientIdProp?.SetValue(instance, recipientId);
            // RoutingOrder takes the signer's SignOrder as text. Example: a SignOrder of 2 becomes
            // "2".
            routingOrderProp?.SetValue(instance, signer.SignOrder.ToString());

            return instance;
        }


        /// <summary>
        /// Audit events come as name/value field lists. Each value is found by its exact,
        /// case-sensitive field name, and a missing field leaves its property null.
        /// </summary>
        private static Models.EnvelopeAuditEvent MapToAuditEvent(eSign.Model.EnvelopeAuditEvent auditEvent)
        {
            if (auditEvent == null) return null;

            var eventModel = new Models.EnvelopeAuditEvent();

            // logTime goes through DateTimeFromString, so an unparsable timestamp gives null.
            eventModel.EventTimestamp =
                DateTimeFromString(auditEvent
                    .EventFields
                    .FirstOrDefault(f => f.Name == "logTime")?.Value.ToString());

            eventModel.Action = auditEvent.EventFields.FirstOrDefault(f => f.Name == "Action")?.Value.ToString();
            eventModel.Message = auditEvent.EventFields.FirstOrDefault(f => f.Name == "Message")?.Value.ToString();
            eventModel.UserName = auditEvent.EventFields.FirstOrDefault(f => f.Name == "UserName")?.Value.ToString();

            return eventModel;
        }


        /// <summary>
        /// OAuth calls such as userinfo and refresh go to OAuthBasePath, not to an account's REST
        /// base URL.
        /// </summary>
        private DocuSignClient CreateOAuthClient()
        {
            var client = new DocuSignClient();
            client.SetOAuthBasePath(OAuthBasePath);
            return client;
        }

        /// <summary>
        /// Rejects a blank base URL or token before a client is made. The token is set on the
        /// client configuration for the calls that follow.
        /// </summary>
        private static DocuSignClient CreateApiClient(string apiBaseUrl, string accessToken)
        {
            if (string.IsNullOrWhiteSpace(apiBaseUrl))
            {
                throw new ArgumentException("Api base URL is required.", nameof(apiBaseUrl));
            }

            if (string.IsNullOrWhiteSpace(accessToken))
            {
                throw new ArgumentException("Access token is required.", nameof(accessToken));
            }

            var client = new DocuSignClient(apiBaseUrl);
            client.Configuration.AccessToken = accessToken;
            return client;
        }

        /// <summary>
        /// Needs ClientId and Secret; without them it throws before any network call. It throws
        /// again if the flow ends without an access token.
        /// </summary>
        private async Task<DocuSignTokenSet> InteractiveAuthCodeAsync(CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(ClientId) || string.IsNullOrWhiteSpace(Secret))
            {
                throw new InvalidOperationException("ClientId/Secret not set.");
            }

            if (OpenBrowserAction == null)
            {
                // With no action supplied, the URL is opened through the operating system shell.
                // The action is stored on the property, so later calls reuse it.
                OpenBrowserAction = url =>
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                };
            }

            var oauthClient = CreateOAuthClient();
            logger.LogInformation("Starting interactive DocuSign auth-code flow.");

            // The OAuth client, host, credentials, browser action, cancellation token and logger
            // are all passed to JwtAuth.GetAccessTokenAsync, which drives the login.
            var token = await JwtAuth.GetAccessTokenAsync(
                oauthClient,
                OAuthBasePath,
                ClientId,
                Secret,
                OpenBrowserAction,
                cancellationToken,
                logger
            ).ConfigureAwait(false);

            if (token == null || string.IsNullOrWhiteSpace(token.access_token))
            {
                throw new Exception("DocuSign did not return an access token.");
            }

            return ToTokenSet(token);
        }

        /// <summary>
        /// Finds RefreshTokenAsync by reflection, so it compiles without a direct reference to that
        /// method. Every failure, including a missing method, an exception or an empty token,
        /// returns null so the caller can fall back to the interactive flow.
        /// </summary>
        private async Task<DocuSignTokenSet> TryRefreshAsync(string refreshToken, CancellationToken cancellationToken)
        {
            try
            {
                var client = CreateOAuthClient();

                var method = typeof(DocuSignClient).GetMethod(
                    "RefreshTokenAsync",
                    BindingFlags.Public | BindingFlags.Instance);

                if (method == null)
                {
                    logger.LogWarning("DocuSignClient.RefreshTokenAsync not found; cannot refresh.");
                    return null;
                }

                var taskObj = (Task)method.Invoke(client, new object[] { ClientId, Secret, refreshToken });
                await taskObj.ConfigureAwait(false);

                // Result is read through reflection because the Task's generic type is not known
                // at compile time here. It is then cast to OAuthToken.
                var token = (OAuthToken)taskObj.GetType().GetProperty("Result").GetValue(taskObj);
                if (token == null || string.IsNullOrWhiteSpace(token.access_token))
                {
                    return null;
                }

                return ToTokenSet(token);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "DocuSign refresh failed.");
                await Task.CompletedTask.ConfigureAwait(false);
                return null;
            }

        }

        /// <summary>
        /// expires_in must have a value, since .Value is read directly. Example: 3600 gives an
        /// expiry one hour from now, written in round-trip "o" format so IsTokenUsable can parse it
        /// back.
        /// </summary>
        private static DocuSignTokenSet ToTokenSet(OAuthToken token)
        {
            var expiresAtUtc = DateTimeOffset.UtcNow.AddSeconds(token.expires_in.Value);
            return new DocuSignTokenSet
            {
                AccessToken = token.access_token,
                RefreshToken = token.refresh_token,
                ExpiresAtUtc = expiresAtUtc.ToString("o")
            };
        }
    }
}
