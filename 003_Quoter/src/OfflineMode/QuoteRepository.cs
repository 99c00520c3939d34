/*
 * Keeps quotes created offline as XML files named by quote number with a ".quote" extension, in an
 * OfflineQuotes folder under the package path, and uploads them later. SaveQuote writes a quote to
 * disk, first giving it a new unique number if it has none. Quotes reads summary details from each
 * file and skips any file it cannot read. UploadAllQuotes, which StartUploadTask can launch on a
 * background task, takes a snapshot of that list and passes each quote number to UploadQuote.
 * Progress is reported through one shared session notification, and a file is deleted only after
 * the server save succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml;
using DataObjects;
using DataObjects.Web;
using Quoter.Extensions;
using NLog;

namespace Quoter.OfflineMode
{
    class QuoteRepository
    {
        private String m_sRepositoryPath;
        static Logger Logger = LogManager.GetCurrentClassLogger();

        public QuoteRepository( )
        {
            Logger.Trace("Creating Offline QuoteRepository");
            // The folder is created up front so that Quotes can enumerate it without failing on a
            // missing directory.
            m_sRepositoryPath = Path.Combine(Global.PackagePath, "OfflineQuotes");

            Logger.Trace("Offline QuoteRepository path: {0}", m_sRepositoryPath);
            Global.EnsureDirectory(m_sRepositoryPath);
        }

        internal IEnumerable<DataObjects.Web.Quote.BasicInfo> Quotes
        {
            get
            {
                // The enumeration is lazy, so the files are read from disk again each time the
                // property is iterated.
                foreach (var file in Directory.EnumerateFiles(m_sRepositoryPath, "*.quote"))
                {
                    var info = InfoFromXml(file);
                    // A null result means the file could not be loaded or parsed, so it is left
                    // out of the list.
                    if (info != null)
                    {
                        yield return info;
                    }
                }

            }
        }


        internal String GetQuoteNumber(out string filePath)
        {
            string response = null;
            var iSuffix = 1;

            // Ensure the quote number is unique by appending an incremental number until we find one that doesn't exist.

            do
            {

                // For example, with first name Anna and surname Smith the number is "QTAS", then
                // the yyMMdd date, then "0001", or "0002" if the first file already exists. A
                // blank name part becomes '0'.
                response = $"QT{(Global.User.FirstName.IsNullOrWhiteSpace() ? '0' : Global.User.FirstName[0])}{(Global.User.Surname.IsNullOrWhiteSpace() ? '0' : Global.User.Surname[0])}{DateTime.Now.ToString("yyMMdd")}{iSuffix:0000}";
                filePath = Path.Combine(m_sRepositoryPath, response + ".quote");
                iSuffix++;
            }
            while (File.Exists(filePath));

            return response;
        }

        internal void SaveQuote(qtQuote quote)
        {
            quote?.Client?.PrepareContactsForSave();

            String filePath;
            String quoteNumber = quote.QuoteNumber;
            // A quote that already has a number overwrites its own file, so saving it again
            // replaces the file instead of adding a copy.
            if (quoteNumber.IsNullOrWhiteSpace())
            {
                quoteNumber = GetQuoteNumber(out filePath);
                // The new number is written back to the quote, so its next save reuses the same
                // file.
                quote.QuoteNumber = quoteNumber;
            }
            else
            {
                filePath = Path.Combine(m_sRepositoryPath, quoteNumber + ".quote");
            }

            var xmlString = quote.OutputToXMLString();
            File.WriteAllText(filePath, xmlString);
        }

        internal String FilePathForQuote(String quoteNumber)
        {
            return Path.Combine(m_sRepositoryPath, quoteNumber + ".quote");
        }

        internal void StartUploadTask()
        {
            // StartNew with an async delegate returns a Task<Task>, and its outer task completes
            // at the first await. Nothing keeps or awaits either task.
            Task<Task> task = new TaskFactory().StartNew<Task>(() => UploadAllQuotes());
        }

        internal async Task UploadAllQuotes()
        {
            Logger.Trace("Starting upload task");
            // The snapshot fixes the count before uploads begin, so deleting files during the loop
            // does not change what is iterated.
            var quoteList = Quotes.ToArray();
            if (quoteList.Length > 0)
            {
                Logger.Debug("{0} offline quotes to upload", quoteList.Length);
                NotificationMessage message = new NotificationMessage("Uploading quotes saved in offline mode");
                Global.Session.AddNotification(message);
                Logger.Trace("Added notification", quoteList.Length);

                int countToDo = quoteList.Length;
                int countDone = 0;

                foreach (var quote in quoteList)
                {
                    Logger.Trace("Uploading {0}", quote.QuoteNumber);
                    // Each upload is awaited before the next one starts, so the shared message
                    // detail always names the quote being saved.
                    if (await UploadQuote(quote.QuoteNumber, message))
                        countDone++;
                }

                // For example, 3 of 4 succeeding gives "Uploaded 3 of 4 offline quotes (some
                // failed)." This message stays for 10 seconds, while the full-success message
                // stays for 5.
                if (countDone != countToDo)
                {
                    message.Detail = $"Uploaded {countDone} of {countToDo} offline quotes (some failed).";
                    message.RemoveAfter(10);
                    Logger.Debug(message.Detail);
                }
                else
                {
                    message.Detail = $"Uploaded {countDone} offline quotes successfully.";
                    message.RemoveAfter(5);
                    Logger.Debug(message.Detail);
                }
            }
            else
            {
                Logger.Trace("No offline quotes to upload");
            }
        }

        internal async Task<Boolean> UploadQuote(String quoteNumber, NotificationMessage message)
        {
            Boolean bRet = false;
            try
            {
                message.Detail = "Saving quote " + quoteNumber + " ...";
                string quotePath = FilePathForQuote(quoteNumber);
                var quote = qtQuote.LoadFromFile(quotePath, false);


                if (await Global.Session.SaveQuoteToServer(quote, null, false))
                {
                    bRet = true;
                    // The file is deleted only after the server reports success, so failed quotes
                    // stay on disk for the next upload run.
                    File.Delete(quotePath);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged remotely and counted as a failure, so the rest of the
                // batch still runs.
                Global.Session.RemoteLogTrace(ex);
            }

            return bRet;
        }

        private DataObjects.Web.Quote.BasicInfo InfoFromXml(string xmlFile)
        {
            var document = new XmlDocument();
            try
            {
                document.Load(xmlFile);
                // The Created and Modified times come from the file system, not from the XML.
                var fileInfo = new FileInfo(xmlFile);
                var response = new DataObjects.Web.Quote.BasicInfo
                {
                    QuoteXmlLength = fileInfo.Length.SafeToInt32(),
                    Status = document.SelectSingleNode("Quote/QuoteStatus").SafeInnerText(),
                    ClientName = document.SelectSingleNode("Quote/Client/ClientName").SafeInnerText(),
                    QuoteNumber = document.SelectSingleNode("Quote/QuoteNumber").SafeInnerText(),
                    QuoteID = document.SelectSingleNode("Quote/idQuote").SafeInnerText().SafeToInt32(),
                    Created = fileInfo.CreationTime,
                    Modified = fileInfo.LastWriteTime,
                };

                response.Status = document.SelectSingleNode("Quote/QuoteStatus").SafeInnerText();
                response.UserName = document.SelectSingleNode("Quote/User/FullName").SafeInnerText();

                return response;
            }
            catch (Exception)
            {
                // Any load or parse failure yields null, which the Quotes property filters out.
                return null;
            }

        }
    }
}
