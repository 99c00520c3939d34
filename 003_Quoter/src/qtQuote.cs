/*
 * Holds one quote as a view model that raises change notifications, and links its options, client,
 * currency, approval state, attachments and custom fields. Saving goes through OutputToXMLString,
 * which serializes the whole object graph. LoadFromFile deserializes that XML and then calls
 * AfterLoad, which links each option and product back to the quote and to the package and
 * recalculates summaries; a loaded quote should not be used before AfterLoad has run. The Currency
 * setter and AddOption push the quote's currency into its options, so the options share the
 * quote's currency object. The server calls go through Global.APIClient or Global.Session; the
 * stage and tag lookups return early when there is no quote number or the session is offline.
 */
using DataObjects.Web;
using QuoteApprovalInfo = DataObjects.Web.QuoteApprovalInfo;
using Quoter.DigitalSigning;
using Quoter.Extensions;
using Quoter.Integration;
using Quoter.QuoteView.Memos;
using Quoter.Tags;
using Quoter.UtilityClasses;
using SytaBex.Models;
using SytaBex.Models.CalculationMessages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Quoter
{
    /// <summary>
    /// The open quote: its options (each with its products, summary and payment options), the
    /// client, the user, form items, attachments and custom fields. Its XML form (root "Quote")
    /// is the composition of its parts' own XML; it is what the .quote file, the server and the
    /// document generation read.
    /// </summary>
    [XmlType("Quote")]
    [XmlRoot("Quote")]
    public class qtQuote : ViewModel, ICalculationMessageContainer
    {
        /// <summary>
        /// The XML serializer also uses this constructor and then overwrites Options and Client
        /// with the stored ones. Currency stays null here until it is assigned or AfterLoad
        /// supplies the base currency.
        /// </summary>
        public qtQuote()
        {
            m_Options = new qtOptions();
            m_Client = new qtClient();
            m_ApprovalInfo = new QuoteApprovalInfo { IsLatestVersion = true };
        }

        #region Identity and status
        /// <summary>
        /// LoadFromFile resets this to 0, together with QuoteNumber and Version, when a file is
        /// opened as a new quote. SaveAttachments and MoveToStage send it to the server as is.
        /// </summary>
        public int idQuote { get => m_idQuote; set => SetValueIfChanged(ref m_idQuote, value); }
        /// <summary>
        /// An empty number makes GetStageHistory and GetTags return without a server call, and
        /// makes OutputToXML name the file "Quote".
        /// </summary>
        public string QuoteNumber { get => m_QuoteNumber; set => SetValueIfChanged(ref m_QuoteNumber, value); }
        public int Version { get => m_Version; set => SetValueIfChanged(ref m_Version, value); }
        /// <summary>The quote's owner (its creator unless reassigned).</summary>
        public int idUser { get => m_idUser != 0 ? m_idUser : (User?.idUser ?? 0); set => SetValueIfChanged(ref m_idUser, value); }
        /// <summary>
        /// The owner id is filled from the user only while no explicit id is set. For example, with
        /// m_idUser 0, assigning a user whose idUser is 12 stores 12; assigning a second user with
        /// 15 later still leaves 12.
        /// </summary>
        public qtUser User { get => m_User; set { SetValue(ref m_User, value); if (value != null && m_idUser == 0) m_idUser = value.idUser; } }
        /// <summary>
        /// Starts as Draft through the field initializer. EnsureAcceptedOptionSelection acts only
        /// when this is Accepted.
        /// </summary>
        public QuoteStatusEnum QuoteStatus { get => m_QuoteStatus; set => SetValueIfChanged(ref m_QuoteStatus, value); }
        public DateTime Created { get => m_Created; set => SetValueIfChanged(ref m_Created, value); }
        public DateTime? DateSent { get => m_DateSent; set => SetValueIfChanged(ref m_DateSent, value); }
        public DateTime? DateAccepted { get => m_DateAccepted; set => SetValueIfChanged(ref m_DateAccepted, value); }
        public DateTime? DateRejected { get => m_DateRejected; set => SetValueIfChanged(ref m_DateRejected, value); }
        public DateTime? DateClosed { get => m_DateClosed; set => SetValueIfChanged(ref m_DateClosed, value); }
        public bool ServerAssignedQuoteNumber { get => m_ServerAssignedQuoteNumber; set => SetValueIfChanged(ref m_ServerAssignedQuoteNumber, value); }

        public string Reference { get => m_Reference; set => SetValueIfChanged(ref m_Reference, value); }
        /// <summary>Notes for the client (quote document and emails).</summary>
        public string QuoteNotes { get => m_QuoteNotes; set => SetValueIfChanged(ref m_QuoteNotes, value); }
        /// <summary>Internal notes, not for the client.</summary>
        public string PrivateNotes { get => m_PrivateNotes; set => SetValueIfChanged(ref m_PrivateNotes, value); }
        /// <summary>Show the private notes when the quote is opened (set for quotes made from a lead).</summary>
        public bool FlashNotes { get => m_FlashNotes; set => SetValueIfChanged(ref m_FlashNotes, value); }
        /// <summary>The lead the quote was made from (0 for none).</summary>
        public int LeadID { get => m_LeadID; set => SetValueIfChanged(ref m_LeadID, value); }
        public string LeadSource { get => m_LeadSource; set => SetValueIfChanged(ref m_LeadSource, value); }

        public int WorkflowInstanceID { get => m_WorkflowInstanceID; set => SetValueIfChanged(ref m_WorkflowInstanceID, value); }
        public string WorkflowName { get => m_WorkflowName; set => SetValueIfChanged(ref m_WorkflowName, value); }
        public string WorkflowOverride { get => m_WorkflowOverride; set => SetValueIfChanged(ref m_WorkflowOverride, value); }
        public int? dealcloserLogID { get => m_dealcloserLogID; set => SetValueIfChanged(ref m_dealcloserLogID, value); }

        /// <summary>The workflow to start for the quote: its override when one was chosen, else its own.</summary>
        internal string FirstWorkflowNameInStatus(string status)
        {
            // A whitespace-only override counts as none, so WorkflowOverride " " with WorkflowName
            // "Standard" returns "Standard". The status argument does not take part in the choice.
            return !string.IsNullOrWhiteSpace(WorkflowOverride) ? WorkflowOverride : WorkflowName;
        }

        /// <summary>
        /// The busy flags are UI state only and are not written to the .quote file.
        /// </summary>
        [XmlIgnore]
        public bool BusyGeneratingQuote { get => m_BusyGeneratingQuote; set => SetValueIfChanged(ref m_BusyGeneratingQuote, value); }
        [XmlIgnore]
        public bool BusySaving { get => m_BusySaving; set => SetValueIfChanged(ref m_BusySaving, value); }
        /// <summary>Set once the server's ids were applied to the options, products and fields.</summary>
        [XmlIgnore]
        public bool SavedWithIds { get; set; }
        #endregion

        #region Client
        public qtClient Client { get => m_Client; set => SetValue(ref m_Client, value); }
        /// <summary>
        /// Defaults to true through the field initializer. Copy carries the source's value over.
        /// </summary>
        public bool IsNewClient { get => m_IsNewClient; set => SetValueIfChanged(ref m_IsNewClient, value); }
        public long IntegrationCustomerID { get => m_IntegrationCustomerID; set => SetValueIfChanged(ref m_IntegrationCustomerID, value); }
        public int OpportunityID { get => m_OpportunityID; set => SetValueIfChanged(ref m_OpportunityID, value); }
        public decimal Latitude { get => m_Latitude; set => SetValueIfChanged(ref m_Latitude, value); }
        public decimal Longitude { get => m_Longitude; set => SetValueIfChanged(ref m_Longitude, value); }
        #endregion

        #region Currency
        public qtCurrency Currency
        {
            get => m_Currency;
            set
            {
                // The same currency instance is handed to every existing option, null included, so
                // a later change to the currency object is seen by all of them. Options added
                // later get it in AddOption.
                SetValue(ref m_Currency, value);
                foreach (var option in Options)
                    option.Currency = value;
            }
        }

        /// <summary>Takes the package's current definition of the quote's currency (after the package was edited).</summary>
        internal void RefreshCurrency()
        {
            // Looks up the package definition by currency code. It falls back to the package base
            // currency when the quote has no currency or the code is no longer in the package.
            var currencies = Global.Package.Currencies;
            var current = (Currency != null ? currencies.FirstOrDefault(c => c.Code == Currency.Code) : null) ?? currencies.GetBaseCurrency();
            if (current != null)
                Currency = current.Clone() as qtCurrency;
            // Summaries are recalculated even when the currency was not replaced, because the
            // amounts depend on the refreshed rates.
            CalcSummaries();
        }
        #endregion

        #region Options
        public qtOptions Options { get => m_Options; set => SetValue(ref m_Options, value); }

        [XmlIgnore]
        public qtOption ActiveOption
        {
            get => m_ActiveOption;
            set
            {
                // This guard makes ActiveOptionChanged fire only on a real change; assigning the
                // option that is already active raises nothing.
                if (m_ActiveOption == value) return;
                SetValue(ref m_ActiveOption, value);
                ActiveOptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ActiveOptionChanged;
        public event EventHandler OptionCountChanged;

        internal void AddOption(qtOption option)
        {
            // Parent and currency are set before the custom fields are attached and the option is
            // added, so collection listeners receive an option that is already wired to this
            // quote.
            option.Parent = this;
            if (Currency != null) option.Currency = Currency;
            option.AttachCustomFields();
            Options.Add(option);
            // The new option becomes active, raising ActiveOptionChanged, before
            // OptionCountChanged is raised. Its summary is computed last.
            ActiveOption = option;
            OptionCountChanged?.Invoke(this, EventArgs.Empty);
            option.CalcSummary();
        }

        /// <summary>Removes the active option (a quote keeps at least one) and activates the first remaining one.</summary>
        internal void CloseActiveOption()
        {
            var option = ActiveOption;
            // Does nothing when no option is active or only one is left, so the quote always keeps
            // an option.
            if (option == null || Options.Count <= 1) return;
            int index = Options.IndexOf(option);
            Options.Remove(option);
            option.Dispose();
            // The position is clamped to the shortened list. With A, B, C and C active (index 2),
            // the count drops to 2 and min(2, 1) gives B; with A active (index 0), B moves to
            // index 0 and becomes active.
            ActiveOption = Options[Math.Max(0, Math.Min(index, Options.Count - 1))];
            OptionCountChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void CalcSummaries()
        {
            foreach (var option in Options)
                option.CalcSummary();
        }

        /// <summary>
        /// Clears the flag on every option except those whose id matches. An id that matches no
        /// option leaves none accepted.
        /// </summary>
        internal void SetAcceptedOption(int idOption)
        {
            foreach (var option in Options)
                option.OptionAccepted = option.idOption == idOption;
        }

        /// <summary>An accepted quote with a single option has that option accepted.</summary>
        internal void EnsureAcceptedOptionSelection()
        {
            // Applies only to the single-option case; a quote with several options is left as it
            // is.
            if (QuoteStatus == QuoteStatusEnum.Accepted && Options.Count == 1 && !Options[0].OptionAccepted)
                Options[0].OptionAccepted = true;
        }

        /// <summary>An accepted option with payment options and none selected gets its first one selected.</summary>
        internal void EnsurePaymentOptionSelection()
        {
            // Only accepted options are examined. The choice goes through the option's
            // SelectPaymentOption rather than setting Selected on the payment option directly.
            foreach (var option in Options.Where(o => o.OptionAccepted))
            {
                if (option.PaymentOptions.Count > 0 && !option.PaymentOptions.Any(p => p.Selected))
                    option.SelectPaymentOption(option.PaymentOptions[0]);
            }
        }

        /// <summary>
        /// With Pastel integration, lines that have no integration id take the id of the package
        /// product with the same part number.
        /// </summary>
        internal void EnsurePastelProductIDs(IEnumerable<qtProduct> packageProducts)
        {
            // A null IntegrationManager also returns here, because null never equals Pastel.
            if (Global.IntegrationManager?.IntegrationStyle != IntegrationType.Pastel) return;
            // A null argument falls back to the global product list, and the method stops if that
            // is null too.
            packageProducts ??= Global.ProductList;
            if (packageProducts == null) return;
            // Each top-level line is followed by its FlattenedChildren, so nested lines are
            // covered as well.
            foreach (var product in Options.SelectMany(o => o.Products).SelectMany(p => new[] { p }.Concat(p.FlattenedChildren)))
            {
                // Lines that already have an id, or have no part number to match on, are left
                // alone.
                if (product.IntegrationProductID != 0 || string.IsNullOrEmpty(product.PartNumber)) continue;
                // Takes the first package line (children included) with the same part number and a
                // non-zero id. For example, with two package "AB-1" entries whose ids are 0 and
                // 57, the quote line gets 57.
                var match = packageProducts.SelectMany(p => new[] { p }.Concat(p.FlattenedChildren))
                    .FirstOrDefault(p => p.PartNumber == product.PartNumber && p.IntegrationProductID != 0);
                if (match != null) product.IntegrationProductID = match.IntegrationProductID;
            }
        }

        /// <summary>A new quote (same client, this user) holding copies of the given options.</summary>
        internal qtQuote Copy(IEnumerable<qtOption> options)
        {
            // Options are still empty while the initializer runs, so the Currency setter updates
            // no option here; each copied option gets the currency in AddOption. The copy is owned
            // by the current global user, not by the source quote's user.
            var copy = new qtQuote
            {
                User = Global.User,
                Currency = Currency?.Clone() as qtCurrency,
                Client = CopyClient(Client),
                IsNewClient = IsNewClient,
                IntegrationCustomerID = IntegrationCustomerID,
                Latitude = Latitude,
                Longitude = Longitude
            };
            // New form item objects are made, so editing the copy's form values does not touch the
            // source.
            foreach (var item in FormItems)
                copy.FormItems.Add(new qtFormItem { Name = item.Name, Value = item.Value });
            // The copy first gets the package's current field definitions, then takes values from
            // source fields with the same name. Source fields no longer in the package are
            // dropped, and new fields keep their defaults.
            copy.AttachCustomFields();
            foreach (var cf in copy.CustomFields)
            {
                var source = CustomFields.FirstOrDefault(c => c.Name == cf.Name);
                if (source != null)
                {
                    cf.Value = source.Value;
                    cf.NumericValue = source.NumericValue;
                }
            }
            int i = 0;
            // ToList takes a snapshot of the sequence, so it is enumerated once.
            foreach (var option in options.ToList())
            {
                // A null name becomes "Option" plus the 1-based position in the given sequence;
                // for example, the third option with no name becomes "Option 3".
                var optionCopy = new qtOption(option) { Name = option.Name ?? "Option " + (i + 1) };
                copy.AddOption(optionCopy);
                i++;
            }
            // An empty selection still produces a quote with one option, "Option 1".
            if (copy.Options.Count == 0)
                copy.AddOption(new qtOption { Name = "Option 1" });
            // Each AddOption call made its option active, leaving the last one active, so the
            // first is activated again here.
            copy.ActiveOption = copy.Options[0];
            return copy;
        }

        // The copy's client is its own object (through the client's XML), so editing one quote's
        // client does not change the other's.
        private static qtClient CopyClient(qtClient client)
        {
            // A missing client gives the copy an empty client rather than null.
            if (client == null) return new qtClient();
            var serializer = new XmlSerializer(typeof(qtClient));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, client);
                using (var reader = new StringReader(writer.ToString()))
                {
                    var copy = (qtClient)serializer.Deserialize(reader);
                    // Logo is taken from the source after the round trip, so the copy has it
                    // whether or not it survives serialization.
                    copy.Logo = client.Logo;
                    return copy;
                }
            }
        }
        #endregion

        #region Approval and locking
        [XmlIgnore]
        public QuoteApprovalInfo ApprovalInfo { get => m_ApprovalInfo; set { SetValue(ref m_ApprovalInfo, value); LockedChanged?.Invoke(this, EventArgs.Empty); } }

        /// <summary>Raised when the revision lock may have changed.</summary>
        public event EventHandler LockedChanged;

        /// <summary>Approvers of the team (or the company) may change a locked revision.</summary>
        [XmlIgnore]
        public bool CanApproveThisQuote =>
            Global.CurrentSecurity?.TeamSecuritySettings?.CanApproveCompany == true
            || Global.CurrentSecurity?.TeamSecuritySettings?.CanApprove == true;

        internal void ApplyApprovalInfo(QuoteApprovalInfo approvalInfo)
        {
            ApprovalInfo = approvalInfo;
            // Approver rights are read from the current security settings and do not come from the
            // quote, so bindings are told to re-read them when the approval info changes.
            RaisePropertyChanged(nameof(CanApproveThisQuote));
        }

        internal void LockVersion()
        {
            // The ??= goes through the setter only when the info was null. Setting RevisionLocked
            // on an existing object raises nothing by itself, which is why the change and
            // LockedChanged notifications are raised explicitly below.
            ApprovalInfo ??= new QuoteApprovalInfo();
            ApprovalInfo.RevisionLocked = true;
            RaisePropertyChanged(nameof(ApprovalInfo));
            LockedChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void NotifyPDFGenerated()
        {
            ApprovalInfo ??= new QuoteApprovalInfo();
            // Stamps local time. As with LockVersion, the field change on the existing object
            // needs the explicit notification that follows.
            ApprovalInfo.PDFGenerated = DateTime.Now;
            RaisePropertyChanged(nameof(ApprovalInfo));
        }

        /// <summary>Asks the user why the quote is rejected; false when cancelled.</summary>
        internal static bool RequestRejectionReason(out string statusMessage, out string rejectionDescription)
        {
            // The dialog is owned by the window that contains the main window and blocks until it
            // is closed.
            var win = new RejectionReason(RejectionReason.RejectionType.Quote)
            {
                Owner = Global.TheMainWindow.ParentOfType<Window>()
            };
            win.ShowDialog();
            // Both out values are always set, as empty strings when the dialog gives null.
            statusMessage = win.Reason ?? string.Empty;
            rejectionDescription = win.Description ?? string.Empty;
            // A dialog closed without a result (DialogResult null) counts as cancelled and returns
            // false.
            return win.DialogResult.GetValueOrDefault();
        }

        /// <summary>
        /// Counts the missing or invalid mandatory fields of the quote and its client and tells the
        /// user what they are; 0 means the quote may be saved or sent.
        /// </summary>
        internal int FullValidation()
        {
            var errors = new StringBuilder();
            // Counts the quote's own mandatory properties that are unset and gets the text to show
            // for them.
            int count = MandatoryAttribute.PerformValidation(typeof(qtQuote), this, out string error, null);
            if (count > 0) errors.AppendLine(error);
            // The client is checked only when present; a null client adds nothing to the count.
            if (Client != null)
            {
                int clientCount = MandatoryAttribute.PerformValidation(typeof(qtClient), Client, out string clientError, null);
                if (clientCount > 0) errors.AppendLine(clientError);
                count += clientCount;
            }
            // Covers the quote's fields and each option's fields. A field adds one to the count
            // however many errors it has; for example, two missing quote properties, one missing
            // client property and one bad custom field give 4.
            foreach (var cf in CustomFields.Concat(Options.SelectMany(o => o.CustomFields)))
            {
                if (cf.HasErrors)
                {
                    errors.AppendLine($"{cf.Name}: {cf.AllErrors}");
                    count++;
                }
            }
            // The warning appears only when something is missing, so a result of 0 shows nothing.
            if (count > 0)
                MessageBox.Show("Please complete the following before continuing:" + Environment.NewLine + errors, "Quote Incomplete", MessageBoxButton.OK, MessageBoxImage.Warning);
            return count;
        }
        #endregion

        #region Stages, tags, memos, signing
        [XmlIgnore]
        public IEnumerable<QuoteStage> Stages { get => m_Stages; set => SetValue(ref m_Stages, value); }

        internal async Task GetStageHistory()
        {
            // On early return the previously loaded Stages are kept.
            if (string.IsNullOrEmpty(QuoteNumber) || Global.Session.OfflineMode) return;
            // A null reply from the server leaves Stages null rather than empty.
            Stages = (await Global.APIClient.Quotes.QuoteStages(QuoteNumber))?.ToList();
        }

        /// <summary>Moves the quote to the given stage (with the status change it brings); true when moved.</summary>
        internal async Task<bool> MoveToStage(QuoteStage newStage, bool alreadyPromptedUserForApproval)
        {
            // The current stage is the most recently entered one that has not been exited. It is
            // null when the history is missing or every stage has been exited.
            var current = Stages?.Where(s => s.DateExited == null).OrderByDescending(s => s.DateEntered).FirstOrDefault();
            var moved = await new QuoteStageMover().TryMoveToNewStage(idQuote, QuoteNumber, current?.Stage, newStage.Stage, alreadyPromptedUserForApproval);
            // When the mover declines (null), the history is left unchanged.
            if (moved == null) return false;
            // The old stage is closed at the moment the new one was entered, so the history has no
            // gap. ToList materializes the result so Stages is not a chain of lazy Concat calls.
            if (current != null) current.DateExited = moved.DateEntered;
            Stages = (Stages ?? Enumerable.Empty<QuoteStage>()).Concat(new[] { moved }).ToList();
            return true;
        }

        [XmlIgnore]
        public ObservableCollection<TagViewModel> Tags { get => m_Tags; set => SetValue(ref m_Tags, value); }

        internal async Task GetTags()
        {
            if (string.IsNullOrEmpty(QuoteNumber) || Global.Session.OfflineMode) return;
            var tags = await Global.APIClient.Quotes.GetTags(QuoteNumber);
            // The previous collection is replaced rather than refilled, so bindings pick up the
            // new object through the property change.
            Tags = new ObservableCollection<TagViewModel>(tags.Select(t => new TagViewModel(t)));
        }

        [XmlIgnore]
        public List<MemoViewModel> Memos { get; set; } = new List<MemoViewModel>();

        public ObservableCollection<SignatureParticipant> SignatureParticipants { get => m_SignatureParticipants; set => SetValue(ref m_SignatureParticipants, value); }
        #endregion

        #region Form items and custom fields
        public List<qtFormItem> FormItems { get => m_FormItems; set => SetValue(ref m_FormItems, value); }

        internal void SetFormItemValue(string name, string value)
        {
            // Names are matched with ordinal, case-sensitive equality, and only the first match is
            // updated. An unknown name appends a new item.
            var item = FormItems.FirstOrDefault(f => f.Name == name);
            if (item == null)
                FormItems.Add(new qtFormItem { Name = name, Value = value });
            else
                item.Value = value;
        }

        public ObservableCollection<CustomFieldViewModel> CustomFields { get => m_CustomFields; set => SetValue(ref m_CustomFields, value); }

        /// <summary>
        /// Attaches the package's quote custom fields (saved values are kept, definitions follow
        /// the package), then those of every option and product.
        /// </summary>
        internal void AttachCustomFields()
        {
            // Quote-level fields are attached first. Then each option's fields and those of its
            // top-level products are attached; nested child products are not visited here.
            CustomFieldViewModel.AttachPackageFields(CustomFields, CustomFieldAppliesToEnum.Quote);
            foreach (var option in Options)
            {
                option.AttachCustomFields();
                foreach (var product in option.Products)
                    product.AttachCustomFields();
            }
        }
        #endregion

        #region Saved ids
        /// <summary>
        /// Passes the same id map to every option, attachment and quote-level custom field, and
        /// each picks out its own entries.
        /// </summary>
        internal void ApplySavedIdsFromTransfer(Dictionary<string, int> savedTransferIds)
        {
            foreach (var option in Options)
                option.ApplySavedTransferIds(savedTransferIds);
            foreach (var attachment in Attachments)
                attachment.ApplySavedTransferIds(savedTransferIds);
            foreach (var cf in CustomFields)
                cf.ApplySavedTransferIds(savedTransferIds);
        }
        #endregion

        #region Attachments and images
        public ObservableCollection<qtAttachment> Attachments { get => m_Attachments; set => SetValue(ref m_Attachments, value); }

        /// <summary>Uploads the attachments not yet on the server and records their server ids.</summary>
        internal async Task SaveAttachments(NotificationMessage message)
        {
            // Only attachments with no server id, not marked saved and with a local file present
            // are uploaded. ToList takes a snapshot before the loop starts awaiting.
            foreach (var attachment in Attachments.Where(a => !a.Saved && a.idAttachment == 0 && File.Exists(a.LocalFile)).ToList())
            {
                if (message != null) message.Detail = $"Uploading {attachment.Name}...";
                // The callback-based upload is wrapped in a task, so uploads run one after
                // another. An upload error is rethrown by the await and ends the method, leaving
                // the rest of the attachments unsent.
                var completion = new TaskCompletionSource<string>();
                Global.Session.UploadFile(attachment.LocalFile, null, (s, e) =>
                {
                    if (e.Error != null) completion.TrySetException(e.Error);
                    else completion.TrySetResult(e.Result as string);
                });
                string serverFile = await completion.Task;
                // The database save runs off the UI thread. A returned id of 0 leaves the
                // attachment unsaved, so a later call tries it again.
                int id = await Task.Run(() => Global.Session.SaveAttachment(serverFile, attachment, idQuote));
                if (id != 0)
                {
                    attachment.idAttachment = id;
                    attachment.Saved = true;
                }
            }
        }

        /// <summary>Uploads the configured workbook file of each saved line that has one, to its attachment on the server.</summary>
        internal async Task SaveConfigWorkbookAttachments(NotificationMessage message, CancellationToken cancellationToken)
        {
            var products = Options.SelectMany(o => o.Products).SelectMany(p => new[] { p }.Concat(p.FlattenedChildren));
            // Only lines already saved on the server (non-zero idQuoteProduct) that have a
            // temporary workbook on disk are included.
            foreach (var product in products.Where(p => p.idQuoteProduct != 0 && AdvancedCalculation.Configurators.ExternalExcelConfiguration.TempConfigFileExists(p)).ToList())
            {
                if (message != null) message.Detail = $"Uploading configuration of {product.ProductName}...";
                Attachment attachment;
                // A product with no workbook attachment on the server, whether reported as not
                // found or returned as null, is skipped.
                try { attachment = await Global.APIClient.Attachments.GetConfigWorkbookForProduct(product.idQuoteProduct); }
                catch (SytaBex.ClientAPI.Exceptions.NotFoundException) { continue; }
                if (attachment == null) continue;
                // The file stays open for the whole upload. Cancellation applies only to the
                // upload call.
                using (var stream = File.OpenRead(AdvancedCalculation.Configurators.ExternalExcelConfiguration.GetTempConfigFilePath(product)))
                    await Global.APIClient.Attachments.Upload(attachment.idAttachment, stream, cancellationToken);
            }
        }

        /// <summary>Resolves every product image (lazy loaded) so the document can be generated.</summary>
        internal async Task ResolveImages()
        {
            foreach (var product in Options.SelectMany(o => o.Products).SelectMany(p => new[] { p }.Concat(p.FlattenedChildren)))
            {
                // Images are resolved one at a time, and those already resolved are skipped.
                // Nested child lines are included through FlattenedChildren.
                if (product.ProductImage != null && !product.ProductImage.Resolved)
                    product.ProductImage.SetValue(await product.ProductImage.ResolveValueAsync());
                foreach (var image in product.AttachedImages)
                    if (image.Image != null && !image.Image.Resolved)
                        image.Image.SetValue(await image.Image.ResolveValueAsync());
            }
        }

        /// <summary>Downloads the image attachments (images, photos, signatures) the template may show.</summary>
        internal async Task DownloadImageAttachmentsForTemplate()
        {
            // File and GPS attachments are skipped, as are attachments not yet on the server (id
            // 0) or already present locally.
            foreach (var attachment in Attachments.Where(a => a.AttachmentType != QuoteAttachmentType.File && a.AttachmentType != QuoteAttachmentType.GPS
                                                              && a.idAttachment != 0 && !File.Exists(a.LocalFile)).ToList())
                await attachment.DownloadAsync();
        }

        /// <summary>Downloads the attachments sent to the client; the callback gets true when all are there.</summary>
        internal void DownloadAttachmentsForSending(Action<object> onComplete)
        {
            // Runs on the thread pool so the UI is not blocked. Any exception becomes a false
            // result.
            Task.Run(async () =>
            {
                bool result;
                try { result = await DownloadAttachmentsForSendingAsync(); }
                catch (Exception) { result = false; }
                // The callback runs on the UI dispatcher. Invoke waits for the callback to finish
                // before the background task ends.
                Application.Current.Dispatcher.Invoke(() => onComplete(result));
            });
        }

        internal async Task<bool> DownloadAttachmentsForSendingAsync()
        {
            // Downloads stop at the first failure and return false, so later attachments are not
            // attempted. An empty list returns true.
            foreach (var attachment in Attachments.Where(a => a.SendToClient && !File.Exists(a.LocalFile)).ToList())
            {
                if (!await attachment.DownloadAsync())
                    return false;
            }
            return true;
        }
        #endregion

        #region Calculation messages
        /// <summary>
        /// The setter accepts any Collection. Suspending notifications only works while the stored
        /// object is the BulkObservableCollection made by the field initializer; any other type is
        /// silently ignored.
        /// </summary>
        public Collection<CalculationMessage> CalculationMessages { get => m_CalculationMessages; set => SetValue(ref m_CalculationMessages, value); }

        public void SuspendCalculationMessageUpdates(bool suspend)
        {
            if (suspend)
                (m_CalculationMessages as BulkObservableCollection<CalculationMessage>)?.SuspendNotifications();
            else
            {
                (m_CalculationMessages as BulkObservableCollection<CalculationMessage>)?.ResumeNotifications();
                // After resuming, one property change is raised so bindings refresh once for the
                // whole batch.
                RaisePropertyChanged(nameof(CalculationMessages));
            }
        }
        #endregion

        #region XML
        // Made on use (the framework caches the generated serializer for the type).
        private static XmlSerializer s_Serializer => new XmlSerializer(typeof(qtQuote));

        /// <summary>The quote as XML (UTF-8), root element "Quote".</summary>
        internal string OutputToXMLString()
        {
            // The XmlWriter is disposed before ToArray so its output is flushed.
            // UTF8Encoding(false) writes no byte-order mark, so the returned string does not start
            // with one.
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    s_Serializer.Serialize(writer, this);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>Writes the quote's XML to a new file in the quote temp folder and returns its path.</summary>
        internal async Task<string> OutputToXML()
        {
            string xml = OutputToXMLString();
            string name = string.IsNullOrWhiteSpace(QuoteNumber) ? "Quote" : QuoteNumber;
            // The name is the quote number plus a 14-digit timestamp, for example "Q100-" followed
            // by the date and time digits. Two calls in the same second for the same number give
            // the same path, and the later write replaces the file.
            string path = Path.Combine(Global.QuoteTempFolder, $"{name}-{DateTime.Now:yyyyMMddHHmmss}.quote");
            await File.WriteAllTextAsync(path, xml, new UTF8Encoding(false));
            return path;
        }

        /// <summary>
        /// Reads a quote from its XML file and joins its parts again: options to the quote,
        /// products to their options and parents, custom fields and currencies to the package.
        /// With asNewQuote the server identity is dropped, so saving creates a new quote.
        /// </summary>
        internal static qtQuote LoadFromFile(string path, bool asNewQuote)
        {
            qtQuote quote;
            using (var reader = XmlReader.Create(path))
            {
                // The reader is disposed as soon as the object graph is built. Options and
                // products are not yet linked to each other at this point.
                quote = (qtQuote)s_Serializer.Deserialize(reader);
            }
            if (asNewQuote)
            {
                // Only id, number and version are cleared. Status, dates and the client stay as
                // they were in the file.
                quote.idQuote = 0;
                quote.QuoteNumber = null;
                quote.Version = 0;
            }
            // AfterLoad must run before the quote is used, since it sets parents, currency and
            // custom fields.
            quote.AfterLoad();
            return quote;
        }

        private void AfterLoad()
        {
            // A file without a currency gets a clone of the package base currency.
            Currency ??= Global.Package.Currencies.GetBaseCurrency().Clone() as qtCurrency;
            foreach (var option in Options)
            {
                // Calculation is suppressed while products are linked, so hooking each product
                // does not trigger a recalculation. It is resumed per option, and the summaries
                // are computed once at the end.
                option.SuppressCalculation(true);
                option.Parent = this;
                option.Currency = Currency;
                foreach (var product in option.Products)
                {
                    // The option subscribes to the product, and the product gets its
                    // back-references; ResetParent re-establishes the product's parent link.
                    option.AttachEvent(product);
                    product.Option = option;
                    product.ResetParent();
                    // A saved quote keeps its saved prices; Refresh Pricing re-prices on request.
                    product.CreateOnceOffPriceListItems();
                }
                option.SuppressCalculation(false);
            }
            AttachCustomFields();
            // The first option is active after loading, or none when the file has no options.
            ActiveOption = Options.FirstOrDefault();
            CalcSummaries();
        }

        /// <summary>Raised when the quote's document is closed.</summary>
        public event EventHandler QuoteClosed;

        internal void OnQuoteClosed()
        {
            // Handlers run while the options are still alive; the options are disposed only
            // afterwards.
            QuoteClosed?.Invoke(this, EventArgs.Empty);
            foreach (var option in Options)
                option.Dispose();
            // Clearing the active option raises ActiveOptionChanged with null.
            ActiveOption = null;
        }
        #endregion

        #region Fields
        private int m_idQuote;
        private string m_QuoteNumber;
        private int m_Version;
        private int m_idUser;
        private qtUser m_User;
        /// <summary>
        /// A new quote starts as Draft; the XML overwrites this when the file has a status.
        /// </summary>
        private QuoteStatusEnum m_QuoteStatus = QuoteStatusEnum.Draft;
        /// <summary>
        /// Set at construction, so a deserialized quote keeps this value only when its file has no
        /// Created element.
        /// </summary>
        private DateTime m_Created = DateTime.Now;
        private DateTime? m_DateSent;
        private DateTime? m_DateAccepted;
        private DateTime? m_DateRejected;
        private DateTime? m_DateClosed;
        private bool m_ServerAssignedQuoteNumber;
        private string m_Reference;
        private string m_QuoteNotes;
        private string m_PrivateNotes;
        private bool m_FlashNotes;
        private int m_LeadID;
        private string m_LeadSource;
        private int m_WorkflowInstanceID;
        private string m_WorkflowName;
        private string m_WorkflowOverride;
        private int? m_dealcloserLogID;
        private bool m_BusyGeneratingQuote;
        private bool m_BusySaving;
        private qtClient m_Client;
        private bool m_IsNewClient = true;
        private long m_IntegrationCustomerID;
        private int m_OpportunityID;
        private decimal m_Latitude;
        private decimal m_Longitude;
        private qtCurrency m_Currency;
        private qtOptions m_Options;
        private qtOption m_ActiveOption;
        private QuoteApprovalInfo m_ApprovalInfo;
        private IEnumerable<QuoteStage> m_Stages;
        private ObservableCollection<TagViewModel> m_Tags = new ObservableCollection<TagViewModel>();
        private ObservableCollection<SignatureParticipant> m_SignatureParticipants = new ObservableCollection<SignatureParticipant>();
        private List<qtFormItem> m_FormItems = new List<qtFormItem>();
        private ObservableCollection<CustomFieldViewModel> m_CustomFields = new ObservableCollection<CustomFieldViewModel>();
        private ObservableCollection<qtAttachment> m_Attachments = new ObservableCollection<qtAttachment>();
        /// <summary>
        /// Must stay a BulkObservableCollection for SuspendCalculationMessageUpdates to have any
        /// effect.
        /// </summary>
        private Collection<CalculationMessage> m_CalculationMessages = new BulkObservableCollection<CalculationMessage>();
        #endregion
    }
}
