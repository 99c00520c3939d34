using System.Collections.Generic;

namespace Quoter
{
    /// <summary>
    /// What must happen before a quote workflow can start: whether it can (Success), whether it
    /// still waits on approvals or inputs (AdditionalRequirements), whose approvals it needs, and
    /// the reasons when it can't start.
    /// </summary>
    public class WorkflowStartupPreparation
    {
        public bool Success { get; set; }
        public bool AdditionalRequirements { get; set; }
        public List<string> RequiredApprovals { get; set; } = new List<string>();
        public List<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// The approvers as one comma-separated line, for the confirmation message.
        /// </summary>
        public string GetRequiredApprovalsString()
        {
            return string.Join(", ", RequiredApprovals);
        }
    }
}
