/*
 * Wraps one memo attachment record for the UI: it checks a local file before upload, saves it to
 * the server, downloads it to a temp or user-chosen path to open it, loads a thumbnail or icon,
 * and deletes it after confirmation. Saving a new attachment takes two server calls, Create for an
 * id and then Upload for the bytes, while an existing one only gets Update. Uploads and downloads
 * share one cancellation source, the progress properties and the Downloading flag, and starting
 * either one cancels whatever was running. Each server call replaces the wrapped Attachment with
 * the returned object, and FileName and Size read and write through it.
 */
using SytaBex.Models;
using Microsoft.Win32;
using Quoter.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Quoter.QuoteView.Memos
{
    public class MemoAttachmentViewModel : ChangedTrackingViewModel<MemoAttachmentViewModel>
    {
        /// <summary>
        /// Shared by uploads and downloads; each new operation cancels and replaces it, so
        /// CancelDownloadCommand and the chunk loop always act on the latest one.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes; ValidateFile shows it as 10Mb by dividing by 1024
        /// twice.
        /// </summary>
        const int ValidationMaxLength = 1024 * 1024 * 10;

        public MemoAttachmentViewModel()
        {
        }
        /// <summary>
        /// Wraps an existing record; SaveAndUpload treats an idAttachment of 0 as not yet created
        /// on the server.
        /// </summary>
        public MemoAttachmentViewModel(Attachment attachment)
        {
            _attachment = attachment;
        }
        Attachment _attachment = new Attachment();
        /// <summary>
        /// Replaced by the object returned from Create, Upload or Update, so read it after a save
        /// rather than holding a reference taken before.
        /// </summary>
        public Attachment Attachment
        {
            get { return _attachment; }
        }
        /// <summary>
        /// Thumbnail or icon set by LoadImage; like the other display-only properties it is
        /// excluded from change tracking, so of the settable properties only FileName and Size
        /// count as edits.
        /// </summary>
        [ChangeTrackingIgnore]
        public ImageSource Image
        {
            get
            {
                return _image;
            }
            set
            {
                SetValue(ref _image, value);
            }
        }

        bool _IsValidForUpload = true;
        /// <summary>
        /// Compared against the lower-cased extension without its dot, so 'Report.PDF' matches
        /// 'pdf'; a file with no extension gives an empty string, which is not listed.
        /// </summary>
        static readonly string[] AllowedFileTypes = new string[] { "jpg", "jpeg", "png", "pdf", "doc", "docx", "odt", "rtf", "xls", "xlsx", "xlsm", "txt", "bmp", "zip", "rar", "ppt", "pptx", "pps", "mp3", "wav","7z","csv", "license", "eml", "msg"};
        ImageSource _image;
        string _ValidationErrorMessage;

        /// <summary>
        /// Writes into the wrapped Attachment through the setter delegate, so the new name is
        /// tracked and goes out with the next Update or Create.
        /// </summary>
        public string FileName
        {
            get { return _attachment.FileName; }
            set { SetValueIfChanged(_attachment.FileName, value, v => _attachment.FileName = v); }
        }
        /// <summary>
        /// Backed by the wrapped Attachment's Length, so a save that replaces the Attachment also
        /// changes what this returns.
        /// </summary>
        public long? Size
        {
            get
            {
                return _attachment.Length;
            }
            set
            {
                SetValueIfChanged(_attachment.Length, value, v => _attachment.Length = v);
            }
        }
        /// <summary>
        /// Set by ValidateFile; true until one of its checks fails.
        /// </summary>
        [ChangeTrackingIgnore]
        public bool IsValidForUpload
        {
            get
            {
                return _IsValidForUpload;
            }
            set
            {
                SetValueIfChanged(ref _IsValidForUpload, value);
            }
        }
        [ChangeTrackingIgnore]
        public string ValidationErrorMessage
        {
            get
            {
                return _ValidationErrorMessage;
            }
            set
            {
                SetValueIfChanged(ref _ValidationErrorMessage, value);
            }
        }

        /// <summary>
        /// Set only after a download finishes writing; it makes ViewAttachment open the local copy
        /// instead of downloading again, and makes LoadImage read from disk.
        /// </summary>
        bool _downloaded;
        /// <summary>
        /// Set once a new attachment has a server id, cleared when its bytes are uploaded, so a
        /// failed or cancelled upload is uploaded again on the next save.
        /// </summary>
        bool _uploadPending;
        bool _downloading;
        [ChangeTrackingIgnore]
        public bool Downloading
        {
            get
            {
                return _downloading;
            }
            // Also raised during uploads so the same progress UI shows.
            set
            {
                SetValue(ref _downloading, value);
            }
        }
        string _message;
        [ChangeTrackingIgnore]
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                SetValue(ref _message, value);
            }
        }
        double _progressMax;
        [ChangeTrackingIgnore]
        public double ProgressMax
        {
            get
            {
                return _progressMax;
            }
            set
            {
                SetValueIfChanged(ref _progressMax, value);
            }
        }
        double _progress;
        [ChangeTrackingIgnore]
        public double Progress
        {
            get { return _progress; }
            set { SetValueIfChanged(ref _progress, value); }
        }

        /// <summary>
        /// The file on disk: the picked file that SaveAndUpload reads for a new upload, or the temp
        /// or Save As path a download wrote to.
        /// </summary>
        string _localTempPath;
        [ChangeTrackingIgnore]
        public string LocalPath
        {
            get
            {
                return _localTempPath;
            }
            set
            {
                SetValueIfChanged(ref _localTempPath, value);
            }
        }

        ICommand _viewCommand;
        public ICommand ViewCommand
        {
            // Created once and cached; opens the attachment and downloads it first if needed.
            get { return _viewCommand ?? (_viewCommand = new DelegateCommand(async o => await ViewAttachment(false))); }
        }

        ICommand _saveAsCommand;
        public ICommand SaveAsCommand
        {
            // Always downloads again, to a path the user picks, before opening.
            get { return _saveAsCommand ?? (_saveAsCommand = new DelegateCommand(async o => await ViewAttachment(true))); }
        }

        ICommand _deleteCommand;
        public ICommand DeleteCommand
        {
            // The command parameter becomes the confirm dialog's owner; anything that isn't a
            // Window gives a null owner.
            get { return _deleteCommand ?? (_deleteCommand = new DelegateCommand(o => DeleteAttachment(o as Window))); }
        }

        ICommand _cancelDownloadCommand;
        ///<summary>Cancels the current download or upload</summary>
        public ICommand CancelDownloadCommand
        {
            get
            {
                return _cancelDownloadCommand ?? (_cancelDownloadCommand = new DelegateCommand(o =>
                {
                    // Null before the first upload or download, in which case pressing cancel does
                    // nothing.
                    cancellationTokenSource?.Cancel();
                }));
            }
        }

        async Task ViewAttachment(bool saveAs)
        {
            Message = null;
            // && binds tighter than ||: download when not yet downloaded and the record exists on
            // the server, or whenever Save As is chosen; a new local attachment (id 0) goes
            // straight to opening LocalPath.
            if (!_downloaded && _attachment.idAttachment != 0 || saveAs)
            {
                try
                {
                    await DownloadFile(saveAs);
                    await LoadImage();
                }
                catch (Exception e)
                {
                    // A failed or cancelled download stops here, e.g. with 'Download canceled'
                    // from the chunk loop, and nothing is opened.
                    Message = e.Message;
                    return;
                }
            }
            try
            {
                // Opens only a file that exists; a missing path leaves Message unchanged instead
                // of raising.
                if (!string.IsNullOrWhiteSpace(_localTempPath) && File.Exists(_localTempPath))
                {
                    CommonExtensions.StringExtensions.OpenFileInDefaultApp(_localTempPath);
                }
            }
            catch (System.IO.FileNotFoundException fnf)
            {
                Message = $"File wasn't found at {fnf.FileName}";
            }
            catch (Exception e)
            {
                Message = e.Message;
            }
        }

        void DeleteAttachment(Window w = null)
        {
            RadWindow.Confirm(new DialogParameters
            {
                Content = $"Are you sure you want to delete {FileName}?",
                Owner = w,
                Closed = async (o, e) =>
                {
                    // GetValueOrDefault treats a dialog closed without a choice (null) as No.
                    if (e.DialogResult.GetValueOrDefault())
                    {
                        try
                        {
                            // An unsaved attachment has no server record, so only the event is
                            // raised for it.
                            if (_attachment.idAttachment != 0) await Global.APIClient.Attachments.Delete(_attachment.idAttachment);
                            // Reached only after the server delete succeeds or is skipped; if the
                            // delete throws, the catch sets Message and the event is not raised.
                            Global.EventAggregator.GetEvent<Events.AttachmentDeleted>().Publish(this);
                        }
                        catch (Exception rx)
                        {
                            Message = rx.Message;
                        }
                    }
                }
            });
        }

        public async Task LoadImage()
        {
            try
            {
                // File.Exists returns false for a null path, so a new attachment with no LocalPath
                // falls through to the extension icon.
                if (_downloaded || File.Exists(_localTempPath)) // load file from disk if downloaded
                {
                    using (var fileStream = File.OpenRead(_localTempPath))
                    using (var memStream = new MemoryStream())
                    {
                        await fileStream.CopyToAsync(memStream);
                        // Reads the whole file into memory to try decoding it as a 64-pixel image;
                        // a null result means it isn't one, so the file's icon is used instead.
                        ImageSource img = HelperFunctions.ImageFromBytes(memStream.ToArray(), 64);
                        if (img == null)
                        {
                            img = HelperFunctions.IconFromFile(_localTempPath, 64, 64);
                        }
                        Image = img;
                    }
                }
                else // show icon from extension
                {
                    Image = HelperFunctions.IconFromExtension(Path.GetExtension(FileName), 64, 64);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// New attachments are created first to get a server id, then their bytes are uploaded to
        /// that id, again on each save until an upload succeeds; existing ones only have their
        /// metadata updated.
        /// </summary>
        public async Task SaveAndUpload()
        {
            try
            {
                // Cancels a running download or an earlier upload so they stop reporting into the
                // same progress properties.
                cancellationTokenSource?.Cancel(); // cancel any current ops
                cancellationTokenSource = new CancellationTokenSource(); // new cts for any current ops
                // _uploadPending keeps the upload step for a record that was created but whose
                // bytes never arrived, so Create is not repeated and the same id is reused.
                if (_attachment.idAttachment == 0 || _uploadPending) // totally new attachment, or its upload did not finish
                {
                    if (_attachment.idAttachment == 0) _attachment = await Global.APIClient.Attachments.Create(Attachment);
                    _uploadPending = true;
                    // Maximum in bytes, so the callback's bytesWritten fills the bar; e.g. 2,048
                    // of 4,096 shows half.
                    ProgressMax = new FileInfo(LocalPath).Length;
                    Message = "Uploading...";
                    Downloading = true; // reuse downloading props
                    // The file stream opened here is handed to Upload, and the progress callback
                    // sets Progress to the running bytesWritten.
                    _attachment = await Global.APIClient.Attachments.Upload(
                        Attachment.idAttachment,
                        File.OpenRead(LocalPath),
                        cancellationTokenSource.Token,
                        (chunkBytes, bytesWritten, totalBytes) => Progress = bytesWritten);
                }
                else
                {
                    // An existing, fully uploaded record sends only its metadata; the file bytes
                    // are not sent again.
                    _attachment = await Global.APIClient.Attachments.Update(Attachment);
                }
                // A cancel that Upload did not turn into an exception still counts as failure and
                // leaves _uploadPending set, so the next save uploads again.
                if (cancellationTokenSource.IsCancellationRequested) throw new OperationCanceledException("Canceled"); 
                _uploadPending = false;
                Message = null;
                // Clears tracking only after full success, so a failed save keeps the edits marked
                // as changed.
                ClearChangedTracking();
            }
            catch (Exception e)
            {
                // Message becomes e.g. 'Upload failed: Canceled'.
                Progress = 0;
                Message = "Upload failed: " + e.Message;
            }
            finally
            {
                // Runs after success and failure alike, so the progress UI is hidden either way.
                ProgressMax = 0;
                Downloading = false;
            }
        }
        /// <summary>
        /// Writes the server file to disk; exceptions reach ViewAttachment, and the finally always
        /// clears Downloading.
        /// </summary>
        async Task DownloadFile(bool saveAs)
        {
            Progress = 0;
            Message = null;
            Downloading = true;
            cancellationTokenSource?.Cancel(); // cancel any current ops
            cancellationTokenSource = new CancellationTokenSource(); // new cts for any current ops
            try
            {
                using (var fileStream = await OpenOutputFileStream(saveAs))
                {
                    // Null means the user dismissed the Save As dialog; nothing is downloaded and
                    // _downloaded keeps its old value.
                    if (fileStream == null)
                    {
                        cancellationTokenSource.Cancel();
                        return;
                    }
                    using (var downloadStream = await Global.APIClient.Attachments.Download(_attachment.idAttachment, cancellationTokenSource.Token))
                    {
                        Progress = 0;
                        // The bar's maximum is the stream's Length in bytes.
                        ProgressMax = downloadStream.Length;
                        await DownloadFromStream(downloadStream, fileStream);
                        // Set only after every chunk has been written and flushed; a cancel or
                        // error before this leaves it false, so the next View downloads again.
                        _downloaded = true;
                    }
                }
            }
            finally
            {
                Downloading = false;
            }
        }

        /// <summary>
        /// Copies in 4,096-byte chunks; e.g. a 10,000-byte file takes reads of 4,096, 4,096 and
        /// 1,808, then a read of 0 ends the loop; cancellation is checked after each read, before
        /// its bytes are written.
        /// </summary>
        async Task DownloadFromStream(Stream source,Stream destination)
        {
            const int bufferSize = 4096;
            var buffer = new byte[bufferSize];
            int readBytes = 0;
            while ((readBytes = await source.ReadAsync(buffer, 0, bufferSize)) > 0)
            {
                if (cancellationTokenSource.IsCancellationRequested) throw new OperationCanceledException("Download canceled");
                await destination.WriteAsync(buffer, 0, readBytes);
                Progress += readBytes;
            }
            await destination.FlushAsync();
        }

        /// <summary>
        /// Opens a filestream to write the downloaded attachment to
        /// </summary>
        async Task<Stream> OpenOutputFileStream(bool saveAs)
        {
            // Splits the stored name so a number can go before the extension for temp copies.
            var fileName = Path.GetFileNameWithoutExtension(_attachment.FileName);
            var ext = Path.GetExtension(_attachment.FileName);
            string outputPath = saveAs ? await RequestSavePathFromUser(fileName, ext) : await GetTempFilePath(Path.GetTempPath(), fileName, ext);
            if (outputPath == null) return null;
            _localTempPath = outputPath;
            // File.Create replaces any existing file; for Save As the dialog's overwrite prompt
            // has already asked.
            return File.Create(_localTempPath);
        }
      
        async Task<string> RequestSavePathFromUser(string fileName,string ext)
        {
            // Shows the dialog through the calling thread's dispatcher.
            string path = await Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                var saveFileDialog = new SaveFileDialog
                {
                    DefaultExt = ext,
                    FileName = fileName,
                    OverwritePrompt = true,
                    Title = "Save " + Attachment.FileName + " As"
                };
                if (saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    return saveFileDialog.FileName;
                }
                else
                {
                    return null;
                }
            });
            if (path != null) _localTempPath = path;
            return path;
        }

        /// <summary>
        /// Picks the first unused name: 'quote.pdf', then 'quote1.pdf', 'quote2.pdf' and so on.
        /// </summary>
        async Task<string> GetTempFilePath(string tempFolder, string fileName, string ext)
        {
            int? suffix = null;
            do
            {
                _localTempPath = Path.Combine(tempFolder, $"{fileName}{suffix}{ext}");
                // The first pass has no suffix; after that it counts up from 1.
                suffix = suffix ?? 0;
                suffix += 1;
            }
            while (File.Exists(_localTempPath));
            return _localTempPath;
        }

        /// <summary>
        /// Confirms file size and extension are allowed
        /// </summary>
        internal void ValidateFile(string filePath)
        {
            // Resets both results so messages from an earlier file don't carry over; each failed
            // check appends, so a 12 MB '.exe' gets both messages.
            ValidationErrorMessage = null;
            IsValidForUpload = true;
            try
            {
                // If the file can't be read (missing, no access), the size check is skipped
                // silently and only the extension is judged.
                FileInfo fi = new FileInfo(filePath);
                long size = fi.Length;
                if (size > ValidationMaxLength)
                {
                    IsValidForUpload = false;
                    ValidationErrorMessage += $"File is over {ValidationMaxLength / 1024f / 1024f}Mb. ";
                }

            }
            catch (Exception) { }

            // Path.GetExtension gives '.DOCX', which becomes 'docx' to match the list.
            string ext = Path.GetExtension(filePath).ToLower().TrimStart('.'); // strip the leading .
            if (!AllowedFileTypes.Contains(ext))
            {
                IsValidForUpload = false;
                ValidationErrorMessage += $"File type '{ext.ToUpper()}' is not allowed.";
            }
        }

    }
}
