/*
 * Shows a quote's approval request and the manager's response, and lets an approver approve or
 * reject it. The view model follows a qtQuote and listens for changes to its ApprovalInfo.
 * SetApprovalInfo then raises change notifications for every displayed property, and each of those
 * reads the held approval info and falls back to null, "not yet" or NotRequired when it is
 * missing. Approve and Reject ask for a note in a modal dialog and call the session on a
 * background task. They then fetch the approval info again and apply it to the quote on the UI
 * thread.
 */
using CoreWCF;
using DataObjects.Web;
using Prism.Commands;
using Prism.Events;
using Quoter.Extensions;
using System.ComponentModel;
using System.ServiceModel;
using System.Windows;
using System.Windows.Threading;

namespace Quoter.QuoteView.Approval
{
    /// <summary>
    /// Interaction logic for ApprovalView.xaml
    /// </summary>
    public partial class ApprovalView : System.Windows.Controls.UserControl
    {
        public ApprovalView() => InitializeComponent();
    }

    public class ApprovalViewModel : ViewModel
    {
        QuoteApprovalInfo m_ApprovalInfo;
        qtQuote m_Quote;

        public ApprovalViewModel()
        {
            // this constructor is used for the designer - init with fake data
            m_ApprovalInfo = new()
            {
                ApprovalRequested = DateTime.Now.AddHours(-2),
                ApprovalRequestNotes = "I really need this thing approved",
                ApprovalRequiredReason = "Quote approval always needs", 
                ApprovalResponse = DateTime.Now.AddMinutes(-12),
                Approved= true,
                Rejected= false,
                ApprovedBy= "Joe Schmo",
                ManagerNotes = "Yeah alright, but you'll need to sign this one! It's important that you make target this month." + Environment.NewLine + "Otherwise, it's the CHOP!"
            };
        }

        public ApprovalViewModel(qtQuote quote)
        {
            m_Quote = quote;
            // There is no null check here, so the quote passed in must not be null.
            m_ApprovalInfo = quote.ApprovalInfo;
            m_Quote.PropertyChanged += Quote_PropertyChanged;
        }
        
        public ApprovalViewModel(qtQuote quote, QuoteApprovalInfo info) 
            : this(quote)
        {
            // The given info replaces the quote's own, but the quote's handler stays attached, so
            // a later ApprovalInfo change on the quote overwrites it.
            m_ApprovalInfo = info;
        }

        public qtQuote Quote
        {
            get => m_Quote;
            set
            {
                // Assigning the same quote again leaves the handlers alone but still re-reads its
                // approval info and refreshes every bound property.
                if (m_Quote == value) SetApprovalInfo(m_Quote?.ApprovalInfo);
                else
                {
                    // The old quote is unhooked first so its changes no longer reach this view.
                    if (m_Quote != null) m_Quote.PropertyChanged -= Quote_PropertyChanged;
                    m_Quote = value;
                    if (m_Quote != null) m_Quote.PropertyChanged += Quote_PropertyChanged;
                    SetApprovalInfo(m_Quote?.ApprovalInfo);
                }
            }
        }

        void Quote_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property change on the quote is ignored.
            if (e.PropertyName == nameof(m_Quote.ApprovalInfo)) SetApprovalInfo(m_Quote.ApprovalInfo);
        }

        void SetApprovalInfo(QuoteApprovalInfo approvalInfo)
        {
            m_ApprovalInfo = approvalInfo;
            RaisePropertyChanged(nameof(UserRequest));
            RaisePropertyChanged(nameof(ManagerResponse));
            RaisePropertyChanged(nameof(Requested));
            RaisePropertyChanged(nameof(ApprovalResponse));
            RaisePropertyChanged(nameof(Status));
            RaisePropertyChanged(nameof(ApprovedBy));
            RaisePropertyChanged(nameof(RejectedBy));
            RaisePropertyChanged(nameof(RequestedAgo));
            RaisePropertyChanged(nameof(ResponseAgo));
            // CanRespond is raised too because it depends on Status.
            RaisePropertyChanged(nameof(CanRespond));
        }

        public string UserRequest => m_ApprovalInfo?.ApprovalRequestNotes;
        public string ManagerResponse => m_ApprovalInfo?.ManagerNotes;
        public DateTime? Requested => m_ApprovalInfo?.ApprovalRequested;
        public DateTime? ApprovalResponse => m_ApprovalInfo?.ApprovalResponse;
        /// <summary>
        /// With no approval info at all, no approval was asked for, so the status reads as NotRequired.
        /// </summary>
        public ApprovalStatus Status => m_ApprovalInfo?.Status ?? ApprovalStatus.NotRequired;
        public string ApprovedBy => m_ApprovalInfo?.ApprovedBy;
        public string RejectedBy => m_ApprovalInfo?.RejectedBy;
        public string RequestedAgo => m_ApprovalInfo?.ApprovalRequested != null ? 
            m_ApprovalInfo.ApprovalRequested.Value.FuzzyRelativeTime() : "not yet";
        public string ResponseAgo => m_ApprovalInfo?.ApprovalResponse != null ? 
            m_ApprovalInfo.ApprovalResponse.Value.FuzzyRelativeTime() : "not yet";

        /// <summary>
        /// Approve and Reject show only to an approver of this quote, and only while its request is
        /// pending.
        /// </summary>
        public bool CanRespond => m_Quote?.CanApproveThisQuote == true && Status == ApprovalStatus.Pending;

        DelegateCommand m_ApproveCommand;
        /// <summary>
        /// Each command is created on its first read and then reused.
        /// </summary>
        public DelegateCommand ApproveCommand => m_ApproveCommand ??= new DelegateCommand(() => Respond(true));

        DelegateCommand m_RejectCommand;
        public DelegateCommand RejectCommand => m_RejectCommand ??= new DelegateCommand(() => Respond(false));

        /// <summary>
        /// Asks for the approver's note, sends the answer, then reads the quote's approval info back
        /// from the server so the quote and this view show the outcome.
        /// </summary>
        void Respond(bool approve)
        {
            // The quote is copied to a local so the background task keeps working on the quote
            // that was clicked, even if Quote is reassigned meanwhile.
            var quote = m_Quote;
            if (quote == null) return;

            // MaxLength caps the note at 256 characters, and the owner is the window that contains
            // the main window.
            var notesWindow = new NotesDialogWindow()
            {
                Label = approve ? "Please provide any notes for this approval" : "Please provide the reason for rejecting this quote",
                HeaderContent = approve ? "Approval Notes" : "Rejection Notes",
                MaxLength = 256,
                Owner = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<Window>(Global.TheMainWindow)
            };
            // Cancelling or closing the note dialog ends here without contacting the server.
            if (notesWindow.ShowDialog() != true) return;
            var notes = notesWindow.NotesContent;

            // The server calls run off the UI thread, and Respond returns before they finish.
            Task.Run(async () =>
            {
                try
                {
                    if (approve)
                        await Global.Session.ApproveQuote(quote.idQuote, notes, quote.QuoteNumber);
                    else
                        await Global.Session.RejectQuote(quote.idQuote, notes, quote.QuoteNumber);

                    // This runs only after the approve or reject call succeeds. Only the approval
                    // info returned through the out parameter is used.
                    Global.Session.GetQuoteXML(quote.idQuote, out var approvalInfo);
                    // If no approval info comes back, the quote is left as it was.
                    if (approvalInfo != null)
                        Application.Current.Dispatcher.Invoke(() => quote.ApplyApprovalInfo(approvalInfo));
                }
                catch (Exception ex)
                {
                    // Any exception from the calls or from applying the result is caught here and
                    // shown as an alert on the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                        Telerik.Windows.Controls.RadWindow.Alert((approve ? "Unable to approve quote: " : "Unable to reject quote: ") + ex.Message));
                }
            });
        }
    }
}
