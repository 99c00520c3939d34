/*
 * Chooses the header template for a quote tab from the runtime type of the tab's item. Options,
 * attachments, client, history, approval, memos and digital signing each map to one settable
 * template property.
 */
using System.Windows.Controls;
using Quoter.QuoteView.Attachments;
using Quoter.QuoteView.ClientView;
using Quoter.QuoteView.History;
using Quoter.QuoteView.Approval;
using Quoter.QuoteView.Memos;
using Quoter.QuoteView.DigitalSigning;

namespace Quoter.QuoteView
{
    public class TabHeaderTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ClientTemplate
        {
            get; set;
        }
        public DataTemplate NormalOptionTemplate
        {
            get; set;
        }

        public DataTemplate AttachmentTemplate
        {
            get; set;
        }

        public DataTemplate HistoryTemplate
        {
            get; set;
        }

        public DataTemplate ApprovalTemplate
        {
            get; set;
        }

        public DataTemplate MemosTemplate
        {
            get; set;
        }

        public DataTemplate DigitalSigningTemplate
        {
            get; set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Patterns are tested in order. Any other type falls through to the base
            // DataTemplateSelector, which returns null, and a matching property that was never set
            // also yields null.
            return item switch {
                qtOption => NormalOptionTemplate,
                AttachmentsViewModel => AttachmentTemplate,
                ClientViewModel => ClientTemplate,
                History.QuoteHistoryViewModel => HistoryTemplate,
                Approval.ApprovalViewModel => ApprovalTemplate,
                Memos.MemosViewModel => MemosTemplate,
                DigitalSigning.DigitalSigningViewModel => DigitalSigningTemplate,
                _ => base.SelectTemplate(item, container),
            };
        }
    }
}
