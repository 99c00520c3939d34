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

    /// <summary>
    /// Adds nothing to DataTemplateSelector in this stub, so it selects no template, unlike
    /// Telerik's selector, which picks a template by message type.
    /// </summary>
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

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register(nameof(DataSource), typeof(System.Collections.IEnumerable), typeof(RadChat));

        public System.Collections.IEnumerable DataSource { get => (System.Collections.IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }

        /// <summary>Raised when the user sends a message (the stand-in has no input box, so it never raises it).</summary>
        public event EventHandler<SendMessageEventArgs> SendMessage;

        public static readonly DependencyProperty TypingIndicatorTextProperty =
            DependencyProperty.Register(nameof(TypingIndicatorText), typeof(string), typeof(RadChat));

        public string TypingIndicatorText { get => (string)GetValue(TypingIndicatorTextProperty); set => SetValue(TypingIndicatorTextProperty, value); }

        public static readonly DependencyProperty TypingIndicatorVisibilityProperty =
            DependencyProperty.Register(nameof(TypingIndicatorVisibility), typeof(Visibility), typeof(RadChat), new PropertyMetadata(Visibility.Collapsed));

        public Visibility TypingIndicatorVisibility { get => (Visibility)GetValue(TypingIndicatorVisibilityProperty); set => SetValue(TypingIndicatorVisibilityProperty, value); }

        public static readonly DependencyProperty MessageTemplateSelectorProperty =
            DependencyProperty.Register(nameof(MessageTemplateSelector), typeof(DataTemplateSelector), typeof(RadChat));

        public DataTemplateSelector MessageTemplateSelector { get => (DataTemplateSelector)GetValue(MessageTemplateSelectorProperty); set => SetValue(MessageTemplateSelectorProperty, value); }
    }
}
