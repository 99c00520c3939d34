/*
 * Drives a live PDF preview of a quote and the commands that save, print, email or sign it. A
 * two-second dispatcher timer checks whether live updates are on and an update was flagged; if so
 * it pauses itself and calls GenerateQuoteAndUpdate, which renders NextQuoteContext through the
 * template at TemplateFilePath into a memory stream, hands that stream to PDFSource on the UI
 * thread and restarts the timer when done. The save-as, print and both email commands follow one
 * path on a worker thread: copy form field values from the viewer's document into the quote,
 * regenerate, ask to lock the version, produce the output, then call OnPdfOutput to mark the quote
 * as generated and save it to the server. IsBusy is the shared gate: while it is true CanGenerate
 * refuses the output commands, and each write to it re-queries their enabled state on the UI
 * thread. Approval, derived from the quote and the team security setting, also gates those
 * commands, and RequestApprovalCommand is the way to move it forward.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using DataObjects;
using DataObjects.Web;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NLog;
using Quoter.DigitalSigning;
using Quoter.Email;
using Quoter.Extensions;
using QuoteTemplateGenerator.Exceptions;
using Telerik.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Documents.Fixed.Model;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Unity;

using MessageBox = System.Windows.MessageBox;
using Action = System.Action;
using Saxon.Api;
using System.Windows;
using System.Net.Mail;

namespace Quoter.QuoteDocumentView
{
    public partial class LivePDFViewModel : ViewModel, IDisposable
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        
        internal int RestorePage;
        internal double RestoreHorizontalScroll;
        internal double RestoreVerticalScroll;
        internal double RestoreZoom;
        
        //This flags if a document has any form fields available to save
        private bool _hasFormFields;
        //This flags whether the model should refresh the document view automatically
        private bool m_LiveUpdates;
        //This flags whether an update should occur next timer tick.
        internal bool UpdateRequired = false;

        //Track the current approval status to set it on the UI
        private DataObjects.Web.ApprovalStatus _Approval;

        // Used by renewal forms and "view latest" to avoid trying to use a context with a blank QuoteNumber
        internal string TemplateFilePath = null;
        /// <summary>
        /// Used in the save dialog's default file name, the temp and attachment file names, every
        /// audit description, and passed to the signing check and the document-generation notice.
        /// </summary>
        internal string TemplateName = null;
        /// <summary>
        /// The quote to render next. GenerateQuoteAndUpdate copies it into QuoteContext before
        /// rendering and does nothing while it is null; RequestQuoteVersionLock checks and saves
        /// this object rather than QuoteContext.
        /// </summary>
        internal qtQuote NextQuoteContext = null;

        //This flags whether the model is busy generating a PDF; the theory is this will
        //help the UI stay responsive by ignoring user input while generating.
        private bool m_IsBusy;

        //This is the quote we're generating a live PDF from
        private qtQuote m_Quote;

        //We have a timer to try and rate limit how often the PDF is generated.
        private DispatcherTimer m_Timer;

        //This is the PDFSource; it is used to bind to the RadPdfViewer view that will show the actual PDF.
        private Stream m_PDFSource;

        private string _ApprovalReasons;

        //These are messages that need to be transferred to the toolbar in the main window
        private string m_Messages;

        //These are messages also used by the main window
        private string m_DetailMessage;

        /// <summary>
        /// Built on first read and cached. While there is no signing service or no logo URI it
        /// stays null, and each later read tries again.
        /// </summary>
        private System.Windows.Media.ImageSource m_DigitalSigningLogo;

        public ImageSource DigitalSigningLogo
        {
            get
            {
                if (m_DigitalSigningLogo == null && m_SigningService?.SquareLogoUri != null)
                {
                    var bmp = new System.Windows.Media.Imaging.BitmapImage(m_SigningService.SquareLogoUri);
                    // Freezing makes the bitmap immutable so WPF can share it across threads;
                    // CanFreeze is checked first because freezing an object that cannot be frozen
                    // throws.
                    if (bmp.CanFreeze)
                        bmp.Freeze();
                    m_DigitalSigningLogo = bmp;
                }
                return m_DigitalSigningLogo;
            }
        }
        /// <summary>
        /// Signing controls show only when the constructor resolved an active signing service;
        /// SendForSignatureCommand calls into that service, so it relies on the controls being
        /// hidden when it is null.
        /// </summary>
        public Visibility DigitalSigningActive => m_SigningService != null ? Visibility.Visible : Visibility.Collapsed;

        #region View Bound Properties

        /// <summary>
        /// When false, timer ticks never regenerate the preview, but the output commands still call
        /// GenerateQuoteAndUpdate directly.
        /// </summary>
        public bool LiveUpdates
        {
            get => m_LiveUpdates;
            set => SetValue(ref m_LiveUpdates, value, nameof(LiveUpdates));
        }

        /// <summary>
        /// CanGenerate lets the output commands run only for Approved or NotRequired; any other
        /// status disables save, print, email and signing.
        /// </summary>
        public DataObjects.Web.ApprovalStatus Approval
        {
            get => _Approval;
            set => SetValueIfChanged(ref _Approval, value, nameof(Approval));
        }

        public bool IsBusy
        {
            get => m_IsBusy;
            set
            {
                // Every write, even of an unchanged value, triggers the refresh below.
                // RequestApprovalCommand has no CanExecute and is left out of it.
                SetValue(ref m_IsBusy, value, nameof(IsBusy));
                // Dispatcher.Invoke runs the refresh synchronously on the UI thread, so a worker
                // thread that sets IsBusy waits until the buttons are re-queried; called on the UI
                // thread it runs inline.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    //update buttons: 
                    m_SaveAsCommand?.InvalidateCanExecute();
                    m_PrintCommand?.InvalidateCanExecute();
                    m_EmailDirectCommand?.InvalidateCanExecute();
                    m_EmailOutlookCommand?.InvalidateCanExecute();
                    m_SaveFormFieldsCommand?.InvalidateCanExecute();
                    m_SendForSignatureCommand?.InvalidateCanExecute();
                }));
            }
        }

        public qtQuote QuoteContext
        {
            get => m_Quote;
            set
            {
                // Setting the quote re-derives Approval at once, and under the team approval rule
                // this may also write ApprovalInfo into the quote itself.
                SetValue(ref m_Quote, value, nameof(QuoteContext));
                UpdateApprovalStatus(value);
            }
        }
        /// <summary>
        /// A null quote leaves Approval and ApprovalReasons as they were. The two fuzzy-time
        /// properties are raised in either case because they read QuoteContext directly rather than
        /// a stored value.
        /// </summary>
        private void UpdateApprovalStatus(qtQuote quote)
        {
            if (quote != null)
            {
                // The team-wide setting overrides whatever reason the quote already had and
                // creates ApprovalInfo when missing. Because of that, a quote under this rule
                // never falls through to NotRequired when its ApprovalInfo is null.
                if (Global.CurrentSecurity.TeamSecuritySettings?.RequiresApproval ?? false)
                {
                    // This reason is kept on the view model and copied into the quote;
                    // RequestApprovalCommand later reads it from the quote and sends it with the
                    // approval request.
                    ApprovalReasons = $"you require approval for all quotes.";
                    quote.ApprovalInfo = quote.ApprovalInfo ?? new DataObjects.Web.QuoteApprovalInfo();
                    quote.ApprovalInfo.ApprovalRequiredReason = ApprovalReasons;
                }
                // Without ApprovalInfo the quote counts as NotRequired, which CanGenerate treats
                // the same as Approved.
                Approval = quote.ApprovalInfo?.Status ?? DataObjects.Web.ApprovalStatus.NotRequired;
            }

            RaisePropertyChanged(nameof(ApprovalRequestedFuzzyTime));
            RaisePropertyChanged(nameof(ApprovalResponseFuzzyTime));
        }

        #endregion

        /// <summary>
        /// Cancelled once, when Dispose runs.
        /// </summary>
        private CancellationTokenSource _cancellationTokenWindowClosing = new CancellationTokenSource();
        /// <summary>
        /// A pending quote save supplied from outside. Each successful render takes and clears it,
        /// and only when it finishes with true is the server notified and sent a copy of the PDF.
        /// </summary>
        internal Task<bool> quoteSavingTask = null;

        /// <summary>
        /// The timer belongs to the dispatcher of the constructing thread and starts at once, so
        /// the view model has to be built on the UI thread. The signing service is null when no
        /// container is set or the selector returns no active service.
        /// </summary>
        public LivePDFViewModel()
        {
            m_Timer = new DispatcherTimer();
            // Because each tick pauses the timer and a run re-enables it only when finished, at
            // least two seconds pass between the end of one automatic render and the next check.
            m_Timer.Interval = TimeSpan.FromSeconds(2);
            m_Timer.Tick += TimerCheckUpdateView;
            m_Timer.Start();

            m_SigningService = Global.Container?.Resolve<SigningSelector>()?.SelectActiveService();
        }
        
        /// Multiple WPF document viewer controllers can create events that feed into this view model class; we need to track those events to 
        /// have the correct WPF controller show the PDF document in the UI as it's changing.
        internal event EventHandler PDFSourceChanging;

        /// <summary>
        /// Set by UpdateApprovalStatus only when the team-wide approval rule is on; otherwise it
        /// keeps whatever it last held.
        /// </summary>
        public string ApprovalReasons
        {
            get => _ApprovalReasons;
            set => SetValue(ref _ApprovalReasons, value, nameof(ApprovalReasons));
        }

        public string Messages
        {
            get => m_Messages;
            set => this.SetValue(ref m_Messages, value, nameof(Messages));
        }

        public string DetailMessage
        {
            get => m_DetailMessage;
            set => this.SetValue(ref m_DetailMessage, value, nameof(DetailMessage));
        }

        #region Bound Processing Commands

        /// <summary>
        /// The old stream is disposed before the new one is stored, so the setter takes ownership
        /// of every stream given to it. Setting null, as Dispose does, just disposes the current
        /// stream.
        /// </summary>
        public Stream PDFSource
        {
            get => m_PDFSource;
            set
            {
                // Reassigning the same stream does nothing, so a stream is never disposed while it
                // is still the current source.
                if (m_PDFSource != value)
                {
                    if (m_PDFSource != null)
                    {
                        //tell the world we're about to change the PDF source
                        m_PDFSource.Dispose();
                        m_PDFSource = null;
                        // Raised only when an old stream existed, after it has been disposed and
                        // before the new value is published, so the viewers can drop the dead
                        // stream first.
                        PDFSourceChanging?.InvokeOnUIThread(this, null);
                    }
                    this.SetValue(ref m_PDFSource, value, nameof(PDFSource));
                }
            }
        }

        DelegateCommand m_SaveAsCommand;
        /// <summary>
        /// Created on first read by the binding. IsBusy's setter reaches the command through the
        /// field, so before that first read there is nothing to refresh.
        /// </summary>
        public DelegateCommand SaveAsCommand
        {
            get
            {
                if (m_SaveAsCommand == null)
                    m_SaveAsCommand = new DelegateCommand(SaveAsCommand_Execute, SaveAsCommand_CanExecute);
                return m_SaveAsCommand;
            }
        }

        private bool SaveAsCommand_CanExecute(object obj)
        {
            return CanGenerate();
        }

        /// <summary>
        /// Runs on a worker thread: copy form edits into the quote, regenerate with forms
        /// suppressed, secure the version lock, ask for a path on the UI thread, then write the
        /// current PDFSource to it. Cancelling the dialog or refusing the lock ends the command
        /// without a message.
        /// </summary>
        void SaveAsCommand_Execute(object commandObject)
        {
            // A parameter that is not a RadPdfViewer, or a viewer with no document, makes the
            // command do nothing.
            var doc = DocumentFromCommandObject(commandObject);
            if (doc == null)
                return;

            Task.Run(async () =>
            {
                // Blank fields are left out here, so only fields with values are written into the
                // quote before it is rendered again.
                await SavePDFFormFieldsToQuote(doc, false);

                // False covers a generator already busy, no quote or template set, or a failed
                // render; in each case no file is written and any error text is already in
                // Messages.
                if (await GenerateQuoteAndUpdate(suppressForm: true))
                {
                    // Only an unlocked revision prompts; answering No or a failed server save
                    // stops here, after the preview has already been regenerated.
                    if (!await RequestQuoteVersionLock())
                        return;

                    //1. Ask user for location:
                    string file = System.Windows.Application.Current.Dispatcher.Invoke(new Func<string>(() =>
                    {
                        string fName = null;

                        //Configure save file dialog box
                        var dlg = new Microsoft.Win32.SaveFileDialog();
                        dlg.Filter = "PDF Files (*.pdf)|*.pdf"; // Filter files by extension
                        dlg.Title = "Save " + QuoteContext.QuoteNumber + " As";
                        // Example: template name Proposal and quote number 1234 give the default
                        // name Proposal - 1234.pdf.
                        var defaultFileName = TemplateName + " - " + QuoteContext.QuoteNumber + ".pdf";
                        dlg.FileName = defaultFileName; // Default file name
                        if (dlg.ShowDialog() == true)
                        {
                            // Save document
                            fName = dlg.FileName;
                        }
                        return fName;
                    }));

                    if (file == null)
                        return;

                    try
                    {
                        // FileMode.Create truncates an existing file, so overwriting a larger
                        // older PDF leaves no stale bytes behind.
                        using (var outstream = System.IO.File.Open(file, FileMode.Create, FileAccess.ReadWrite))
                        {
                            // Rewinds because a previous copy from this shared stream leaves it
                            // positioned at its end.
                            PDFSource.Seek(0, SeekOrigin.Begin);
                            await PDFSource.CopyToAsync(outstream);
                            await outstream.FlushAsync();
                            outstream.Close();
                        }
                        // The file opens in the default viewer, then OnPdfOutput records output
                        // and saves the quote; the audit entry comes last, so an exception in any
                        // earlier step skips it and shows the error box.
                        file.OpenFileInDefaultApp();
                        OnPdfOutput();

                        await Global.Session.WriteAuditAsync(new AuditLog()
                        {
                            ActionType = AuditLog.AuditActionType.SaveQuotePDF,
                            Description = $"{TemplateName} for {QuoteContext.QuoteNumber}.{QuoteContext.Version} saved as {Path.GetFileName(file)}",
                            DataKey = QuoteContext.idQuote
                        });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred generating the document: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            });

        }

        DelegateCommand m_PrintCommand;
        public DelegateCommand PrintCommand
        {
            get
            {
                if (m_PrintCommand == null)
                    m_PrintCommand = new DelegateCommand(PrintCommand_Execute, PrintCommand_CanExecute);
                return m_PrintCommand;
            }
        }

        private bool PrintCommand_CanExecute(object obj)
        {
            return CanGenerate();
        }

        /// <summary>
        /// Same sequence as save-as, except the output goes to the viewer passed as the command
        /// parameter. Print runs on the UI thread with zero page margins and the quote number as
        /// the document name.
        /// </summary>
        void PrintCommand_Execute(object commandObject)
        {
            var doc = DocumentFromCommandObject(commandObject);
            if (doc == null)
                return;

            Task.Run(async () =>
            {
                try
                {
                    await SavePDFFormFieldsToQuote(doc, includeBlankFields: false);

                    if (await GenerateQuoteAndUpdate(suppressForm: true))
                    {
                        if (!await RequestQuoteVersionLock())
                            return;

                        // DocumentFromCommandObject already required a RadPdfViewer, so this cast
                        // repeats that check.
                        var pdfView = commandObject as RadPdfViewer;
                        if (pdfView != null)
                        {
                            // Output is recorded and the quote saved before the print dialog
                            // appears, so the version counts as output even if the user cancels
                            // printing.
                            OnPdfOutput();

                            System.Windows.Application.Current.Dispatcher.Invoke(
                                    new Action(() =>
                                    {
                                        pdfView.Print(new Telerik.Windows.Documents.Fixed.Print.PrintSettings()
                                        {
                                            PageMargins = new System.Windows.Thickness(0),
                                            DocumentName = QuoteContext.QuoteNumber
                                        });
                                    }));
                            // Written after Print returns, so the audit entry follows the print
                            // dialog's completion.
                            await Global.Session.WriteAuditAsync(new AuditLog()
                            {
                                ActionType = AuditLog.AuditActionType.PrintQuote,
                                Description = $"{TemplateName} for {QuoteContext.QuoteNumber}.{QuoteContext.Version} printed",
                                DataKey = QuoteContext.idQuote
                            });
                        }
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to print: " + ex.Message, "Error Sending", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            });
        }

        DelegateCommand m_EmailDirectCommand;
        public DelegateCommand EmailDirectCommand
        {
            get
            {
                if (m_EmailDirectCommand == null)
                    m_EmailDirectCommand = new DelegateCommand(EmailDirectCommand_Execute, EmailDirectCommand_CanExecute);
                return m_EmailDirectCommand;
            }
        }

        private bool EmailDirectCommand_CanExecute(object obj)
        {
            return CanGenerate();
        }

        /// <summary>
        /// Checks SMTP settings, downloads client attachments, writes the PDF into the quote temp
        /// folder, and opens the in-app email editor with the PDF first and each attachment marked
        /// SendToClient after it.
        /// </summary>
        void EmailDirectCommand_Execute(object commandObject)
        {
            var doc = DocumentFromCommandObject(commandObject);
            if (doc == null)
                return;

            Task.Run(async () =>
            {
                try
                {
                    await SavePDFFormFieldsToQuote(doc, includeBlankFields: false);

                    if (await GenerateQuoteAndUpdate(suppressForm: true))
                    {
                        if (!await RequestQuoteVersionLock())
                            return;

                        // The settings come back as dynamic, so a missing member fails only when
                        // read at run time; that exception lands in the catch below and shows as
                        // an error box.
                        dynamic smtpSettings = Global.OfflineManager.GetSMTPSettings(Global.User.idUser, Global.Session.UniqueCompanyID);
                        if (smtpSettings._Valid == false)
                        {
                            throw new Exception(@"Please set up your SMTP settings by clicking on the 'User' button in the tool bar.");
                        }
                        // Interpolating the dynamic Host turns null into an empty string, so a
                        // null host and an empty one both count as unset.
                        if (string.IsNullOrEmpty($@"{smtpSettings.Host}"))
                            throw new Exception(@"SMTP host value has not been set.");
                        if (smtpSettings.Port == 0)
                            throw new Exception(@"SMTP port has not been set.");

                        //ensure we have data to send first: (attachments)
                        if (!await QuoteContext.DownloadAttachmentsForSendingAsync())
                            return;

                        var sTemplateName = TemplateName;
                        // Example: temp folder C:\Temp, template Proposal and quote 1234 give
                        // C:\Temp\Proposal - 1234.pdf. The path is the same on each send, which is
                        // why SavePDFSourceToTempFile deletes any earlier file first.
                        string sOutputPDFQuotationPath = $@"{Global.QuoteTempFolder}\{sTemplateName} - {QuoteContext.QuoteNumber}.pdf";

                        string filePath = await SavePDFSourceToTempFile(sOutputPDFQuotationPath);

                        EmailTemplateConversion templateConversion = new EmailTemplateConversion(QuoteContext);

                        EmailEditorModel emailContext = new EmailEditorModel()
                        {
                            EditorMode = EmailEditorModel.EmailEditorMode.SendEmail,
                            TemplateName = sTemplateName
                        };
                        // The attachment's display name is the quote number alone, while the file
                        // on disk also carries the template name.
                        emailContext.Attachments.Add(new EmailEditorAttachment(filePath, QuoteContext.QuoteNumber + ".pdf", ".pdf"));

                        foreach (var attachment in QuoteContext.Attachments.Where(a => a.SendToClient))
                        {
                            // Attachments whose preparation returns null are left out without any
                            // message.
                            string attachmentPath = attachment.PrepareEmailAttachment();
                            if (attachmentPath != null)
                                emailContext.Attachments.Add(new EmailEditorAttachment(attachmentPath));
                        }
                        emailContext.AttachmentPath = filePath;   // kept for compatibility (just in case)
                        emailContext.EmailFrom = Global.User.Email;
                        emailContext.EmailTo = QuoteContext.Client.Email;
                        emailContext.Quote = QuoteContext;
                        emailContext.Subject = string.Format(@"Quote from {0}", Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System));
                        // The body is taken as XAML for the in-app editor, where the Outlook
                        // command asks the same template for HTML.
                        emailContext.DocumentXaml = templateConversion.GetOutputXaml("EmailTemplate", "");

                        // Output is recorded and the quote saved before the editor opens, so
                        // closing the editor without sending still locks and saves the version.
                        OnPdfOutput();

                        //have to  show this UI on the Main UI thread:
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Shown modally on the UI thread; Invoke holds this worker until the
                            // editor closes.
                            EmailEditorWindow ew = new EmailEditorWindow() { DataContext = emailContext, Owner = Global.TheMainWindow.ParentOfType<Window>() };
                            ew.ShowDialog();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to send email: " + ex.Message, "Error Sending", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            });
        }

        DelegateCommand m_EmailOutlookCommand;
        public DelegateCommand EmailOutlookCommand
        {
            get
            {
                if (m_EmailOutlookCommand == null)
                    m_EmailOutlookCommand = new DelegateCommand(EmailOutlookCommand_Execute, EmailOutlookCommand_CanExecute);
                return m_EmailOutlookCommand;
            }
        }

        private bool EmailOutlookCommand_CanExecute(object obj)
        {
            return CanGenerate();
        }

        void EmailOutlookCommand_Execute(object commandObject)
        {
            // Checked on the calling thread before any work: a client with no email address shows
            // an error and stops. QuoteContext and its Client must not be null at this point.
            if (string.IsNullOrWhiteSpace(this.QuoteContext.Client.Email))
            {
                MessageBox.Show("No email address provided on the quote", "Address Not Provided", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var doc = DocumentFromCommandObject(commandObject);
            if (doc == null)
                return;
            Task.Run(async () =>
            {
                try
                {
                    await SavePDFFormFieldsToQuote(doc, includeBlankFields: false);

                    if (await GenerateQuoteAndUpdate(suppressForm: true))
                    {
                        if (!await RequestQuoteVersionLock())
                            return;

                        //ensure we have data to send first: (attachments)
                        if (!await QuoteContext.DownloadAttachmentsForSendingAsync())
                            return;

                        var sTemplateName = TemplateName;
                        string sOutputPDFQuotationPath = $@"{Global.QuoteTempFolder}\{sTemplateName} - {QuoteContext.QuoteNumber}.pdf";

                        string pdfFile = await SavePDFSourceToTempFile(sOutputPDFQuotationPath);

                        EmailTemplateConversion templateConversion = new EmailTemplateConversion(QuoteContext);
                        string customEmailBody = templateConversion.GetOutputHtml("EmailTemplate", "");

                        // The Outlook automation runs on the UI thread through InvokeAsync; Unwrap
                        // makes the outer await wait for the inner async lambda to finish, so the
                        // audit entry follows the compose window rather than just its scheduling.
                        await System.Windows.Application.Current.Dispatcher.InvokeAsync(
                            new Func<Task>(
                        async () =>
                        {
                            // Creates an Outlook application object through NetOffice and a new
                            // mail item; the item is displayed before reading HTMLBody so that the
                            // user's default signature has been inserted.
                            var oApp = new NetOffice.OutlookApi.Application();
                            var mail = oApp.CreateItem(OlItemType.olMailItem) as MailItem;

                            mail.Recipients.Add(QuoteContext.Client.Email);
                            mail.Subject = "Quote from " + Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System);

                            mail.Display(); // This allows the built-in signature to load
                            string signatureHtml = mail.HTMLBody;

                            if (string.IsNullOrWhiteSpace(signatureHtml))
                            {
                                // Polls up to 40 times at 50 ms each, at most two seconds,
                                // sleeping on the UI thread between reads until the signature HTML
                                // appears.
                                for (int i = 0; i < 40 && string.IsNullOrWhiteSpace(signatureHtml); i++)
                                {
                                    System.Threading.Thread.Sleep(50);
                                    signatureHtml = mail.HTMLBody;
                                }
                            }

                            string mergedHtml;
                            if (!string.IsNullOrWhiteSpace(signatureHtml))
                            {
                                // The custom body goes before the signature, separated by two line
                                // breaks; with no signature the body stands alone.
                                mergedHtml = customEmailBody + "<br/><br/>" + signatureHtml;
                            }
                            else
                            {
                                mergedHtml = customEmailBody;
                            }
                            mail.HTMLBody = mergedHtml;

                            // The PDF is attached by value, shown as template name plus quote
                            // number, for example Proposal - 1234.pdf.
                            mail.Attachments.Add(pdfFile, OlAttachmentType.olByValue, 1, Path.GetFileName(TemplateName + " - " + QuoteContext.QuoteNumber + ".pdf"));
                            if (QuoteContext.Attachments != null)
                            {
                                foreach (var att in QuoteContext.Attachments.Where(a => a.SendToClient))
                                {
                                    // Client attachments come from their downloaded local file and
                                    // are named from Name plus OriginalExtension, for example
                                    // Terms and pdf give Terms.pdf.
                                    mail.Attachments.Add(att.LocalFile, OlAttachmentType.olByValue, 1, att.Name + "." + att.OriginalExtension);
                                }
                            }

                            OnPdfOutput();
                            // Brings the already displayed compose window to the front once output
                            // has been recorded.
                            mail.GetInspector.Activate();
                        })).Task.Unwrap();

                        // The audit entry is written once the compose window is shown, whether or
                        // not the user goes on to send the message.
                        await Global.Session.WriteAuditAsync(new AuditLog()
                        {
                            ActionType = AuditLog.AuditActionType.EmailQuote,
                            Description = $"{TemplateName} for {QuoteContext.QuoteNumber}.{QuoteContext.Version} emailed to {QuoteContext.Client?.Email}",
                            DataKey = QuoteContext.idQuote
                        });
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred sending the email: " + ex.Message);
                    //failed to send
                }
            });
        }

        DelegateCommand m_SaveFormFieldsCommand;

        public DelegateCommand SaveFormFieldsCommand
        {
            get
            {
                if (m_SaveFormFieldsCommand == null)
                    m_SaveFormFieldsCommand = new DelegateCommand(SaveFormFieldsCommand_Execute, SaveFormFieldsCommand_CanExecute);
                return m_SaveFormFieldsCommand;
            }
        }

        private bool SaveFormFieldsCommand_CanExecute(object obj)
        {
            // Enabled only after a render reported form fields and while nothing is generating;
            // unlike the output commands it does not depend on Approval.
            return _hasFormFields && IsBusy == false;
        }

        void SaveFormFieldsCommand_Execute(object commandObject)
        {
            var doc = DocumentFromCommandObject(commandObject);
            if (doc == null)
                return;

            Task.Run(async () =>
            {
                // IsBusy brackets the save so the other commands grey out meanwhile; errors raised
                // inside SavePDFFormFieldsToQuote's try are caught there, so those do not prevent
                // IsBusy from returning to false.
                this.IsBusy = true;
                await SavePDFFormFieldsToQuote(doc, includeBlankFields: false);
                this.IsBusy = false;
            });
        }

        /// <summary>
        /// Returns null for anything that is not a RadPdfViewer and for a viewer without a
        /// document; SaveAs, Print, both email commands and SaveFormFields stop on that null.
        /// </summary>
        private RadFixedDocument DocumentFromCommandObject(object commandObject)
        {
            return (commandObject as RadPdfViewer)?.Document;
        }

        /// <summary>
        /// Relative times for the approval panel; each is null while the quote, its approval info
        /// or that timestamp is missing. UpdateApprovalStatus raises their change notices.
        /// </summary>
        public string ApprovalRequestedFuzzyTime => QuoteContext?.ApprovalInfo?.ApprovalRequested?.FuzzyRelativeTime();
        public string ApprovalResponseFuzzyTime => QuoteContext?.ApprovalInfo?.ApprovalResponse?.FuzzyRelativeTime();

        DelegateCommand m_RequestApprovalCommand;
        public DelegateCommand RequestApprovalCommand
        {
            get
            {
                if (m_RequestApprovalCommand == null)
                    m_RequestApprovalCommand = new DelegateCommand(RequestApprovalCommand_Execute);
                return m_RequestApprovalCommand;
            }
        }

        /// <summary>
        /// Collects up to 256 characters of notes in a modal dialog, then on a worker thread
        /// secures the version lock and asks the server for approval. Cancelling the dialog sends
        /// nothing.
        /// </summary>
        private void RequestApprovalCommand_Execute(object commandObject)
        {
            var notesWindow = new NotesDialogWindow()
            {
                Label = "Please provide any notes that you'd like to submit for this approval request",
                HeaderContent = "Approval Request Notes",
                MaxLength = 256,
                Owner = Global.TheMainWindow.ParentOfType<Window>()
            };
            if (notesWindow.ShowDialog() == true)
            {
                var notes = notesWindow.NotesContent;

                Task.Run(async () =>
                {
                    try
                    {
                        if (!await RequestQuoteVersionLock())
                            return;

                        var reason = QuoteContext.ApprovalInfo?.ApprovalRequiredReason;
                        // A null result is treated as an unconfirmed request: the quote is filled
                        // in and locked locally in the else branch below, and the later save sends
                        // it to the server.
                        var approvalInfo = await Global.Session.RequestApproval(QuoteContext.idQuote, notes, reason);

                        //popoulate approval info so it's reflected in the UI, whether or not it's communicated to the server correctly
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (approvalInfo != null)
                            {
                                //we got *actual* approval info from the server, so let's use THAT
                                QuoteContext.ApplyApprovalInfo(approvalInfo);
                            }
                            else
                            {
                                QuoteContext.ApprovalInfo = QuoteContext.ApprovalInfo ?? new DataObjects.Web.QuoteApprovalInfo();
                                //Once approval is requested the revision should be locked until it is approved or rejected
                                //Don't want to re-save here, as this call already did
                                QuoteContext.ApprovalInfo.ApprovalRequested = DateTime.Now;
                                QuoteContext.ApprovalInfo.ApprovalRequestNotes = notes;
                                QuoteContext.ApprovalInfo.ApprovalRequiredReason = reason;
                                QuoteContext.LockVersion();
                                QuoteContext.RaisePropertyChanged(nameof(QuoteContext.CanApproveThisQuote));
                            }
                            // Run in both branches so Approval, ApprovalReasons and the fuzzy
                            // times follow the new approval info.
                            UpdateApprovalStatus(QuoteContext);
                        }));

                        //Commit the approval request to the server
                        Global.Session.SaveQuoteToServer(QuoteContext, null, true);

                    }
                    catch (Exception ex)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Shown through the dispatcher because this catch runs on the worker
                            // thread.
                            RadWindow.Alert("Unable to request approval: " + ex.Message);
                        }));
                    }
                });
            }
        }
        #endregion

        #region Digital Signing

        DelegateCommand m_SendForSignatureCommand;
        public DelegateCommand SendForSignatureCommand
        {
            get
            {
                if (m_SendForSignatureCommand == null)
                    m_SendForSignatureCommand = new DelegateCommand(SendForSignatureCommand_Execute, SendForSignatureCommand_CanExecute);
                return m_SendForSignatureCommand;
            }
        }
        private bool SendForSignatureCommand_CanExecute(object obj)
        {
            return CanGenerate();
        }

        private Quoter.DigitalSigning.SigningSelector m_SigningSelector = new SigningSelector();
        /// <summary>
        /// Null when no signing service is active; DigitalSigningActive hides the signing controls
        /// in that case.
        /// </summary>
        private SigningService m_SigningService = null;

        /// <summary>
        /// Asks the signing service whether this quote, template, status and current stage may be
        /// sent; if so, on the UI thread it saves every form field into the quote and opens the
        /// service's signature form, otherwise it explains why not.
        /// </summary>
        private void SendForSignatureCommand_Execute(object o)
        {
            Task.Run(async () =>
            {
                try
                {
                    var stages = QuoteContext.Stages;
                    // The current stage is the open one (no exit date) entered most recently.
                    // Example: stage A closed, stages B and C open with C entered later gives C;
                    // with no open stage the name is null.
                    var stageName = stages?.Where(s => s.DateExited == null).OrderByDescending(s => s.DateEntered).FirstOrDefault()?.Stage.Name;
                    var canSend = await m_SigningService.CanSendForSignature(QuoteContext.QuoteNumber, QuoteContext.idQuote, TemplateName, QuoteContext.QuoteStatus.ToString(), stageName);

                    if (canSend)
                    {
                        await System.Windows.Application.Current.Dispatcher.InvokeAsync(
                            new Func<Task>(async () =>
                            {
                                var doc = DocumentFromCommandObject(o);
                                // Blank fields are included here, unlike the other commands, so
                                // cleared inputs also reach the quote before it goes for
                                // signature.
                                await SavePDFFormFieldsToQuote(doc, true);
                                m_SigningService.ShowSignatureForm(QuoteContext, this);
                            })).Task.Unwrap();
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(
                                "You cannot send this document for signature." + Environment.NewLine +
                                "The signing service is configured to prevent this document/stage/status from being sent for signature.",
                                "Cannot Send Document",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Logged with the full exception; the user sees only its message in the
                    // warning box.
                    Logger.Error(ex, "Unable to send for signature: {0}", ex.Message);
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(
                            "You cannot send this document for signature." + Environment.NewLine + ex.Message,
                            "Cannot Send Document",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    });
                }
            });
        }
        #endregion

        #region internal functions

        /// <summary>
        /// Save current PDF content to a temp file and return its name
        /// </summary>
        /// <returns></returns>
        private async Task<string> SavePDFSourceToTempFile(string preferPath = null)
        {
            // GetTempFileName creates an empty file, which is removed right away; the .pdf suffix
            // is then added when missing, so a name ending .tmp becomes name.tmp.pdf.
            string filePath = preferPath ?? Path.GetTempFileName();
            // Deleting first matters because OpenWrite does not truncate, and writing a shorter
            // PDF over a longer file would leave the old trailing bytes in place.
            HelperFunctions.TryDeleteTempFile(filePath);

            if (!filePath.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                filePath += ".pdf";

            using (var outstream = System.IO.File.OpenWrite(filePath))
            {
                // Rewinds the shared stream, which an earlier copy may have left at its end.
                PDFSource.Seek(0, SeekOrigin.Begin);
                await PDFSource.CopyToAsync(outstream);
                await outstream.FlushAsync();
            }
            return filePath;
        }

        internal void SetUpdateRequired(bool required)
        {
            // Locks on this instance so writers elsewhere and the timer tick's read see one
            // consistent value.
            lock (this)
            {
                UpdateRequired = required;
            }
        }

        internal bool GetUpdateRequired()
        {
            lock (this)
            {
                return UpdateRequired;
            }
        }

        internal bool CanGenerate()
        {
            // Example: IsBusy false with Approved or NotRequired gives true; any other status, or
            // IsBusy true, gives false.
            return !IsBusy && (Approval == DataObjects.Web.ApprovalStatus.Approved || Approval == DataObjects.Web.ApprovalStatus.NotRequired);
        }

        /// <summary>
        /// Generates the PDF of the quote handed over by ChangeQuoteContext with the chosen
        /// template and shows it. Nothing runs while a generation is busy or before a quote and a
        /// template are set. The update request is cleared first, so a change made during the run
        /// regenerates on a later tick. When the run came with a quote save (quoteSavingTask) and
        /// that save reached the server, the server is told of the generation and gets a copy of
        /// the document. Errors go to Messages and DetailMessage. The refresh timer, paused by the
        /// tick that started the run, is restarted at the end.
        /// </summary>
        internal async Task<bool> GenerateQuoteAndUpdate(bool suppressForm)
        {
            // These early exits still restart the timer, because the tick that called in has
            // disabled it; without the restart live updates would stop for good.
            if (IsBusy || NextQuoteContext == null || string.IsNullOrEmpty(TemplateFilePath))
            {
                RestartUpdateTimer();
                return false;
            }

            IsBusy = true;
            SetUpdateRequired(false);
            try
            {
                // Switching QuoteContext here re-derives Approval for the new quote before
                // rendering starts.
                if (QuoteContext != NextQuoteContext)
                    QuoteContext = NextQuoteContext;

                // Local copies keep this run on one quote and one template even if the fields are
                // reassigned while it renders.
                qtQuote quote = QuoteContext;
                string templateFile = TemplateFilePath;
                Messages = string.Empty;
                DetailMessage = string.Empty;

                var quoteCreator = new QuoteFileCreator();
                quoteCreator.SetQuote(quote);
                var memStream = new MemoryStream();
                // XML export and template rendering run on the thread pool, so a call from the
                // timer tick does not hold the UI thread while they work.
                bool success = await Task.Run(async () =>
                {
                    string quoteXml = await quote.OutputToXML();
                    return await quoteCreator.GenericGenerateQuote(quoteXml, templateFile, memStream, ".pdf", suppressForm);
                });

                // A render that fails without throwing leaves the previous PDF on screen and
                // Messages empty.
                if (!success)
                {
                    memStream.Dispose();
                    return false;
                }

                // Read only after a successful render; it feeds SaveFormFieldsCommand's
                // CanExecute, which the IsBusy write in finally re-queries.
                _hasFormFields = quoteCreator.HasFormFields;
                // Rewound so the viewer reads the document from its first byte.
                memStream.Seek(0, SeekOrigin.Begin);
                // The view model owns the stream from here; the next source replaces and disposes it.
                System.Windows.Application.Current.Dispatcher.Invoke(() => PDFSource = memStream);

                // Taken and cleared before awaiting, so a save is consumed by exactly one run and
                // a save set during the wait waits for the next render.
                Task<bool> savingTask = quoteSavingTask;
                quoteSavingTask = null;
                if (savingTask != null)
                {
                    bool saved;
                    // A faulted save counts as not saved and is not rethrown.
                    try { saved = await savingTask; }
                    catch (Exception) { saved = false; }

                    if (saved)
                    {
                        await NotifyOfQuoteGeneration();
                        // ToArray copies every byte regardless of position, so the upload works on
                        // its own stream while PDFSource stays with the viewer.
                        using (var documentCopy = new MemoryStream(memStream.ToArray()))
                        {
                            await UploadQuoteDocument(documentCopy, TemplateName, quote);
                        }
                    }
                }
                return true;
            }
            catch (QuoteFileCreator.QuoteFileCreatorException ex)
            {
                BuildMessagesFromException(ex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to generate the quote document");
                Messages = "Unable to create the quote PDF.";
                DetailMessage = ex.Message;
                return false;
            }
            finally
            {
                // Runs on every path past the first check, including the return after a failed
                // render, so the commands and the timer always come back.
                IsBusy = false;
                RestartUpdateTimer();
            }
        }

        /// <summary>
        /// Queued with BeginInvoke so workers can call it without waiting; it does nothing once
        /// Dispose has cleared the timer or when no Application exists.
        /// </summary>
        private void RestartUpdateTimer()
        {
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (m_Timer != null)
                    m_Timer.IsEnabled = true;
            }));
        }

        #endregion

        #region IDisposable

        private bool _disposed = false;

        /// <summary>
        /// Dispose of the ViewModel, including cleaning up any 'timer' used to refresh the
        /// model when a quote changes. This needs to be called when destroying the View
        /// </summary>
        public void Dispose()
        {
            // Cancels the closing token, unhooks and stops the timer, then disposes the current
            // PDF through the PDFSource setter; a timer restart queued later finds the field null.
            _cancellationTokenWindowClosing?.Cancel();

            if (m_Timer != null)
            {
                m_Timer.Tick -= TimerCheckUpdateView;
                m_Timer.IsEnabled = false;
                m_Timer = null;
            }
            this.PDFSource = null;
        }

        internal async Task<bool> RequestQuoteVersionLock()
        {
            // Only a quote whose ApprovalInfo exists and reports an unlocked revision prompts;
            // with null ApprovalInfo the comparison with false fails and the method returns true
            // without asking.
            if (NextQuoteContext.ApprovalInfo?.RevisionLocked == false) //WIP and not locked
            {
                // Invoke with an async lambda returns the lambda's Task once it reaches its first
                // await, and that Task is awaited here, so the caller waits for the whole save.
                return await System.Windows.Application.Current.Dispatcher.Invoke(new Func<Task<bool>>(async () =>
                {
                    // Example: version 3 gives the dialog title Lock Version 3; any answer other
                    // than Yes returns false.
                    bool canLock = MessageBox.Show($"This action will lock this version (v{NextQuoteContext.Version}) of the quote." + Environment.NewLine + "Do you want to proceed?", $"Lock Version {NextQuoteContext.Version}", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;

                    if (canLock)
                    {
                        try
                        {
                            this.IsBusy = true; //make sure current quote cannot be updated until save is finished.
                            // The outcome of the save becomes the result. A thrown exception
                            // makes the result false.
                            canLock = await Global.Session.SaveQuoteToServerTaskAsync(NextQuoteContext, null);
                            if (canLock == false)
                            {
                                Messages = "Unable to save quote to the server. Please try again.";
                                MessageBox.Show("Unable to save quote to the server. Please try again.", $"Error Saving {NextQuoteContext.QuoteNumber}", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Unable to save quote {0} to the server when locking the version", NextQuoteContext.QuoteNumber);
                            canLock = false;
                            Messages = "Unable to save quote to the server. Please try again.";
                            MessageBox.Show("Unable to save quote to the server. Please try again.", $"Error Saving {NextQuoteContext.QuoteNumber}", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        finally
                        {
                            // IsBusy goes back to false even when the save throws, which
                            // re-enables the commands.
                            this.IsBusy = false;
                        }
                    }
                    return canLock;
                }));
            }
            return true;//already locked
        }

        /// <summary>
        /// Failures never reach the caller: API errors are logged with the server's message, and
        /// any other exception is dropped.
        /// </summary>
        private async Task NotifyOfQuoteGeneration()
        {
            try
            {
                await Global.APIClient.Documents.NotifyOfDocumentGeneration(QuoteContext.idQuote, TemplateName);
            }
            catch (APICommunicationException ex)
            {
                string msg = await ex.GetResponseErrorMessageAsync();
                Logger.Warn(ex, "Unable to notify of quote generation for template " + TemplateName + ": " + msg);
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Writes the copy to a temp file and uploads it while the file stream is still open; on
        /// any failure the temp file is removed and the error logged, so a failed upload does not
        /// reach GenerateQuoteAndUpdate.
        /// </summary>
        private async Task UploadQuoteDocument(Stream memStream, string sTemplate, qtQuote quote)
        {
            string tempFile = Path.GetTempFileName();
            try
            {
                //save a copy to a local file
                using (var fileStream = System.IO.File.OpenWrite(tempFile))
                {
                    // Rewinds the copy before writing it out to the file.
                    memStream.Seek(0, SeekOrigin.Begin);
                    await memStream.CopyToAsync(fileStream);
                    await fileStream.FlushAsync();
                    fileStream.Close();
                    await Global.Session.SaveQuoteDocument(tempFile, sTemplate, quote.QuoteNumber, true);
                }
            }
            catch (Exception ex)
            {
                HelperFunctions.TryDeleteTempFile(tempFile);
                Logger.Error(ex, "Unable to upload {0} document for quote {1} to server for webhook processing", sTemplate, quote.QuoteNumber);
            }
        }
        /// <summary>
        /// Messages gets the exception text plus any template custom errors. DetailMessage takes
        /// the first present of compiler message, custom errors, dynamic XSLT error with its line,
        /// or the first inner exception, then lists every deeper inner exception. Example: compiler
        /// message set and chain ex to A to B gives the compiler message, then Inner exception: B.
        /// </summary>
        private void BuildMessagesFromException(QuoteFileCreator.QuoteFileCreatorException ex)
        {
            Messages = ex.Message;
            if (string.IsNullOrWhiteSpace(ex.TemplateCustomErrors) == false)
            {
                Messages += Environment.NewLine + ex.TemplateCustomErrors;
            }
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrWhiteSpace(ex.CompilerMessage) == false)
            {
                //This inner XSLT content is (potentially) set up externally to flag the user's attention to something when validation fails
                sb.AppendLine(ex.CompilerMessage);
            }
            else if (string.IsNullOrWhiteSpace(ex.TemplateCustomErrors) == false)
            {
                sb.AppendLine(ex.TemplateCustomErrors);
            }
            else if (ex.InnerException is DynamicError xe)
            {
                sb.AppendLine();
                sb.AppendLine($"XSLT dynamic error: {xe.Message} near line {xe.LineNumber}");
            }
            else
            {
                // A QuoteFileGenerationException adds its own custom errors to Messages instead of
                // the detail text, and its message is not listed.
                if (ex.InnerException is QuoteFileGenerationException quoteException)
                {
                    if (string.IsNullOrWhiteSpace(quoteException.TemplateCustomErrors) == false)
                    {
                        Messages += Environment.NewLine + quoteException.TemplateCustomErrors;
                    }
                }
                else if (ex.InnerException != null)
                {
                    sb.AppendLine();
                    sb.AppendLine($" -- Inner exception: {ex.InnerException.Message}");
                }
            }


            // Starts at the second level because the branches above already handled the first
            // inner exception.
            var iEx = ex.InnerException?.InnerException;
            while (iEx != null)
            {
                sb.AppendLine($"   -- Inner exception: {iEx.Message}");
                iEx = iEx.InnerException;
            }

            DetailMessage = sb.ToString();
        }

        /// <summary>
        /// The timer is paused while checking; when a run starts, GenerateQuoteAndUpdate re-enables
        /// it in its finally, otherwise it is re-enabled here. The call is not awaited, so the tick
        /// returns at once.
        /// </summary>
        private void TimerCheckUpdateView(object sender, EventArgs e)
        {
            m_Timer.IsEnabled = false;

            try
            {
                // All three must hold; any tick that skips the render re-enables the timer
                // straight away.
                if (LiveUpdates && GetUpdateRequired() && !IsBusy)
                {
                    // refresh
                    GenerateQuoteAndUpdate(suppressForm: true); //don't block the UI
                }
                else
                {
                    m_Timer.IsEnabled = true;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Acts only when the quote has ApprovalInfo: records that a PDF was generated, locks an
        /// unlocked revision on the UI thread, then saves the quote to the server. Quotes without
        /// ApprovalInfo are neither locked nor saved here.
        /// </summary>
        private void OnPdfOutput()
        {
            if (QuoteContext.ApprovalInfo != null)
            {
                QuoteContext.NotifyPDFGenerated();
                if (!QuoteContext.ApprovalInfo.RevisionLocked)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        //Lock the quote version with the server the first time it is output (no context update needed)
                        QuoteContext.LockVersion();
                    }));
                }
                Global.Session.SaveQuoteToServer(QuoteContext, null, true);
            }
        }

        private async Task SavePDFFormFieldsToQuote(RadFixedDocument doc, bool includeBlankFields)
        {
            //let the document gracefully finish being generated
            await Task.Yield();

            PDFFormProcessor.Processor pdfFormProcessor = new PDFFormProcessor.Processor();
            try
            {
                using (var memStream = new MemoryStream())
                {
                    var formatProvider = new PdfFormatProvider();
                    // Exports the viewer's document, including values typed into its fields, to
                    // PDF bytes with a 20-second limit so the processor can read the fields back.
                    formatProvider.Export(doc, memStream, TimeSpan.FromSeconds(20));
                    memStream.Seek(0, SeekOrigin.Begin);

                    var formFieldEntries = pdfFormProcessor.GetFormFieldEntries(memStream, includeBlankFields);

                    foreach (var formItem in formFieldEntries)
                    {
                        if (formItem.Value != null)
                        {
                            // Invalid XML characters are stripped from values and names because
                            // the quote is later turned into XML by OutputToXML for rendering.
                            formItem.Value = formItem.Value.RemoveInvalidXmlChars();
                        }
                        // Each entry is written through SetFormItemValue under its cleaned name,
                        // so two fields whose names differ only in stripped characters write to
                        // the same item.
                        QuoteContext.SetFormItemValue(formItem.Name.RemoveInvalidXmlChars(), formItem.Value);
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        #endregion
    }
}
