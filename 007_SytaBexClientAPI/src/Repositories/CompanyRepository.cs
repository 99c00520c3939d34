/*
 * Wraps the company web resource in typed calls. The current company comes through the base class
 * GetSingleAsync helper, while a company by id and the full list are fetched by building paths and
 * calling the shared web service directly. Only the list request asks for gzip compression.
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public class CompanyRepository: RepositoryBase<Company>
    {
        public CompanyRepository(IWebService webService) : base(webService, "company")
        {
        }

        public virtual async Task<Company> Get()
        {
            return await GetSingleAsync(CompressionOptions.None).ConfigureAwait(false);
        }

        public virtual async Task<Company> Get(Guid companyUniqueId)
        {
            // A Guid interpolates in its default hyphenated form, so the path is company/ followed
            // by the 36-character id.
            string path = $"company/{companyUniqueId}";

            return await WebService.Get<Company>(path, CompressionOptions.None).ConfigureAwait(false);
        }

        public virtual async Task<IEnumerable<Company>> GetCompanies(CompanyListOptions options = CompanyListOptions.None)
        {
            string url = "company/all";

            if (options == CompanyListOptions.IncludeLogos)
            {
                url += "?includeImages=true";
            }

            return await WebService.Get<IEnumerable<Company>>(url, CompressionOptions.Gzip).ConfigureAwait(false);
        }

        public enum CompanyListOptions
        {
            None,
            IncludeLogos
        }
    }
}
