/*
 * Extends the memo view model with a one-time desktop notification for a reminder.
 * ShowDesktopNotification builds a title, a type-specific message and an icon from the inherited
 * memo fields. It hands them to DesktopAlerts together with the edit command and this view model,
 * then sets NotificationShown so later calls return early. Failures are logged and swallowed,
 * which leaves NotificationShown false so a later call tries again.
 */
using System;
using Quoter.QuoteView.Memos;
using Quoter.UtilityClasses;
using FontAwesome5;
using NLog;
using SytaBex.Models;

namespace Quoter.DashBoard.Widgets.Reminders
{
    public class ReminderViewModel : MemoViewModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private bool _NotificationShown;

        public ReminderViewModel(Memo memo = null) : base(memo)
        {
        }


        public bool NotificationShown
        {
            get => _NotificationShown;
            set => SetValue(ref _NotificationShown, value);
        }

        internal void ShowDesktopNotification()
        {
            // The guard makes the notification one-shot per view model instance, because the flag
            // is set only after a successful display.
            if (NotificationShown)
                return;

            Logger.Debug($"Showing desktop notification for reminder memo #{Memo.idMemo} - {ReminderType}");

            try
            {
                var displayTitle = ReminderType + " Reminder - " + Title;
                // Standard and unrecognised types both fall back to the title alone, without
                // persons or notes.
                var displayText = ReminderType switch
                {
                    ReminderType.Call => "Call " + Persons + ": " + Notes,
                    ReminderType.Email => "Email " + Persons + ": " + Notes,
                    ReminderType.Followup => "Follow up with " + Persons + ": " + Notes,
                    ReminderType.Meeting => "Meeting with " + Persons + ": " + Notes,
                    ReminderType.ContractReview => $"Contract review for {ClientName} with {Persons}: {Notes}",
                    ReminderType.Standard => "Reminder - " + Title,
                    _ => "Reminder - " + Title
                };

                // Client and quote lines are appended only when non-empty, so a call reminder with
                // a client name and no quote number gets exactly one extra line.
                if (ClientName != null && ClientName.Length > 0)
                    displayText += Environment.NewLine + "Client: " + ClientName;
                if (QuoteNumber != null && QuoteNumber.Length > 0)
                    displayText += Environment.NewLine + "Quote: " + QuoteNumber;
                displayText += Environment.NewLine;
                // With a null ReminderDate both conditional calls yield null, and the
                // concatenation leaves only a single space on the last line.
                displayText += ReminderDate?.ToShortDateString() + " " + ReminderDate?.ToShortTimeString();

                var icon = ReminderType switch
                {
                    ReminderType.Call => EFontAwesomeIcon.Solid_Phone_Alt,
                    ReminderType.Email => EFontAwesomeIcon.Solid_Envelope,
                    ReminderType.Followup => EFontAwesomeIcon.Solid_Reply,
                    ReminderType.Meeting => EFontAwesomeIcon.Solid_Users,
                    ReminderType.ContractReview => EFontAwesomeIcon.Solid_FileSignature,
                    ReminderType.Standard => EFontAwesomeIcon.Solid_ListAlt,
                    _ => EFontAwesomeIcon.Solid_ListAlt
                };

                // Show the desktop notification
                DesktopAlerts.ShowDesktopAlert(displayText, displayTitle, icon, EditCommand, this);

                // Set only after ShowDesktopAlert returns, so an exception leaves the flag false
                // and the next call retries.
                NotificationShown = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Error showing desktop notification for reminder memo #{Memo.idMemo} - {ReminderType}");
                // do not rethrow, the desktop notification is not something that should fail the whole dashboard control
            }
        }
    }
}
