/*
 * Handles the main window's ribbon and menu actions: publishing the active quote as a portal link
 * and emailing it, switching company admin pages, developer tools, lead windows, admin dialogs,
 * and the logout and close sequences. thread_Publish does the upload on its calling thread and
 * queues every UI step on the application dispatcher. It then either hands a plain-text message to
 * the default mail client over MAPI or opens the SMTP email editor. DoLogout and OnClosing both
 * depend on CheckLogout and both publish UserLogoutEvent. The _mcpServer field is shared by the
 * MCP start handler, which creates it, and OnClosing, which disposes it.
 */
using Quoter.ExceptionViewer;
using Quoter.ImportExport.Prices;
using Quoter.ImportExport.TransferFile;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Media.Imaging;
using Velopack;
using Velopack.Sources;
using System.Windows.Controls.Primitives;
using SecCom;
using System.Dynamic;
using SytaBex;
using Quoter.QuoteDocumentView;
using Quoter.CompanyAdmin.New.Models;
using Quoter.Events;
using Quoter.TemplateDebugging;
using System.Windows.Threading;
using QuoteTemplateGenerator;
using DataObjects;
using ZstdSharp;
using System.ServiceModel.Description;
using System.Speech.Synthesis;
using Quoter.Report.RadReports;
using Quoter.Report.RadReports.CustomReport;
using SytaBex.Models.Reports;
using System.Windows.Documents;
using String = System.String;
using Quoter.Security;
using Quoter.Leads;
using Velopack.Locators;
using System.Windows.Documents.DocumentStructures;
using System.Speech.Recognition;
using System.ServiceModel;
using System.Windows.Media.Animation;

namespace Quoter
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : RadWindow
	{
        /// <summary>
        /// Expects p to be a Tuple of the PDF path and the notification to update. Any other
        /// argument leaves tup null, and the Item1 read then throws.
        /// </summary>
        private void thread_Publish(object p)
        {
            Tuple<string, NotificationMessage> tup = p as Tuple<string, NotificationMessage>;
            string inputPDFfile = tup.Item1;
            NotificationMessage msg = tup.Item2;

            // Reads the whole PDF into memory and publishes it with the active quote and the
            // client's email. The returned value becomes the last path segment of the portal link.
            string tinyUrl = Global.Session.PublishQuote(Global.DocManager.ActiveQuote, File.ReadAllBytes(inputPDFfile), Global.DocManager.ActiveQuote.Client.Email);
            var formattedLink = $"{Global.Session.Service.Endpoint.Address.Uri.Scheme}://{Global.Session.Service.Endpoint.Address.Uri.Authority}/Portal/Client/FollowLink/{tinyUrl}";
            // Everything from here on touches WPF objects or shared globals, so it runs as one
            // dispatcher item rather than on the publishing thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Both mail branches read the link from this object, so they build the same link.
                var z = new
                {
                    tinyUrl = formattedLink
                };

                // Starts true and becomes false on the first failed check below. The messages
                // thrown are never shown; they only route control to the catch.
                bool validEmail = true;
                // The settings are dynamic. A missing member, such as _Valid, throws when it is
                // read inside the try below, so it also counts as an invalid setup. An exception
                // from GetSMTPSettings itself is outside the try.
                dynamic settings = Global.OfflineManager.GetSMTPSettings(Global.User.idUser, Global.Session.UniqueCompanyID);
                try
                {
                    if (settings._Valid == false) throw new Exception("Please set up your SMTP settings by clicking on the 'User' button in the tool bar.");
                    if (String.IsNullOrEmpty(settings.Host)) throw new Exception("SMTP host value has not been set.");
                    if (settings.Port == 0) throw new Exception("SMTP port has not been set.");
                    // SMTP is used only when a valid flag, host, non-zero port and the
                    // EmailCumulusTemplate resource are all present. Any one missing switches to
                    // the MAPI fallback.
                    if (string.IsNullOrEmpty(Global.Package.GetResourceText("EmailCumulusTemplate", qtPackageResource.PackageResouceType.System ))) throw new Exception("No email template defined.");
                }
                catch (Exception ex)
                {
                    validEmail = false;
                }
                if (!validEmail)
                {
                    // The body is written with <br> markers and the placeholders filled in order:
                    // salutation and contact name, client name, link, then the user's first name
                    // and surname.
                    string sBody = String.Format("{0} {1} <br><br>Please follow this link to retrieve your quotation for {2}.<br><br>{3}<br><br>Kindest Regards<br><br>{4} {5}",
                        Global.DocManager.ActiveQuote.Client.Salutation,
                        Global.DocManager.ActiveQuote.Client.ContactName,
                        Global.DocManager.ActiveQuote.Client.ClientName,
                        z.tinyUrl,
                        Global.User.FirstName, Global.User.Surname);
                    // Converts the markers into plain line breaks, so each <br><br> becomes a
                    // blank line in the text handed to the mail client.
                    sBody = sBody.Replace("<br>", Environment.NewLine);
                    string sSubject = String.Format("{0} quotation from {1} {2}", Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System), Global.User.FirstName, Global.User.Surname);


                    // Falls back to the default mail client through MAPI. The message only gets a
                    // recipient, a subject and this body, with no attachment.
                    SendFileTo.MAPI m = new SendFileTo.MAPI();
                    m.AddRecipientTo(Global.DocManager.ActiveQuote.Client.Email);
                    // We use the dispatcher to publish the request
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Queued as a new dispatcher item, so it runs after the current callback
                        // finishes, including the "Done" assignment at its end.
                        m.SendMail(sSubject, sBody);
                    })); ;
                }
                else
                {
                    // Only failures while building the conversion and the editor model reach this
                    // catch. The queued editor callback runs later, outside this try.
                    try
                    {
                        // Format email using our configured email editor
                        var templateConversion = new Quoter.Email.EmailTemplateConversion(Global.DocManager.ActiveQuote);
                        // This model drives the editor window: the sender address comes from the
                        // current user and the recipient from the quote's client.
                        var emailContext = new Quoter.Email.EmailEditorModel();
                        emailContext.EditorMode = Quoter.Email.EmailEditorModel.EmailEditorMode.SendEmail;
                        // No attachment is set, so the client gets the link rather than the PDF.
                        emailContext.AttachmentPath = String.Empty;
                        emailContext.EmailFrom = Global.User.Email;
                        emailContext.EmailTo = Global.DocManager.ActiveQuote.Client.Email;
                        emailContext.Quote = Global.DocManager.ActiveQuote;
                        emailContext.Subject = String.Format("Quote from {0}", Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System));

                        // The editor dialog is queued as a separate dispatcher item, so the "Done"
                        // set at the end of the outer callback is applied first.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The body is the company's link template with the quote's link filled in
                            emailContext.DocumentXaml = templateConversion.GetOutputXaml("EmailCumulusTemplate", z.tinyUrl);

                            // View email; the editor sends it over SMTP
                            var emailEditor = new Quoter.Email.EmailEditorWindow();
                            // The editor binds to the prepared model, which includes the XAML body
                            // filled in just above.
                            emailEditor.DataContext = emailContext;
                            // Blocks inside the queued dispatcher item until the user closes the
                            // editor.
                            emailEditor.ShowDialog();
                        }));
                    }
                    catch (Exception xept)
                    {
                        // Reports the failure as a session notification instead of letting it
                        // escape the dispatcher callback.
                        Global.Session.AddNotification(new NotificationMessage("Unable to Send", "Couldn't format SMTP email: " + xept.Message));
                    }
                }
                // Runs in both branches as soon as the mail step is queued, not when the mail is
                // actually sent.
                msg.Detail = "Done";
            }));
        }

        /// <summary>
        /// Expects UserState to be an object array of the notification, the PDF path and the
        /// MailMessage, in that order. Any other state is ignored.
        /// </summary>
        private void mail_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            object[] param = e.UserState as object[];

            if (param != null)
            {
                NotificationMessage msg = param[0] as NotificationMessage;
                // A null Error means the asynchronous send succeeded. Otherwise the error text is
                // appended, for example "Email sending failed (Failure sending mail.)".
                if (e.Error == null)
                {
                    msg.Detail = "Email successfully sent.";
                }
                else
                {
                    msg.Detail = String.Format("Email sending failed ({0})", e.Error.Message);
                }
                try
                {
                    // The attachments are disposed before the delete because an attachment opened
                    // from a file path holds that file open. Deleting it first could fail on the
                    // locked file.
                    System.Net.Mail.MailMessage mailmsg = param[2] as System.Net.Mail.MailMessage;
                    foreach (System.Net.Mail.Attachment attachment in mailmsg.Attachments)
                    {
                        attachment.Dispose();
                    }
                    // Any failure in this cleanup, including a null MailMessage, is swallowed, so
                    // a leftover temporary PDF never changes the reported result.
                    File.Delete(param[1].ToString());
                }
                catch (Exception)
                {
                    // not really important just to make sure that the pdf file is deleted after we have finished
                }
            }
        }
        /// <summary>
        /// Opens the server settings dialog modally, with no owner set.
        /// </summary>
        private void ribbonCompanyAdmin_ServerSettings(object sender, RoutedEventArgs e)
        {
            Quoter.ServerSettings.ServerSettingsDialog d = new ServerSettings.ServerSettingsDialog();
            d.ShowDialog();
        }

        /// <summary>
        /// Opens the chart test dialog modally.
        /// </summary>
        private void ribbonDev_Org(object sender, RoutedEventArgs e)
        {
            Quoter.TestArea.TelChart.TestChartTest testChart = new TestArea.TelChart.TestChartTest();
            testChart.ShowDialog();
        }

        /// <summary>
        /// Unlike the other page handlers, this one checks none of the four toggles, since the org
        /// chart page has none among them.
        /// </summary>
        private void ribbonCompanyAdmin_OrgChartView(object sender, RoutedEventArgs e)
        {
            // The company admin view chooses its page from the published PageSelection value. The
            // toggles below only mirror that choice.
            Global.EventAggregator.GetEvent<CompanyAdminViewSelect>().Publish(CompanyAdminViewModel.PageSelection.OrgChart);
            rbnToggle_CompanyAdmin_ViewCompanyList.IsChecked = false;
            rbnToggle_CompanyAdmin_ViewTargets.IsChecked = false;
            rbnToggle_CompanyAdmin_Security.IsChecked = false;
            rbnToggle_CompanyAdmin_Teams.IsChecked = false;
        }

        /// <summary>
        /// Each page handler checks its own toggle and unchecks the other three by hand. Adding a
        /// page means updating all five handlers.
        /// </summary>
        private void ribbonCompanyAdmin_CompanyListView(object sender, RoutedEventArgs e)
        {
            Global.EventAggregator.GetEvent<CompanyAdminViewSelect>().Publish(CompanyAdminViewModel.PageSelection.CompanyAdmin);
            rbnToggle_CompanyAdmin_ViewCompanyList.IsChecked = true;
            rbnToggle_CompanyAdmin_ViewTargets.IsChecked = false;
            rbnToggle_CompanyAdmin_Security.IsChecked = false;
            rbnToggle_CompanyAdmin_Teams.IsChecked = false;
        }

        private void ribbonCompanyAdmin_TargetView(object sender, RoutedEventArgs e)
        {
            Global.EventAggregator.GetEvent<CompanyAdminViewSelect>().Publish(CompanyAdminViewModel.PageSelection.Targets);
            rbnToggle_CompanyAdmin_ViewCompanyList.IsChecked = false;
            rbnToggle_CompanyAdmin_ViewTargets.IsChecked = true;
            rbnToggle_CompanyAdmin_Security.IsChecked = false;
            rbnToggle_CompanyAdmin_Teams.IsChecked = false;
        }

        private void ribbonCompanyAdmin_SecurityView(object sender, RoutedEventArgs e)
        {
            Global.EventAggregator.GetEvent<CompanyAdminViewSelect>().Publish(CompanyAdminViewModel.PageSelection.Security);
            rbnToggle_CompanyAdmin_ViewCompanyList.IsChecked = false;
            rbnToggle_CompanyAdmin_ViewTargets.IsChecked = false;
            rbnToggle_CompanyAdmin_Security.IsChecked = true;
            rbnToggle_CompanyAdmin_Teams.IsChecked = false;
        }

        private void ribbonCompanyAdmin_TeamsView(object sender, RoutedEventArgs e)
        {
            Global.EventAggregator.GetEvent<CompanyAdminViewSelect>().Publish(CompanyAdminViewModel.PageSelection.Teams);
            rbnToggle_CompanyAdmin_ViewCompanyList.IsChecked = false;
            rbnToggle_CompanyAdmin_ViewTargets.IsChecked = false;
            rbnToggle_CompanyAdmin_Security.IsChecked = false;
            rbnToggle_CompanyAdmin_Teams.IsChecked = true;
        }

        /// <summary>
        /// Flips the exception viewer between visible and collapsed.
        /// </summary>
        private void ribbonDev_ToggleExceptions(object sender, RoutedEventArgs e)
        {
            // Quick hack to display the exception window
            exceptionViewerControl.Visibility = (exceptionViewerControl.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
            // A marker exception is added each time the viewer is shown, so it gains one entry per
            // opening.
            if (exceptionViewerControl.Visibility == Visibility.Visible)
                ExceptionViewManager.AddException(new Exception("Showing Exception View"));
        }

        /// <summary>
        /// The already-running check stops a second server from being started. Otherwise any
        /// earlier instance is disposed and a new one is created.
        /// </summary>
        private void ribbonDev_StartMcpServer_Click(object sender, RoutedEventArgs e)
        {
            if (_mcpServer != null && _mcpServer.IsRunning)
            {
                MessageBox.Show($"MCP server is already running on port {_mcpServer.Port}.", "MCP Server", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Clean up any prior failed attempt
            _mcpServer?.Dispose();
            // Clearing the field means a failed attempt below leaves no half-started host, and the
            // next click starts fresh.
            _mcpServer = null;

            // A port of zero or less is treated as a failed start. The catch then disposes the
            // host and resets the field, so the button stays usable for a retry.
            try
            {
                _mcpServer = new MCP.McpServerHost();
                _mcpServer.Start();

                // Verify the server actually bound to a port
                if (_mcpServer.Port <= 0)
                    throw new InvalidOperationException("Server started but reported an invalid port.");

                // Write connection info file for external tooling
                _mcpServer.WriteConnectionInfo();

                Logger.Info($"MCP Template Server started on port {_mcpServer.Port}");
                // After a successful start the button is disabled and relabelled with the bound
                // port, for example "MCP Server (port 5123)".
                ribbonDev_StartMcpServer.IsEnabled = false;
                ribbonDev_StartMcpServer.Content = $"MCP Server (port {_mcpServer.Port})";
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to start MCP Template Server");
                _mcpServer?.Dispose();
                _mcpServer = null;
                MessageBox.Show("Failed to start MCP server: " + ex.Message, "MCP Server", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Menu logout asks about unsaved changes and returns to the login window instead of
        /// exiting.
        /// </summary>
        internal void menuLogout_Click(object sender, RoutedEventArgs e)
        {
            DoLogout(true, false);
        }

        /// <summary>
        /// CheckLogout returning true stops the logout. With checkForChanges false the logout
        /// always goes ahead. exitAfterLogout only shapes the CheckLogout call, and a login window
        /// is shown either way.
        /// </summary>
        internal void DoLogout(bool checkForChanges, bool exitAfterLogout, string? loginWindowMessage = null)
        {
            if (!checkForChanges || !CheckLogout(!exitAfterLogout, exitAfterLogout))
            {
                // Only windows owned directly by this window's host are closed. Windows owned by
                // those windows are not touched here.
                Window host = Window.GetWindow(this);
                foreach (Window win in Application.Current.Windows)
                {
                    if (win.Owner == host) win.Close();
                }
                // Session state is cleared before UserLogoutEvent is published, so subscribers see
                // the logged-out globals.
                Global.DocManager.Quotes.Clear();
                Global.CurrentSecurity = null;
                Global.TeamID = null;
                Global.IntegrationManager.SQLiteDBCache.CancelRefresh();
                // The lead pool manager is disposed and cleared only when it exists, so logging
                // out twice is harmless here.
                if (Global.LeadPoolManager != null)
                {
                    Global.LeadPoolManager.Dispose();
                    Global.LeadPoolManager = null;
                }

                Global.Session.CompanyID = 0;
                Global.Session.UniqueCompanyID = null;
                Global.EventAggregator.GetEvent<UserLogoutEvent>().Publish();

                Quoter.Login loginWindow = new Quoter.Login();
                // The optional message is passed to the login window only when it contains
                // non-whitespace text.
                if (!String.IsNullOrWhiteSpace(loginWindowMessage))
                {
                    loginWindow.SetMessage(loginWindowMessage);
                }
                loginWindow.Show();
                // Closing this window goes through OnClosing. That calls CheckLogout again and
                // publishes UserLogoutEvent a second time.
                this.Close();
            }
        }

        private void ribbonExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks that come from a RadMenuItem inside the button are ignored. Only a click on
            // the button itself cancels the cache refresh and closes the window.
            if ((e.OriginalSource as RadMenuItem) == null)
            {
                Global.IntegrationManager.SQLiteDBCache.CancelRefresh();
                this.Close();
            }
        }

        /// <summary>
        /// Refreshes the product view, stores the checkbox state and reapplies the tree filter with
        /// the lower-cased filter text.
        /// </summary>
        private void checkShowDiscontinued_Checked(object sender, RoutedEventArgs e)
        {
            this.prodView.Refresh();
            CheckBox cb = sender as CheckBox;
            // An indeterminate (null) checkbox state counts as false.
            VM.ShowDiscontinued = cb.IsChecked.GetValueOrDefault();
            VM.ProdTreeMaster.Filter(VM.ProductFilter.ToLower(), VM.ShowDiscontinued, null);
        }

        /// <summary>
        /// Leads need the server, so offline mode shows a warning and returns before any window is
        /// created.
        /// </summary>
        private void ribbonLeads_New_Click(object sender, RoutedEventArgs e)
        {
            if (Global.Session.OfflineMode)
            {
                _ = MessageBox.Show("Leads unavailable in Offline Mode", "Leads", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The window is owned by the window that hosts the main window, so it stays above it
            // while shown modally.
            var lw = new LeadCreationWindow() { Owner = Global.TheMainWindow.ParentOfType<Window>() };

            lw.Assignment = LeadCreationWindow.LeadWindowAssignment.CanAssign;
            lw.WindowMode = LeadCreationWindow.LeadWindowMode.Create;

            lw.ShowDialog();
        }

        private void ribbonLeads_Pool_Click(object sender, RoutedEventArgs e)
        {
            if (Global.Session.OfflineMode)
            {
                _ = MessageBox.Show("Leads unavailable in Offline Mode", "Leads", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Uses the same offline guard and owner as lead creation, without any mode settings.
            var lw = new LeadPoolWindow() { Owner = Global.TheMainWindow.ParentOfType<Window>() };

            lw.ShowDialog();
        }
        /// <summary>
        /// Returning false cancels the close. The MCP server shutdown, the settings save and the
        /// closing of child windows all happen before CheckLogout decides, so they take effect even
        /// when the close is cancelled.
        /// </summary>
        protected override bool OnClosing()
        {
            // Shut down MCP server if running
            _mcpServer?.Dispose();
            _mcpServer = null;

            Properties.QuoterSettings.Settings.ProductListViewMode = VM.ProductViewStyleSelectedIndex;
            Properties.QuoterSettings.Settings.ProductTreeSortMode = VM.ProductTreeSortSelectedIndex;
            if (LivePDFViewWindow != null) LivePDFViewWindow.Close();
            if (TemplateDebugWindow != null) TemplateDebugWindow.Close();
            if (DesignerLivePDFViewWindow != null) DesignerLivePDFViewWindow.Close();
            // CheckLogout(false, true) returns true to keep the window open, so its negation is
            // the close permission.
            var canClose = !CheckLogout(false, true);
            if (canClose)
            {
                Global.EventAggregator.GetEvent<UserLogoutEvent>().Publish();
                // The aggregator is kept: the subscriptions made once at start (cq:// pipe,
                // realtime bridge, document manager) must still work after the next login. This
                // window's own handlers on the globals are dropped.
                Global.DocManager.ActiveDocChanged -= OnActiveDocChange;
                // These handlers are removed only when the close goes ahead, so a cancelled close
                // keeps the window wired to the document manager and the package.
                Global.Package.SavePackageFailed -= OnSavePackageFailed;
                foreach (var token in _subscriptionTokens) token.Dispose();
                // The list is cleared after disposing each token, so a later OnClosing call does
                // not dispose them again.
                _subscriptionTokens.Clear();
                return base.OnClosing();
            }
            return canClose;
        }

        private void ribbonAdmin_SetupNotes(object sender, RoutedEventArgs e)
        {
            SetupNotes setupNotesDialog = new SetupNotes();
            setupNotesDialog.Owner = Global.TheMainWindow.ParentOfType<Window>();
            setupNotesDialog.ShowDialog();
            // The notes are saved only when the dialog returns true. The badge is refreshed right
            // after, so it matches the saved text.
            if (setupNotesDialog.DialogResult == true)
            {
                var setupNotes = setupNotesDialog.textContent.Document.CurrentSnapshot.GetText();
                Global.Package.SetResourceText("SetupNotes", qtPackageResource.PackageResouceType.System, setupNotes);
                UpdateSetupNotesBadge();
            }
        }

        /// <summary>
        /// Hides the badge when the stored notes are null, empty or whitespace, and shows it
        /// otherwise.
        /// </summary>
        private void UpdateSetupNotesBadge()
        {
            string content = Global.Package.GetResourceText("SetupNotes", qtPackageResource.PackageResouceType.System);
            var shouldHide = String.IsNullOrWhiteSpace(content);
            badgeSetupNotes.Visibility = shouldHide ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The dialog edits a new empty definition and is given a save delegate. Saving therefore
        /// goes through VM.ReporFrameVM.AddNewCustomReport with the same object the dialog is bound
        /// to.
        /// </summary>
        private void ribbonReports_CreateCustom( object sender, RoutedEventArgs e)
        {
            ReportEditDefinition reportObject = new ReportEditDefinition();
            CreateEditCustomReport dlg = new CreateEditCustomReport();
            dlg.Owner = Global.TheMainWindow.ParentOfType<Window>();
            dlg.DataContext = reportObject;
            dlg.SaveErrorHeader = "Unable to create custom report";
            dlg.SaveAsync = () => VM.ReporFrameVM.AddNewCustomReport(reportObject);
            dlg.ShowDialog();

        }

        /// <summary>
        /// Opens the price import dialog modally, owned by the main window's host window.
        /// </summary>
        private void ribbonAdmin_PriceUpdate(object sender, RoutedEventArgs e)
        {
            var w = new PriceImportDialog() { Owner = Global.TheMainWindow.ParentOfType<Window>() };
            w.ShowDialog();
        }

        private void ribbonAdmin_CustomPropertyEditor(object sender, RoutedEventArgs e)
        {
            // Opens the additional property import window modally, with the same owner.
            var w = new ImportExport.AdditionalProperties.AdditionalPropertyImportWindow() { Owner = Global.TheMainWindow.ParentOfType<Window>() };
            w.ShowDialog();
        }

        /// <summary>
        /// Opens the transfer file export window modally, with the same owner.
        /// </summary>
        private void ribbonAdmin_Export_To_Dump(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var w = new TransferFileExportWindow() { Owner = Global.TheMainWindow.ParentOfType<Window>() };
            w.ShowDialog();
        }
    }
}
