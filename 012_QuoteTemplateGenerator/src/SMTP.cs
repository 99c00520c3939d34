using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace QuoteTemplateGenerator
{
    /// <summary>
    /// Sends a generated quote by email through the user's SMTP server.
    /// </summary>
    public static class SMTP
    {
        /// <summary>
        /// The body is sent as HTML and the attachment is added when a path is given. Returns the
        /// status to show the user; a failure is reported in it rather than thrown.
        /// </summary>
        public static string SendMessage(List<string> to, List<string> cc, List<string> bcc, string subject, string body,
            string attachmentPath, string from, string host, int port, string password)
        {
            try
            {
                using (MailMessage message = new MailMessage())
                {
                    message.From = new MailAddress(from);
                    to.ForEach(message.To.Add);
                    cc.ForEach(message.CC.Add);
                    bcc.ForEach(message.Bcc.Add);
                    message.Subject = subject;
                    message.Body = body;
                    message.IsBodyHtml = true;
                    if (!string.IsNullOrEmpty(attachmentPath))
                        message.Attachments.Add(new Attachment(attachmentPath));

                    using (SmtpClient client = new SmtpClient(host, port))
                    {
                        // The sender's address is the account name on the server.
                        if (!string.IsNullOrEmpty(password))
                            client.Credentials = new NetworkCredential(from, password);
                        client.Send(message);
                    }
                }
                return "Email successfully sent.";
            }
            catch (Exception ex)
            {
                return String.Format("Email sending failed ({0})", ex.Message);
            }
        }
    }
}
