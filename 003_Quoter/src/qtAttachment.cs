/*
 * Holds one quote attachment for XML and JSON serialization, with a transfer id and image id
 * generated for each new instance. ApplySavedTransferIds swaps in the attachment id saved under
 * the transfer id. Download blocks on a callback and DownloadAsync awaits; both set LocalFile on
 * success. PrepareEmailAttachment then copies that file into a temp folder under the attachment's
 * name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Quoter
{
    /// <summary>
    /// Serialized under the element name "Attachment"; BlobContent, Saved and LocalFile are left
    /// out of XML.
    /// </summary>
    [XmlType("Attachment")]
    public class qtAttachment : ITransferIDRecord
    {
        public string TransferId { get; set; } = Guid.NewGuid().ToString();
        public qtAttachment() 
        {
            ImageID = Guid.NewGuid();
        }

        /// <summary>
        /// When the transfer id has no saved entry, idAttachment keeps its current value.
        /// </summary>
        public void ApplySavedTransferIds(Dictionary<string, int> savedTransferIds)
        {
            if (savedTransferIds.TryGetValue(TransferId, out var savedId))
            {
                idAttachment = savedId;
            }
        }

        public int idAttachment { get; set; }
        public string Name { get; set; }
        public string OriginalExtension { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public QuoteAttachmentType AttachmentType { get; set; }
        public double NumericContent { get; set; }
        public string TextContent { get; set; }
        public bool SendToClient { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public Guid ImageID { get; set; }
        
        [XmlIgnore]
        public byte[] BlobContent
        {
            get;
            set;
        }
        [XmlIgnore]
        public bool Saved { get; set; }

        [XmlIgnore]
        public string LocalFile { get; set; }


        internal bool Download()
        {
            bool bReturn = false;
            // The callback may fire on another thread; the event blocks the caller until it fires,
            // so bReturn is read only after the callback has set it.
            System.Threading.AutoResetEvent downloadingEvent = new System.Threading.AutoResetEvent(false);
            string tempFile = null;
            tempFile = Global.Session.DownloadAttachment(this, null, (o, e) =>
            {
                if (e.Error == null)
                {
                    LocalFile = tempFile;
                    bReturn = true;
                }
                downloadingEvent.Set();
            });

            downloadingEvent.WaitOne();

            return bReturn;
        }

        internal async System.Threading.Tasks.Task<bool> DownloadAsync()
        {
            string tempFile = await Global.Session.DownloadAttachmentAsync(this, null);
            // Success means the returned path exists on disk, not that an error flag was absent.
            if (System.IO.File.Exists(tempFile))
            {
                LocalFile = tempFile;
                return true;
            }
            else return false;
        }

        internal string PrepareEmailAttachment()
        {
            try
            {
                string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "quoter_attachments");
                if (!System.IO.Directory.Exists(folder))
                    System.IO.Directory.CreateDirectory(folder);

                // Forced to exactly one trailing separator, so the prefix check below cannot match
                // a sibling folder such as "quoter_attachments2".
                string baseFolder = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                    + System.IO.Path.DirectorySeparatorChar;
                string destinationPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, Name + OriginalExtension));
                // Resolves ".." and rooted parts in Name; for example, Name "..\x" with ".pdf"
                // resolves to the temp folder's parent and returns null.
                if (!destinationPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    return null;
                // Clears an earlier copy because File.Copy without an overwrite flag fails on an
                // existing file.
                HelperFunctions.TryDeleteTempFile(destinationPath);
         
                System.IO.File.Copy(LocalFile, destinationPath);
                return destinationPath;
            }
            catch (Exception ex)
            {
                // Any file-system failure returns null, the same as a rejected path.
                return null;
            }
        }
    }
}
