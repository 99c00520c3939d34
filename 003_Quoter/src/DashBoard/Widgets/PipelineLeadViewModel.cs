/*
 * Turns a pipeline lead into a new quote document. The view model wraps a Lead through its base
 * class, shows the assigned date as fuzzy calendar text, and offers a command that is built on
 * first use. Running that command loads the lead's memos on a background task and copies the
 * lead's contact and sales fields into a fresh quote with one option. It then moves the memos onto
 * the quote, opens the quote on the UI thread and publishes an event announcing that the lead has
 * left the pipeline.
 */
using SytaBex.Models;
using System.Threading.Tasks;
using Quoter.Extensions;
using Quoter.Leads;
using Telerik.Windows.Controls;

namespace Quoter.DashBoard.Widgets
{
    public class PipelineLeadViewModel : LeadItemViewModel
    {
        /// <summary>
        /// Created on the first read of OpenLeadCommand and reused afterwards, so every binding
        /// shares one instance.
        /// </summary>
        private DelegateCommand m_OpenLeadCommand = null;

        public PipelineLeadViewModel(Lead baseLead) : base (baseLead)
        {
                
        }

        /// <summary>
        /// Empty when there is no lead or no assigned date, so the bound text is never null.
        /// </summary>
        public string RelativeCalendarAssigned => this.Lead?.Assigned == null ? string.Empty : this.Lead.Assigned.Value.FuzzyRelativeCalendar();

        public DelegateCommand OpenLeadCommand
        {
            get
            {
                if (m_OpenLeadCommand == null) m_OpenLeadCommand = new DelegateCommand(OpenLeadCommand_Execute);
                return m_OpenLeadCommand;
            }
        }

        private void OpenLeadCommand_Execute(object commandParameter)
        {
            // All the work runs on a thread-pool thread, so the command returns before the quote
            // exists.
            Task.Run(async () =>
            {
                // Must finish before the memo loop below, which walks this.Memos.
                await this.LoadMemos();

                // Private notes always start with the requirements line. Each optional part
                // becomes an empty line when it is blank or zero, and current spend uses the n2
                // format, so 1234.5 shows as 1,234.50 in a culture with comma grouping.
                var quote = new Quoter.qtQuote()
                {
                    Client =
                    {
                        ClientName = this.Lead.ClientName,
                        ContactName = this.Lead.ContactName,
                        Salutation = this.Lead.Salutation,
                        Email = this.Lead.Email,
                        Phone = this.Lead.Phone,
                        Region = this.Lead.Region,
                        Country = this.Lead.Country,
                        Area = this.Lead.Area,
                        Sector = this.Lead.Sector,
                        AltContactEmail = this.Lead.DecisionMakerEmail,
                        AltContactMobileNumber = this.Lead.DecisionMakerPhone,
                        AltContactName = this.Lead.DecisionMakerName,
                        AltContactPhone = this.Lead.DecisionMakerPhone,
                        PhysicalAddress = this.Lead.PhysicalAddress,
                        Website = this.Lead.Website
                    },
                    Reference = this.Lead.Reference,
                    PrivateNotes = $"Requirements: {this.Lead.Requirements}\r\n" +
                                    $"{(string.IsNullOrWhiteSpace(this.Lead.CurrentSupplier) ? "" : ("Current supplier: " + this.Lead.CurrentSupplier))}\r\n" +
                                    $"{(string.IsNullOrWhiteSpace(this.Lead.CurrentEquipment) ? "" : ("Current equipment: " + this.Lead.CurrentEquipment))}\r\n" +
                                    $"{(this.Lead.CurrentSpend == 0 ? "" : $"Current spend: {this.Lead.CurrentSpend:n2}")}\r\n",
                    LeadID = this.Lead.idLead,
                    LeadSource = this.Lead.LeadSource,
                    FlashNotes = true,
                    User = Global.User,
                    Currency = Global.Package.Currencies.GetBaseCurrency().Clone() as Quoter.qtCurrency,
                };
                // Every new quote gets exactly one option, named Option 1, before its custom
                // fields are attached.
                quote.AddOption(new qtOption() { Name = "Option 1" });
                quote.AttachCustomFields();

                // Each loaded memo is re-pointed at the new quote and flagged as changed before it
                // joins the quote's memo list.
                foreach (var memo in this.Memos)
                {
                    memo.QuoteContext = quote;
                    memo.SetChanged(true);
                    quote.Memos.Add(memo);
                }

                // Adding to the document manager is marshalled to the UI thread, and this task
                // blocks until it is done, so the removal event below follows the open.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Global.DocManager.Add(quote, true);
                });

                // Published from the background thread, with this view model as the payload.
                Global.EventAggregator.GetEvent<Events.PipelineLeadRemoved>().Publish(this);
            });


        }
    }
}
