/*
 * Represents one quote row on the pipeline and quote-owner dashboards and sends edits to the
 * server. Three constructors map different server records onto the same change-notifying
 * properties, and each ends by setting m_Loaded, which keeps the ExpectedClosureDate and Reference
 * setters from calling the server while they are being filled. After loading, changing either of
 * those properties starts a background save. The commands open the quote, save the closure
 * percentage, or move the quote to Accepted or Rejected through its workflow stages, and a
 * successful move raises StatusChanged.
 */
using SytaBex.Models;
using DataObjects.Web;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quoter.Extensions;
using System.Threading.Tasks;
using System.ComponentModel;
using Quoter.UtilityClasses;

namespace Quoter.DashBoard.Widgets
{
    public class PipelineQuoteViewModel : ViewModel
    {
        #region Event Handlers

        /// <summary>
        /// Raised only after a stage move returns a stage; it fires on the background thread that
        /// ran the move, not on the UI thread.
        /// </summary>
        internal event EventHandler StatusChanged;

        #endregion

        /// <summary>
        /// False while a constructor assigns properties; once it is true, the closure-date and
        /// reference setters save each change to the server.
        /// </summary>
        private bool m_Loaded;

        #region Public interface

        private string m_QuoteNumber;
        /// <summary>
        /// Like most properties here, the setter raises PropertyChanged only when the value
        /// actually differs, so assigning the same value again is silent.
        /// </summary>
        public string QuoteNumber
        {
            get { return m_QuoteNumber; }
            set
            {
                if (m_QuoteNumber != value)
                {
                    m_QuoteNumber = value;
                    this.RaisePropertyChanged("QuoteNumber");
                }
            }
        }

        private int m_QuoteID;
        public int QuoteID
        {
            get { return m_QuoteID; }
            set
            {
                if (m_QuoteID != value)
                {
                    m_QuoteID = value;
                    this.RaisePropertyChanged("QuoteID");
                }
            }
        }

        private string m_Status;
        public string Status
        {
            get { return m_Status; }
            set
            {
                if (m_Status != value)
                {
                    m_Status = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }

        private string m_Client;
        public string Client
        {
            get { return m_Client; }
            set
            {
                if (m_Client != value)
                {
                    m_Client = value;
                    this.RaisePropertyChanged("Client");
                }
            }
        }

        private DateTime? m_Created = null;
        public DateTime? Created
        {
            get { return m_Created; }
            set
            {
                if (m_Created != value)
                {
                    m_Created = value;
                    this.RaisePropertyChanged("Created");
                }
            }
        }

        private DateTime? m_Modified = null;
        public DateTime? Modified
        {
            get { return m_Modified; }
            set
            {
                if (m_Modified != value)
                {
                    m_Modified = value;
                    this.RaisePropertyChanged("Modified");
                }
            }
        }

        private double? m_SalesValue;
        public double? SalesValue
        {
            // The getter turns null into 0.0, so bindings never see null, while the setter still
            // compares against the raw field: setting 0.0 while the field is null counts as a
            // change and raises a notification.
            get { return m_SalesValue ?? 0.0d; }
            set
            {
                if (m_SalesValue != value)
                {
                    m_SalesValue = value;
                    this.RaisePropertyChanged("SalesValue");
                }
            }
        }

        private double? m_GPValue;
        public double? GPValue
        {
            // Reads null as 0.0 in the same way as SalesValue.
            get { return m_GPValue ?? 0.0d; }
            set
            {
                if (m_GPValue != value)
                {
                    m_GPValue = value;
                    this.RaisePropertyChanged("GPValue");
                }
            }
        }

        private double? _Monthly;
        public double? Monthly
        {
            get { return _Monthly; }
            // Goes through the base class SetValue helper rather than the inline compare-and-raise
            // used by the other properties.
            set { SetValue(ref _Monthly, value); }
        }

        private int m_OptionCount;
        public int OptionCount
        {
            get { return m_OptionCount; }
            set
            {
                if (m_OptionCount != value)
                {
                    m_OptionCount = value;
                    this.RaisePropertyChanged("OptionCount");
                }
            }
        }

        private double? m_DisplayValue;
        public double? DisplayValue
        {
            get { return m_DisplayValue; }
            set
            {
                if (m_DisplayValue != value)
                {
                    m_DisplayValue = value;
                    this.RaisePropertyChanged("DisplayValue");
                }
            }
        }

        private string m_ContactName;
        public string ContactName
        {
            get { return m_ContactName; }
            set
            {
                if (m_ContactName != value)
                {
                    m_ContactName = value;
                    this.RaisePropertyChanged("ContactName");
                }
            }
        }

        private string m_ContactNumber;
        public string ContactNumber
        {
            get { return m_ContactNumber; }
            set
            {
                if (m_ContactNumber != value)
                {
                    m_ContactNumber = value;
                    this.RaisePropertyChanged("ContactNumber");
                }
            }
        }

        private string m_ContactPosition;
        public string ContactPosition
        {
            get { return m_ContactPosition; }
            set
            {
                if (m_ContactPosition != value)
                {
                    m_ContactPosition = value;
                    this.RaisePropertyChanged("ContactPosition");
                }
            }
        }

        private string m_Salutation;
        public string Salutation
        {
            get { return m_Salutation; }
            set
            {
                if (m_Salutation != value)
                {
                    m_Salutation = value;
                    this.RaisePropertyChanged("Salutation");
                }
            }
        }

        private string m_Email;
        public string Email
        {
            get { return m_Email; }
            set
            {
                if (m_Email != value)
                {
                    m_Email = value;
                    this.RaisePropertyChanged("Email");
                }
            }
        }

        private string m_Fax;
        public string Fax
        {
            get { return m_Fax; }
            set
            {
                if (m_Fax != value)
                {
                    m_Fax = value;
                    this.RaisePropertyChanged("Fax");
                }
            }
        }

        private int m_ClosurePercentage;
        /// <summary>
        /// Only SetClosurePercentCommand saves this value; assigning the property alone does not
        /// reach the server.
        /// </summary>
        public int ClosurePercentage
        {
            get { return m_ClosurePercentage; }
            set
            {
                if (m_ClosurePercentage != value)
                {
                    m_ClosurePercentage = value;
                    this.RaisePropertyChanged("ClosurePercentage");
                }
            }
        }

        private DateTime? m_ExpectedClosureDate;
        public DateTime? ExpectedClosureDate
        {
            get { return m_ExpectedClosureDate; }
            set
            {
                // This comparison decides whether a save is triggered; during construction
                // m_Loaded is false, so assigning the initial date makes no server call.
                if (m_ExpectedClosureDate != value)
                {
                    SetValue(ref m_ExpectedClosureDate, value);

                    // Saves the new date in the background; a null date is sent as today.
                    if (m_Loaded) SetClosureDate();
                }
            }
        }

        private string m_Reference;
        public string Reference
        {
            get { return m_Reference; }
            set 
            {
                if (m_Reference != value)
                {
                    // After loading, each new reference that differs from the old one is sent on a
                    // thread-pool task without waiting, and SetQuoteReference reports any failure
                    // as a notification.
                    this.SetValue(ref m_Reference, value);
                    if (this.m_Loaded)
                        Task.Run(() => this.SetQuoteReference(value));
                }
            }
        }

        /// <summary>
        /// Set only by the BasicInfo and PipelineQuote constructors; the PipelineQuoteInfo
        /// constructor leaves it at 0.
        /// </summary>
        public int UserID { get; set; }
        public string UserName { get; set; }

        public string Category
        {
            // Splits rows by owner: a row with UserID 12 shows under My Quotes only when the
            // session user is 12, and otherwise under Quotes to Approve.
            get => this.UserID == Global.Session.UserID ? "My Quotes" : "Quotes to Approve";
        }

        /// <summary>
        /// Get-only, so it can be assigned only in a constructor.
        /// </summary>
        public DateTime? ApprovalRequested { get; }

        public string ApprovalRequestedFuzzyTime
        {
            get
            {
                // Null when no request time is known, which leaves the bound text empty.
                return ApprovalRequested?.FuzzyRelativeTime();
            }
        }

        public DateTime? ApprovalResponse { get; }

        public string ApprovalResponseFuzzyTime
        {
            get
            {
                return ApprovalResponse?.FuzzyRelativeTime();
            }
        }

        public SytaBex.Models.ApprovalStatus ApprovalStatus { get; }

        public string ApprovalStatusText
        {
            get
            {
                // NotRequired shows as blank, and every other status shows its enum name.
                return ApprovalStatus switch
                {
                    SytaBex.Models.ApprovalStatus.NotRequired => string.Empty,
                    _ => ApprovalStatus.ToString()
                };
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Every other constructor chains here through this(), so the three commands exist before
        /// any property is set.
        /// </summary>
        public PipelineQuoteViewModel()
        {
            this.SetStatusCommand = new Telerik.Windows.Controls.DelegateCommand(SetQuoteStatus);
            this.OpenQuoteCommand = new Telerik.Windows.Controls.DelegateCommand(OpenQuote);
            this.SetClosurePercentCommand = new Telerik.Windows.Controls.DelegateCommand(SetClosurePercent);
        }

        /// <summary>
        /// Constructor for Quote Pipeline dashboard
        /// </summary>
        /// <param name="info"></param>
        public PipelineQuoteViewModel(PipelineQuoteInfo info) : this()
        {
            // m_Loaded is still false through these assignments, so ExpectedClosureDate and
            // Reference do not trigger saves.
            QuoteNumber = info.QuoteNumber;
            QuoteID = info.idQuote;
            Status = info.Status;
            Client = info.Client;
            Created = info.Created;
            Modified = info.Modified;
            SalesValue = info.SalesValue;
            GPValue = info.GPValue;
            OptionCount = info.OptionCount;
            ContactName = info.ContactName;
            ContactNumber = info.ContactNumber;
            ContactPosition = info.ContactPosition;
            Salutation = info.Salutation;
            Email = info.Email;
            Fax = info.Fax;
            // A missing closure percentage becomes 0.
            ClosurePercentage = info.ClosurePercentage.GetValueOrDefault();
            ExpectedClosureDate = info.ExpectedClosureDate;
            ApprovalResponse = info.ApprovalResponse;
            // The record's integer is cast straight to the enum, and C# does not check the number
            // against the defined members.
            ApprovalStatus = (SytaBex.Models.ApprovalStatus)info.ApprovalStatusEnum;
            ApprovalRequested = info.ApprovalRequested;
            Monthly = info.Monthly;
            Reference = info.Reference;
            // From here on, date and reference edits reach the server.
            m_Loaded = true;

        }

        public PipelineQuoteViewModel(DataObjects.Web.Quote.BasicInfo info) : this()
        {

            // This mapping leaves OptionCount, the contact fields and Fax at their defaults; with
            // OptionCount at 0, accepting skips the multiple-option check.
            QuoteNumber = info.QuoteNumber;
            QuoteID = info.QuoteID;
            Status = info.Status;
            Client = info.ClientName;
            Created = info.Created;
            Modified = info.Modified;
            // Sales, GP and monthly values come from the record's averages.
            SalesValue = info.AverageSalesPrice;
            GPValue = info.AverageGP;
            ClosurePercentage = info.ClosurePercentage;
            ExpectedClosureDate = info.ExpectedClosureDate;
            UserID = info.UserID;
            UserName = info.UserName;
            ApprovalRequested = info.ApprovalRequested;
            ApprovalResponse = info.ApprovalResponse;
            ApprovalStatus = (SytaBex.Models.ApprovalStatus)info.ApprovalStatusEnum;
            Monthly = info.AverageMonthly;
            Reference = info.Reference;
            m_Loaded = true;
        }

        /// <summary>
        /// Constructor for Quote Owner Dashboard
        /// </summary>
        /// <param name="info"></param>
        public PipelineQuoteViewModel(PipelineQuote info) : this ()
        {
            QuoteNumber = info.QuoteNumber;
            QuoteID = info.idQuote;
            Status = info.Status;
            Client = info.ClientName;
            Created = info.Created;
            Modified = info.Modified;
            SalesValue = info.SalesPrice;
            GPValue = info.GrossProfit;
            ClosurePercentage = info.ClosurePercentage.GetValueOrDefault();
            ExpectedClosureDate = info.ExpectedClosureDate;
            UserID = info.fidUser;
            UserName = info.UserName;
            ApprovalRequested = info.ApprovalRequested;
            ApprovalResponse = info.ApprovalResponse;
            // Already typed as the enum here, so no cast is needed.
            ApprovalStatus = info.ApprovalStatus;
            Monthly = info.MonthlyPrice;

            ContactName = info.ContactName;
            OptionCount = info.OptionCount;
            ContactNumber = info.ContactNumber;
            ContactPosition = info.ContactPosition;
            Salutation = info.Salutation;
            Email = info.Email;
            Fax = info.Fax;
            Reference = info.Reference;
            m_Loaded = true;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Assigned once in the parameterless constructor; the private setters keep them from being
        /// replaced from outside.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand SetStatusCommand { get; private set; }
        public Telerik.Windows.Controls.DelegateCommand OpenQuoteCommand { get; private set; }
        public Telerik.Windows.Controls.DelegateCommand SetClosurePercentCommand { get; private set; }

        #endregion

        #region Command Implementations

        /// <summary>
        /// The command parameter is ignored; m_QuoteID identifies the quote.
        /// </summary>
        private void OpenQuote(Object param)
        {
            Global.Session.DownloadAndOpenQuote(this.m_QuoteID);
        }

        /// <summary>
        /// Called without waiting from the Reference setter. It catches every exception and reports
        /// it as a notification plus a remote log entry instead of rethrowing.
        /// </summary>
        private async Task SetQuoteReference(string reference)
        {
            try
            {
                await Global.APIClient.Quotes.SetReference(this.QuoteID, reference);
            }
            catch (SytaBex.ClientAPI.Exceptions.APICommunicationException apiEx)
            {
                // For API failures the server's own error text is read from the response; other
                // exceptions use their Message.
                var error = await apiEx.GetResponseErrorMessageAsync();
                var message = $"Unable to set reference for quote {QuoteNumber}: {error}";
                Global.Session.AddNotification(new NotificationMessage("Error", message, 5));
                Global.Session.RemoteLogTrace(apiEx);
                return;
            }
            catch (Exception ex)
            {
                var message = $"Unable to set reference for quote {QuoteNumber}: {ex.Message}";
                Global.Session.AddNotification(new NotificationMessage("Error", message, 5));
                Global.Session.RemoteLogTrace(ex);
            }
        }

        private void SetQuoteStatus(Object param)
        {
            // A null parameter does nothing.
            if (param is null) return;
            
            // This check sits outside the try, so a non-string parameter throws to the caller
            // instead of showing the error box.
            if (param is not string)
            {
                throw new InvalidOperationException("SetQuoteStatus requires string parameter");
            }

            string status = (string)param;
            try
            {

                // Parameters are matched against enum member names, so only Accepted and Rejected
                // do anything and any other string is ignored.
                switch (status)
                {
                    case nameof(QuoteStatusEnum.Accepted):
                        // A quote with two or more options is not moved, because the user must
                        // pick the accepted option inside the quote; with 0 or 1 option the move
                        // goes ahead.
                        if (this.OptionCount > 1)
                        {
                            MessageBox.Show("This quote cannot be automatically marked as Accepted, as it has multiple options. Please open the quote and choose the accepted option.");
                            return;
                        }
                        // Runs the move on a thread-pool thread without waiting; TryMoveTo handles
                        // its own errors, so the catch below only sees failures raised on this
                        // thread.
                        _ = Task.Run(TryAcceptQuote);
                        break;
                    case nameof(QuoteStatusEnum.Rejected):
                        _ = Task.Run(TryRejectQuote);
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.Session.RemoteLogTrace(ex);

                MessageBox.Show(
                    $"Unable to set quote status to {status}:\r\n{ex.Message}",
                    "Unable to change status",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

        }

        private async Task TryAcceptQuote()
        {
            await this.TryMoveTo(QuoteStatusEnum.Accepted);
        }

        private async Task TryRejectQuote()
        {
            await this.TryMoveTo(QuoteStatusEnum.Rejected);
        }

        /// <summary>
        /// Shared by accept and reject. It shows a busy cursor, asks the user to confirm moving to
        /// the first workflow stage that belongs to the target status, and, unless the answer is
        /// No, moves the quote from its latest stage to that stage.
        /// </summary>
        private async Task TryMoveTo(QuoteStatusEnum newStatus)
        {
            try
            {
                // Set the mouse cursor to the busy cursor as we open the quote
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var cursor = Cursors.AppStarting;
                    // Mouse.OverrideCursor must be set on the UI thread, so this background task
                    // goes through the dispatcher.
                    Mouse.OverrideCursor = cursor;
                    return cursor;
                });

                var quoteMover = new QuoteStageMover();

                // To comply with workflows, we need to move to the final stage and set Accepted / Rejected as a hidden field
                var confirmationAnswer = await quoteMover.RequestConfirmationMovingToFirstStageInStatus(this.QuoteID, this.QuoteNumber, newStatus.ToString());

                // Any answer other than No goes ahead; only Yes is passed on as true to
                // TryMoveToNewStage.
                if (confirmationAnswer != QuoteStageMover.ConfirmationAnswer.No)
                {
                    var firstStageInNewStatus = await quoteMover.FirstStageInStatus(newStatus.ToString());

                    var currentQuoteStages = await Global.APIClient.Quotes.QuoteStages(this.QuoteNumber);
                    // The current stage is the one with the latest DateEntered; with no stage
                    // history it is null.
                    var currentStage = currentQuoteStages.OrderBy(s => s.DateEntered).LastOrDefault()?.Stage;

                    var updatedStage = await quoteMover.TryMoveToNewStage(this.QuoteID, this.QuoteNumber, currentStage, firstStageInNewStatus, confirmationAnswer == QuoteStageMover.ConfirmationAnswer.Yes);

                    // A null result means no move happened, and then no StatusChanged is raised.
                    this.CompleteStatusMove(updatedStage);
                }
            }
            catch (Exception ex)
            {
                // Failures become a notification rather than an exception, since no caller awaits
                // this task.
                Global.Session.RemoteLogTrace(ex);
                Global.Session.AddNotification(new NotificationMessage("Error", $"Unable to mark quote as {newStatus}: {ex.Message}", 5));
            }
            finally
            {
                // Reset the mouse cursor back to the default.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Runs in finally, so the cursor is cleared after a success, a declined
                    // confirmation or an error.
                    Mouse.OverrideCursor = null;
                });
            }
        }

        private void CompleteStatusMove(QuoteStage updatedStage)
        {
            if (updatedStage is not null)
                StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sends the current ClosurePercentage rather than the command parameter, so the bound
        /// value must be updated before the command runs.
        /// </summary>
        private void SetClosurePercent(Object param)
        {
            // StartNew with an async delegate completes its returned task at the first await, and
            // the command does not wait for the save.
            Task.Factory.StartNew(async () =>
            {
                await Global.Session.SetQuoteClosurePercent(this.m_QuoteID, this.ClosurePercentage);
            });
        }

        private void SetClosureDate()
        {
            Task.Factory.StartNew(async () =>
            {
                // A null expected closure date is saved as today's date.
                await Global.Session.SetQuoteClosureDate(this.m_QuoteID, this.ExpectedClosureDate ?? DateTime.Today);
            });
        }
        #endregion
    }
}
