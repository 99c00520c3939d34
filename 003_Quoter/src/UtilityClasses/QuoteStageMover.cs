using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using Quoter.Events;
using Quoter.QuoteView.AcceptanceDialog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// Helper class for the Deal Stage model, which allows deals (quotes) to be moved between stages.
    /// </summary>
    public class QuoteStageMover
    {
        /// <summary>
        /// After a deal has a confirmation request answered, it's stage is changed when quoteStage is called,
        /// but this should not trigger a new confirmation request.
        /// </summary>
        /// <returns>True if moving from sourceStage to destinationStage requires the user's confirmation</returns>
        private bool ConfirmationNeeded(Stage sourceStage, Stage destinationStage)
        {
            //If we don't know what the current stage is...
            if (sourceStage == null) return false;  //assume no confirmation is needed, but the caller should ensure we do know what the current stage is

            //If we're not moving the deal to a new status...
            if (sourceStage.MainStatus == destinationStage.MainStatus) return false; //no confirmation needed

            //Moving to any of the following statuses will prompt the caller for confirmation
            switch (destinationStage.MainStatus)
            {
                // Leaving Accepted for Draft or Active needs confirmation, because that move
                // clears the accepted option. Draft or Active reached from any other status moves
                // silently.
                case nameof(QuoteStatusEnum.Draft):
                    return sourceStage.MainStatus == nameof(QuoteStatusEnum.Accepted);
                case nameof(QuoteStatusEnum.Active):
                    return sourceStage.MainStatus == nameof(QuoteStatusEnum.Accepted);
                // Accepted and Rejected always need confirmation once the status actually changes.
                // Any status not listed falls through to false.
                case nameof(QuoteStatusEnum.Accepted):
                    return true;
                case nameof(QuoteStatusEnum.Rejected):
                    return true;
            }
            return false;
        }

        public async Task<ConfirmationAnswer> RequestConfirmationMovingToFirstStageInStatus(int quoteId, string quoteNumber, string statusMove)
        {
            try
            {
                var stages = await Global.Package.Stages.GetStagesAsync();
                // When the status has only one stage, the move is unambiguous, so NotRequired is
                // returned and no dialog is shown.
                if (stages.Where(s => s.MainStatus == statusMove).Count() > 1)    //if there is more than one stage for that status...
                {
                    //Find the first stage in that status.
                    var firstStageInStatus = stages.OrderBy(s => s.Sort).Where(s => s.MainStatus == statusMove).First();
                    // Stages are ordered by Sort before filtering, so "first" means the lowest
                    // Sort value within that status.
                    return await PopupConfirmationDialogMovingToFirstStageOfStatus(quoteNumber, firstStageInStatus);
                }
                else
                    return ConfirmationAnswer.NotRequired;
            }
            catch (Exception ex)
            {
                // A failure here answers No, so the caller treats an error loading stages as a
                // refusal rather than going ahead.
                Global.Session.AddNotification(new NotificationMessage("Error with Deal Stages", $@"Could not determine a deal stage to move {quoteNumber} to within the status {statusMove}: {ex.Message}"));
                return ConfirmationAnswer.No;
            }
        }

        public async Task<Stage> FirstStageInStatus(string mainStatus)
        {
            try
            {
                var stages = await Global.Package.Stages.GetStagesAsync();
                // This returns null both when no stage has that status and when loading stages
                // throws, so callers cannot tell those two cases apart.
                return stages.OrderBy(s => s.Sort).Where(s => s.MainStatus == mainStatus).FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<QuoteStage> TryMoveToNewStage(int quoteId, string quoteNumber, Stage currentStage, Stage newStage, bool alreadyPromptedUserForApproval = false)
        {
            try
            {
                // Callers that have already asked the user pass true here, so the same move is not
                // confirmed twice.
                if (!alreadyPromptedUserForApproval && ConfirmationNeeded(currentStage, newStage))
                    if (!await GetConfirmation(quoteId, quoteNumber, currentStage, newStage))
                        return null;
                bool response = false;
                // Rejected and Accepted each need extra input (a reason, or the chosen option), so
                // they go through their own paths. Every other status goes straight to the server
                // with no message and option index 0.
                if (newStage.MainStatus == $"{QuoteStatusEnum.Rejected}")
                {
                    response = await RejectQuote(quoteId, quoteNumber, newStage);
                }
                else if (newStage.MainStatus == $"{QuoteStatusEnum.Accepted}")
                {
                    response = (await AcceptQuote(quoteId, quoteNumber, newStage)) != null;
                }
                else
                {
                    response = (await TrySetQuoteStatus(quoteId, quoteNumber, newStage, string.Empty, string.Empty, 0)) != null;
                    //If we have changed status because we are changing stages *and* the quote is being actively edited,
                    //We might need to also update the quote itself to remove its "Accepted" status.
                    //(In other cases, we do this in the AcceptQuote method.)
                    if (response && currentStage?.MainStatus != newStage.MainStatus && Global.DocManager.ActiveQuote?.QuoteNumber == quoteNumber)
                        await Application.Current.Dispatcher.InvokeAsync(async () =>
                        {
                            // Any status that reaches this branch is neither Accepted nor
                            // Rejected, so every option's accepted flag is cleared on the open
                            // quote before it is saved.
                            foreach (var opt in Global.DocManager.ActiveQuote.Options)
                            {
                                opt.OptionAccepted = false;
                            }
                            // Enum.Parse throws if MainStatus is not a QuoteStatusEnum name. The
                            // outer catch then reports the failure and returns null.
                            Global.DocManager.ActiveQuote.QuoteStatus = Enum.Parse<QuoteStatusEnum>(newStage.MainStatus);
                            await Global.Session.SaveQuoteToServer(Global.DocManager.ActiveQuote, null, true);
                        }).Task.Unwrap();
                }
                // The stage is moved on the server only after the status change succeeds. If the
                // status change fails or is cancelled, the stage stays as it was.
                if (response)
                {
                    QuoteStage newQuoteStage = await Global.APIClient.Quotes.MoveToStage(quoteNumber, newStage.idStage);
                    // Other screens are notified only after the server confirms the move, and the
                    // event carries the server's QuoteStage.
                    Global.EventAggregator.GetEvent<QuoteStageChanged>().Publish(new QuoteStageChanged()
                    {
                        idQuote = quoteId,
                        QuoteNumber = quoteNumber,
                        StageIdFrom = currentStage?.idStage,
                        StageIdTo = newStage.idStage,
                        QuoteStage = newQuoteStage
                    });
                    return newQuoteStage;
                }
                else
                    return null;
            }
            catch (APICommunicationException ex)
            {
                string responseErrorMessage = await ex.GetResponseErrorMessageAsync();
                Global.Session.AddNotification(new NotificationMessage($"Failed moving {quoteNumber}", $"{ex.Message}; {responseErrorMessage}", displayForSec: 5));
                return null;
            }
            catch (Exception ex)
            {
                // Any non-API failure, including one raised after the status was already set, is
                // reported as the quote returning to its previous stage. The method then returns
                // null.
                Global.Session.AddNotification(new NotificationMessage($@"Failed moving {quoteNumber}", $"{ex.Message}; Quote has been moved back to {currentStage?.Name}", displayForSec: 5));
                return null;
            }
        }

        private async Task<bool> GetConfirmation(int quoteId, string quoteNumber, Stage sourceStage, Stage destinationStage, int movingCount = 1)
        {
            if (ConfirmationNeeded(sourceStage, destinationStage))
            {
                // With movingCount 1 the text reads "this quote"; with 3 it reads "these 3
                // quotes".
                var messageContent = movingCount == 1 ? "this quote" : $"these {movingCount} quotes";
                return await PopupConfirmationDialog(messageContent, destinationStage);
            }
            else
                return true;
        }

        private async Task<bool> PopupConfirmationDialog(string messageContent, Stage destinationStage)
        {
            return await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var response = new TaskCompletionSource<bool>();
                // The confirm dialog is shown on the UI thread. It does not block, so the answer
                // comes from the Closed callback through the returned task. A dismissed dialog
                // with a null result counts as No.
                RadWindow.Confirm(
                    new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = $"Moving {messageContent} to {destinationStage.Name} will set the status to {destinationStage.MainStatus}.\r\n" +
                                    "Are you sure you want to continue?",
                        Closed = (o, ea) =>
                        {
                            response.TrySetResult(ea.DialogResult.GetValueOrDefault());
                        },
                        Owner = Application.Current.MainWindow
                    });

                return response.Task;
            }).Task.Unwrap();
        }

        private async Task<ConfirmationAnswer> PopupConfirmationDialogMovingToFirstStageOfStatus(string quoteNumber, Stage destinationStage)
        {
            // This turns the bool from the dialog into Yes or No. It never returns NotRequired.
            return (await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var response = new TaskCompletionSource<bool>();
                RadWindow.Confirm(
                    new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = $"Setting {quoteNumber} to {destinationStage.MainStatus} will move it to the first stage of that status: {destinationStage.Name}.\r\n" +
                                    "Are you sure you want to continue?",
                        Closed = (o, ea) =>
                        {
                            response.TrySetResult(ea.DialogResult.GetValueOrDefault());
                        },
                        Owner = Application.Current.MainWindow
                    });

                return response.Task;
            }).Task.Unwrap()) ? ConfirmationAnswer.Yes : ConfirmationAnswer.No;
        }

        private async Task<SytaBex.Models.Quote> AcceptQuote(int quoteId, string quoteNumber, Stage destinationStage)
        {
            // Index 0, the first option, is used when no option is accepted yet and the quote has
            // only one option.
            int? acceptedOptionIndex = 0;
            if (Global.DocManager.ActiveQuote?.QuoteNumber == quoteNumber)
            {
                qtQuote quote = Global.DocManager.ActiveQuote;
                //Find out which (if any) option was accepted.
                acceptedOptionIndex = quote.Options.IndexOf(quote.Options.FirstOrDefault(o => o.OptionAccepted));
                // IndexOf on a null from FirstOrDefault gives -1, which is mapped back to the
                // first option.
                if (acceptedOptionIndex == -1) acceptedOptionIndex = 0; //default to first option if not accepted.
                //If we don't know which option was accepted...
                if (quote.Options.Count > 1 && !quote.Options.Any(o => o.OptionAccepted))
                {
                    //Query the user to find out.
                    acceptedOptionIndex = await RequestAcceptedOptionIndex(quote, null);
                    // Null means the user cancelled the option dialog. Nothing is sent to the
                    // server and the whole move is abandoned.
                    if (!acceptedOptionIndex.HasValue)
                    {
                        return null;    //user canceled the question
                    }
                    //We know the new status and which option was accepted, so let's set the deal to that without showing a "set accepted" dialog box.
                    await Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        // 1) Apply the selected option to the quote and save
                        foreach (var opt in quote.Options)
                        {
                            // All flags are cleared first so that exactly one option ends up
                            // accepted.
                            opt.OptionAccepted = false;
                        }
                        quote.QuoteStatus = Enum.Parse<QuoteStatusEnum>(destinationStage.MainStatus);
                        // The chosen index is assumed to be within range of quote.Options.
                        quote.Options[acceptedOptionIndex.Value].OptionAccepted = true;
                        quote.EnsurePaymentOptionSelection();
                        await Global.Session.SaveQuoteToServer(Global.DocManager.ActiveQuote, null, true);
                    }).Task.Unwrap();
                }
                // This runs even when the user was not asked, so an option accepted earlier still
                // gets its matching payment option.
                quote.EnsurePaymentOptionSelection(); // Ensure the correct payment option is selected for the accepted option.
            }
            else //if it's not the active quote...
            {
                // A quote that is not open is fetched in full only to check how many options it
                // has and which one, if any, is already accepted.
                SytaBex.Models.Quote quoteFull = await Global.APIClient.Quotes.GetFull(quoteId);
                acceptedOptionIndex = quoteFull.Options.IndexOf(quoteFull.Options.FirstOrDefault(o => o.OptionAccepted));
                if (acceptedOptionIndex == -1) acceptedOptionIndex = 0; //default to first option if not accepted.
                if (quoteFull.Options.Count > 1 && !quoteFull.Options.Any(o => o.OptionAccepted))
                {
                    //Query the user to find out.
                    acceptedOptionIndex = await RequestAcceptedOptionIndex(null, quoteFull);
                    if (!acceptedOptionIndex.HasValue)
                    {
                        return null;    //user canceled the question
                    }
                    //We know the new status and which option was accepted, so let's set the deal to that without showing a "set accepted" dialog box.
                }
            }
            // AcceptedOptionIndex always has a value here, because every null path has already
            // returned.
            return await TrySetQuoteStatus(quoteId, quoteNumber, destinationStage, string.Empty, string.Empty, acceptedOptionIndex.Value);
        }

        private async Task<int?> RequestAcceptedOptionIndex(qtQuote quote, SytaBex.Models.Quote quoteModel)
        {
            return await Application.Current.Dispatcher.InvokeAsync<int?>(() =>
            {
                QuoteAcceptanceDialog acceptanceDialog = new QuoteAcceptanceDialog();
                acceptanceDialog.Owner = Global.TheMainWindow;
                if (quote != null) acceptanceDialog.ViewModel.PopulateFromQuote(quote);
                else acceptanceDialog.ViewModel.Quote = quoteModel;
                if (acceptanceDialog.ShowDialog() == true)
                {
                    int? answer = acceptanceDialog.ViewModel.SelectedOptionIndex;
                    // If the dialog is confirmed but no option is selected, the first option (0)
                    // is used. Only a cancelled dialog returns null.
                    return answer.GetValueOrDefault();
                }
                else
                    return null;
            }
            );
        }

        private async Task<bool> RejectQuote(int quoteId, string quoteNumber, Stage destinationStage)
        {
            //Get the (optional) rejection reason and description
            string statusMessage = string.Empty;
            string rejectionDescription = string.Empty;
            // The rejection prompt runs on the UI thread. Both out values start empty, so
            // declining the optional reason still sends empty strings.
            bool response = await Application.Current.Dispatcher.InvokeAsync(() => qtQuote.RequestRejectionReason(out statusMessage, out rejectionDescription));
            if (response)
            {
                response = (await TrySetQuoteStatus(quoteId, quoteNumber, destinationStage, statusMessage, rejectionDescription, 0)) != null;
                // The rejection event is published even when the server rejects the status change,
                // as long as the user confirmed the reason dialog.
                Global.EventAggregator.GetEvent<QuoteRejectionReasonSet>().Publish(new QuoteRejectionReasonSet()
                {
                    idQuote = quoteId,
                    RejectionReason = statusMessage,
                    RejectionDescription = rejectionDescription
                });
            }
            return response;
        }

        private async Task<SytaBex.Models.Quote> TrySetQuoteStatus(int idQuote, string quoteNumber, Stage destinationStage, string statusMessage, string rejectionDescription, int acceptedOptionIndex)
        {
            try
            {
                var newStatus = Enum.Parse<SytaBex.Models.QuoteStatusEnum>(destinationStage.MainStatus);
                return await Global.APIClient.Quotes.SetStatus(idQuote, new StatusChange()
                {
                    Status = newStatus,
                    StatusMessage = statusMessage,
                    RejectionDescription = rejectionDescription,
                    AcceptedOptionIndex = acceptedOptionIndex,
                });
            }
            catch (APICommunicationException ex)
            {
                var serverMessage = await ex.GetResponseErrorMessageAsync();
                // The server's message appears in a non-blocking message box and also in a
                // notification that closes after 5 seconds.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(serverMessage, "Failed changing status", MessageBoxButton.OK, MessageBoxImage.Warning)));
                Global.Session.AddNotification(new NotificationMessage("Failed setting status",
                    $"Unable to set {quoteNumber} to {destinationStage.MainStatus}: {ex.Message} ({serverMessage})")).RemoveAfter(5);
                return null;
            }
            catch (Exception ex)
            {
                // Other failures show only a notification, kept for 10 seconds. The method never
                // throws; a null result means failure.
                Global.Session.AddNotification(new NotificationMessage("Failed setting status",
                    $"Unable to set {quoteNumber} to {destinationStage.MainStatus}: {ex.Message}")).RemoveAfter(10);
                return null;
            }
        }

        public enum ConfirmationAnswer
        {
            No,
            Yes,
            NotRequired,
        }
    }
}
