using System.Threading.Tasks;

namespace Quoter
{
    /// <summary>
    /// Starts the follow-up workflow of the open quote. The workflow itself is run by the server's
    /// chaser from the workflow named on the quote, which the caller saves to the server after
    /// starting it.
    /// </summary>
    public class QuoteWorkflowManager
    {
        /// <summary>
        /// A workflow can start for the open quote when it has a name; the open quote must be the
        /// one asked for.
        /// </summary>
        internal Task<WorkflowStartupPreparation> PrepareStartWorkflow(int idQuote, string workflowName)
        {
            var prep = new WorkflowStartupPreparation();
            qtQuote quote = Global.DocManager?.ActiveQuote;
            if (quote == null || quote.idQuote != idQuote)
                prep.Messages.Add("The quote is not open.");
            else if (string.IsNullOrWhiteSpace(workflowName))
                prep.Messages.Add("No workflow is set for this quote.");
            else
                prep.Success = true;
            return Task.FromResult(prep);
        }

        /// <summary>
        /// Names the workflow as the quote's own, replacing any override waiting to be started.
        /// </summary>
        internal Task<bool> StartWorkflow(int idQuote, string workflowName)
        {
            qtQuote quote = Global.DocManager?.ActiveQuote;
            if (quote == null || quote.idQuote != idQuote || string.IsNullOrWhiteSpace(workflowName))
                return Task.FromResult(false);

            quote.WorkflowName = workflowName;
            quote.WorkflowOverride = null;
            return Task.FromResult(true);
        }
    }
}
