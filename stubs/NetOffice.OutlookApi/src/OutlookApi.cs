// Stand-in for NetOffice's Outlook automation (NetOffice.OutlookApi): the application, mail item,
// recipients, attachments and inspector shapes the program uses. Outlook is a host program that is
// not here, so starting the application throws, as NetOffice does when Outlook is not installed.
using System;
using System.Collections.Generic;
using NetOffice.OutlookApi.Enums;

namespace NetOffice.OutlookApi.Enums
{
    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3,
    }

    public enum OlAttachmentType
    {
        olByValue = 1,
        olByReference = 4,
        olEmbeddeditem = 5,
        olOLE = 6,
    }
}

namespace NetOffice.OutlookApi
{
    public class Application : IDisposable
    {
        public Application()
        {
            throw new NotSupportedException("Outlook automation is not available: Outlook is not installed on this machine.");
        }

        public object CreateItem(OlItemType itemType)
        {
            if (itemType != OlItemType.olMailItem)
            {
                throw new NotSupportedException("Only mail items can be created.");
            }
            return new MailItem();
        }

        public void Dispose()
        {
        }
    }

    public class MailItem
    {
        public Recipients Recipients { get; } = new Recipients();
        public Attachments Attachments { get; } = new Attachments();
        public string Subject { get; set; }
        public string HTMLBody { get; set; }
        public Inspector GetInspector { get; } = new Inspector();

        /// <summary>Shows the mail in an Outlook window.</summary>
        public void Display()
        {
        }
    }

    public class Recipient
    {
        public string Name { get; set; }
    }

    public class Recipients : List<Recipient>
    {
        public Recipient Add(string name)
        {
            var recipient = new Recipient { Name = name };
            base.Add(recipient);
            return recipient;
        }
    }

    public class Attachment
    {
        public object Source { get; set; }
        public object Type { get; set; }
        public object Position { get; set; }
        public object DisplayName { get; set; }
    }

    public class Attachments : List<Attachment>
    {
        public Attachment Add(object source, object type, object position, object displayName)
        {
            var attachment = new Attachment { Source = source, Type = type, Position = position, DisplayName = displayName };
            base.Add(attachment);
            return attachment;
        }
    }

    public class Inspector
    {
        /// <summary>Brings the inspector window to the front.</summary>
        public void Activate()
        {
        }
    }
}
