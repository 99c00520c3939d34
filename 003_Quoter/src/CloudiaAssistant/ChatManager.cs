/*
 * Creates and tracks chat sessions for reports, sharing one lazily built ChatAPI whose keys come
 * from a web service call. CreateSessionForReport gets the API through GetChatAPI, pairs it with
 * the report in a new session and records it so GetChatSessionForReport can find it by report
 * name. A logout event disposes every session and drops the cached API, so the next session
 * fetches keys again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.Models;
using SytaBex.Models.AI;
using Newtonsoft.Json.Linq;
using Quoter.Events;
using Quoter.Report;
using System.Linq;
using System;
using System.Windows.Media.Imaging;

namespace Quoter.CloudiaAssistant
{
    public class ChatManager: IDisposable
    {

        ChatAPI chatAPI;
        List<ChatSession> chatSessions;
        private static BitmapImage? defaultAvatar;
        private static BitmapImage? systemAvatar;

        internal ChatManager()
        {
            chatSessions = new();
            // Logout cleanup depends on this subscription, since the handler simply calls Dispose.
            Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(this.OnUserLogout);
        }

        public static BitmapImage DefaultAvatar 
            {
                get
                {
                if (defaultAvatar == null)
                    try
                    {
                        var image = new BitmapImage(new Uri("pack://application:,,,/img/Cloudia Avatar 2.png"));
                        // A frozen image can be shared across threads and is cached in a static
                        // field for all callers.
                        if (image.CanFreeze) image.Freeze();
                        defaultAvatar = image;
                    }
                    catch (Exception)
                    {
                        // Any failure loading the pack URI image falls back to the branding image
                        // instead.
                        defaultAvatar = HelperFunctions.TryGetBrandingImage("menu_icon_2024.png");
                    }

                return defaultAvatar;
                }
            }

        public static BitmapImage SystemAvatar =>
            systemAvatar ??= HelperFunctions.TryGetBrandingImage("menu_icon_2024.png");

        private void OnUserLogout()
        {
            this.Dispose();
        }

        internal async Task<ChatSession> CreateSessionForReport(ReportBase report)
        {
           
            var api = await GetChatAPI();
            // Callers get null rather than an exception when keys could not be loaded.
            if (api == null)
            {
                return null;
            }


            var session = new ChatSession(api, report);
            this.chatSessions.Add(session);

            return session;
        }

        /// <summary>
        /// Gets the ChatAPI instance for the current user. This is cached for the session.
        /// </summary>
        /// <returns></returns>
        internal async Task<ChatAPI> GetChatAPI()
        {
            // A cached instance is reused for every later session; once keys load they are not
            // fetched again until the manager is disposed, even if they change on the server.
            if (chatAPI != null)
            {
                return chatAPI;
            }

            try
            {
                var keys = await this.AssistantKeysAsync();

                chatAPI = new ChatAPI(keys);

                return chatAPI;
            }
            catch (Exception ex)
            {
                // The failure is swallowed and chatAPI stays null, so the next call retries the
                // key fetch.
                return null;
            }
        }

        internal ChatSession GetChatSessionForReport(string reportName)
        {
            // Sessions are not deduplicated on creation, so with repeated names only the first
            // match is returned; null if none.
            return this.chatSessions.FirstOrDefault(s => s.Context.ReportName == reportName);
        }

        private async Task<AssistantKeys> AssistantKeysAsync()
        {
            return await Global.APIClient.WebService.Get<AssistantKeys>("server/azurekeys");
        }

        public void Dispose()
        {
            foreach (var session in this.chatSessions)
            {
                session.Dispose();
            }
            // Clearing after disposal keeps lookups from returning disposed sessions, while the
            // list stays usable for new ones.
            chatSessions.Clear();
            chatAPI = null;
        }
    }
}
