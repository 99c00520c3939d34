/*
 * Holds the editable state of an email editor, used either to send an email or to build a template
 * as set by EditorMode. Each setter stores the new value and calls OnPropertyChanged only when the
 * value differs, so bound views refresh without redundant notifications. Setting AttachmentPath
 * also sets HasAttachment and changes what AttachmentFileName returns. EmailEditorAttachment
 * describes one attached file, filling in its name and extension from the path unless they are
 * given.
 */
using Quoter;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Quoter.Email
{
    public class EmailEditorModel : ViewModelBase
    {
        private string m_EmailFrom;
        private string m_EmailTo;
        private string m_CC;
        private string m_BCC;
        private string m_Subject;
        private string m_AttachmentPath;
        private bool m_HasAttachment;
        private qtQuote m_Quote;
        private string m_DocumentXaml;
        private EmailEditorMode m_EditorMode;
        /// <summary>
        /// Starts as an empty collection, so bindings see an empty list instead of null until the
        /// whole collection is replaced.
        /// </summary>
        private ObservableCollection<EmailEditorAttachment> m_Attachments = new ObservableCollection<EmailEditorAttachment>();

        /// <summary>
        /// Has two modes; SendEmail is first and so is the default value of m_EditorMode.
        /// </summary>
        public enum EmailEditorMode
        {
            SendEmail,
            CreateTemplate
        }
       
        public string EmailFrom
        {
            get
            {
                return m_EmailFrom;
            }
            set
            {
                // Strings compare by value here, so assigning an equal string raises no
                // notification.
                if (m_EmailFrom != value)
                {
                    m_EmailFrom = value;
                    OnPropertyChanged(nameof(EmailFrom));
                }
            }
        }

        public string EmailTo
        {
            get
            {
                return m_EmailTo;
            }
            set
            {
                if (m_EmailTo != value)
                {
                    m_EmailTo = value;
                    OnPropertyChanged(nameof(EmailTo));
                }
            }
        }

        public string CC
        {
            get
            {
                return m_CC;
            }
            set
            {
                if (m_CC != value)
                {
                    m_CC = value;
                    OnPropertyChanged(nameof(CC));
                }
            }
        }

        public string BCC
        {
            get
            {
                return m_BCC;
            }
            set
            {
                if (m_BCC != value)
                {
                    m_BCC = value;
                    OnPropertyChanged(nameof(BCC));
                }
            }
        }

        public string Subject
        {
            get
            {
                return m_Subject;
            }
            set
            {
                if (m_Subject != value)
                {
                    m_Subject = value;
                    OnPropertyChanged(nameof(Subject));
                }
            }
        }

        public string AttachmentPath
        {
            get
            {
                return m_AttachmentPath;
            }
            set
            {
                if (m_AttachmentPath != value)
                {
                    m_AttachmentPath = value;
                    // Set before AttachmentPath's own notification, so HasAttachment's change is
                    // raised first; a null or "" path gives false, and "C:\docs\quote.pdf" gives
                    // true.
                    HasAttachment = !string.IsNullOrEmpty(m_AttachmentPath);
                    OnPropertyChanged(nameof(AttachmentPath));
                }
            }
        }

        /// <summary>
        /// Worked out on each read: "C:\docs\quote.pdf" gives "quote.pdf", and a null path gives
        /// null.
        /// </summary>
        public string AttachmentFileName
        {
            get { return Path.GetFileName(m_AttachmentPath); }
        }

        /// <summary>
        /// Can also be set directly, in which case it need not agree with AttachmentPath until that
        /// path changes again.
        /// </summary>
        public bool HasAttachment
        {
            get
            {
                return m_HasAttachment;
            }
            set
            {
                if (m_HasAttachment != value)
                {
                    m_HasAttachment = value;
                    OnPropertyChanged(nameof(HasAttachment));
                }
            }
        }

        public qtQuote Quote
        {
            get { return m_Quote; }
            set
            {
                if (m_Quote != value)
                {
                    m_Quote = value;
                    OnPropertyChanged(nameof(Quote));
                }
            }
        }

        public string DocumentXaml
        {
            get { return m_DocumentXaml; }
            set
            {
                if (m_DocumentXaml != value)
                {
                    m_DocumentXaml = value;
                    OnPropertyChanged(nameof(DocumentXaml));

                }
            }
        }


        public EmailEditorMode EditorMode
        {
            get
            {
                return m_EditorMode;
            }
            set
            {
                if (m_EditorMode != value)
                {
                    m_EditorMode = value;
                    OnPropertyChanged(nameof(EditorMode));
                }
            }
        }

        /// <summary>
        /// Replacing the whole collection raises Attachments; adding or removing items is reported
        /// by the collection's own change events instead.
        /// </summary>
        public ObservableCollection<EmailEditorAttachment> Attachments
        {
            get
            {
                return m_Attachments;
            }
            set
            {
                if (m_Attachments != value)
                {
                    m_Attachments = value;
                    OnPropertyChanged(nameof(Attachments));
                }
            }
        }

        /// <summary>
        /// These two are plain auto-properties and raise no change notification when set.
        /// </summary>
        public string TemplateName { get; set; }
        public string EditorSettingName { get; set; }

    }

    /// <summary>
    /// Describes one file to attach, by path, display name and extension.
    /// </summary>
    public class EmailEditorAttachment
    {
        public EmailEditorAttachment(string attachmentPath, string specifiedFileName = null, string specifiedExtension = null)
        {
            FilePath = attachmentPath;
            // The optional arguments override the values taken from the path: for "C:\tmp\x1.tmp"
            // with name "Quote.pdf", FileName is "Quote.pdf" while FileExtension stays ".tmp".
            FileName = specifiedFileName ?? Path.GetFileName(attachmentPath);
            FileExtension = specifiedExtension ?? Path.GetExtension(attachmentPath);
        }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public string FileExtension { get; set; }

        /// <summary>
        /// Built anew on each read by calling HelperFunctions.IconFromFile with FilePath at a 32 by
        /// 32 size; it is never cached.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                return HelperFunctions.IconFromFile(FilePath, 32, 32);
            }
        }
    }
}
