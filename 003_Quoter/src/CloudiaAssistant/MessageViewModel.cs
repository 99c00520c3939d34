/*
 * Plain text chat message built from a ChatMessage. Its text is the message body, or the error
 * string when the message is an ErrorMessage, and AuthorType keeps the sender kind.
 */
using CloudiaModels;
using System.ComponentModel;
using Telerik.Windows.Controls.ConversationalUI;

namespace Quoter.CloudiaAssistant
{
    public class MessageViewModel : TextMessage, INotifyPropertyChanged
    {
        static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private ChatMessage chatMessage;
        private AuthorTypes authorType;

        public MessageViewModel(ChatMessage message, string authorName, AuthorTypes authorType) :
            base(new Author(authorName,ChatManager.DefaultAvatar), message.Message, default(System.DateTime))
        {
            this.chatMessage = message;
            this.authorType = authorType;

            // Replaces the body that the base constructor set, so an error message shows its Error
            // text instead.
            if (message is ErrorMessage errorMessage)
            {
                Text = errorMessage.Error;
            }
        }

        public AuthorTypes AuthorType
        {
            get => authorType;
            set
            {
                authorType = value;
                OnPropertyChanged("AuthorType");
            }
        }
    }
}
