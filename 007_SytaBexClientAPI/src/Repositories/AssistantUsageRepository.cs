using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.Models.AI;

namespace SytaBex.ClientAPI.Repositories
{
    /// <summary>
    /// Records assistant (AI) usage per chat session under "assistant/usage".
    /// </summary>
    public class AssistantUsageRepository : RepositoryBase<Usage>
    {
        public AssistantUsageRepository(IWebService webService) : base(webService, "assistant/usage")
        {
        }

        /// <summary>
        /// The server keeps one record per SessionID: a new session adds one, a known one is
        /// updated. The model is checked before anything is sent and gets the record's id back.
        /// </summary>
        public async Task<Usage> AddOrUpdateUsage(Usage usage)
        {
            usage.ThrowIfInvalid();
            usage.idAIUsage = await PostAsync<int>(usage);
            return usage;
        }
    }
}
