/*
 * Turns a memo's reminder into an iCalendar event, writes it to a temporary .ics file and opens
 * that file in the default application. CreateAndOpenEvent drives the work: GetEndTime picks the
 * event length from the reminder type, and BuildDescription composes the body text, loading the
 * linked client and quote through the API and keeping them in the _Client and _Quote fields. Any
 * failure is logged rather than thrown.
 */
using SytaBex.ClientAPI.Repositories;
using SytaBex.Models;

using CommonExtensions;

using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;

using NLog;


using System;
using System.IO;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.Threading.Tasks;

namespace Quoter.QuoteView.Memos
{
    public class CalendarAttachmentCreator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private QuoteHeader _Quote;

        private Client _Client;

        public async Task CreateAndOpenEvent(MemoViewModel memoVm)
        {
            var Memo = memoVm.Memo;
            try
            {
                // ReminderDate must have a value; if it is null, the exception is caught and
                // logged below, and no event is created.
                var calDate = Memo.ReminderDate!.Value;
                // A null end leaves End unset, so the event has only a start.
                DateTime? endDate = GetEndTime(calDate, Memo.ReminderType);
                var calendar = new Calendar { Method = "PUBLISH" };
                var e = calendar.Create<CalendarEvent>();
                e.Start = new CalDateTime(calDate, hasTime: true);
                if (endDate != null)
                    e.End = new CalDateTime(endDate.Value, hasTime: true);
                e.Summary = $"{Memo.ReminderTypeString}: {Memo.Title}";
                e.Description = await BuildDescription(Memo);
                // Created and DtStamp both use the memo's creation time converted to UTC, not the
                // current time.
                e.Created = new CalDateTime(Memo.Created!.Value.ToUniversalTime(), hasTime: true);
                e.DtStamp = new CalDateTime(Memo.Created!.Value.ToUniversalTime(), hasTime: true);
                e.Organizer = new Ical.Net.DataTypes.Organizer
                {
                    CommonName = $"{Global.APIClient.Session.User!.FirstName} {Global.APIClient.Session.User.Surname}",
                    SentBy = new Uri($"mailto:{Global.APIClient.Session.User.Email}")
                };
                // The Uid is built from the company ID and the memo's creation time in "u" format,
                // with colons turned into dots and spaces removed (for example, 13:45:00 becomes
                // 13.45.00). Opening the same memo again therefore yields the same Uid.
                e.Uid = $"{Global.Session.UniqueCompanyID}_EventFromMemo_{Memo.Created?.ToString("u")?.Replace(":", ".")?.Replace(" ", "")}@events.example";
                var serializer = new CalendarSerializer();
                string serializedCalendar = serializer.SerializeToString(calendar);
                // The ".ics" suffix gives the file a calendar extension, so the default-app launch
                // below can choose a calendar program.
                string outputFileName = Path.GetTempFileName() + ".ics";
                using (Stream outputFile = File.OpenWrite(outputFileName))
                {
                    using (StreamWriter writer = new StreamWriter(outputFile))
                    {
                        writer.Write(serializedCalendar);
                    }
                }
                outputFileName.OpenFileInDefaultApp();
            }
            catch (Exception ex)
            {
                // The method returns normally after logging, so callers get no signal that the
                // event failed.
                Logger.Error(ex, "Unable to created and open calendar event");
            }
        }

        private async Task<string> BuildDescription(Memo Memo)
        {
            var builder = new StringBuilder();
            // Story and Notes always go on separate lines, even when either one is empty.
            builder.AppendLine($"{Memo.Story}{Environment.NewLine}{Memo.Notes}");
            if (!string.IsNullOrEmpty(Memo.Persons))
            {
                builder.AppendLine("With: " + Memo.Persons);
            }
            builder.AppendLine();
            if (Memo.fidClient != null)
            {
                // The fetched client is stored in a field, so it outlives this call.
                _Client = await Global.APIClient.Clients.Get(Memo.fidClient!.Value);
                if (_Client != null)
                {
                    builder.AppendLine($"Client: {_Client?.ClientName}");
                    builder.AppendLine($"Contact: {_Client?.ContactName}");
                    builder.AppendLine($"Email: {_Client?.Email}");
                    builder.AppendLine($"Phone: {_Client?.Phone}");
                }
            }
            if (Memo.fidQuote != null)
            {
                _Quote = await Global.APIClient.Quotes.Get(Memo.fidQuote!.Value);
                if (_Quote != null)
                {
                    builder.AppendLine($"Quote number: {_Quote?.QuoteNumber}");
                }
            }
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendLine("Created by SytaBex");
            builder.AppendLine("https://www.product.example");
            return builder.ToString();
        }

        private DateTime? GetEndTime(DateTime startTime, ReminderType reminderType)
        {
            switch (reminderType)
            {
                case ReminderType.Meeting:
                    return startTime.AddHours(1);
                case ReminderType.Call:
                case ReminderType.ToDo:
                case ReminderType.Followup:
                    return startTime.AddMinutes(15);
                case ReminderType.Appointment:
                    return startTime.AddMinutes(15);
                default:
                    return null;
            }
        }
    }
}
