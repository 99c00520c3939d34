/*
 * Text chat message marked for Markdown display, with an IsLatestAssistantMessage flag that raises
 * PropertyChanged only when its value changes.
 */
using Telerik.Windows.Controls.ConversationalUI;
using System.ComponentModel;

namespace Quoter.CloudiaAssistant
{
    public class MarkdownMessage : TextMessage, INotifyPropertyChanged
    {
        private bool _isLatestAssistantMessage = false;

        public MarkdownMessage(Author author, string text) : base(author, text, default)
        {
        }

        /// <summary>
        /// Indicates whether this is the latest assistant message in the conversation
        /// </summary>
        public bool IsLatestAssistantMessage
        {
            get => _isLatestAssistantMessage;
            set
            {
                if (_isLatestAssistantMessage != value)
                {
                    _isLatestAssistantMessage = value;
                    OnPropertyChanged(nameof(IsLatestAssistantMessage));
                }
            }
        }

        /// <summary>
        /// Hides any inherited PropertyChanged; because the class lists INotifyPropertyChanged
        /// itself, interface subscribers such as bindings attach to this event, which the
        /// OnPropertyChanged below raises.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
