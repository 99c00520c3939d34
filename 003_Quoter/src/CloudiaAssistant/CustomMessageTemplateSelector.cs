/*
 * Chooses the view template for each chat message: MarkdownMessage items get
 * MarkdownMessageTemplate, FileMessageViewModel items get FileMessageTemplate, and any other item
 * goes to the base selector.
 */
using System.Windows;
using Telerik.Windows.Controls.ConversationalUI;

namespace Quoter.CloudiaAssistant
{
    /// <summary>
    /// Custom template selector for conversational UI messages
    /// </summary>
    public class CustomMessageTemplateSelector : MessageTemplateSelector
    {
        public DataTemplate MarkdownMessageTemplate { get; set; }
        public DataTemplate FileMessageTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // If a template property is unset, its message type gets null rather than the base
            // selector's choice.
            if (item is MarkdownMessage)
            {
                return MarkdownMessageTemplate;
            }
            else if (item is FileMessageViewModel)
            {
                return FileMessageTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
