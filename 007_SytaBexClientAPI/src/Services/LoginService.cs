using System.Net;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Services
{
    /// <summary>
    /// Logs a user in against "login", keeps the issued tokens on the shared web service and fills
    /// the client's Session; Logout ends both.
    /// </summary>
    public class LoginService
    {
        private readonly IWebService webService;
        private readonly IClient client;

        public LoginService(IWebService webService, IClient client)
        {
            this.webService = webService;
            this.client = client;
        }

        /// <summary>
        /// A refused user name or password gives LoginCredentialsException; the server's refusal
        /// of an outdated client version or of an unlicensed server gives ClientOutOfDateException
        /// or ServerLicenseException.
        /// </summary>
        public async Task<AuthTokens> Login(UserLogin login)
        {
            AuthTokens tokens;
            try
            {
                tokens = await webService.Post<AuthTokens, UserLogin>("login", login);
            }
            catch (APICommunicationException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new LoginCredentialsException(await ex.GetResponseErrorMessageAsync());
            }
            catch (APICommunicationException ex) when (ex.StatusCode == HttpStatusCode.UpgradeRequired)
            {
                throw new ClientOutOfDateException(await ex.GetResponseErrorMessageAsync());
            }
            catch (APICommunicationException ex) when (ex.StatusCode == HttpStatusCode.PaymentRequired)
            {
                throw new ServerLicenseException(await ex.GetResponseErrorMessageAsync());
            }

            webService.SetToken(tokens.UserToken);
            webService.SetRefreshToken(tokens.RefreshToken);
            await client.Session.PopulateDetails(client, login.UserName, tokens);
            return tokens;
        }

        public async Task Refresh()
        {
            await webService.RefreshAccessToken();
        }

        /// <summary>
        /// The server is told to drop the refresh token; the local tokens and session are cleared
        /// even when that call fails.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                if (!string.IsNullOrEmpty(webService.CurrentAccessToken))
                    await webService.Post<object>("logout", null);
            }
            finally
            {
                webService.ClearToken();
                client.Session.Clear();
            }
        }
    }
}
