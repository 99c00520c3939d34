/*
 * Abstract root for repositories, holding the IWebService that subclasses send their requests
 * through.
 */
using SytaBex.ClientAPI.Interfaces;

namespace SytaBex.ClientAPI.Repositories
{
    public abstract class RepositoryBase
    {
        protected readonly IWebService WebService;

        protected RepositoryBase(IWebService webService)
        {
            WebService = webService;
        }
    }
}
