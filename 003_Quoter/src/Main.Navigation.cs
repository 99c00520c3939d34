/*
 * Handles the main window's ribbon actions. It turns the active quote into output through an XSLT
 * template, either as a temp XML file or as a live PDF preview. It moves the quote between
 * statuses by way of stage moves and server saves, and opens admin dialogs. It publishes report
 * and company events, launches an exporter and passes it user details over a named pipe, and
 * checks for unsaved package changes before logout or close. Status handlers validate on the UI
 * thread, then move and save on background tasks, sending UI work back through the Dispatcher.
 * Shared state lives in the Global objects: active quote, session, user and package.
 */
using SytaBex.Models;
using Microsoft.Win32;
using Quoter.AdvancedCalculation.UI;
using Quoter.Events;
using Quoter.Extensions;
using Quoter.PriceListUI;
using Quoter.Report;
using Quoter.Services;
using Quoter.UtilityClasses;
using QuoteTemplateGenerator;
using QuoteTemplateGenerator.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Telerik.Windows.Controls;

namespace Quoter
{
    public partial class MainWindow : RadWindow
    {
        /// <summary>
        /// Returns null when the quote is null or the template path is empty. Otherwise it builds
        /// the quote's XML, runs it through Generator to get report-writer XML, and writes that to
        /// the temp folder as QuoteNumber-yyyyMMddHHmmss.siberix.xml. It then returns that path.
        /// Exceptions are not caught here and reach the caller.
        /// </summary>
        private async Task<string> GenerateSiberixXMLFromQuote(string quoteTemplate, qtQuote quote)
        {
            if (quote == null) return null;
            if (string.IsNullOrEmpty(quoteTemplate)) return null;

            try
            {
                // The busy flag is raised before any work, so the finally block clears it on both
                // success and failure.
                quote.BusyGeneratingQuote = true;
                // Summaries are calculated before the XML is output, so totals in the XML match
                // the current lines.
                quote.CalcSummaries();
                await quote.ResolveImages();

                // In offline mode the attachment download is skipped, and the XML uses only the
                // images already resolved.
                if (!Global.Session.OfflineMode)
                    await quote.DownloadImageAttachmentsForTemplate();

                string sTempXml = quote.OutputToXMLString();
                string tempFolder = Path.GetTempPath();
                // The stamp resolves to the second. Two calls for the same quote number within one
                // second get the same path, and the second write replaces the first file.
                string smallTimeStampString = DateTime.Now.ToString("yyyyMMddHHmmss");
                string xmlOutputFilePath = Path.Combine(tempFolder, quote.QuoteNumber + "-" + smallTimeStampString + ".siberix.xml");

                var imageService = new ImageService(quote);
                var resourceService = new ResourceService();
                var writerService = new OutputWriterService();
                var formService = new FormFieldValueService(quote);
                var calcMessageService = new CalcMessageService(quote);
                // All five services are built fresh for each call, and the image, form and
                // calc-message services are bound to this quote.
                var quoteGenerator = new Generator(imageService, resourceService, writerService, formService, calcMessageService);

                string reportWriterXml = await quoteGenerator.GenerateReportWriterXMLUsingFile(sTempXml, quoteTemplate);
                File.WriteAllText(xmlOutputFilePath, reportWriterXml);

                return xmlOutputFilePath;
            }
            finally
            {
                quote.BusyGeneratingQuote = false;
            }
        }

        /// <summary>
        /// Generates a PDF preview of the active quote from the template named in the developer
        /// combo. Setup runs on the calling UI thread, then generation runs on a Task.Run that is
        /// not awaited, so this method returns before the PDF exists. It does nothing if there is
        /// no active quote or the combo text is empty.
        /// </summary>
        private void DevelopmentGenerateAndShowQuote(bool suppressForm)
        {
            if (Global.DocManager.ActiveQuote == null || string.IsNullOrEmpty(ribbonCombo_Dev_QuoteTemplate.Text)) return;
            string templateFile = ribbonCombo_Dev_QuoteTemplate.Text;

            // The background task clears this flag when it ends. If setup throws, that task is
            // never started, so the catch clears the flag before rethrowing.
            Global.DocManager.ActiveQuote.BusyGeneratingQuote = true;

            // Make the output window visible
            try
            {
                Global.DocManager.ActiveQuote.CalcSummaries();

                EnsureDebugWindow();
                EnsureDebugLivePreviewWindow();
                // The live view model is given the template path before generation starts.
                DesignerLivePDFViewWindow.Model.TemplateFilePath = ribbonCombo_Dev_QuoteTemplate.Text;
            }
            catch
            {
                Global.DocManager.ActiveQuote.BusyGeneratingQuote = false;
                throw;
            }

            Task.Run(async () =>
            {
                bool retryRequired = true;
                int retryCount = 0;
                // The quote is captured once, so every retry works on the same quote even if the
                // active quote changes meanwhile.
                var quote = Global.DocManager.ActiveQuote;
                // The signing participant count is read once and applied to the generator on every
                // attempt.
                var signingParticipantCount = DesignerLivePDFViewWindow.Model.SigningParticipantCount;

                var calcMessageService = new Services.CalcMessageService(quote);
                // Prepare is called once before the loop, while Finalise runs after every attempt
                // in the inner finally.
                calcMessageService.Prepare();

                // Calculation message updates for the quote are held off for the whole retry loop.
                // The outer finally resumes them and clears the busy flag, whichever way the loop
                // ends.
                var suspendedContainers = LiveQuoteCalc.TemplateCalcHandler.SuspendCalculationMessageUpdates(quote);
                try
                {
                    // The loop ends on a successful generation, when the form dialog is cancelled,
                    // on any non-IO exception, or when the IOException count reaches five.
                    while (retryRequired)
                    {
                        try
                        {
                            // The flag is set again at the start of each attempt.
                            quote.BusyGeneratingQuote = true;
                            // Messages are cleared at the start of each attempt, so the preview
                            // shows only those from the latest attempt.
                            DesignerLivePDFViewWindow.Model.Messages.Clear();
                            await quote.ResolveImages();
                            if (!Global.Session.OfflineMode)
                                await quote.DownloadImageAttachmentsForTemplate();

                            string sTempXml = quote.OutputToXMLString();
                            string sOutputFile = Global.QuoteTempFolder + "\\" + quote.QuoteNumber + ".pdf";
                            string sTemplate = templateFile;

                            //
                            // Process the fields if a custom process to extract them is also available.
                            //
                            if (!suppressForm)
                            {
                                // The form processor reads the template to find fields that must
                                // be entered before generation. When it finds some, the dialog is
                                // shown again on every attempt of the loop.
                                XSLFormFieldProcessor.Processor formProcessor = new XSLFormFieldProcessor.Processor(sTemplate);

                                // If there are some fields in the form that we need to determine before generating the quote then show the
                                // quote fields form and have the user enter the data.
                                if (formProcessor.HasFormElements == true)
                                {
                                    // Send the XML of the partial quote that we've generated above.
                                    formProcessor.SetQuoteXML(sTempXml);

                                    // Display a dlg to allow the values to be entered.
                                    bool dialogResult = Application.Current.Dispatcher.Invoke<bool>(() =>
                                    {
                                        // The dialog is created on the UI thread through
                                        // Dispatcher.Invoke, which blocks this background task
                                        // until the dialog closes.
                                        QuoteFormInputDialog inputForm = new QuoteFormInputDialog()
                                        {
                                            XslFormProcessor = formProcessor,
                                            Owner = Global.TheMainWindow.ParentOfType<Window>()
                                        };
                                        // A null dialog result is turned into false and handled as
                                        // a cancel.
                                        return inputForm.ShowDialog().GetValueOrDefault();
                                    });

                                    if (dialogResult)
                                    {
                                        //
                                        // Add all the values from the dlg back into the XML.
                                        //
                                        foreach (XSLFormFieldProcessor.FormField field in formProcessor.Fields)
                                        {
                                            // The values are stored on the quote itself, so the
                                            // XML output on the next line, and on any retry,
                                            // includes them.
                                            quote.SetFormItemValue(field.Name, field.Value);
                                        }

                                        // Re-write out the XML now that the form fields have been included.
                                        sTempXml = quote.OutputToXMLString();
                                    }
                                    else
                                    {
                                        // Cancelling leaves the while loop. The inner finally
                                        // still calls Finalise, and the outer finally resumes
                                        // updates and clears the busy flag.
                                        break;
                                    }
                                }
                            }

                            var imageService = new ImageService(quote);
                            var resourceService = new ResourceService();
                            var writerService = new OutputWriterService();
                            var formService = new FormFieldValueService(quote);

                            var quoteGenerator = new Generator(imageService, resourceService, writerService, formService, calcMessageService)
                            {
                                SigningParticipants = signingParticipantCount
                            };

                            // The stream is not disposed here, because it is handed to the view
                            // model as the PDF source on success.
                            MemoryStream memStream = new MemoryStream();

                            bool success = await quoteGenerator.GenerateQuoteUsingFile(sTempXml, templateFile, memStream);
                            if (success)
                            {
                                // The stream is rewound so the viewer reads the PDF from its first
                                // byte.
                                memStream.Seek(0, SeekOrigin.Begin);
                                // The source is cleared before the new stream is assigned, so the
                                // property is set twice in a row.
                                DesignerLivePDFViewWindow.Model.PDFSource = null;
                                DesignerLivePDFViewWindow.Model.PDFSource = memStream;

                                // only set to false on success
                                retryRequired = false;
                            }
                        }
                        catch (System.IO.IOException ioE)
                        {
                            // An IOException waits 500 ms and tries again. The counter is never
                            // reset, so it counts IOExceptions across the whole loop. At the fifth
                            // one (count 5, about 2.5 s of waiting) a message goes to the debug
                            // window and the loop stops.
                            await Task.Delay(500);
                            retryRequired = true;
                            retryCount++;
                            if (retryCount >= 5)
                            {
                                TemplateDebugWindow.AddContent("Failed to generate quote after 5 retries due to IOException: " + ioE.Message);
                                TemplateDebugWindow.AddContent(Environment.NewLine);
                                retryRequired = false;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any other exception is written to the debug window and ends the loop
                            // without a retry.
                            TemplateDebugWindow.AddContent(e.Message);
                            TemplateDebugWindow.AddContent(Environment.NewLine);
                            retryRequired = false;
                        }
                        finally
                        {
                            calcMessageService.Finalise();
                        }
                    }
                }
                finally
                {
                    LiveQuoteCalc.TemplateCalcHandler.ResumeCalculationMessageUpdates(suspendedContainers);
                    quote.BusyGeneratingQuote = false;
                }
            });
        }

        /// <summary>
        /// Does nothing when the live view window is not open. The quote context is switched before
        /// regeneration, so the new document is built from the current active quote.
        /// </summary>
        internal void TriggerLiveQuoteViewUpdate()
        {
            LivePDFViewWindow?.ChangeQuoteContext(Global.DocManager.ActiveQuote);
            LivePDFViewWindow?.RequestDocumentRegeneration();
        }

        /// <summary>
        /// The file watcher is stopped first and restarted only when the combo holds a non-blank
        /// path, so a blank combo leaves no template watched. Generation then runs with the form
        /// dialog allowed.
        /// </summary>
        private void ribbonGenerate_Quote_Dev_Click(object sender, RoutedEventArgs e)
        {
            StopWatchingXSLTFile();

            if (string.IsNullOrWhiteSpace(ribbonCombo_Dev_QuoteTemplate.Text)) return;

            StartWatchingXSLTFile(ribbonCombo_Dev_QuoteTemplate.Text);

            DevelopmentGenerateAndShowQuote(false);
        }

        private void txtFilterProducts_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The product collection view is refreshed, then the product tree is filtered with the
            // lowercased filter text and the discontinued flag.
            prodView.Refresh();
            VM.ProdTreeMaster.Filter(VM.ProductFilter.ToLower(), VM.ShowDiscontinued, null);
        }

        private void ribbonCompanyAdmin_Refresh(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the user confirms with OK.
            if (MessageBox.Show("Warning: You will lose any changes you have made since you last saved the company structures to the server.",
                                 "Warning", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
#pragma warning disable CS0618
                // CS0618 is the compiler's obsolete-member warning, turned off only around this
                // Publish call.
                Global.EventAggregator.GetEvent<CompanyAdminRefresh>().Publish();
#pragma warning restore CS0618
                if (Global.User.SuperAdmin == true)
                {
                    // Only super admins get the server licence statistics, and a notification is
                    // added only when the returned text is not empty.
                    string sLicenseStats = Global.Session.GetServerLicenseStats();
                    if (!string.IsNullOrEmpty(sLicenseStats))
                    {
                        Global.Session.AddNotification(new NotificationMessage("Server User Count", sLicenseStats));
                    }
                }
            }
        }

        private void ribbonCompanyAdmin_AddCompany(object sender, RoutedEventArgs e)
        {

        }

        private void ribbonAdmin_EditPriceLists(object sender, RoutedEventArgs e)
        {
            // The dialog is modal and owned by the Window that contains the main window, so
            // ShowDialog blocks until it closes.
            PriceListMaintenance dlg = new PriceListMaintenance()
            {
                Owner = Global.TheMainWindow.ParentOfType<Window>()
            };
            dlg.ShowDialog();
        }

        private void ribbonAdmin_EditWorkbooks(object sender, RoutedEventArgs e)
        {
            WorkbookManagerWindow dlg = new WorkbookManagerWindow()
            {
                Owner = Global.TheMainWindow.ParentOfType<Window>()
            };
            dlg.ShowDialog();
        }

        private void ribbonReports_Export(object sender, RoutedEventArgs e)
        {
            // The report's subscribers handle the export. This handler only publishes the request
            // with the CSV format.
            Global.EventAggregator.GetEvent<ReportExportRequest>().Publish(ReportExportRequest.ReportExportFormat.CSV);
        }

        private void ribbonReports_Refresh(object sender, RoutedEventArgs e)
        {
            Global.EventAggregator.GetEvent<RefreshReport>().Publish();
        }

        /// <summary>
        /// Asks QuoteStageMover for confirmation. Only Yes or NotRequired lead on; any other answer
        /// returns false and leaves the quote unchanged. The quote is moved to the first stage of
        /// the given status, with the second MoveToStage argument true only when the user answered
        /// Yes. After a successful move, the status is set, beforeSaveAction may adjust the quote,
        /// and the quote is saved. The method returns whether the move happened.
        /// </summary>
        private async Task<bool> ManualMoveQuoteToStage(qtQuote quote, QuoteStatusEnum mainStatus, Action<qtQuote> beforeSaveAction)
        {
            QuoteStageMover quoteStageMover = new QuoteStageMover();

            var confirmationAnswer = await quoteStageMover.RequestConfirmationMovingToFirstStageInStatus(quote.idQuote, quote.QuoteNumber, mainStatus.ToString());
            if (confirmationAnswer == QuoteStageMover.ConfirmationAnswer.Yes || confirmationAnswer == QuoteStageMover.ConfirmationAnswer.NotRequired)
            {
                Stage firstStage = await quoteStageMover.FirstStageInStatus(mainStatus.ToString());
                bool moved = await quote.MoveToStage(new QuoteStage(){Stage = firstStage},confirmationAnswer == QuoteStageMover.ConfirmationAnswer.Yes);
                if (moved)
                {
                    // Saves on the UI thread and waits for the save itself, so the caller's later save
                    // starts only after this one has finished.
                    await Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        quote.QuoteStatus = mainStatus;

                        beforeSaveAction?.Invoke(quote);

                        await Global.Session.SaveQuoteToServer(quote, null, true);
                        UpdateStatusChecks();
                    }).Task.Unwrap();
                }
                else
                {
                    // A failed move re-syncs the toggle buttons with the quote's status, so the
                    // clicked button does not stay checked.
                    Application.Current.Dispatcher.Invoke(UpdateStatusChecks);
                }
                return moved;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validation runs on the UI thread, and any nonzero count stops the change and re-syncs
        /// the toggles.
        /// </summary>
        private void ribbonStatus_Draft_Click(object sender, RoutedEventArgs e)
        {
            if (Global.DocManager.ActiveQuote == null) return;

            if (Global.DocManager.ActiveQuote.FullValidation() > 0)
            {
                UpdateStatusChecks();
                return;
            }

            var quote = Global.DocManager.ActiveQuote;

            // The quote is captured before Task.Run, so the move applies to the quote active at
            // the click. The task is discarded and its result is not observed.
            _ = Task.Run(() => ManualMoveQuoteToStage(quote, QuoteStatusEnum.Draft, null));
        }

        /// <summary>
        /// After validation, moves the quote to Active, stamps DateSent and clears DateAccepted and
        /// DateRejected, all before the save inside ManualMoveQuoteToStage. Nothing further happens
        /// if the move fails.
        /// </summary>
        private void ribbonStatus_Active_Click(object sender, RoutedEventArgs e)
        {
            if (Global.DocManager.ActiveQuote == null) return;
            if (Global.DocManager.ActiveQuote.FullValidation() > 0)
            {
                UpdateStatusChecks();
                return;
            }

            var quote = Global.DocManager.ActiveQuote;
            _ = Task.Run(async () =>
            {
                bool movedSuccess = await ManualMoveQuoteToStage(quote, QuoteStatusEnum.Active, sq =>
                {
                    sq.DateSent = DateTime.Now;
                    sq.DateAccepted = null;
                    sq.DateRejected = null;
                });

                if (!movedSuccess)
                {
                    return;
                }

                // The startup workflow is looked up by the user's DefaultQuoteStatus, and a blank
                // result means no workflow is prepared.
                string startupWorkflow = Global.DocManager.ActiveQuote.FirstWorkflowNameInStatus(Global.User.DefaultQuoteStatus);
                var manager = new QuoteWorkflowManager();
                // A quote without a workflow is made Active and saved with none started.
                WorkflowStartupPreparation prep = string.IsNullOrWhiteSpace(startupWorkflow) ? null : await manager.PrepareStartWorkflow(Global.DocManager.ActiveQuote.idQuote, startupWorkflow);
                // Success with no extra requirements asks about approvals and then starts the
                // workflow. Success with extra requirements only stores the name in
                // WorkflowOverride. A failed preparation shows its messages. No preparation does
                // nothing here.
                if (prep != null && prep.Success == true)
                {
                    if (prep.AdditionalRequirements == false)
                    {
                        bool bProceed = true;
                        // When approvals are required, the user is asked on the UI thread.
                        // Answering No skips the start, but the quote is still saved below.
                        if (prep.RequiredApprovals.Count > 0)
                        {
                            bProceed = Application.Current.Dispatcher.Invoke<bool>(() =>
                                MessageBox.Show("Warning - this workflow requires approvals from the following users to complete: " +
                                                prep.GetRequiredApprovalsString() + "\r\n\r\nDo you wish to continue with the workflow?",
                                                "Approvals Required", MessageBoxButton.YesNo) == MessageBoxResult.Yes);

                        }

                        if (bProceed)
                        {
                            var workflowManager = new QuoteWorkflowManager();
                            bool bSuccess = await workflowManager.StartWorkflow(Global.DocManager.ActiveQuote.idQuote, startupWorkflow);
                            if (bSuccess == false) MessageBox.Show("Failed to start the quote workflow.");
                        }
                    }
                    else
                    {
                        // let chaser deal with it
                        Global.DocManager.ActiveQuote.WorkflowOverride = startupWorkflow;
                    }
                }
                else if (prep != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show("Unable to begin the quote workflow:" + System.Environment.NewLine + string.Join(System.Environment.NewLine, prep.Messages), "Cannot start workflow");
                    }));
                }

                // This second save runs after the one inside ManualMoveQuoteToStage, whatever the
                // workflow outcome, so WorkflowOverride and any other changes made above reach the
                // server.
                await Global.Session.SaveQuoteToServer(Global.DocManager.ActiveQuote, null, true);
            });
        }

        /// <summary>
        /// Unlike the Draft, Active and Accepted handlers, this one runs no validation before
        /// moving. The save action sets DateRejected and DateClosed to the same timestamp.
        /// </summary>
        private void ribbonStatus_Rejected_Click(object sender, RoutedEventArgs e)
        {
            if (Global.DocManager.ActiveQuote == null) return;
            // Quote is Rejected - decline any tasks for the quote.
            var quote = Global.DocManager.ActiveQuote;
            _ = Task.Run(async () =>
            {
                bool moveSuccess = await ManualMoveQuoteToStage(quote, QuoteStatusEnum.Rejected, sq =>
                {
                    sq.DateRejected = DateTime.Now;
                    sq.DateClosed = sq.DateRejected;
                });

                if (!moveSuccess)
                {
                    return;
                }

                string msg = string.Empty;
                // There are supposed to be no workflows running
                if (Global.DocManager.ActiveQuote.WorkflowInstanceID != 0)
                {
                    // When a workflow instance is running, only this message is shown. The status
                    // and dates were already set and saved inside ManualMoveQuoteToStage.
                    msg = "This quote is currenly running a workflow. There be no workflows running on rejected quotes.\r\n\r\n";
                    msg += "Please clear the workflow run from the workflow screen before moving the quote to the rejected status.";
                }
                else
                {

                    // The dates are stamped again with fresh times, and the deal closer record is
                    // marked with false before the second save.
                    Global.DocManager.ActiveQuote.DateRejected = DateTime.Now;
                    Global.DocManager.ActiveQuote.DateClosed = DateTime.Now;
                    Global.DocManager.ActiveQuote.QuoteStatus = QuoteStatusEnum.Rejected;

                    // Find the record in the dealcloser log
                    if (Global.DocManager.ActiveQuote.dealcloserLogID != null)
                    {
                        ((IDealCloserService)Global.Session.Service).SetDealCloserStatus((int)Global.DocManager.ActiveQuote.dealcloserLogID, false);
                    }
                }

                if (msg != String.Empty) MessageBox.Show(msg);
                // Saves the quote again, after the dates, status and deal closer changes above.
                await Global.Session.SaveQuoteToServer(Global.DocManager.ActiveQuote, null, true);
            });
        }

        /// <summary>
        /// Accepting needs exactly one option. With zero or several, the button is unchecked, a
        /// warning is shown and nothing is moved. With one, the quote is moved to Accepted with
        /// DateAccepted and DateClosed set to the same time, that option becomes the accepted one,
        /// and the quote is saved again.
        /// </summary>
        private void ribbonStatus_Accepted_Click(object sender, RoutedEventArgs e)
        {
            // Quote is accepted - decline any tasks for the quote.
            if (Global.DocManager.ActiveQuote == null) return;
            if (Global.DocManager.ActiveQuote.FullValidation() > 0)
            {
                UpdateStatusChecks();
                return;
            }

            // We need to have only one option accepted, and if there is no option, all items should have zero qty, or ideally no items at all.
            var quote = Global.DocManager.ActiveQuote;
            if (quote.Options.Count < 1)
            {
                // The click has already toggled the button, so it is unchecked by hand to match
                // the unchanged status.
                ribbonStatusAcceptedButton.IsChecked = false;
                MessageBox.Show("Your quote has no options. It can't be accepted without any options.", "No Options", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (quote.Options.Count > 1)
            {
                ribbonStatusAcceptedButton.IsChecked = false;
                MessageBox.Show("Your quote has multiple options. Please choose the accepted option on the option tab itself.", "Multiple Options", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // only one option
            if (quote.Options.Count == 1)
            {
                _ = Task.Run(async () =>
                {
                    bool moveSuccess = await ManualMoveQuoteToStage(quote, QuoteStatusEnum.Accepted, sq =>
                    {
                        sq.DateAccepted = DateTime.Now;
                        sq.DateClosed = sq.DateAccepted;
                    });
                    if (!moveSuccess)
                    {
                        return;
                    }

                    string msg = "";
                    // There's one option, so set it to the accepted option
                    Global.DocManager.ActiveQuote.SetAcceptedOption(Global.DocManager.ActiveQuote.Options[0].idOption);
                    // See whether the quote had a workflow override set from the active pane (and it wasn't the quote's original workflow).
                    var quoteOverride = Global.DocManager.ActiveQuote.WorkflowOverride;
                    var quoteWorkflow = Global.DocManager.ActiveQuote.WorkflowName;
                    // WorkflowOverride is set by the Active handler when a workflow needed extra
                    // requirements. If it names a workflow other than the quote's WorkflowName,
                    // the user is told that workflow was not started.
                    if (!string.IsNullOrWhiteSpace(quoteOverride) && !(quoteWorkflow == quoteOverride))
                    {
                        if (msg == "")
                            msg = "Workflow '" + quoteOverride + "' has not been started because the quote did not have an active status.\r\n\r\n";
                        else
                            msg += "Workflow '" + quoteOverride + " also has not been started. (Active Status not set).\r\n\r\n";
                    }
                    if (msg != "") MessageBox.Show(msg);

                    // Find the record in the dealcloser log
                    if (Global.DocManager.ActiveQuote.dealcloserLogID != null)
                    {
                        ((IDealCloserService)Global.Session.Service).SetDealCloserStatus((int)Global.DocManager.ActiveQuote.dealcloserLogID, true);
                    }

                    // Trigger the post processing using the client API then we'll invoke it from there
                    await Global.Session.SaveQuoteToServer(Global.DocManager.ActiveQuote, null, true);
                });
            }
        }

        /// <summary>
        /// Expects a non-null active quote. It saves only when validation passes, and the save task
        /// is not awaited.
        /// </summary>
        private void OnManualQuoteStatusChange()
        {
            if (Global.DocManager.ActiveQuote.FullValidation() > 0)
            {
                return;
            }

            _ = Global.Session.SaveQuoteToServer(Global.DocManager.ActiveQuote, null, true);
        }

        /// <summary>
        /// Looks for QuoterExport.exe in the folder of the running assembly and launches it. It
        /// then waits as a named pipe server for the exporter to connect and sends it the service
        /// URI and user and company details as one XML document.
        /// </summary>
        private void ribbonIntegrations_Export(object sender, RoutedEventArgs e)
        {
            var workingFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            workingFolder = Path.Combine(workingFolder, "QuoterExport.exe");

            // Check that the file is present.
            if (!File.Exists(workingFolder))
            {
                MessageBox.Show("Exporter file not found.");
                return;                
            }

            // The exporter is launched before the pipe server exists. The pipe name is a fixed
            // string that the exporter reads from as well.
            workingFolder.OpenFileInDefaultApp();

            // Open the named pipe, close it when the window is closed.
            // The export module tries to read this named pipe to get the user information.
            using (var writer = new NamedPipeServerStream("{2F536502-E4F6-44CE-8430-30288727B070}"))
            {
                // Wait for the exporter program to connect; one that fails to start or never
                // connects is reported after 30 seconds instead of blocking the window for good.
                if (!writer.WaitForConnectionAsync().Wait(TimeSpan.FromSeconds(30)))
                {
                    MessageBox.Show("The exporter did not connect.");
                    return;
                }
                using (var sw = new StreamWriter(writer))
                {
                    // AutoFlush pushes each write straight into the pipe.
                    sw.AutoFlush = true;

                    StringBuilder sb = new StringBuilder();
                    // The XmlWriter writes into the StringBuilder, and Close runs before the
                    // builder is read, so the whole document is in sb when it is sent.
                    XmlWriter xml = XmlWriter.Create(sb);
                    xml.WriteStartElement("xml");
                    xml.WriteNode("uri", Global.Session.Service.Endpoint.Address.Uri.ToString());
                    xml.WriteNode("userid", Global.User.idUser);
                    xml.WriteNode("companyid", Global.Session.CompanyID);
                    xml.WriteNode("firstname", Global.User.FirstName);
                    xml.WriteNode("surname", Global.User.Surname);
                    xml.WriteNode("email", Global.User.Email);
                    xml.WriteNode("companyname", Global.Session.CompanyName);
                    xml.WriteEndElement();
                    xml.Flush();
                    xml.Close();

                    sw.WriteLine(sb.ToString());
                }

                // The pipe is drained only while the client is still connected.
                if (writer.IsConnected)
                    writer.WaitForPipeDrain(); // Wait until the other side has finished to read the data on the pipe.
            }
        }

        /// <summary>
        /// When called off the UI thread, it calls itself again through a blocking
        /// Dispatcher.Invoke. A button is checked only when an active quote exists and its status
        /// matches, so with no active quote all four are unchecked and at most one is ever checked.
        /// </summary>
        internal void UpdateStatusChecks()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    UpdateStatusChecks();
                });
            }
            else
            {
                ribbonStatusActiveButton.IsChecked = Global.DocManager.ActiveQuote != null && Global.DocManager.ActiveQuote.QuoteStatus == QuoteStatusEnum.Active;
                ribbonStatusDraftButton.IsChecked = Global.DocManager.ActiveQuote != null && Global.DocManager.ActiveQuote.QuoteStatus == QuoteStatusEnum.Draft;
                ribbonStatusRejectedButton.IsChecked = Global.DocManager.ActiveQuote != null && Global.DocManager.ActiveQuote.QuoteStatus == QuoteStatusEnum.Rejected;
                ribbonStatusAcceptedButton.IsChecked = Global.DocManager.ActiveQuote != null && Global.DocManager.ActiveQuote.QuoteStatus == QuoteStatusEnum.Accepted;
            }
        }

        private void reportDateFilterRadio_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // The radio button's content text is passed on. It is null when the sender is not a
            // RadioButton or has no content.
            VM.ReporFrameVM.DateFilterRadioChanged((sender as RadioButton)?.Content?.ToString());
        }

        #region Logout and Close validation

        /// <summary>
        /// A true result tells the caller to stop: the user cancelled, or a save is under way whose
        /// success handler finishes the close or logout. It returns false, letting the caller
        /// proceed, when there is no security object, in offline mode, before the package loads,
        /// when there are no unsaved changes, or when the user answers No.
        /// </summary>
        private bool CheckLogout(bool logout, bool close)
        {
            if (Global.CurrentSecurity == null) return false;
            if (Global.Session.OfflineMode == true) return false;
            if (bPackageLoaded == false) return false;

            if (Global.Package?.HasChangesToBeSaved() == true)
            {
                if (Global.CurrentSecurity.DevelopmentInterface == true)
                {
                    MessageBoxResult result = MessageBox.Show("DEV: There are package changes, would you like to see what they are?",
                                                               "Changes Detected", MessageBoxButton.YesNo, MessageBoxImage.Information);

                    if (result == MessageBoxResult.Yes)
                    {
                        // For the development interface, the change details and each dirty price
                        // list price are written to a temp text file, which is then opened in the
                        // default app.
                        var outFile = File.OpenWrite(Path.GetTempFileName() + ".txt");
                        StreamWriter sw = new StreamWriter(outFile);
                        foreach (var s in Global.Package.EnumerateChangeDetails())
                        {
                            sw.WriteLine(s);
                        }

                        if (Global.Package.CountDirtyPriceLists() > 0)
                        {
                            foreach (qtPriceList priceList in Global.Package.PriceLists.Where(p => p.IsDirty == true))
                            {
                                foreach (qtPriceListPrice priceListItem in priceList.Prices.Where(p => p.IsDirty == true))
                                {
                                    sw.WriteLine($"{priceListItem.GetType()} : {priceListItem}");
                                }
                            }
                        }

                        sw.Flush();
                        sw.Close();

                        outFile.Name.OpenFileInDefaultApp();
                    }
                }

                // Cancel is the default button, so dismissing the box keeps the user in the app.
                MessageBoxResult saveResult = MessageBox.Show("The are changes in the package with that have not been saved. Would you like to save the changes now?",
                                                               "Save Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Information, MessageBoxResult.Cancel);

                if (saveResult == MessageBoxResult.Yes)
                {
                    // The handlers are subscribed before Save is called, so they are attached
                    // before the success event fires.
                    if (close == true)
                        Global.Package.SavePackageSuccess += OnSavePackageExit;

                    if (logout == true)
                        Global.Package.SavePackageSuccess += OnSavePackageLogout;

                    //
                    // If logout true then we must wait before proceeding otherwise we
                    // may logout prematurely
                    //

                    Global.Package.Save(null, true, true);

                    // Returning true stops the caller, and the close or logout then happens in the
                    // success handler.
                    return true;
                }

                if (saveResult == MessageBoxResult.Cancel)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// The handler removes itself first, so the window closes only for the save it was attached
        /// to. The Close goes through the Dispatcher because the event may be raised off the UI
        /// thread.
        /// </summary>
        private void OnSavePackageExit(object sender, qtPackage.SavePackageEventArgs e)
        {
            Global.Package.SavePackageSuccess -= OnSavePackageExit;

            Dispatcher.Invoke(() =>
            {
                Close();
            });
        }

        /// <summary>
        /// Removes itself like the exit handler, then runs DoLogout through the Dispatcher with
        /// both arguments false.
        /// </summary>
        private void OnSavePackageLogout(object sender, qtPackage.SavePackageEventArgs e)
        {
            Global.Package.SavePackageSuccess -= OnSavePackageLogout;

            Dispatcher.Invoke(() =>
            {
                DoLogout(false, false);
            });
        }
        #endregion
    }
}
