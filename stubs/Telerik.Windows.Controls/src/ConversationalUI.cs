// Stand-in for Telerik UI for WPF: RadChat and its message model (Telerik.Windows.Controls.ConversationalUI).
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.ConversationalUI
{
    public class Author
    {
        public Author(string name) : this(name, null) { }

        public Author(string name, ImageSource avatar)
        {
            Name = name;
            Avatar = avatar;
        }

        public string Name { get; set; }
        public ImageSource Avatar { get; set; }
    }

    public abstract class MessageBase : INotifyPropertyChanged
    {
        protected MessageBase(Author author, DateTime? creationDate)
        {
            Author = author;
            CreationDate = creationDate ?? default;
        }

        public Author Author { get; set; }
        public DateTime CreationDate { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class TextMessage : MessageBase
    {
        private string text;

        public TextMessage(Author author, string text, DateTime? creationDate = null) : base(author, creationDate)
        {
            this.text = text;
        }

        public string Text { get => text; set { text = value; OnPropertyChanged(nameof(Text)); } }
    }

    public class ImageCardMessage : MessageBase
    {
        private string text;
        private ImageSource imageSource;

        public ImageCardMessage(Author author, DateTime? creationDate = null) : base(author, creationDate) { }

        public string Text { get => text; set { text = value; OnPropertyChanged(nameof(Text)); } }
        public ImageSource ImageSource { get => imageSource; set { imageSource = value; OnPropertyChanged(nameof(ImageSource)); } }
    }

    public class SendMessageEventArgs : RoutedEventArgs
    {
        public SendMessageEventArgs(MessageBase message) { Message = message; }

        public MessageBase Message { get; }
    }

    public class MessageTemplateSelector : DataTemplateSelector
    {
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.ConversationalUI;

    public class RadChat : Control
    {
        public static readonly DependencyProperty CurrentAuthorProperty =
            DependencyProperty.Register(nameof(CurrentAuthor), typeof(Author), typeof(RadChat));

        public Author CurrentAuthor { get => (Author)GetValue(CurrentAuthorProperty); set => SetValue(CurrentAuthorProperty, value); }
    }
}
