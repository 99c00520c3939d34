/*
 * Client for the reports resource. It lists, creates, updates and deletes report definitions,
 * fetches one for editing, and runs a named report whose rows come back as dictionaries. Calls go
 * through the shared IWebService, with gzip on all of them but Delete. Run checks the name
 * synchronously and then hands off to the async RunReport. RunReport posts with a two-minute
 * timeout and rewraps a timeout raised for exactly that limit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models.Reports;
using TimeoutException = SytaBex.ClientAPI.Exceptions.TimeoutException;

namespace SytaBex.ClientAPI.Repositories
{
    public class ReportsRepository : RepositoryBase
    {
        /// <summary>
        /// Timeout used only for report runs; RunReport also compares against it to tell its own
        /// timeouts apart from others.
        /// </summary>
        private static readonly TimeSpan RunTimeout = TimeSpan.FromMinutes(2);

        private const string BasePath = "reports";

        public ReportsRepository(IWebService webService)
            : base(webService)
        { }

        public Task<IEnumerable<ReportDefinition>> Get()
        {
            return WebService.Get<IEnumerable<ReportDefinition>>(BasePath, CompressionOptions.Gzip);
        }

        public Task<ReportDefinition> Create(ReportCreateRequest report)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            return WebService.Post<ReportDefinition, ReportCreateRequest>(BasePath, report, CompressionOptions.Gzip);
        }

        public Task<ReportDefinition> Update(int reportId, ReportUpdateRequest report)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            // Updates use POST to the definition's own path, e.g. id 7 posts to "reports/7".
            return WebService.Post<ReportDefinition, ReportUpdateRequest>($"{BasePath}/{reportId}", report, CompressionOptions.Gzip);
        }

        public Task Delete(int reportId)
        {
            return WebService.Delete($"{BasePath}/{reportId}");
        }

        public Task<ReportEditDefinition> GetForEditing(int reportId)
        {
            if (reportId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(reportId));
            }

            return WebService.Get<ReportEditDefinition>($"{BasePath}/{reportId}", CompressionOptions.Gzip);
        }

        public Task<IEnumerable<Dictionary<string, object>>> Run(string reportName, IDictionary<string, string> parameters)
        {
            if (string.IsNullOrWhiteSpace(reportName))
            {
                throw new ArgumentException("Report name is required.", nameof(reportName));
            }

            // Validation is kept out of the async method so a blank name throws at call time
            // rather than inside the returned task.
            return RunReport(reportName, parameters);
        }

        private async Task<IEnumerable<Dictionary<string, object>>> RunReport(string reportName, IDictionary<string, string> parameters)
        {
            try
            {
                // A null parameter map is sent as an empty dictionary.
                var request = new ReportExecutionRequest
                {
                    Name = reportName,
                    Parameters = parameters ?? new Dictionary<string, string>()
                };

                return await WebService.Post<IEnumerable<Dictionary<string, object>>, ReportExecutionRequest>($"{BasePath}/run", request, RunTimeout, CompressionOptions.Gzip);
            }
            catch (TimeoutException timeoutException) when (timeoutException.RequestTimeout == RunTimeout)
            {
                // Only timeouts whose limit equals RunTimeout reach here; others propagate
                // unchanged. TotalMinutes 2 formats as "2" (2.5 would give "2.5"), and the
                // original exception is kept as the inner one.
                throw new TimeoutException(FormattableString.Invariant($"The report \"{reportName}\" took longer than {RunTimeout.TotalMinutes:0.#} minutes to run."),
                    timeoutException.RequestedResource, timeoutException.RequestTimeout, timeoutException);
            }
        }
    }
}
