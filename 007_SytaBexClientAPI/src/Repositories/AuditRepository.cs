/*
 * Posts audit log entries through the shared web service, giving the base repository the "audit"
 * name, and hands back the model it was given.
 */
using System;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    public class AuditRepository : RepositoryBase<AuditLog>,
                                   ICreate<AuditLog>
    {
        // Constructors
        public AuditRepository(IWebService webService) :
            base(webService, "audit")
        {
        }

        // Public Methods
        public async Task<AuditLog> Create(AuditLog model)
        {
            // The entry is sent uncompressed, and whatever Post yields is discarded.
            await WebService.Post(BaseResourcePath, model, CompressionOptions.None);
            // This is the caller's own instance, unchanged by the call.
            return model;
        }

    }
}
