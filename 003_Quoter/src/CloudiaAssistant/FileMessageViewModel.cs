/*
 * Turns a file received in chat into an image card. The constructor decodes the base64 content
 * into a temporary file and shows the file name with an icon chosen by its extension. Open
 * launches that file in its default app, and Dispose deletes it.
 */
using System;
using System.IO;
using System.Windows.Media;
using CloudiaModels;
using CommonExtensions;
using Telerik.Windows.Controls.ConversationalUI;

namespace Quoter.CloudiaAssistant
{
    public class FileMessageViewModel : ImageCardMessage, IDisposable
    {
        string _fileName = string.Empty;
        string _tempFilePath = null;
        ImageSource _image = null;

        public FileMessageViewModel(FileMessage fileMessage, string authorName) : base(new Author(authorName), default)
        {
            _fileName = fileMessage.FileName;

            // Any failure here is swallowed, so the card may lack an icon, and Open may get a path
            // that no file was written to.
            try
            {
                Text = fileMessage.FileName;
                //generate a temporary file path for the file to be saved to
                string tempFile = Path.GetTempFileName();
                // Dots in the temp name become underscores and the original name is appended, e.g.
                // tmp1A2B.tmp with report.pdf gives tmp1A2B_tmpreport.pdf, so the extension is
                // kept for the default app.
                _tempFilePath = Path.Combine(Path.GetDirectoryName(tempFile), Path.GetFileName(tempFile).Replace('.', '_') + Path.GetFileName(_fileName));
                byte[] fileBytes = Convert.FromBase64String(fileMessage.FileContent);

                File.WriteAllBytes(_tempFilePath, fileBytes);
                _image = HelperFunctions.IconFromExtension(Path.GetExtension(_fileName), 64, 64);
                ImageSource = _image;
            }
            catch (Exception)
            {

            }

        }

        public ImageSource Image => _image;

        public void Open()
        {
            _tempFilePath.OpenFileInDefaultApp();
        }

        public void Dispose()
        {
            //delete the temporary file
            if (_tempFilePath != null && File.Exists(_tempFilePath))
            {
                HelperFunctions.TryDeleteTempFile(_tempFilePath);
            }
        }
    }
}
