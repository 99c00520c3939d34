/*
 * Makes any element act as a link that opens a quote, showing a hand cursor and tooltip. On a left
 * click it takes the quote id, and the quote's creator where known, from the element's
 * DataContext. The open itself runs off the UI thread, where QuoteAccessCheck decides between
 * downloading the quote and posting a no-access notification.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SytaBex.Models;
using SytaBex.ClientAPI.Exceptions;
using Microsoft.Xaml.Behaviors;
using Quoter.DashBoard.Widgets.StageBoard;
using Quoter.QuoteView.Memos;

namespace Quoter.UtilityClasses;

public class QuoteOpenLinkBehaviour : Behavior<FrameworkElement>
{
    protected override void OnAttached()
    {
        AssociatedObject.Initialized += OnInitialized;
        AssociatedObject.Cursor = Cursors.Hand;
        AssociatedObject.ToolTip = "Open this quote";

        base.OnAttached();
    }

    /// <summary>
    /// Buttons handle their own left-button press, so they are hooked through the preview event to
    /// make sure this handler still runs.
    /// </summary>
    private void OnInitialized(object sender, EventArgs e)
    {
        if (AssociatedObject is Button)
            AssociatedObject.PreviewMouseLeftButtonDown += OnClick;
        else
            AssociatedObject.MouseLeftButtonDown += OnClick;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
    }

    private void OnClick(object sender, MouseButtonEventArgs e)
    {
        var quoteId = 0;
        int? userId = null;

        // Only quote headers and the owner-facing event types supply a creator id. Memos and
        // stage-board cards leave it null, so access then rests on session rights or the server
        // check.
        if (AssociatedObject.DataContext is QuoteHeader quoteHeader)
        {
            quoteId = quoteHeader.idQuote;
            userId = quoteHeader.fidUser;
        }
        else if (AssociatedObject.DataContext is MemoViewModel memoViewModel)
        {
            if (memoViewModel.Memo?.fidQuote != null)
            {
                quoteId = memoViewModel.Memo.fidQuote.Value;
            }
        }
        else if (AssociatedObject.DataContext is StageBoardQuoteViewModel stageBoardQuoteViewModel)
        {
            quoteId = stageBoardQuoteViewModel.Quote.idQuote;
        }
        //requires quoteid in event to be set
        else if (AssociatedObject.DataContext is Event quoteEvent)
        {
            // For the listed MY_QUOTE event types, the event's user is taken as the quote's
            // creator.
            switch (quoteEvent.EventType)
            {
                case EventTypeEnum.MY_QUOTE_NEW:
                case EventTypeEnum.MY_QUOTE_ACCEPT:
                case EventTypeEnum.MY_QUOTE_REQUOTE:
                case EventTypeEnum.MY_QUOTE_EXPIRE:
                case EventTypeEnum.MY_QUOTE_DECLINE:
                case EventTypeEnum.MY_QUOTE_STATE:
                    userId = quoteEvent.UserID;
                    break;
            }

            quoteId = quoteEvent.QuoteID;
        }

        // Zero means no quote id was found in the DataContext, so the click does nothing.
        if (quoteId != 0)
        {
            // The task is not awaited; TryOpenQuoteAsync catches its own errors and reports them
            // as notifications.
            System.Threading.Tasks.Task.Run(() =>  TryOpenQuoteAsync(quoteId, userId));
        }
    }

    private async System.Threading.Tasks.Task TryOpenQuoteAsync(int quoteId, int? createdByUserId)
    {
        try
        {
            if (await QuoteAccessCheck.CanAccess(quoteId, createdByUserId))
            {
                Global.Session.DownloadAndOpenQuote(quoteId);
            }
            else
            {
                Global.Session.AddNotification(new NotificationMessage("No access", "You do not have access to open this user's quotes")).RemoveAfter(4);
            }
        }
        catch (Exception ex)
        {
            Global.Session.AddNotification(new NotificationMessage("Error trying to open quote", ex.Message)).RemoveAfter(6);
        }
    }
}
