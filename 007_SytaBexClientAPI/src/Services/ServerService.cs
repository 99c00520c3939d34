/*
 * Fetches the assistant keys with a single GET to "server/azurekeys" through the given web
 * service, adding no handling of its own.
 */
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.Models.AI;

namespace SytaBex.ClientAPI.Services
{
    /// <summary>
    /// Server-wide settings under "server".
    /// </summary>
    public class ServerService
    {
        private readonly IWebService webService;

        public ServerService(IWebService webService)
        {
            this.webService = webService;
        }

        public async Task<AssistantKeys> GetAssistantKeys()
        {
            return await webService.Get<AssistantKeys>("server/azurekeys");
        }
    }
}
