/*
 * Edits an email in a rich text editor and either sends it over SMTP or saves it as a template.
 * When sending, the document is exported to HTML with inline styles. During that export each image
 * is written to a temporary .jpg and replaced by a cid: reference; these are collected in
 * linkedResources and linkedResourceFiles, attached to the HTML view, and deleted after sending.
 * The model field is set only by Window_DataContextChanged, which in template mode also fills the
 * field buttons whose labels are inserted into the text. Content changes mark the window dirty
 * only in template mode, and closing a dirty window asks whether to save.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.FormatProviders.Xaml;

namespace Quoter.Email
{
    /// <summary>
    /// Interaktionslogik für EmailEditorWindow.xaml
    /// </summary>
    public partial class EmailEditorWindow : Window
    {
        #region Private Fields
        /// <summary>
        /// Used only to make content IDs for embedded images, seeded from the current millisecond.
        /// </summary>
        private Random rand = new Random(DateTime.UtcNow.Millisecond);
        /// <summary>
        /// Assigned from DataContext in Window_DataContextChanged; the send, save and
        /// dirty-tracking handlers read it.
        /// </summary>
        internal EmailEditorModel model;
        /// <summary>
        /// Recreated on each send and filled by htmlSettings_ImageExporting while the document is
        /// exported.
        /// </summary>
        private List<LinkedResource> linkedResources;
        private List<string> linkedResourceFiles;
        /// <summary>
        /// Set by content changes in template mode and cleared by OnSaveClick; Window_Closing
        /// checks it before prompting.
        /// </summary>
        private bool isDirty = false;
        #endregion
        #region Constructor

        public EmailEditorWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handlers
        private void OnEmail_Send(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Wait;
                // Fresh lists on each attempt keep images from an earlier failed send from being
                // added again.
                linkedResources = new List<LinkedResource>();
                linkedResourceFiles = new List<string>();

                var htmlProvider = new Telerik.Windows.Documents.FormatProviders.Html.HtmlFormatProvider();
                var htmlSettings = new Telerik.Windows.Documents.FormatProviders.Html.HtmlExportSettings();
                htmlSettings.ImageExportMode = Telerik.Windows.Documents.FormatProviders.Html.ImageExportMode.InMemory;
                // Inline styles let the exported HTML keep its formatting without a separate
                // stylesheet.
                htmlSettings.StylesExportMode = Telerik.Windows.Documents.FormatProviders.Html.StylesExportMode.Inline;
                htmlProvider.ExportSettings = htmlSettings;
                
                // Process images embedded in the editor document and get html string
                htmlSettings.ImageExporting += htmlSettings_ImageExporting;
                // Export raises ImageExporting once per image, so the handler has to be attached
                // before this call. After it returns, both resource lists are complete and body
                // holds the cid: image sources.
                var body = htmlProvider.Export(radRichTextBox.Document);

                // Get smtp server settings
                dynamic adminSettings = Global.OfflineManager.GetSMTPSettings(
                    Global.Session.UserID,
                    Global.Session.UniqueCompanyID
                    );
                // Defaults used when a setting cannot be read. Each read below has its own try, so
                // one failing member access leaves only that value at its default.
                string username = string.Empty;
                string pass = string.Empty;
                bool authentication = true;
                // logged on user account id on SMTP server ...
                try
                {
                    username = adminSettings.UserName;
                }
                catch (Exception) { }
                // logged on user password on SMTP server ...
                try { pass = adminSettings.Password; } catch (Exception) { }
                // SMTP server authentication if it is needed.
                try { authentication = adminSettings.Authentication; } catch (Exception) { }

                // Host and Port are read without a guard, so a failure there goes to the outer
                // catch and is shown to the user.
                SmtpClient smtp = new SmtpClient();
                smtp.Host = adminSettings.Host;
                smtp.Port = (int)adminSettings.Port;
                smtp.Credentials = new NetworkCredential(username, pass);
                // With authentication off, the credentials set above are dropped and default
                // credentials are not used either.
                if (!authentication)
                {
                    smtp.UseDefaultCredentials = false;
                    smtp.Credentials = null;
                }
                if (CommonExtensions.ObjectExtensions.SafeToBool((object)adminSettings.UseSSL))
                {
                    smtp.EnableSsl = true;
                }

                // Create a new Message
                string[] recipients = model.EmailTo.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                MailMessage message = new MailMessage(adminSettings.EmailFrom, recipients[0], model.Subject, body);
                if (recipients.Length > 1)
                {
                    for (int index = 1; index < recipients.Length; index++)
                        message.CC.Add(recipients[index]);
                }

                var htmlType = new System.Net.Mime.ContentType("text/html");
                // Built from the same HTML body; it is AlternateViews[0], where the linked images
                // are added so their cid: references resolve.
                var htmlView = AlternateView.CreateAlternateViewFromString(body, htmlType);
                message.AlternateViews.Add(htmlView);
                message.IsBodyHtml = true;

                // BCC and CC from the model are added only when their toggles are checked.
                if (toggleBCC.IsChecked.GetValueOrDefault())
                {
                    message.Bcc.Add(model.BCC);
                }
                if (toggleCC.IsChecked.GetValueOrDefault())
                {
                    message.CC.Add(model.CC);
                }

                foreach (var resource in linkedResources)
                {
                    message.AlternateViews[0].LinkedResources.Add(resource);
                }

                // A file is attached only when AttachmentPath is set and the file exists; anything
                // else is skipped without a message.
                foreach (var attachment in model.Attachments)
                {
                    if (!string.IsNullOrEmpty(model.AttachmentPath) && File.Exists(attachment.FilePath))
                        message.Attachments.Add(new Attachment(attachment.FilePath));
                }

                smtp.Send(message);
                // Disposing the message releases the streams of attachments and linked resources,
                // which lets the temporary files be deleted below.
                message.Dispose();

                foreach (var resourceFile in linkedResourceFiles)
                {
                    HelperFunctions.TryDeleteTempFile(resourceFile);
                }
                // Every attachment path is passed for deletion, including files that were skipped
                // above.
                foreach (var file in model.Attachments)
                {
                    HelperFunctions.TryDeleteTempFile(file.FilePath);
                }
                // Write an audit for the sent email
                Global.Session.WriteAudit
                    (
                        new SytaBex.Models.AuditLog()
                        {
                            ActionType = SytaBex.Models.AuditLog.AuditActionType.EmailQuote,
                            Description = $"{model.TemplateName} for {model.Quote.QuoteNumber}.{model.Quote.Version} emailed to {model.EmailTo}",
                            DataKey = model.Quote.idQuote
                        }
                    );
                MessageBox.Show("Email sent successfully to " + model.EmailTo, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
            catch (Exception ex)
            {
                // Adds the inner exception's message, one level deep, so SMTP failures show their
                // underlying cause.
                var errorMessage = ex.Message;
                if (ex.InnerException != null)
                    errorMessage += " " + ex.InnerException.Message;

                MessageBox.Show(errorMessage, "Unable to Send Email", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                // Runs on success and failure, so the cursor is always restored.
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Called once per image during export. A temp file name is reserved, that file is deleted,
        /// and ".jpg" is appended to get a new path; the image bytes are written there. The src is
        /// then rewritten to a cid: reference using a random number in hex, so rand.Next() = 255
        /// gives "cid:FF". The file goes into both lists so it can be linked to the mail and
        /// deleted afterwards.
        /// </summary>
        void htmlSettings_ImageExporting(object sender, Telerik.Windows.Documents.FormatProviders.Html.ImageExportingEventArgs e)
        {

            // Generate tmp file name
            var file = Path.GetTempFileName();

            // Delete tmp file
            HelperFunctions.TryDeleteTempFile(file);

            // Edit tmp file name
            file += ".jpg";

            // Create a new file
            using (FileStream fs = File.Create(file))
            {
                var imageData = e.Image.GetBytes();
                // Add some information to the file.
                fs.Write(imageData, 0, imageData.Length);
                fs.Close();
            }

            // Create a content ID
            string contentId = rand.Next().ToString("X");

            // Set the ID in the image source attribute
            e.Src = "cid:" + contentId;

            // Create the linked resource
            linkedResources.Add(new LinkedResource(file) { ContentId = contentId });
            linkedResourceFiles.Add(file);

        }

        private void OnAttachment_Click(object sender, MouseButtonEventArgs e)
        {
            // Each attachment element's DataContext is its EmailEditorAttachment. Errors opening
            // the file are shown instead of thrown.
            EmailEditorAttachment attachment = (sender as FrameworkElement).DataContext as EmailEditorAttachment;
            try
            {
                CommonExtensions.StringExtensions.OpenFileInDefaultApp(attachment.FilePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The model is taken from DataContext here. Field buttons are built only in CreateTemplate
        /// mode; other modes leave the list empty.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            model = DataContext as EmailEditorModel;

            if (model.EditorMode == EmailEditorModel.EmailEditorMode.CreateTemplate)
            {
                List<dynamic> fieldList = new List<dynamic>();
                string[] fieldNames = new string[] {
                    //Client
                    "Client.ClientName",
                    "Client.ContactName",
                    "Client.Salutation",
                    "Client.Email",
                    "Client.PostalAddress",
                    "Client.PhysicalAddress",
                    "Client.Phone",
                    "Client.Fax",
                    "Client.Position",
                    "Client.AccountNumber",
                    "Client.Department",
                    "Client.TaxNumber",
                    "Client.CompanyRegNumber",
                    "Client.RegisteredName",
                    "Client.Website",
                    "Client.MobileNumber",
                    //User
                    "User.FirstName",
                    "User.Surname",
                    "User.FullName",
                    "User.Email",
                    "User.Cellphone",
                    "User.Fax",
                    "User.Position",
                    "User.BusinessPhone",
                    "User.BusinessEmail",
                    "User.BusinessAddress",
                    "User.ManagerFirstName",
                    "User.ManagerSurname",
                    "User.ManagerEmail",
                    "User.ManagerCellphone",
                    "User.ManagerBusinessPhone",
                    "User.ManagerPosition",
                    //Quote
                    "Quote.QuoteNumber",
                    "Quote.Version",
                    "Quote.QuoteNotes",
                    "Quote.PrivateNotes",
                    "Quote.Reference",
                    //Company
                    "Company.CompanyName",
                    "Company.CompanyAddress",
                    "Company.CompanyBankDetails",
                    "Company.TermsAndConditions"
                };
                // Each name is wrapped in an ExpandoObject with a ButtonLabel member, which
                // OnFieldAdd_Click reads back from the button's DataContext.
                foreach (var field in fieldNames)
                {
                    dynamic fieldObject = new ExpandoObject();
                    fieldObject.ButtonLabel = field;
                    fieldList.Add(fieldObject);
                }

                // Exactly one quick-link field is added, chosen by the integration style.
                if (Global.IntegrationManager.IntegrationStyle == Integration.IntegrationType.Pastel)
                {
                    dynamic fieldObject = new ExpandoObject();
                    fieldObject.ButtonLabel = "SendOnAir.QuickLink";
                    fieldList.Add(fieldObject);
                }
                else
                {
                    dynamic fieldObject = new ExpandoObject();
                    fieldObject.ButtonLabel = "Cumulus.QuickLink";
                    fieldList.Add(fieldObject);
                }

                this.listFieldButtons.ItemsSource = fieldList;
            }

        }

        private void OnFieldAdd_Click(object sender, RoutedEventArgs e)
        {
            dynamic buttonItem = ((Button)sender).DataContext;
            if (buttonItem != null)
            {
                // The label is inserted as plain text at the caret. Focus then returns to the
                // editor so typing can go on.
                radRichTextBox.Insert(buttonItem.ButtonLabel);
                radRichTextBox.Focus();
            }
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            // The document is stored as XAML in the model and in the package resource named by
            // EditorSettingName.
            XamlFormatProvider xamlProvider = new XamlFormatProvider();
            model.DocumentXaml = xamlProvider.Export(radRichTextBox.Document);
            Global.Package.SetResourceText(model.EditorSettingName, qtPackageResource.PackageResouceType.System, model.DocumentXaml);
            // Cleared before DialogResult is set, because setting it closes the window and
            // Window_Closing would otherwise prompt again.
            isDirty = false;
            this.DialogResult = true;
        }

        /// <summary>
        /// Cancel keeps the window open, Yes saves before closing, and No closes and discards the
        /// changes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isDirty)
            {
                var result = MessageBox.Show("The email template has changed. Would you like to save the template?", "Save Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (result == MessageBoxResult.Yes)
                {
                    // OnSaveClick does not use its arguments, so null is passed for both.
                    OnSaveClick(null, null);
                }
            }
        }

        #endregion

        /// <summary>
        /// Only template editing counts as a change; in send mode isDirty stays false, so closing
        /// never prompts.
        /// </summary>
        private void radRichTextBox_DocumentContentChanged(object sender, EventArgs e)
        {
            if (model != null)
                isDirty = model.EditorMode == EmailEditorModel.EmailEditorMode.CreateTemplate;
        }
    }
}
