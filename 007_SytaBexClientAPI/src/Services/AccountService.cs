using System.Threading.Tasks;
using SytaBex.ClientAPI.Extensions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Services
{
    /// <summary>
    /// Password reset and change for the user's own account.
    /// </summary>
    public class AccountService
    {
        private readonly IWebService webService;

        public AccountService(IWebService webService)
        {
            this.webService = webService;
        }

        /// <summary>
        /// Asks the server to send a reset code to the user's email address.
        /// </summary>
        public async Task RequestPasswordReset(string email)
        {
            await webService.Post<object>($"account/password/requestreset/{email.UrlEncode()}", null);
        }

        public async Task ResetPassword(PasswordReset reset)
        {
            await webService.Post("account/password/reset", reset);
        }

        /// <summary>
        /// Changes the logged-in user's password.
        /// </summary>
        public async Task ChangePassword(PasswordChange change)
        {
            await webService.Post("account/password/change", change);
        }
    }
}
