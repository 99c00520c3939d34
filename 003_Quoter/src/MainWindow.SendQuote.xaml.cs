/*
 * Turns the active quote into a PDF and delivers it from the ribbon. The email handler checks the
 * license, validation and client address, saves the quote when the current user owns it, and
 * fetches any missing client attachments before re-entering itself. It then picks a quote
 * template, builds the PDF on a worker task in the temp folder, and hands it to a MAPI mail popup
 * or to the SMTP email editor window, both shown through the dispatcher. The Send on Air handler
 * builds the PDF the same way with the first template, then starts a new thread on thread_Publish
 * with the file path and its progress notification.
 */
using SecCom;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Quoter.Email;

namespace Quoter
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : RadWindow
  {
    // MAIN WINDOW STUFF
    private async void ribbonEmail_Quote_Click(object sender, RoutedEventArgs e)
    {
      string sTemplate;
      // The click may come from the split button or from an element inside its dropdown; in that
      // case the parent button is found so its dropdown can be closed.
      Telerik.Windows.Controls.RadRibbonSplitButton button = e.OriginalSource as RadRibbonSplitButton;

      if (button == null)
      {
        button = HelperFunctions.TryFindParent<RadRibbonSplitButton>(e.OriginalSource as DependencyObject);
        if (button != null) button.IsOpen = false;
      }

      if (Global.CompanyLicenseExpired)
      {
        MessageBox.Show("Your company license has expired - quote generation features disabled.", "License Expired", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      if (Global.DocManager.ActiveQuote == null) return;
      // Any result above zero stops the send, with nothing shown here.
      if (Global.DocManager.ActiveQuote.FullValidation() > 0) return;

      if (Global.DocManager.ActiveQuote.Client.Email == null || Global.DocManager.ActiveQuote.Client.Email.Length == 0)
      {
        MessageBox.Show("Please provide an email address for this client before attempting to email the quote.", "Email Address Needed", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      // Only quotes owned by the logged-in user are saved to the server before sending.
      if (Global.DocManager.ActiveQuote.idUser == Global.User.idUser)
      {
        // its a quote that was this users quote
        Global.Session.SaveQuoteToServer(Global.DocManager.ActiveQuote, null, true);
      }

      // download any attachments
      var pendingAttachmentsToDownload = Global.DocManager.ActiveQuote.Attachments.Count(a => a.SendToClient && !System.IO.File.Exists(a.LocalFile));
      // Counts attachments marked SendToClient whose local file is missing. For example, 2 missing
      // files give "2 files required... please wait", and this call returns early. After a
      // successful download the handler runs again from the top with the same sender and args,
      // repeating the license, validation and save steps.
      if (pendingAttachmentsToDownload > 0)
      {
        var notification = new NotificationMessage("Downloading Attachments for Sending", $"{pendingAttachmentsToDownload} files required... please wait");
        Global.Session.AddNotification(notification);
        Global.DocManager.ActiveQuote.DownloadAttachmentsForSending(result =>
        {
          // Only a boxed true counts as success. Any other result, null included, keeps the
          // notification up with an error detail before it is removed.
          if (result is bool success && success)
          {
            notification.Remove();

            // done, email the quote now
            ribbonEmail_Quote_Click(sender, e);
          }
          else
          {
            notification.Detail = "An error occurred downloading an attachment.";
            notification.RemoveAfter(10);
          }
        });

        return;
      }

      // Set only after every early return above, so those exits leave the cursor unchanged.
      System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.AppStarting;

      sTemplate = "";
      string sFilename = "";
      bool bSmtpMode = false;

      // A direct click on the split button leaves sFilename empty and bSmtpMode false, so the
      // first template is used with MAPI. A menu item supplies the template name in its Tag, and a
      // header of "SMTP" switches to SMTP sending.
      button = e.OriginalSource as RadRibbonSplitButton;
      if (button != null)
      {

      }
      else
      {
        RadMenuItem menuItem = e.OriginalSource as RadMenuItem;
        if (menuItem != null)
        {
          sFilename = menuItem.Tag.ToString();
          if (menuItem.Header.Equals("SMTP")) bSmtpMode = true;
        }
      }

      // cycle all the templates and find a quote template
      for (int i = 0; i < Global.Package.Count; i++)
      {
        qtPackageResource pack = Global.Package.GetAt(i);

        if (pack.Type == qtPackageResource.PackageResouceType.QuoteTemplate)
        {
          // An empty sFilename takes the first QuoteTemplate. Otherwise the name must match. If
          // nothing matches, sTemplate stays empty.
          if ((sFilename.Length == 0) || (sFilename == pack.Name))
          {
            sTemplate = pack.FilePath;
            break;
          }
        }
      }

      // Runs on the UI thread before the worker starts, so summaries are computed before the quote
      // is output to XML.
      Global.DocManager.ActiveQuote.CalcSummaries();

      // generate the quote; a failure comes back here, on the UI thread, to the catches below
      try
      {
        // Awaiting the task brings any exception thrown inside it back here, to the catches at the
        // end of the method.
        await Task.Run(async () =>
        {
          qtQuote quote = Global.DocManager.ActiveQuote;
          try
          {
            quote.BusyGeneratingQuote = true;
            var sTempXml = await quote.OutputToXML();

            // generate the quote to a document in temp folder
            var sOutputPDFQuotationPath = $"{Global.QuoteTempFolder}\\{quote.QuoteNumber}.pdf";
            // The name comes from the temp folder and the quote number, so a quote numbered Q100
            // always writes to the same Q100.pdf. Any earlier copy is removed first.
            HelperFunctions.TryDeleteTempFile(sOutputPDFQuotationPath);

            QuoteFileCreator quoteCreator = new QuoteFileCreator();
            quoteCreator.SetQuote(quote);

            // FileMode.Create truncates an existing file. FileShare.Read lets other readers open
            // the PDF while it is being written.
            using (var outStream = System.IO.File.Open(sOutputPDFQuotationPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read))
            {
              // When generation returns false, both mail paths are skipped and control falls
              // through to deleting the temp XML.
              if (await quoteCreator.GenericGenerateQuote(sTempXml, sTemplate, outStream, ".pdf", false, false, 0))
              {
                // The stream is flushed and closed here so the PDF is complete on disk before it
                // is attached.
                outStream.Flush();
                outStream.Close();

                // send it to the client via email
                try
                {
                  if (!bSmtpMode)
                  {
                    string sBody = string.Format("{0} {1} <br><br>Please find attached your quotation for {2}.<br><br>Kindest Regards<br><br>{3} {4}",
                                quote.Client.Salutation,       // 0
                                quote.Client.ContactName,      // 1 
                                quote.Client.ClientName,       // 2
                                Global.User.FirstName,         // 3
                                Global.User.Surname);          // 4
                    // The body is built with <br> markers, and these become newlines for the MAPI
                    // message body.
                    sBody = sBody.Replace("<br>", System.Environment.NewLine);

                    string sSubject = string.Format("{0} quotation from {1} {2}",
                            Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System),
                            Global.User.FirstName,
                            Global.User.Surname);

                    // Invoke is synchronous, so the worker waits until this delegate, including
                    // the mail popup call, has finished on the UI thread.
                    this.Dispatcher.Invoke(() =>
                    {
                      SendFileTo.MAPI mapi = new SendFileTo.MAPI();

                      mapi.AddRecipientTo(quote.Client.Email);
                      mapi.AddAttachment(sOutputPDFQuotationPath);

                      // add any attachments
                      foreach (var attachment in quote.Attachments.Where(a => a.SendToClient))
                      {
                        // An attachment whose prepared path comes back null is left out.
                        var path = attachment.PrepareEmailAttachment();
                        if (path != null) mapi.AddAttachment(path);
                      }

                      mapi.SendMailPopup(sSubject, sBody, false);
                    });
                  }
                  else
                  {
                    // use smtp mail sending
                    dynamic smtpSettings = Global.OfflineManager.GetSMTPSettings(Global.User.idUser, Global.Session.UniqueCompanyID);

                    // Setting checks throw into the catch below, which reports them as a
                    // notification instead of a message box, so they never reach the outer
                    // catches.
                    try
                    {
                      // validate smtp settings
                      if (smtpSettings._Valid == false)
                      {
                        throw new Exception("Please set up your SMTP settings by clicking on the 'User' button in the tool bar.");
                      }

                      if (string.IsNullOrEmpty(smtpSettings.Host))
                      {
                        throw new Exception("SMTP host value has not been set.");
                      }

                      if (smtpSettings.Port == 0)
                      {
                        throw new Exception("SMTP port has not been set.");
                      }

                      Email.EmailTemplateConversion templateConversion = new Email.EmailTemplateConversion(quote);
                      EmailEditorModel emailContext = new EmailEditorModel();
                      emailContext.EditorMode = EmailEditorModel.EmailEditorMode.SendEmail;

                      // The generated PDF is always the first attachment, followed by each client
                      // attachment with a prepared path. AttachmentPath also points at the PDF.
                      emailContext.Attachments.Add(new Email.EmailEditorAttachment(sOutputPDFQuotationPath, null, null));
                      foreach (var attachment in quote.Attachments.Where(a => a.SendToClient))
                      {
                        var path = attachment.PrepareEmailAttachment();
                        if (path != null) emailContext.Attachments.Add(new Email.EmailEditorAttachment(path, null, null));
                      }
                      emailContext.AttachmentPath = sOutputPDFQuotationPath;
                      emailContext.EmailFrom = Global.User.Email;
                      emailContext.EmailTo = quote.Client.Email;
                      emailContext.Quote = quote;
                      emailContext.Subject = $"Quote from {Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System)}";
                      // The editor opens with a body converted from the "EmailTemplate" resource
                      // for this quote.
                      emailContext.DocumentXaml = templateConversion.GetOutputXaml("EmailTemplate", "");

                      // The window is created on the UI thread and owned by the main window.
                      // ShowDialog blocks there until the window closes, and the worker waits for
                      // it.
                      this.Dispatcher.Invoke(() =>
                      {
                        var wnd = new Email.EmailEditorWindow();
                        wnd.DataContext = emailContext;
                        wnd.Owner = Global.TheMainWindow.ParentOfType<Window>();
                        wnd.ShowDialog();
                      });
                    }
                    catch (Exception ex)
                    {
                      Global.Session.AddNotification(new NotificationMessage("Unable to Send SMTP Mail", ex.Message));
                    }
                  }
                }
                catch (Exception ex)
                {
                  // Rethrown so the error leaves the worker and reaches the outer catches.
                  throw ex;
                }
              }
            }

            // Reached only when nothing above has thrown.
            HelperFunctions.TryDeleteTempFile(sTempXml);
          }
          catch (Exception ex)
          {
            throw ex;
          }
          finally
          {
            // The cursor was set to AppStarting before generation began. It is restored here on
            // every exit path, on the UI thread, after the busy flag is cleared.
            quote.BusyGeneratingQuote = false;
            this.Dispatcher.Invoke(() => System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow);
          }
        });
      }
      catch (QuoteFileCreator.QuoteFileCreatorException qfx)
      {
        // The message box puts the inner exception's message on a second line when there is one.
        // Only the inner exception is sent to the remote log.
        System.Windows.MessageBox.Show($"{qfx.Message}\n{(qfx.InnerException == null ? "" : qfx.InnerException.Message)}");
        Global.Session.RemoteLogTrace(qfx.InnerException);
      }
      catch (Exception ex)
      {
        System.Windows.MessageBox.Show(ex.Message);
        // Only the message is shown here, and the inner exception is what gets logged.
        Global.Session.RemoteLogTrace(ex.InnerException);
      }
    }

    /// <summary>
    /// Send on Air: the quote is generated to a PDF with the first quote template, as for email,
    /// and thread_Publish publishes it to the portal and mails the client the link.
    /// </summary>
    private void ribbonCumulus_Quote_Click(object sender, RoutedEventArgs e)
    {
      if (Global.CompanyLicenseExpired)
      {
        MessageBox.Show("Your company license has expired - quote generation features disabled.", "License Expired", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      qtQuote quote = Global.DocManager.ActiveQuote;
      if (quote == null) return;
      if (quote.FullValidation() > 0) return;

      string sTemplate = "";
      // There is no menu choice here, so the first QuoteTemplate in the package is always used. If
      // there is none, the template stays empty.
      for (int i = 0; i < Global.Package.Count; i++)
      {
        qtPackageResource pack = Global.Package.GetAt(i);
        if (pack.Type == qtPackageResource.PackageResouceType.QuoteTemplate)
        {
          sTemplate = pack.FilePath;
          break;
        }
      }

      quote.CalcSummaries();
      // The same notification object is passed on to thread_Publish, so later progress is reported
      // through it.
      NotificationMessage msg = new NotificationMessage("Send on Air", "Generating quote...");
      Global.Session.AddNotification(msg);

      // The task is not awaited. The handler returns at once, the cursor is left alone, and
      // generation continues in the background.
      Task.Run(async () =>
      {
        var sTempXml = await quote.OutputToXML();
        var sOutputPDFQuotationPath = $"{Global.QuoteTempFolder}\\{quote.QuoteNumber}.pdf";
        HelperFunctions.TryDeleteTempFile(sOutputPDFQuotationPath);

        QuoteFileCreator quoteCreator = new QuoteFileCreator();
        quoteCreator.SetQuote(quote);
        bool bGenerated;
        // The using block closes the stream before publishing, so the PDF is complete when the
        // thread reads it.
        using (var outStream = File.Open(sOutputPDFQuotationPath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
        {
          bGenerated = await quoteCreator.GenericGenerateQuote(sTempXml, sTemplate, outStream, ".pdf", false, false, 0);
        }
        // The temp XML is deleted whether or not generation succeeded.
        HelperFunctions.TryDeleteTempFile(sTempXml);

        // The path and notification travel together as the thread's start argument. On failure,
        // the notification's detail is updated and nothing is published.
        if (bGenerated)
          new System.Threading.Thread(thread_Publish).Start(Tuple.Create(sOutputPDFQuotationPath, msg));
        else
          msg.Detail = "Quote generation failed.";
      });
    }
  }
}
