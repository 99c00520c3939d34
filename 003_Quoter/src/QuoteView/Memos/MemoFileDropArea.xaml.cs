using SytaBex.Models;
using Quoter.Extensions;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;

namespace Quoter.QuoteView.Memos
{
    /// <summary>
    /// Interaction logic for MemoFileDropArea.xaml
    /// </summary>
    public partial class MemoFileDropArea : UserControl
    {
        public MemoFileDropArea()
        {
            InitializeComponent();
            // handledEventsToo lets the drop reach this area even when a child control has already
            // marked it handled.
            Telerik.Windows.DragDrop.DragDropManager.AddDropHandler(dropArea, OnFileDrop, handledEventsToo: true);
        }

        /// <summary>
        /// Image memos also accept browser image drags; every other memo type accepts files only.
        /// </summary>
        private void OnFileDrop(object sender, DragEventArgs e)
        {
            if (this.DataContext is not MemoViewModel memoVm)
                return;

            switch (memoVm.MemoType)
            {
                case MemoType.Image:
                    HandledDroppedImages(e);
                    break;
                default:
                    HandleDroppedFiles(e);
                    break;
            }
        }

        private void HandleDroppedFiles(DragEventArgs e)
        {
            if (this.DataContext is not MemoViewModel memoVm)
                return;
            // Handle dropped files.
            if (DragDropPayloadManager.GetDataFromObject(e.Data, DataFormats.FileDrop) is string[] files)
            {
                foreach (string file in files)
                {
                    // Process each file.
                    memoVm.AttachFileToMemo(file);
                }
            }
        }

        /// <summary>
        /// Files from disk are attached as is; stream or bitmap payloads from browser drags are
        /// read but not attached to the memo.
        /// </summary>
        private void HandledDroppedImages(DragEventArgs e)
        {
            if (this.DataContext is not MemoViewModel memoVm)
                return;
            // A file list takes priority over any other payload in the same drop.
            if (DragDropPayloadManager.GetDataFromObject(e.Data, DataFormats.FileDrop) is string[] files)
            {
                // sometimes you'll receive a file containing image data
                // Handle dropped files.
                foreach (string file in files)
                {
                    memoVm.AttachFileToMemo(file);
                }
                return;
            }
            // handle website image drag
            //https://stackoverflow.com/questions/40374357/get-details-of-dragging-image-using-telerik-drag-drop-manager
            // if we've got a direct stream then we can potentially save directly from this
            // e.g. FileContents
            if (DragDropPayloadManager.GetDataFromObject(e.Data, "FileContents") is MemoryStream fileContentStream)
            {
                var droppedBitmap = fileContentStream.TrySafeCreateBitmapImage();

            }
            else
            {
                // sometimes a filecontents doesn't contain the image data, but a standard image contains a bitmapimage source
                BitmapImage droppedBitmapImage = e.GetDroppedBitmapImage();
                var formats = DragDropPayloadManager.GetFormats(e.Data);
            }
        }
    }
}
