/*
 * Wraps an approval record as a history entry and chooses how it is displayed. Its timestamp comes
 * from the approval's request time or response time, depending on the item type. The selector maps
 * the same type to one of three data templates.
 */
using DataObjects.Web;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView.History
{
    public class ApprovalHistoryItem : QuoteHistoryItemViewModel
    {
        DataObjects.Web.QuoteApprovalInfo m_Approval;
        
        public ApprovalHistoryItem() { }

        public ApprovalHistoryItem(QuoteApprovalInfo approval, ApprovalItemType itemType)
            : this()
        {
            this.ItemType = itemType;
            // ItemType must be assigned first. The Approval setter calls UpdateTimestamp, which
            // reads ItemType, so the reverse order would compute the timestamp for whichever type
            // was set before.
            this.Approval = approval;
        }

        public QuoteApprovalInfo Approval
        {
            get => m_Approval;
            set
            {
                SetValue(ref m_Approval, value);
                UpdateTimestamp();
            }
        }

        public ApprovalItemType ItemType { get; set; }

        private void UpdateTimestamp()
        {
            // Request uses the request time, and Approval and Rejection both use the response
            // time. Any other type falls back to today at midnight. A null Approval with one of
            // the three named types throws here.
            DateTime timestamp = ItemType switch
            {
                ApprovalItemType.Request => Approval.ApprovalRequested.Value,
                ApprovalItemType.Approval => Approval.ApprovalResponse.Value,
                ApprovalItemType.Rejection => Approval.ApprovalResponse.Value,
                _ => DateTime.Today,
            };
            this.SetTimestamp(timestamp);
        }
    }


	public class ApprovalItemTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ApprovedTemplate { get; set; }
		public DataTemplate RequestedTemplate { get; set; }
		public DataTemplate RejectedTemplate { get; set; }

		/// <summary>
		/// Templates come from the three properties, so an unset one yields null. An item that is
		/// not an ApprovalHistoryItem, or whose type matches no case, falls through to the base
		/// selector.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
            if (item is ApprovalHistoryItem approvalItem)
            {
                switch (approvalItem.ItemType)
                {
                    case ApprovalItemType.Request:
                        return RequestedTemplate;
                    case ApprovalItemType.Approval:
                        return ApprovedTemplate;
                    case ApprovalItemType.Rejection:
                        return RejectedTemplate;
                }
            }

			return base.SelectTemplate(item, container);
		}
	}
}
