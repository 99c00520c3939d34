/*
 * Chooses a memo's data template from its MemoType, with one settable template per type so XAML
 * can supply each layout. Items that aren't a MemoViewModel, types outside the list and types
 * whose template was left unset all fall back to the base selector.
 */
using SytaBex.Models;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView.Memos
{
    public class MemoContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MeetingTemplate { get; set; }
        public DataTemplate PhoneCallTemplate { get; set; }
        public DataTemplate EmailTemplate { get; set; }
        public DataTemplate NotesTemplate { get; set; }
        public DataTemplate ImagesTemplate { get; set; }
        public DataTemplate DocumentsTemplate { get; set; }
        public DataTemplate CheckInTemplate { get; set; }
        public DataTemplate ReminderTemplate { get; set; } 

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var memo = item as MemoViewModel;
            var result = memo?.MemoType switch
            {
                MemoType.Meeting => MeetingTemplate,
                MemoType.Call => PhoneCallTemplate,
                MemoType.Email => EmailTemplate,
                MemoType.CheckIn => CheckInTemplate,
                MemoType.Note => NotesTemplate,
                MemoType.Reminder => ReminderTemplate,
                MemoType.Image => ImagesTemplate,
                MemoType.Document => DocumentsTemplate,
                _ => base.SelectTemplate(item, container),
            };
            // A matched type whose template property is null would otherwise return null; this
            // sends it to the base selector too.
            return result ?? base.SelectTemplate(item,container);
        }
    }
}
