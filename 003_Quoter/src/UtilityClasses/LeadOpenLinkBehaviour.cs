/*
 * Turns an element whose DataContext is a MemoViewModel into a link that opens the memo's lead for
 * editing. Attaching sets a hand cursor and tooltip and waits for Initialized to hook the click.
 * The click starts a background fetch of the lead, the lead's editor is then opened on the UI
 * thread, and any failure is shown as a notification instead of being thrown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using Microsoft.Xaml.Behaviors;
using Quoter.Leads;
using Quoter.QuoteView.Memos;

namespace Quoter.UtilityClasses;

public class LeadOpenLinkBehaviour : Behavior<FrameworkElement>
{
    protected override void OnAttached()
    {
        AssociatedObject.Initialized += OnInitialized;
        AssociatedObject.Cursor = Cursors.Hand;
        AssociatedObject.ToolTip = "View this lead";
        base.OnAttached();
    }

    /// <summary>
    /// Buttons handle MouseLeftButtonDown themselves and mark it handled, so for a Button the
    /// tunnelling preview event is used to still see the press.
    /// </summary>
    private void OnInitialized(object? sender, EventArgs e)
    {
        // We do this in OnInitialized as we can't get the item within the OnAttached
        if (AssociatedObject is Button)
            AssociatedObject.PreviewMouseLeftButtonDown += OnClick;
        else
            AssociatedObject.MouseLeftButtonDown += OnClick;
    }

    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
    }

    private void OnUnloaded(object? sender, RoutedEventArgs e)
    {
    }

    private void OnClick(object sender, MouseButtonEventArgs e)
    {
        object context = AssociatedObject.DataContext;
        if (context is MemoViewModel mvm)
        {
            // A memo without a lead does nothing. The fetch runs on the thread pool, so the mouse
            // handler returns at once.
            if (mvm.Memo?.fidLead.HasValue == true)
                Task.Run(() => TryOpenLeadAsync(mvm.Memo!.fidLead!.Value));
        }
    }


    private async Task TryOpenLeadAsync(int leadId)
    {
        try
        {
            var lead = await Global.APIClient.Leads.Get(leadId);
            // The fetch may complete on a background thread, so the view model is built and its
            // edit command run on the UI dispatcher.
            await Application.Current.Dispatcher.BeginInvoke(() =>
            {
                LeadItemViewModel leadItem = new LeadItemViewModel(lead);
                leadItem.EditCommand.Execute(null);
            });
        }
        catch (NoAccessException ex)
        {
            // An access error shows the server's response message, while any other failure shows
            // the exception text. Both notifications use RemoveAfter(6).
            string msg = await ex.GetResponseErrorMessageAsync();
            Global.Session.AddNotification(new NotificationMessage("Error trying to open lead", msg))
                .RemoveAfter(6);
        }
        catch (Exception ex)
        {
            Global.Session.AddNotification(new NotificationMessage("Error trying to open lead", ex.Message))
                .RemoveAfter(6);
        }
    }
}
