/*
 * Binds the loopback listener before the browser is opened, so the redirect cannot arrive while
 * nothing is listening. The cancellation token ends the wait by stopping the listener. The browser
 * always receives the closing page before the reply is checked and the code is exchanged.
 */
using DocuSign.eSign.Client;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static DocuSign.eSign.Client.Auth.OAuth;

namespace DocuSign
{
    /// <summary>
    /// Interactive sign-in (authorization-code grant): opens the sign-in page in the browser, waits
    /// for the redirect on a loopback listener and trades the returned code for a token. Returns
    /// null when the redirect carries no code or a state that does not match.
    /// </summary>
    internal static class JwtAuth
    {
        private const string RedirectUri = "http://localhost:8080/docusign/callback/";

        public static async Task<OAuthToken> GetAccessTokenAsync(
            DocuSignClient oauthClient,
            string oauthBasePath,
            string clientId,
            string secret,
            Action<string> openBrowser,
            CancellationToken cancellationToken,
            ILogger logger)
        {
            // A new random value on each call; the redirect has to bring back exactly this value,
            // which ties the reply to the request this call made.
            var state = Guid.NewGuid().ToString("N");
            using var listener = new HttpListener();
            listener.Prefixes.Add(RedirectUri);
            listener.Start();

            var authUri = oauthClient.GetAuthorizationUri(clientId, new List<string> { "signature" }, RedirectUri, "code", state);
            logger.LogDebug("Opening DocuSign sign-in on {0}", oauthBasePath);
            openBrowser(authUri.ToString());

            HttpListenerContext context;
            using (cancellationToken.Register(() => listener.Stop()))
            {
                try
                {
                    // Stopping the listener makes the pending GetContextAsync fail; the filter
                    // turns only that failure into OperationCanceledException, and an error
                    // without cancellation reaches the caller unchanged.
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException(cancellationToken);
                }
            }

            var code = context.Request.QueryString["code"];
            var returnedState = context.Request.QueryString["state"];
            var page = Encoding.UTF8.GetBytes("<html><body>DocuSign sign-in finished. You can close this window.</body></html>");
            context.Response.ContentType = "text/html";
            await context.Response.OutputStream.WriteAsync(page, 0, page.Length, cancellationToken).ConfigureAwait(false);
            context.Response.Close();

            // Checked only after the page is written and the response closed, so the browser sees
            // the same page whether sign-in worked or not.
            if (string.IsNullOrEmpty(code) || returnedState != state)
            {
                logger.LogWarning("DocuSign sign-in returned no code: {0}", context.Request.QueryString["error"]);
                return null;
            }

            // The exchange is a synchronous call on the DocuSign client, made after the awaited
            // redirect.
            return oauthClient.GenerateAccessToken(clientId, secret, code);
        }
    }
}
