/*
 * Keeps a task board's stage columns in step with the server when quote cards are dragged between
 * columns. Drop records the destination half of the drag in a shared CombinedDragState and lets
 * the base class place the cards. For drops from another control, it then starts a background
 * commit that checks access and moves each quote to the stage named by the target column's group.
 * DragDropCompleted later adds the source half, and skips the base handling when the commit has
 * set MustCancel. On denied access, an exception or a failed move, ReverseOperation takes the
 * unmoved cards out of the destination and puts them back in the source. A separate confirmation
 * path asks the user before some status changes and sets the status through the API.
 */
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using Prism.Events;
using Quoter.UtilityClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TaskBoard;
using Telerik.Windows.DragDrop.Behaviors;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    public class StageBoardDragDropBehavior : TaskBoardColumnDragDropBehavior
    {
        /// <summary>
        /// GetStage matches a column's group name against Name in this list, so a column with no
        /// matching entry resolves to null.
        /// </summary>
        public List<Stage> Stages { get; set; } = new List<Stage>();

        /// <summary>
        /// Joins the two halves of one drag: Drop supplies the destination state and
        /// DragDropCompleted the source state. MustCancel lets the background commit stop
        /// DragDropCompleted from running the base handling.
        /// </summary>
        internal class CombinedDragState
        {
            internal TaskBoardColumnDragDropState DestinationState;
            internal TaskBoardColumnDragDropState SourceState;
            internal bool MustCancel;

            /// <summary>
            /// After this runs, both states are null and MustCancel is false, so the object holds
            /// nothing of the finished drag.
            /// </summary>
            internal void Clear()
            {
                this.DestinationState = null;
                this.SourceState = null;
                this.MustCancel = false;
            }
        }

        /// <summary>
        /// Replaced with a fresh instance on every Drop and every canceled drag.
        /// </summary>
        CombinedDragState _currentCombinedState = new CombinedDragState();

        /// <summary>
        /// Runs on the dispatcher because the commit runs on a thread-pool task and the items
        /// sources are bound to the board. Both DestinationState and SourceState must be set by the
        /// time the callback runs. Cards in moved are already in their new stage on the server, so
        /// they stay where they were dropped.
        /// </summary>
        private void ReverseOperation(CombinedDragState combined, List<object> moved = null)
        {
            _ = Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // A null moved list makes the Contains check yield null, which is not true, so
                // every dragged card is reverted. Example: dragging A, B and C where B fails
                // leaves moved as [A]. B and C are removed from the destination and each inserted
                // at index 0 of the source, so C ends up ahead of B.
                foreach (object item in combined.DestinationState.DraggedItems)
                    if (moved?.Contains(item) != true) combined.DestinationState.DestinationItemsSource.Remove(item);

                foreach (object item in combined.SourceState.DraggedItems)
                    if (moved?.Contains(item) != true) combined.SourceState.SourceItemsSource.Insert(0,item);

                // Clear runs inside the callback after both loops, because the loops read the
                // states it nulls.
                combined.Clear();
            });
        }

        /// <summary>
        /// Adds nothing to the base check, so any drop the base behavior allows is accepted.
        /// </summary>
        public override bool CanDrop(DragDropState state)
        {
            return base.CanDrop(state);
        }

        public override void Drop(DragDropState state)
        {
            // The cast throws InvalidCastException for any state that is not a task board column
            // state.
            TaskBoardColumnDragDropState taskBoardState = (TaskBoardColumnDragDropState)state;
            this._currentCombinedState = new CombinedDragState();
            this._currentCombinedState.DestinationState = taskBoardState;
            base.Drop(state);

            // A drop within the same control starts no server update; other drops are committed
            // off the UI thread.
            if (!state.IsSameControl)
            {
                // Captured in a local so the commit keeps this drag's object even if a later Drop
                // replaces the field.
                CombinedDragState combined = this._currentCombinedState;
                _ = Task.Run(() => TryCommitDrop(taskBoardState, combined));
            }
        }

        private async Task TryCommitDrop(TaskBoardColumnDragDropState taskBoardState, CombinedDragState combined)
        {
            try
            {
                // Access is checked for all dragged quotes before any is moved, so a denial
                // reverts every card without any move being attempted.
                if (await HasAccessToDroppedQuotes(taskBoardState.DraggedItems.Cast<StageBoardQuoteViewModel>()) == true)
                {
                    // The target column's group name must equal a Stage.Name in Stages; with no
                    // match, destinationStage is null and is passed on as such.
                    Stage destinationStage = GetStage(taskBoardState.TargetColumn.GroupName.ToString());
                    var movingQuotes = taskBoardState.DraggedItems.Cast<StageBoardQuoteViewModel>();
                    var movedQuotes = new List<object>();
                    foreach (var quote in movingQuotes)
                    {
                        // Moves happen one quote at a time and stop at the first failure.
                        // ReverseOperation puts back every dragged card not yet moved on the
                        // server, but this branch does not set MustCancel.
                        if (await quote.TryMoveToNewStage(destinationStage) == false)
                        {
                            ReverseOperation(combined, movedQuotes);
                            return;
                        }
                        movedQuotes.Add(quote);
                    }
                    // Published only after every dragged quote has moved without a failure.
                    Global.EventAggregator.GetEvent<Quoter.Events.StageBoardDragDropSuccess>().Publish();
                    return;
                }
                else
                {
                    Global.Session.AddNotification(new NotificationMessage("No Access", "You do not have access to change the deal stage of this quote."));
                    // Setting MustCancel makes DragDropCompleted skip the base handling if it has
                    // not run yet.
                    combined.MustCancel = true;
                    ReverseOperation(combined);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the access check, the stage lookup or a move lands here, and
                // no moved list is passed, so every dragged card is reverted.
                Global.Session.AddNotification(new NotificationMessage("Error", $"Unable to change deal stages: {ex.Message}", 5));
                combined.MustCancel = true;
                ReverseOperation(combined);
                return;
            }
        }

        /// <summary>
        /// Checks the quotes one at a time and returns false at the first one QuoteAccessCheck
        /// refuses, leaving the rest unchecked; an empty sequence yields true.
        /// </summary>
        async Task<bool> HasAccessToDroppedQuotes(IEnumerable<StageBoardQuoteViewModel> quotes)
        {
            foreach (var quote in quotes)
            {
                if ((await QuoteAccessCheck.CanAccess(quote.Quote.idQuote, quote.Quote.fidUser)) == false) return false;
            }
            return true;
        }

        public override void DragDropCompleted(DragDropState state)
        {
            // Supplies the source half that ReverseOperation needs to put cards back; the as-cast
            // stores null for other state types.
            this._currentCombinedState.SourceState = state as TaskBoardColumnDragDropState;

            if (!this._currentCombinedState.MustCancel) base.DragDropCompleted(state);
        }

        public override void DragDropCanceled(DragDropState state)
        {
            // Resets the stored states so the next drag starts without leftovers from this one.
            _currentCombinedState = new CombinedDragState();
            base.DragDropCanceled(state);
        }

        /// <summary>
        /// Walks the dragged quotes until it finds the first one whose move needs confirmation,
        /// asks once for the whole drag, and returns the result for that quote alone; later quotes
        /// are not visited. If no quote needs confirmation, it returns true.
        /// </summary>
        private async Task<bool> GetConfirmation(TaskBoardColumnDragDropState state)
        {
            IEnumerable<StageBoardQuoteViewModel> movingQuotes = state.DraggedItems.Cast<StageBoardQuoteViewModel>();

            foreach (StageBoardQuoteViewModel quote in movingQuotes)
            {
                Stage sourceStage = quote.Stage.Stage;
                Stage destinationStage = GetStage(state.TargetColumn.GroupName.ToString());


                if (ConfirmationNeeded(sourceStage, destinationStage))
                {
                    bool response = false;
                    // Example: three dragged quotes give "these 3 quotes" and one gives "this
                    // quote".
                    string messageContent = movingQuotes.Count() == 1 ? "this quote" : $"these {movingQuotes.Count()} quotes";

                    response = await PopupConfirmationDialog(messageContent, destinationStage);
                    if (response)
                    {
                        // Rejected asks for a reason before setting the status, Accepted sets it
                        // directly, and any other status is set at once and its result returned.
                        if (destinationStage.MainStatus == QuoteStatusEnum.Rejected.ToString())
                        {
                            response = await RejectQuote(quote, destinationStage);
                        }
                        else if (destinationStage.MainStatus == QuoteStatusEnum.Accepted.ToString())
                        {
                            response = await AcceptQuote(quote, destinationStage);
                        }
                        else return await this.TrySetQuoteStatus(quote, destinationStage);
                    }
                    return response;
                }
            }
            return true;
        }

        private async Task<bool> PopupConfirmationDialog(string messageContent, Stage destinationStage)
        {
            // The dialog is built on the dispatcher, and Unwrap turns the returned inner task into
            // one task that completes when the window closes. A window closed with no DialogResult
            // counts as false.
            return await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var response = new TaskCompletionSource<bool>();
                RadWindow.Confirm(
                new DialogParameters()
                {
                    Content = $"Moving {messageContent} to {destinationStage.Name} will set the status to {destinationStage.MainStatus}.\r\n" +
                    $"Are you sure you want to continue?",
                    Closed = (object o, WindowClosedEventArgs ea) => { response.TrySetResult(ea.DialogResult.GetValueOrDefault()); },
                    Owner = Global.TheMainWindow.ParentOfType<Window>()
                });
                return response.Task;
            }).Task.Unwrap();
        }

        private async Task<bool> AcceptQuote(StageBoardQuoteViewModel quote, Stage destinationStage)
        {
            return await this.TrySetQuoteStatus(quote, destinationStage);
        }

        private async Task<bool> RejectQuote(StageBoardQuoteViewModel quote, Stage destinationStage)
        {
            string statusMessage = string.Empty;
            string rejectionDescription = string.Empty;
            // qtQuote.RequestRejectionReason runs on the dispatcher and fills both strings through
            // out parameters; a false result skips the status change and returns false.
            bool response = await Application.Current.Dispatcher.InvokeAsync(() => qtQuote.RequestRejectionReason(out statusMessage, out rejectionDescription));

            if (response)
            {
                response = await this.TrySetQuoteStatus(quote, destinationStage, statusMessage, rejectionDescription);
            }
            return response;
        }

        private async Task<bool> TrySetQuoteStatus(StageBoardQuoteViewModel quote, Stage destinationStage, string statusMessage = "", string rejectionDescription = "")
        {
            try
            {
                // Enum.Parse throws when MainStatus is not a QuoteStatusEnum member name, and the
                // general catch turns that into a notification and false.
                SytaBex.Models.QuoteStatusEnum newStatus = Enum.Parse<SytaBex.Models.QuoteStatusEnum>(destinationStage.MainStatus);
                var quoteFull = await Global.APIClient.Quotes.SetStatus(quote.Quote.idQuote, new StatusChange() { Status = newStatus, StatusMessage = statusMessage, RejectionDescription = rejectionDescription });
                // The card takes its stage and status from the server's reply rather than from
                // destinationStage.
                quote.Stage = quoteFull.Stage;
                quote.Quote.Status = quoteFull.Status;

                return true;
            }
            catch (APICommunicationException ex)
            {
                // Caught before the general handler so the server's own error text can be shown,
                // both in a message box on the dispatcher and in the notification.
                string serverMessage = await ex.GetResponseErrorMessageAsync();
                _ = Application.Current.Dispatcher.BeginInvoke(() => MessageBox.Show(serverMessage, "Failed changing status", MessageBoxButton.OK, MessageBoxImage.Warning));
                _ = Global.Session.AddNotification(new NotificationMessage("Failed setting status", $"Unable to set {quote.QuoteNumber} to {destinationStage.MainStatus}: {ex.Message} ({serverMessage})")).RemoveAfter(5);
                return false;

            }
            catch (Exception ex)
            {
                _ = Global.Session.AddNotification(new NotificationMessage("Failed setting status", $"Unable to set {quote.QuoteNumber} to {destinationStage.MainStatus}: {ex.Message}")).RemoveAfter(10);
                return false;
            }
        }

        private bool ConfirmationNeeded(Stage sourceStage, Stage destinationStage)
        {
            // Example: a move from Accepted to Draft or Active needs confirmation, Active to Draft
            // does not, and any move into Accepted or Rejected does. A move within the same status
            // never does, and unlisted statuses yield false.
            if (sourceStage.MainStatus == destinationStage.MainStatus) return false;
            switch (destinationStage.MainStatus)
            {
                case nameof(QuoteStatusEnum.Draft): return sourceStage.MainStatus == nameof(QuoteStatusEnum.Accepted);
                case nameof(QuoteStatusEnum.Active): return sourceStage.MainStatus == nameof(QuoteStatusEnum.Accepted);
                case nameof(QuoteStatusEnum.Accepted): return true;
                case nameof(QuoteStatusEnum.Rejected): return true;
                default: return false;
            }
        }

        private Stage GetStage(string name)
        {
            // Returns the first stage whose Name matches exactly, or null when none does or Stages
            // is empty.
            return this.Stages.FirstOrDefault(s => s.Name == name);
        }
    }
}
