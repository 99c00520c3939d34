/*
 * Supplies the chat session for one report. The constructor starts a background task that reuses
 * the chat manager's session stored under the report's name or, when there is none, awaits a new
 * one. The task then assigns the session to Session through SetValue.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Quoter.Report;
using Telerik.Windows.Controls.ConversationalUI;

namespace Quoter.CloudiaAssistant
{
    public class ChatSessionViewModel : ViewModel
    {
        private ChatSession _chatSession;
        private ReportBase _report;

        public ChatSession Session
        {
            get => _chatSession;

            set => SetValue(ref _chatSession, value);
        }

        public string ReportName => _report?.Name;

        public ChatSessionViewModel(ReportBase report)
        {
            this._report = report;
            // The task is not awaited, so the constructor returns at once and Session stays null
            // until the task assigns it.
            _ = Task.Run(LoadSessionAsync);
        }

        async Task LoadSessionAsync()
        {
            ChatSession chatSession = ChatFrame.Instance.ChatManager.GetChatSessionForReport(_report.Name);

            if (chatSession == null)
            {
                Session = await ChatFrame.Instance.ChatManager.CreateSessionForReport(_report);
            }
            else
            {
                Session = chatSession;
            }
        }
    }
}
