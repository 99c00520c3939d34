/*
 * Shows an image received in chat as an image card. The constructor decodes a FileMessage's base64
 * content into the card's ImageSource and uses the file name as its text. OpenImageCommand writes
 * the same bytes to a temp file and opens it in the default viewer. Errors in decoding or writing
 * are logged, not thrown; AuthorType stores the sender kind and calls OnPropertyChanged when set.
 */
using System;
using System.IO;
using System.Windows.Input;
using CloudiaModels;
using CommonExtensions;
using Prism.Commands;
using Telerik.Windows.Controls.ConversationalUI;

namespace Quoter.CloudiaAssistant
{
    public class ImageMessageViewModel : ImageCardMessage
    {
        static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private ChatMessage chatMessage;
        private AuthorTypes authorType;
        private ICommand openImageCommand = null;

        public ImageMessageViewModel(ChatMessage message, string authorName, AuthorTypes authorType) :
            base(new Author(authorName, ChatManager.DefaultAvatar), default)
        {
            this.chatMessage = message;
            this.authorType = authorType;

            // Any other message type leaves the card with no text and no image.
            if (message is FileMessage fileMessage)
            {
                try
                {
                    Text = fileMessage.FileName;
                    ImageSource = HelperFunctions.ImageFromBytes(Convert.FromBase64String(fileMessage.FileContent));
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Failed to load image file");
                }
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

        /// <summary>
        /// Built on first access and reused afterwards.
        /// </summary>
        public ICommand OpenImageCommand => openImageCommand ?? (openImageCommand = new DelegateCommand(OpenImage_Execute));

        private void OpenImage_Execute()
        {
            if(chatMessage is FileMessage fileMessage)
            {
                try
                {
                    logger.Trace($"Opening image file for message {chatMessage.Id}: {fileMessage.FileName}");
                    
                    // Convert base64 content back to bytes
                    byte[] imageBytes = Convert.FromBase64String(fileMessage.FileContent);
                    
                    // Create temp file with proper extension
                    string tempDir = Path.GetTempPath();
                    // The file name always gets .jpg appended, e.g. photo.png becomes
                    // photo.png.jpg. Opening it again overwrites the earlier copy, and this method
                    // never deletes it.
                    string tempImagePath = Path.Combine(tempDir, $"{Path.GetFileName(fileMessage.FileName)}.jpg");
                    
                    // Write image data to temp file
                    File.WriteAllBytes(tempImagePath, imageBytes);
                    
                    // Open in default image viewer
                    tempImagePath.OpenFileInDefaultApp();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Failed to open image file");
                }
            }
        }
    }
}
