/*
 * Wraps the quote endpoints of the web service. These cover lookups by id, quote number, client or
 * id list, filtered listings, approvals, stage and status changes, archiving, deletion and
 * restore, user attachment and signature requests. Most methods build a path from BaseResourcePath
 * plus a sub-path and query string and pass it to IWebService. Plain get-by-id, get-all and delete
 * go through the base class helpers instead. GetWithFilter builds two pieces separately, query
 * string parameters and an OData $filter clause, with AppendQueryStringParameter and
 * AppendOdataFilter, then joins them. ByIds splits long id lists into batches and gathers the
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Extensions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using SytaBex.Models.DocumentSigning;

namespace SytaBex.ClientAPI.Repositories
{
    public class QuotesRespository : RepositoryBase<QuoteHeader>, IGetList<QuoteHeader>, IGet<QuoteHeader>, IDelete<QuoteHeader>
    {
        /// <summary>
        /// Any adds no archived parameter in every method that takes this enum, while Archived and
        /// NotArchived map to archived=true and archived=false.
        /// </summary>
        public enum ArchivalStatus
        {
            Any = 0,
            Archived = 1,
            NotArchived = 2
        }

        public QuotesRespository(IWebService webService) : base(webService, "quotes") { }

        /// <summary>
        /// Gets a quote
        /// </summary>
        public async Task<QuoteHeader> Get(int id)
        {
            return await GetAsync(id, CompressionOptions.None);
        }

        public virtual async Task<IEnumerable<QuoteHeader>> Get(string quoteNumber)
        {
            return await WebService.Get<IEnumerable<QuoteHeader>>(BaseResourcePath + "/" + quoteNumber);
        }

        /// <summary>
        /// Gets a quote with all product lines and changes
        /// </summary>
        public virtual async Task<Quote> GetFull(int id)
        {
            // Requests the full Quote model for the id with gzip compression, where Get(int)
            // returns only the header.
            return await WebService.Get<Quote>($"{BaseResourcePath}/{id}", CompressionOptions.Gzip);
        }

        /// <summary>
        /// Gets all quotes
        /// </summary>
        public virtual async Task<IEnumerable<QuoteHeader>> Get()
        {
            return await GetAsync(CompressionOptions.Gzip);
        }

        /// <summary>
        /// Query string parameters are built first and the OData filter after, and only the filter
        /// text is rewritten to start with "?" when no parameter came first. Archival status
        /// defaults to NotArchived, so callers get archived=false unless they pass null; passing
        /// Any sends no archived parameter, like passing null.
        /// </summary>
        public virtual async Task<IEnumerable<QuoteHeader>> GetWithFilter(
            DateTime? modifiedFromDate = null,
            DateTime? modifiedToDate = null,
            DateTime? createdFromDate = null,
            DateTime? createdToDate = null,
            ArchivalStatus? archivalStatus = ArchivalStatus.NotArchived,
            bool? deletedStatus = null,
            int? userId = null,
            int? clientId = null,
            int? teamId = null,
            CancellationToken? cancellationToken = null
        )
        {
            // Parameters are added in the order deleted, archived, teamId, userId; the first one
            // opens with "?" and each later one with "&".
            string queryString = string.Empty;
            if (deletedStatus != null)
            {
                queryString = AppendQueryStringParameter(queryString, "deleted", deletedStatus.ToString().ToLower());
            }

            if (archivalStatus != null && archivalStatus != ArchivalStatus.Any)
            {
                // bool.ToString gives "True" or "False", so ToLower is needed to send "true" or
                // "false".
                queryString = AppendQueryStringParameter(queryString, "archived", (archivalStatus == ArchivalStatus.Archived).ToString().ToLower());
            }

            if (teamId != null)
            {
                queryString = AppendQueryStringParameter(queryString, "teamId", teamId.ToString());
            }
            if (userId != null)
            {
                queryString = AppendQueryStringParameter(queryString, "userId", userId.ToString());
            }
            
            string odataFilter = string.Empty;

            
            if (modifiedFromDate != null)
            {
                // Each date is converted to UTC and written in the form yyyy-MM-ddTHH:mm:ssZ
                // inside datetime'...'. The first clause is prefixed with "&$filter=", and later
                // clauses are joined with " and ".
                odataFilter = AppendOdataFilter(odataFilter, $"Modified ge datetime'{modifiedFromDate.Value.ToUniversalTime():yyyy-MM-dd'T'HH:mm:ss'Z'}'");
            }

            if (modifiedToDate != null)
            {
                odataFilter = AppendOdataFilter(odataFilter, $"Modified le datetime'{modifiedToDate.Value.ToUniversalTime():yyyy-MM-dd'T'HH:mm:ss'Z'}'");
            }
            if (createdFromDate != null)
            {
                odataFilter = AppendOdataFilter(odataFilter, $"Created ge datetime'{createdFromDate.Value.ToUniversalTime():yyyy-MM-dd'T'HH:mm:ss'Z'}'");
            }

            if (createdToDate != null)
            {
                odataFilter = AppendOdataFilter(odataFilter, $"Created le datetime'{createdToDate.Value.ToUniversalTime():yyyy-MM-dd'T'HH:mm:ss'Z'}'");
            }

            if (clientId != null)
            {
                // clientId is sent as an OData clause on fidClient rather than as a query string
                // parameter.
                odataFilter = AppendOdataFilter(odataFilter, $"fidClient eq {clientId}");
            }

            if (string.IsNullOrEmpty(queryString) && !string.IsNullOrEmpty(odataFilter))
            {
                // Example: with archivalStatus null and only clientId 5 set, queryString is empty,
                // so "&$filter=fidClient eq 5" becomes "?$filter=fidClient eq 5". With the default
                // status the URL instead ends "all?archived=false&$filter=fidClient eq 5".
                odataFilter = "?" + odataFilter.Substring(1);
            }

            return await WebService.Get<IEnumerable<QuoteHeader>>($"{BaseResourcePath}/all{queryString}{odataFilter}", 
                cancellationToken ?? CancellationToken.None,
                CompressionOptions.Gzip);
        }

        /// <summary>
        /// Returns "?name=value" when the query string is empty, and appends "&amp;name=value" to
        /// it otherwise.
        /// </summary>
        private string AppendQueryStringParameter(string queryString, string parameter, string value)
        {
            if (string.IsNullOrEmpty(queryString))
            {
                return $"?{parameter}={value}";
            }
            else
            {
                return $"{queryString}&{parameter}={value}";
            }
        }

        /// <summary>
        /// The first clause starts with "&amp;$filter=" so it can follow a query string.
        /// GetWithFilter swaps that leading "&amp;" for "?" when no parameter came before it.
        /// </summary>
        private string AppendOdataFilter(string filter, string append)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return "&$filter=" + append;
            }
            else
            {
                return filter + $" and {append}";
            }
        }

        public virtual async Task<string> GetQuoteXml(int id)
        {
            return await WebService.Get<string>($"{BaseResourcePath}/{id}/xml", CompressionOptions.Gzip);
        }

        /// <summary>
        /// Gets a quote's pipeline details
        /// </summary>
        /// <param name="from">the date that the quotes pipeline effect should be calculated from</param>
        /// <param name="to">the date that the quote's pipeline effect should be calculated to</param>
        public async Task<IEnumerable<PipelineQuote>> Pipeline(DateTime from, DateTime to)
        {
            // Only the date parts of from and to are sent, as yyyy-MM-dd path segments on either
            // side of "/to/".
            return await WebService.Get<IEnumerable<PipelineQuote>>($"{BaseResourcePath}/pipeline/{from:yyyy-MM-dd}/to/{to:yyyy-MM-dd}", CompressionOptions.Gzip);
        }

        public async Task<IEnumerable<QuoteHeader>> Get(ArchivalStatus archiveStatus)
        {
            // Any, and any value outside the enum, give an empty string, so no archived parameter
            // is sent.
            var posFilter = archiveStatus switch
            {
                ArchivalStatus.Any => string.Empty,
                ArchivalStatus.Archived => "?archived=true",
                ArchivalStatus.NotArchived => "?archived=false",
                _ => string.Empty,
            };
            return await WebService.Get<IEnumerable<QuoteHeader>>(BaseResourcePath + posFilter, CompressionOptions.Gzip);
        }

        public async Task<IEnumerable<QuoteHeaderWithTags>> GetWithTags(ArchivalStatus archiveStatus)
        {
            // The archived parameter starts with "&" here because "?includeTags=true" always comes
            // first in the URL.
            var posFilter = archiveStatus switch
            {
                ArchivalStatus.Any => string.Empty,
                ArchivalStatus.Archived => "&archived=true",
                ArchivalStatus.NotArchived => "&archived=false",
                _ => string.Empty,
            };
            return await WebService.Get<IEnumerable<QuoteHeaderWithTags>>(BaseResourcePath + "?includeTags=true" + posFilter, CompressionOptions.Gzip);
        }

        public async Task<IEnumerable<QuoteHeader>> All(ArchivalStatus archiveStatus)
        {
            var posFilter = archiveStatus switch
            {
                ArchivalStatus.Any => string.Empty,
                ArchivalStatus.Archived => "?archived=true",
                ArchivalStatus.NotArchived => "?archived=false",
                _ => string.Empty,
            };
            return await WebService.Get<IEnumerable<QuoteHeader>>(BaseResourcePath + "/all" + posFilter, CompressionOptions.Gzip);
        }
        public virtual async Task<IEnumerable<QuoteHeaderWithTags>> ChangedSince(DateTime since)
        {
            // The whole filter expression, including milliseconds, is percent-escaped so its
            // spaces and quotes survive in the query string. gt selects quotes modified strictly
            // after since.
            var filter = Uri.EscapeDataString($"Modified gt datetime'{since:yyyy-MM-dd'T'HH:mm:ss.fff}'");
            return await WebService.Get<IEnumerable<QuoteHeaderWithTags>>(BaseResourcePath + "/all?includeTags=true&$filter=" + filter, CompressionOptions.Gzip);
        }

        /// <summary>
        /// Gets quote header details for the specified quote ids
        /// </summary>
        public virtual async Task<IEnumerable<QuoteHeaderWithTags>> ByIds(IEnumerable<int> quoteIds)
        {
            // Null input is treated as empty and duplicates are removed, so each id is asked for
            // once.
            var ids = quoteIds?.Distinct().ToArray() ?? Array.Empty<int>();
            if (ids.Length == 0)
            {
                // An empty id list returns at once without any request.
                return Enumerable.Empty<QuoteHeaderWithTags>();
            }

            var results = new List<QuoteHeaderWithTags>();
            var offset = 0;
            while (offset < ids.Length)
            {
                // Each batch of up to 50 ids becomes one escaped OData filter such as "idQuote eq
                // 1 or idQuote eq 2", sent as its own request. For example, 120 ids give three
                // requests of 50, 50 and 20, and the results are appended in batch order.
                var filter = Uri.EscapeDataString(String.Join(" or ", ids.Skip(offset).Take(50).Select(id => $"idQuote eq {id}")));
                results.AddRange(await WebService.Get<IEnumerable<QuoteHeaderWithTags>>(BaseResourcePath + "/all?includeTags=true&$filter=" + filter, CompressionOptions.Gzip));
                offset += 50;
            }
            return results;
        }

        public async Task<IEnumerable<QuoteHeaderWithTags>> AllWithTags(ArchivalStatus archiveStatus)
        {
            var posFilter = archiveStatus switch
            {
                ArchivalStatus.Any => string.Empty,
                ArchivalStatus.Archived => "&archived=true",
                ArchivalStatus.NotArchived => "&archived=false",
                _ => string.Empty,
            };
            // Same mapping as GetWithTags, but against the "/all" sub-path.
            return await WebService.Get<IEnumerable<QuoteHeaderWithTags>>(BaseResourcePath + "/all?includeTags=true" + posFilter, CompressionOptions.Gzip);
        }

        public async Task<IEnumerable<QuoteHeader>> ForClient(int clientId)
        {
            return await WebService.Get<IEnumerable<QuoteHeader>>($"{BaseResourcePath}/client/{clientId}", CompressionOptions.Gzip);
        }

        public async Task<IEnumerable<QuoteApprovalHeader>> GetApprovals()
        {
            return await WebService.Get<IEnumerable<QuoteApprovalHeader>>(BaseResourcePath + "/approvals", CompressionOptions.Gzip);
        }

        public async Task<Quote> GetLatestByQuoteNumber(string quoteNumber)
        {
            // Addresses the quote by number rather than id and asks for its latest version as a
            // full Quote.
            return await WebService.Get<Quote>(BaseResourcePath + "/" + quoteNumber + "/latest", CompressionOptions.Gzip);
        }

        public async Task<IEnumerable<Event>> GetHistory(string quoteNumber)
        {
            return await WebService.Get<IEnumerable<Event>>(BaseResourcePath + "/" + quoteNumber + "/history");
        }

        public async Task RequestApproval(int quoteId, QuoteApprovalRequest request)
        {
            await WebService.Post($"{BaseResourcePath}/{quoteId}/requestapproval", request);
        }

        public async Task Approve(int quoteId, QuoteApprovalResponse response)
        {
            // Approve and Reject take the same QuoteApprovalResponse body and differ only in the
            // sub-path under the quote id.
            await WebService.Post($"{BaseResourcePath}/{quoteId}/approve", response);
        }

        public async Task Reject(int quoteId, QuoteApprovalResponse response)
        {
            await WebService.Post($"{BaseResourcePath}/{quoteId}/reject", response);
        }

        public async Task<bool> CanBeOpenedBy(int quoteId, int userId)
        {
            // The answer comes wholly from the service; nothing is checked locally.
            return await WebService.Get<bool>($"{BaseResourcePath}/{quoteId}/canbeopenedby/{userId}");
        }

        public async Task<QuoteStage> MoveToStage(string quoteNumber, int stageId)
        {
            // Stage moves, archive and restore calls POST a null body and return the updated
            // entity from the response.
            return await WebService.Post<QuoteStage, object>($"{BaseResourcePath}/{quoteNumber}/stage/{stageId}", null);
        }

        public async Task<IEnumerable<QuoteStage>> QuoteStages(string quoteNumber)
        {
            return await WebService.Get<IEnumerable<QuoteStage>>(BaseResourcePath + "/" + quoteNumber + "/stages");
        }

        public async Task<QuoteHeader> Archive(int quoteId)
        {
            return await WebService.Post<QuoteHeader, object>($"{BaseResourcePath}/{quoteId}/archive", null);
        }

        public async Task Delete(int id)
        {
            // Delete goes through the base class DeleteAsync helper, like Get(int id), rather than
            // a hand-built path.
            await DeleteAsync(id);
        }

        public async Task<QuoteHeader> RestoreFromArchive(int quoteId)
        {
            // RestoreFromArchive and RestoreFromDeletion differ only in the last path segment,
            // "archive" or "delete".
            return await WebService.Post<QuoteHeader, object>($"{BaseResourcePath}/{quoteId}/restore/archive", null);
        }

        public async Task<QuoteHeader> RestoreFromDeletion(int quoteId)
        {
            return await WebService.Post<QuoteHeader, object>($"{BaseResourcePath}/{quoteId}/restore/delete", null);
        }

        public async Task<Quote> SetStatus(int quoteId, StatusChange status)
        {
            // Unlike the bodiless state changes above, the status change is sent as a StatusChange
            // body, and the full Quote comes back.
            return await WebService.Post<Quote, StatusChange>($"{BaseResourcePath}/{quoteId}/setstatus", status);
        }

        public async Task<IEnumerable<Tag>> GetTags(string quoteNumber)
        {
            return await WebService.Get<IEnumerable<Tag>>(BaseResourcePath + "/" + quoteNumber + "/tags");
        }

        public async Task<QuoteHeaderWithTags> AttachUser(string quoteNumber, int userId)
        {
            // AttachUser and DetachUser address the quote by number and return the header with
            // tags after the change.
            return await WebService.Post<QuoteHeaderWithTags, object>($"{BaseResourcePath}/{quoteNumber}/user/{userId}/attach", null);
        }

        public async Task<QuoteHeaderWithTags> DetachUser(string quoteNumber, int userId)
        {
            return await WebService.Post<QuoteHeaderWithTags, object>($"{BaseResourcePath}/{quoteNumber}/user/{userId}/detach", null);
        }

        public async Task<QuoteHeader> ReassignQuote(string quoteNumber, int userId)
        {
            // Reassigns by quote number and returns the header without tags.
            return await WebService.Post<QuoteHeader, object>($"{BaseResourcePath}/{quoteNumber}/assign/{userId}", null);
        }

        public async Task<QuoteHeader> SetReference(int quoteId, string reference)
        {
            // reference is escaped before it is put into the query string, so characters such as
            // "&" or "#" are kept as part of the value.
            return await WebService.Post<QuoteHeader, object>($"{BaseResourcePath}/{quoteId}/reference?reference={reference.UrlEncode()}", null);
        }

        public async Task<QuoteHeader> SetClosureDate(int quoteId, DateTime closureDate)
        {
            // Only the date part of closureDate is sent, formatted yyyy-MM-dd.
            return await WebService.Post<QuoteHeader, object>($"{BaseResourcePath}/{quoteId}/closuredate?closureDate={closureDate:yyyy-MM-dd}", null);
        }

        public async Task<QuoteHeader> SetClosurePercent(int quoteId, int closurePercent)
        {
            // closurePercent is sent exactly as given, with no range check in this method.
            return await WebService.Post<QuoteHeader, object>($"{BaseResourcePath}/{quoteId}/closurepercent?closurePercent={closurePercent}", null);
        }

        public async Task<DocumentSignatureRequestResponse> RequestDocumentSignature(int quoteId, ClientDocumentSignatureRequest request)
        {
            // Sends the signing request as the body and returns the service's reply typed as
            // DocumentSignatureRequestResponse.
            return await WebService.Post<DocumentSignatureRequestResponse, ClientDocumentSignatureRequest>($"{BaseResourcePath}/{quoteId}/requestsignature", request);
        }
    }
}
