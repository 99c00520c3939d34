/*
 * Acts as the client's gateway to the quoting server: a SOAP service client built in the
 * constructor, plus a few calls made through Global.APIClient. Most methods pack their arguments
 * into a SecCom.EncodedParam, wrap it with CreateWebParam, call one Service operation, and decode
 * the reply from its Data and Key, checking IsError before reading named values. CreateWebParam
 * also adds an encoded copy of the current user's identity. Session state such as UserID,
 * CompanyID, UniqueCompanyID and OfflineMode is shared by these calls and cleared when a
 * UserLogoutEvent arrives. Progress and errors reach the user as NotificationMessage items
 * marshalled onto the notification grid's dispatcher, while asynchronous SOAP results arrive
 * through the Completed handlers wired in the constructor and are passed on as SessionEvents. A
 * second quote save is refused while SavingQuoteWaitHandle marks one in progress.
 */
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Repositories;
using SytaBex.Models;
using DataObjects;
using Newtonsoft.Json;
using NLog;
using Quoter.CompanyAdmin;
using Quoter.CompanyAdmin.New.Models;
using Quoter.Email;
using Quoter.Events;
using Quoter.Extensions;
using Quoter.Integration;
using Quoter.OfflineMode;
using Quoter.Properties;
using Quoter.QuoteView;
using Quoter.Security;
using Quoter.UtilityClasses;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace Quoter
{
    internal class QuoteSession
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One HttpClient is shared by every session instance and is used only for the compressed
        /// table downloads in GrabTableFromServer; being static, it exists before any constructor
        /// body runs.
        /// </summary>
        private static readonly System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();

        #region INFRASTRUCTURE

        /// <summary>
        /// Sent as the Admin flag when the company structure is requested, and set back to false on
        /// logout.
        /// </summary>
        internal bool UserIsAdmin { get; set; }
        internal bool UserIsSuperAdmin { get; set; }
        /// <summary>
        /// When true, methods that need the server return early with an empty, null, false or zero
        /// result, or save to local offline storage instead; logout sets it back to false.
        /// </summary>
        internal bool OfflineMode { get; set; } = false;
        /// <summary>
        /// Zero until assigned; it is sent as UserID in most requests, fills in missing audit
        /// users, and is reset to zero on logout.
        /// </summary>
        internal int UserID = 0;
        internal int CompanyID = 0;
        internal string CompanyName = null;
        internal string UniqueCompanyID = null;
        /// <summary>
        /// The SOAP client that every server call goes through. It stays null if the constructor
        /// could not build an endpoint address or skipped setup in design mode, so the methods
        /// below assume it was created.
        /// </summary>
        internal Quoter.QuoterWebService.ServiceSoapClient Service;
        internal string SessionID = string.Empty;
        internal int PackageVersion = 0;
        internal bool PackageExpired = true;

        internal event SessionEventHandler GetPackageComplete;

        internal event SessionEventHandler DownloadPackageComplete;

        internal event SessionEventHandler PrepareDownloadOfPackageComplete;

        internal event SessionEventHandler Downloading;

        internal event SessionEventHandler DownloadComplete;

        internal event SessionEventHandler GetFullCompanyStructureComplete;

        internal event SessionEventHandler SaveQuoteToServerSuccess;

        internal event SessionEventHandler ListQuotesComplete;

        internal event SessionEventHandler ListQuotesFailed;

        internal event SessionEventHandler RequestPasswordResetComplete;

        internal event SessionEventHandler ChangePasswordComplete;

        internal event SessionEventHandler SalesTargetsUpdated;

        internal event SessionEventHandler SetQuoteStatusOnServerSuccess;

        internal event SessionEventHandler SetQuoteDeletionSuccess;

        internal AutoResetEvent DownloadingPackageWaitHandle = null;

        /// <summary>
        /// Non-null while a quote save is in progress. SaveQuoteToServer creates a fresh
        /// unsignalled event, and the save code signals and clears it when done, so a second save
        /// that finds it non-null and unsignalled is refused.
        /// </summary>
        internal AutoResetEvent SavingQuoteWaitHandle = null;

        /// <summary>
        /// Target grid for AddNotification and RemoveNotification; while it is null both do nothing
        /// and AddNotification returns null.
        /// </summary>
        internal NotificationGrid notifyGrid = null;

        internal delegate void SessionEventHandler(object sender, SessionEventArgs e);

        /// <summary>
        /// Carries one or two untyped values whose meaning depends on the event. For example, the
        /// list-quotes events put the session in Value and the rows or error text in ReturnValue,
        /// while the password events put a status flag in Value and a message in ReturnValue.
        /// </summary>
        internal class SessionEventArgs : EventArgs
        {
            internal SessionEventArgs(object val)
            {
                Value = val;
            }
            internal SessionEventArgs(object val, object ret)
            {
                Value = val;
                ReturnValue = ret;
            }
            internal object ReturnValue { get; private set; }
            internal object Value { get; private set; }
        }
        private int DownloadingVersion = 0;
        /// <summary>
        /// Builds the SOAP client for the server endpoint and wires its Completed events to the
        /// handlers below. Everything is skipped when InDesignMode() reports true, which leaves
        /// Service null and the logout event unsubscribed.
        /// </summary>
        internal QuoteSession()
        {
            Logger.Debug("QuoteSession()");

            if (!this.InDesignMode())
            {
                BasicHttpBinding binding = new BasicHttpBinding();
                // The base server address comes from HelperFunctions, but a non-blank override
                // from GetOverrideEndpoint takes its place. Global.User may still be null here, in
                // which case only the Default entry of the override file can apply.
                string serverEP = HelperFunctions.GetServerURL();
                
                string userEP = GetOverrideEndpoint(Global.User?.Email);
                if (!userEP.IsNullOrWhiteSpace())
                {
                    serverEP = userEP;
                }

                // The service path is the chosen base address, a slash, then
                // QuoterWeb/Service.asmx. DownloadAttachment and GrabTableFromServer later derive
                // download addresses by replacing the Service.asmx part of it.
                string servicePath = string.Format("{0}/{1}", serverEP, "QuoterWeb/Service.asmx");
                Logger.Trace("Service endpoint: {0}", servicePath);
                EndpointAddress address;
                // An address that EndpointAddress rejects is logged and leaves address null, so no
                // client is created and none of the Completed handlers are attached.
                try
                {
                    address = new EndpointAddress(servicePath);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Invalid endpoint");
                    address = null;
                }

                if(address != null)
                {
                    // Uri lowercases the scheme, so an address typed with HTTPS in capitals still
                    // switches the binding to transport security; a plain http address keeps the
                    // default security mode.
                    if (new Uri(servicePath).Scheme == "https")
                    {
                        Logger.Debug("Using HTTPS connection");
                        binding.Security = new BasicHttpSecurity() { Mode = BasicHttpSecurityMode.Transport };
                    }

                    Logger.Trace("Opening service client to {0}", address);

                    Service = new Quoter.QuoterWebService.ServiceSoapClient(binding, address);
                    
                    // These five handlers fire only for the matching Async SOAP calls; the
                    // synchronous calls used elsewhere in the class return their replies directly
                    // and do not raise them.
                    Service.GetFullCompanyStructureCompleted +=
                        new EventHandler<QuoterWebService.GetFullCompanyStructureCompletedEventArgs>(OnGetFullCompanyStructureComplete);


                    Service.SaveQuoteCompleted +=
                        new EventHandler<QuoterWebService.SaveQuoteCompletedEventArgs>(OnSaveQuoteToServerComplete);

                    Service.ListQuotesCompleted +=
                        new EventHandler<QuoterWebService.ListQuotesCompletedEventArgs>(OnListQuotesComplete);

                    Service.ChangePasswordCompleted +=
                        new EventHandler<QuoterWebService.ChangePasswordCompletedEventArgs>(OnChangePasswordComplete);

                    Service.RequestPasswordResetCompleted +=
                        new EventHandler<QuoterWebService.RequestPasswordResetCompletedEventArgs>(OnRequestResetPasswordComplete);


                    // 1024 * 1024 * 32 = 33,554,432 bytes. The same figure caps the received
                    // message size, the buffer size and the array length the reader accepts, so
                    // large replies such as inline table XML or attachments are not rejected by
                    // the binding's smaller defaults.
                    int iBufferSize = 1024 * 1024 * 32;

                    var oBinding = (BasicHttpBinding)Service.Endpoint.Binding;

                    // increase the buffer sizes to 32 MB:
                    oBinding.MaxReceivedMessageSize =
                            oBinding.MaxBufferSize =
                                oBinding.ReaderQuotas.MaxArrayLength = iBufferSize;

                    // Both the receive and send timeouts are five minutes, which bounds each
                    // synchronous call such as GrabTable or SaveQuote.
                    Service.Endpoint.Binding.ReceiveTimeout =
                        oBinding.SendTimeout = TimeSpan.FromMinutes(5);

                    // Proxy settings come from the stored application settings. A proxy address
                    // that is not an absolute URI is logged and ignored rather than stopping
                    // startup.
                    if (Quoter.Properties.QuoterSettings.Settings.UseProxyServer)
                    {
                        string proxyServer = Quoter.Properties.QuoterSettings.Settings.ProxyServer;
                        int proxyPort = Quoter.Properties.QuoterSettings.Settings.ProxyPort;
                        bool isValid = Uri.TryCreate(proxyServer, UriKind.Absolute, out Uri result);
                        if (!isValid)
                        {
                            Logger.Error("Invalid proxy server address, ignoring proxy setting.");
                        }
                        else
                        {
                            // The proxy is installed as the process-wide default for both
                            // WebRequest and HttpClient, so it applies to later requests that use
                            // the default proxy, not just to this service client.
                            WebProxy theProxy = new WebProxy(proxyServer, proxyPort);

                            // Credentials are attached only when a proxy user name is set, and the
                            // domain is passed as an empty string.
                            if (!string.IsNullOrEmpty(Quoter.Properties.QuoterSettings.Settings.ProxyUsername))
                            {
                                string userName = Quoter.Properties.QuoterSettings.Settings.ProxyUsername;
                                string password = Quoter.Properties.QuoterSettings.Settings.ProxyPassword;
                                theProxy.Credentials = new NetworkCredential(userName, password, "");
                            }

                            WebRequest.DefaultWebProxy = theProxy;
                            System.Net.Http.HttpClient.DefaultProxy = theProxy;
                            Logger.Debug("Using Proxy Server={0} Port={1} User={2}", proxyServer, proxyPort, Quoter.Properties.QuoterSettings.Settings.ProxyUsername);
                        }
                    }
                }

                // This subscription ties the reset in OnUserLogout to the application's logout
                // event, so it is only in place for sessions created outside design mode.
                Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(OnUserLogout);
            }
        }

        /// <summary>
        /// Returns every session field to its initial value so nothing from the previous user
        /// carries into the next login, then asks the API client to end the server-side login. The
        /// wait handles are dropped without being signalled.
        /// </summary>
        private void OnUserLogout()
        {
            UserID = 0;
            CompanyID = 0;
            CompanyName = null;
            UniqueCompanyID = null;
            UserIsAdmin = false;
            UserIsSuperAdmin = false;
            SessionID = string.Empty;
            PackageVersion = 0;
            PackageExpired = true;
            OfflineMode = false;
            DownloadingPackageWaitHandle = null;
            SavingQuoteWaitHandle = null;

            // inform the server that we've logged out as to reap any auth token sessions
            Global.APIClient?.LoginService?.Logout();
        }

        /// <summary>
        /// Picks a server base address to use instead of the default; an empty string means no
        /// override. An enabled alternative-server setting wins outright. Otherwise the address
        /// comes from userendpoints.xml in the common application data folder, where a per-user
        /// entry takes precedence over the Default element.
        /// </summary>
        internal static string GetOverrideEndpoint(string userEmail = null)
        {
            if (QuoterSettings.Settings.UseAlternativeServer)
            {
                // The alternative server value is returned exactly as stored, without the
                // trailing-slash step that is applied to entries read from the file.
                return QuoterSettings.Settings.AlternativeServer;
            }
            else
            {
                string path = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Quoter",
                    "userendpoints.xml");
                // A missing file, or one that fails to load as XML, means no override; the load
                // exception is swallowed without logging.
                if (!System.IO.File.Exists(path)) return string.Empty;

                XmlDocument doc = new XmlDocument();

                try
                {
                    doc.Load(path);
                } catch(Exception ex) 
                {
                    return string.Empty;
                }

                // The first Default element anywhere in the document supplies the fallback address
                // for every user.
                string defaultEndpoint = doc.SelectSingleNode("//Default").SafeInnerText();

                if (!string.IsNullOrWhiteSpace(userEmail))
                {
                    // A User element matches when any of its Email children equals the email
                    // exactly, with case significant; only the first matching User is used.
                    var userNode = doc.SelectNodes("//User")
                        .Cast<XmlNode>()
                        .FirstOrDefault(n => n.SelectNodes("Email").Cast<XmlNode>().Any(e => e.InnerText == userEmail));
                    // The user's address is the inner text of all that User's non-Email children,
                    // joined with no separator and trimmed. A User with children Email and Server
                    // holding srv1 gives srv1. A User with no other children gives a blank, so the
                    // Default address stays.
                    var endpoint = userNode == null ? string.Empty : string.Concat(userNode.ChildNodes.Cast<XmlNode>()
                        .Where(c => c.Name != "Email")
                        .Select(c => c.InnerText)).Trim();
                    defaultEndpoint = endpoint.IsNullOrWhiteSpace() ? defaultEndpoint : endpoint;
                }

                if (!defaultEndpoint.IsNullOrWhiteSpace())
                {
                    // A trailing slash is added when missing, so srv1 is returned as srv1/ while
                    // srv1/ is left alone; a blank value is returned unchanged.
                    if (defaultEndpoint[defaultEndpoint.Length - 1] != '/') defaultEndpoint += "/";
                }

                return defaultEndpoint;
            }
        }

        /// <summary>
        /// Removes a message from the grid on its dispatcher thread. From another thread the
        /// removal is queued with BeginInvoke and happens later, so the message may still be
        /// visible when this returns. Nothing happens when either the grid or msg is null.
        /// </summary>
        public void RemoveNotification(NotificationMessage msg)
        {
            if (notifyGrid != null && msg != null)
            {
                if (notifyGrid.Dispatcher.Thread != Thread.CurrentThread)
                    notifyGrid.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        notifyGrid.Messages.Remove(msg);
                    }));
                else
                    notifyGrid.Messages.Remove(msg);
            }

        }

        /// <summary>
        /// Adds a message to the grid the same way and returns it, so callers can chain RemoveAfter
        /// or set Detail afterwards on the same object the grid holds. It returns null when no grid
        /// is attached or msg is null.
        /// </summary>
        public NotificationMessage AddNotification(NotificationMessage msg)
        {
            if (notifyGrid != null && msg != null)
            {
                Logger.Trace("AddNotification({0}, {1})", msg.Header, msg.Detail);
                if (notifyGrid.Dispatcher.Thread != Thread.CurrentThread)
                    notifyGrid.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        notifyGrid.Messages.Add(msg);
                    }));
                else
                    notifyGrid.Messages.Add(msg);

                return msg;
            }
            return null;
        }



        /// <summary>
        /// Builds the encoded identity block that accompanies every request, encoded with the same
        /// key as the request data. It reads Global.User and Global.Session, so it needs
        /// Global.User to be set. CompanyName is always sent empty and ComputerName is this
        /// machine's name.
        /// </summary>
        private byte[] CurrentUserParam(string sKey)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam(sKey);
            eParam["CompanyID"] = CompanyID;
            eParam["UserID"] = UserID;
            eParam["FirstName"] = Global.User.FirstName.SafeToString();
            eParam["Surname"] = Global.User.Surname.SafeToString();
            eParam["Email"] = Global.User.Email.SafeToString();
            eParam["CompanyName"] = string.Empty;
            eParam["CompanyUniqueID"] = Global.Session.UniqueCompanyID;
            eParam["ComputerName"] = Environment.MachineName;
            return eParam.EncodeData();
        }

        #endregion

        /// <summary>
        /// Wraps an encoded request for the SOAP service: Data is the encoded payload, User is the
        /// identity block from CurrentUserParam, and Key is the key both were encoded with. Replies
        /// are decoded the same way throughout the class, by building an EncodedParam from the
        /// returned Data and Key.
        /// </summary>
        internal Quoter.QuoterWebService.SWWebParam CreateWebParam(SecCom.EncodedParam eParam)
        {
            Quoter.QuoterWebService.SWWebParam webParam = new Quoter.QuoterWebService.SWWebParam
            {
                Data = eParam.EncodeData(),
                User = CurrentUserParam(eParam.Key),
                Key = eParam.Key
            };

            return webParam;
        }


        #region COMPANY AND LICENSE

        /// <summary>
        /// Fetches company records, optionally with their users. In async mode a notification is
        /// shown, the method returns null at once, and the list arrives through
        /// GetFullCompanyStructureComplete. In sync mode the list is returned directly and a
        /// failure is thrown as an exception.
        /// </summary>
        internal List<DataObjects.Web.CompanyInfo> GetFullCompanyStructure(bool async, bool includeUsers, bool skipIfNoRights, string specificUniqueID = null)
        {
            NotificationMessage msg = new NotificationMessage("Getting company structure");
            if (async)
            {
                AddNotification(msg);
            }

            // Offline, the method returns null in both modes. In sync mode the message was never
            // added to the grid, so its Detail text is not seen.
            if (OfflineMode)
            {
                msg.Detail = "Unable to retrieve company structure in Offline mode.";
                return null;
            }

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["UserID"] = UserID;
            eParam["Admin"] = UserIsAdmin;
            eParam["SuperAdmin"] = false; // superadmins are deprecated
            eParam["IncludeUsers"] = includeUsers;
            eParam["UniqueID"] = specificUniqueID;
            eParam["SkipIfNoRights"] = skipIfNoRights;

            if (async)
            {
                // The notification is passed as the call's user state so
                // OnGetFullCompanyStructureComplete can update or remove the same message.
                Service.GetFullCompanyStructureAsync(CreateWebParam(eParam), msg);
            }
            else
            {

                Quoter.QuoterWebService.SWWebParam baReturn = Service.GetFullCompanyStructure(CreateWebParam(eParam));

                string errorMessage = null;
                // A null result means failure. The thrown exception carries the server's message,
                // or a null message when the reply did not decode as valid.
                var result = ProcessGetFullStructureReturn(baReturn, out errorMessage);

                if (result == null)
                {
                    throw new Exception(errorMessage);
                }
                else
                {
                    return result;
                }

            }
            return null;
        }

        /// <summary>
        /// Decodes a company structure reply. An error reply sets errorMessage and yields null. A
        /// valid reply yields one CompanyInfo per JSON string in Rows. A reply that is neither an
        /// error nor valid yields null with errorMessage left null.
        /// </summary>
        private List<DataObjects.Web.CompanyInfo> ProcessGetFullStructureReturn(Quoter.QuoterWebService.SWWebParam returnValue, out string errorMessage)
        {
            errorMessage = null;

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(returnValue.Data, returnValue.Key);

            if (eReturn.IsError)
            {
                errorMessage = eReturn.ReturnValue.ToString();
            }
            else
            {
                List<DataObjects.Web.CompanyInfo> resultList = new List<DataObjects.Web.CompanyInfo>();

                // eReturn was just constructed and IsError is already false here, so only Valid
                // decides whether the rows are read.
                if (eReturn != null && eReturn.Valid && !eReturn.IsError)
                {
                    // Rows must come back as a List<string>; the as cast gives null for any other
                    // type.
                    List<string> rows = eReturn["Rows"] as List<String>;
                    foreach (string row in rows)
                    {
                        DataObjects.Web.CompanyInfo webUser =
                            DataObjects.DataObjectBase.FromJson<DataObjects.Web.CompanyInfo>(row);

                        resultList.Add(webUser);
                    }

                    return resultList;
                }
            }

            return null;
        }

        /// <summary>
        /// Finishes the async company structure call. A transport error or cancellation skips
        /// decoding, and a cancellation without an error leaves Detail null. The notification keeps
        /// the error text on failure and is removed on success. Subscribers always get the event,
        /// with a null Value on failure.
        /// </summary>
        private void OnGetFullCompanyStructureComplete(object sender, QuoterWebService.GetFullCompanyStructureCompletedEventArgs e)
        {
            NotificationMessage msg = e.UserState as NotificationMessage;
            string errorMessage = null;
            List<DataObjects.Web.CompanyInfo> resultList = null;
            if (e.Error == null && !e.Cancelled)
                resultList = ProcessGetFullStructureReturn(e.Result, out errorMessage);
            else
                errorMessage = e.Error?.Message;
            if (resultList == null)
            {
                msg.Detail = errorMessage;
            }
            else
            {

                RemoveNotification(msg);
            }
            GetFullCompanyStructureComplete?.Invoke(this, new SessionEventArgs(resultList));
        }

        /// <summary>
        /// Sends new license limits for a company identified by both its id and its unique id. The
        /// outcome is reported only through the notification, which shows the server's error on
        /// failure and is removed on success; exceptions from the service call are not caught.
        /// </summary>
        internal void UpdateLicense(CompanyAdmin.LicenseInfoData li)
        {
            NotificationMessage msg = new NotificationMessage("Updating license info...");
            AddNotification(msg);

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["idCompany"] = li.CompanyID;
            eParam["MaxUsers"] = li.MaxUsers;
            eParam["MaxPremiumUsers"] = li.MaxPremiumUsers;
            eParam["Expires"] = li.Expires;
            eParam["UniqueID"] = li.CompanyUniqueId;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.UpdateLicense(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);
            if (eReturn.IsError)
            {
                msg.Detail = eReturn.ReturnValue.SafeToString();
                msg.RemoveAfter(10);
            }
            else
            {
                RemoveNotification(msg);
            }

        }

        /// <summary>
        /// Same update for the web license object, identified only by the unique company id passed
        /// in; no idCompany value is sent.
        /// </summary>
        internal void UpdateLicense(DataObjects.Web.CompanyLicenseInfo li, string companyUniqueID)
        {
            NotificationMessage msg = new NotificationMessage("Updating license info...");
            AddNotification(msg);

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["MaxUsers"] = li.MaxUsers;
            eParam["MaxPremiumUsers"] = li.MaxPremiumUsers;
            eParam["Expires"] = li.Expires;
            eParam["UniqueID"] = companyUniqueID;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.UpdateLicense(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);
            if (eReturn.IsError)
            {
                msg.Detail = eReturn.ReturnValue.SafeToString();
                msg.RemoveAfter(10);
            }
            else
            {
                RemoveNotification(msg);
            }

        }

        #endregion

        #region TABLE SYNC

        /// <summary>
        /// Result of one GrabTableFromServer page: the rows, the RemoveHashes list the server
        /// returned, and the old and new hash file names that are later sent back through
        /// CommitGrabTable.
        /// </summary>
        internal class GrabTableResponse
        {
            internal DataTable Table;
            internal List<string> RemoveHashes;
            internal string NewHashFile;
            internal string OldHashFile;
            internal double? DownloadedSizeMB = null;
            internal double? DecompressedSizeMB = null;
        }

        /// <summary>
        /// Asks the server which of the requested tables differ for this user and integration type.
        /// Offline it returns an empty array without a call. A server error is thrown, and a reply
        /// whose tables value is not a string array gives null.
        /// </summary>
        internal string[] CheckForChangedTables(string[] requestedTables, string sIntegrationDBType)
        {
            if (OfflineMode) return new string[0];

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();
            eParam["tables"] = requestedTables;
            eParam["type"] = sIntegrationDBType;
            eParam["UserID"] = UserID;

            try
            {
                Quoter.QuoterWebService.SWWebParam baParam = CreateWebParam(eParam);

                Quoter.QuoterWebService.SWWebParam baReturn = Service.CheckTableDifferences(baParam);

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    throw new Exception(eReturn.ReturnValue.ToString());
                }

                return eReturn["tables"] as string[];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches one page of a table for an integration type, sending the hashes the caller
        /// already holds. The server either returns the table inline as an XML string or names a
        /// file, which is then streamed from the download page, decompressed from gzip and read as
        /// XML. Every failure is rethrown as one generic connection exception with the cause as its
        /// InnerException.
        /// </summary>
        internal async Task<GrabTableResponse> GrabTableFromServer(
            string sTableName
            , string sIntegrationDBType
            , string[] saCurrentHashes = null
            , int batchSize = 1000
            , int pageNumber = 1
            , string detailMessage = ""
            , Quoter.Integration.ResyncProgressItem progressItem = null)
        {
            var debugSw = HelperFunctions.StartDebugStopwatch($"GrabTableFromServer({sTableName}, page {pageNumber})");
            GrabTableResponse grabResponse = new GrabTableResponse();
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();
            eParam["table"] = sTableName;
            eParam["hashes"] = saCurrentHashes;
            eParam["type"] = sIntegrationDBType;
            eParam["UserID"] = UserID;
            // BatchSize is sent to the server. pageNumber is not sent; it only shapes the progress
            // text and the stopwatch label.
            eParam["BatchSize"] = batchSize;
            double downloadedSizeLocal = 0;
            double decompressedSizeLocal = 0;

            string sDeleteFile1 = null;
            string sDeleteFile2 = null;

            try
            {
                Quoter.QuoterWebService.SWWebParam baParam = CreateWebParam(eParam);

                Quoter.QuoterWebService.SWWebParam baReturn = Service.GrabTable(baParam);

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    throw new Exception(eReturn.ReturnValue.ToString());
                }


                // RemoveHashes is read before the two table paths split, so it is returned
                // whichever way the table arrives; it is null unless the value is a List<string>.
                List<string> listRemoveHashes = eReturn["RemoveHashes"] as List<string>;
                DataTable dtTable = null;

                if (eReturn["File"] != null)
                {
                    var sCurrentMessage = detailMessage;
                    // Progress callback for the download stream. On the first page a percent of
                    // 42.4 shows as ' (42)%'; on page 3 it shows as ' part 3 (42)%'. Without a
                    // progress item it does nothing.
                    var progressFunction = new Progress<double>(
                        (double percent) =>
                        {
                            if (progressItem == null)
                                return;

                            if (pageNumber == 1)
                                progressItem.Description = $" ({percent:n0})%";
                            else
                                progressItem.Description = $" part {pageNumber} ({percent:n0})%";
                        });


                    // The download address is the service address lowercased, with service.asmx
                    // swapped for download.aspx and the server's file name appended as the file
                    // query value. Lowercasing first makes the swap match whatever casing the
                    // endpoint used, but it lowercases the rest of the address too.
                    string sAddress = Service.Endpoint.Address.Uri.AbsoluteUri;
                    sAddress = sAddress.ToLower();
                    sAddress = sAddress.Replace("service.asmx", "download.aspx");
                    sAddress = sAddress + "?file=" + eReturn["File"].SafeToString();
                    string sDownloadToFile = Path.GetTempFileName();

                    try
                    {
                        // ResponseHeadersRead returns as soon as the headers arrive, so the body
                        // can be read as a stream with progress measured against the content
                        // length instead of being buffered whole first.
                        using (System.Net.Http.HttpResponseMessage response =
                                await httpClient.GetAsync(sAddress, System.Net.Http.HttpCompletionOption.ResponseHeadersRead))
                        {
                            response.EnsureSuccessStatusCode();
                            var contentLength = response.Content.Headers.ContentLength;

                            using (Stream downloadStream = await response.Content.ReadAsStreamAsync())
                            {
                                // The chain is download stream, then progress-counting wrapper,
                                // then gzip decompression, so progress counts compressed bytes,
                                // the same unit as the Content-Length header.
                                using (ProgressReadStream progressStream = new ProgressReadStream(downloadStream, progressFunction, contentLength))
                                using (System.IO.Compression.GZipStream decompressionStream
                                        = new System.IO.Compression.GZipStream(progressStream, System.IO.Compression.CompressionMode.Decompress))
                                {
                                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                                    // With CheckCharacters off, control characters in the data do
                                    // not stop the read; IgnoreWhitespace drops whitespace-only
                                    // nodes.
                                    readerSettings.CheckCharacters = false;
                                    readerSettings.Async = true;
                                    readerSettings.IgnoreWhitespace = true;

                                    // XML loading isn't really async, this is still blocking the thread!
                                    // https://blogs.msdn.microsoft.com/pfxteam/2012/03/17/asynchronous-operations-are-not-asynchronous/
                                    // https://stackoverflow.com/questions/19882624/why-is-xdocument-load-not-really-asynchronous
                                    // interesting article about doing it asynchronously a different way
                                    // https://blogs.msdn.microsoft.com/pfxteam/2012/04/12/asyncenumerator-part-2-producing-and-consuming-asynchronous-sequences/
                                    using (XmlReader xmlReader = XmlReader.Create(decompressionStream, readerSettings))
                                    {
                                        var table = new DataTable();
                                        table.ReadXml(xmlReader);
                                        // Without a Content-Length header, the downloaded size
                                        // falls back to how far the progress stream has read.
                                        downloadedSizeLocal = response.Content.Headers.ContentLength ?? progressStream.Position;
                                        dtTable = table;
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Net.Http.HttpRequestException hex)
                    {
                        // An HTTP failure, including a non-success status raised by
                        // EnsureSuccessStatusCode, is logged to the server and shown on the
                        // progress item instead of being thrown. dtTable stays null, which
                        // triggers the exception below.
                        var sError = string.Format("HttpRequestException returned retrieving table {0}: {1} {2}",
                            sTableName,
                            hex.StatusCode.ToString(),
                            hex.Message);
                        Global.Session.RemoteLogTrace(hex);
                        if (progressItem != null)
                        {
                            progressItem.Description = sError;
                        }
                        Console.WriteLine("Status Code : {0}", hex.StatusCode);
                    }
                    catch (Exception ex)
                    {
                        // Any other download or XML failure is handled the same way: it is shown
                        // on the progress item and logged remotely, and the missing table triggers
                        // the throw below.
                        if (progressItem != null)
                        {
                            progressItem.Description = ex.Message;
                        }
                        Global.Session.RemoteLogTrace(ex);
                    }
                    grabResponse.DownloadedSizeMB = downloadedSizeLocal;
                    grabResponse.DecompressedSizeMB = decompressedSizeLocal;
                    // Reaching this point without a table means the download failed; the exception
                    // is caught by the outer handler and rewrapped with the generic message.
                    if (dtTable == null)
                    {
                        throw new Exception("Didn't download file.");
                    }

                    grabResponse.Table = dtTable;

                }
                else
                {
                    // Inline path: the table XML arrives as a string. If IsValidXmlString rejects
                    // it, an empty DataTable with no columns is returned rather than an error.
                    string xmlDataTable = eReturn["DataTable"] as string;

                    DataTable deserializedTable = new DataTable();

                    if (xmlDataTable.IsValidXmlString())
                    {
                        var reader = new StringReader(xmlDataTable);
                        var xReader = XmlReader.Create(reader, new XmlReaderSettings() { CheckCharacters = false });

                        deserializedTable.ReadXml(xReader);

                        xReader.Close();
                    }

                    dtTable = deserializedTable;
                    grabResponse.Table = dtTable;

                    // The inline path has no download progress, so only later pages change the
                    // progress text, for example to ' part 2'.
                    if (pageNumber > 1 && progressItem != null)
                        progressItem.Description = $" part {pageNumber}";
                }

                // Both hash file names come back as strings for the caller to pass on to
                // CommitGrabTable.
                grabResponse.OldHashFile = eReturn["OldHashFile"].SafeToString();
                grabResponse.NewHashFile = eReturn["NewHashFile"].SafeToString();
                grabResponse.RemoveHashes = listRemoveHashes;
                grabResponse.Table = dtTable;

                return grabResponse;
            }
            catch (Exception ex)
            {
                // try to remove temp files
                HelperFunctions.TryDeleteTempFile(sDeleteFile1);
                HelperFunctions.TryDeleteTempFile(sDeleteFile2);

                // This message covers every failure, including server errors thrown above; the
                // original exception is kept as InnerException.
                throw new Exception("There was an error retrieving data from the server. Your internet connection may have been interrupted.", ex);
            }
            finally
            {
                // The timing stopwatch is stopped whether the grab succeeds or fails.
                HelperFunctions.StopDebugStopwatch(debugSw, $"Finished GrabTableFromServer({sTableName})");
            }

        }

        /// <summary>
        /// Sends a table's new and old hash file names back to the server for this user and
        /// integration type, completing a grab. An error reply is thrown as an exception carrying
        /// the server's text.
        /// </summary>
        internal void CommitGrabTable(string sTableName, string sNewHashFileName, string sOldHashFileName, string sType)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["NewHashFile"] = sNewHashFileName;
            eParam["OldHashFile"] = sOldHashFileName;
            eParam["UserID"] = UserID;
            eParam["Table"] = sTableName;
            eParam["type"] = sType;

            try
            {
                Quoter.QuoterWebService.SWWebParam baReturn = Service.CommitGrabTable(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    throw new Exception(eReturn.ReturnValue.SafeToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Asks whether the server holds any sync hashes for the current user. The answer is true
        /// only when the reply's value is the text 1. A failure shows a notification and is then
        /// rethrown.
        /// </summary>
        internal bool AnyHashes()
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            try
            {
                Quoter.QuoterWebService.SWWebParam baReturn = Service.AnyHashes(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    throw new Exception(eReturn.ReturnValue.ToString());
                }
                else
                {
                    return eReturn.ReturnValue.ToString() == "1";
                }
            }
            catch (Exception ex)
            {
                AddNotification(new NotificationMessage("Failed checking for existing sync status"))
                .RemoveAfter(20);

                throw ex;
            }
        }

        /// <summary>
        /// Clears this user's hashes for one integration type on the server. It never throws: a
        /// server error and an exception both notify the user and return false, leaving the caller
        /// to decide how to continue.
        /// </summary>
        internal bool ClearUserHashes(string sType)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["UserID"] = UserID;
            eParam["type"] = sType;

            try
            {
                Logger.Trace("Clearing user hashes from server");
                Quoter.QuoterWebService.SWWebParam baReturn = Service.ClearUserHashes(CreateWebParam(eParam));
                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);
                if (eReturn.IsError)
                {
                    Logger.Error("Failed performing full refresh: {0}", eReturn.ReturnValue.SafeToString());
                    AddNotification(new NotificationMessage("Failed performing full refresh",
                         eReturn.ReturnValue.SafeToString()));
                    return false;
                }
                else
                {
                    Logger.Trace("User hashes cleared from server");
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed clearing user hashes from server");
                // don't block the user from syncing, there may be transaction id windowing issues though
                AddNotification(new NotificationMessage("Failed  performing full refresh", "", 20));
                return false;
            }
        }

        #endregion

        #region USER SETTINGS AND USER ADMIN

        /// <summary>
        /// Saves a user's details. Offline, the user is converted through JSON into the offline
        /// profile type and saved locally under the current company. Online, every public property
        /// except FullName, UserProfileImage and the Item indexer is sent as its own value,
        /// alongside the whole user as JSON.
        /// </summary>
        internal bool UpdateUserDetails(qtUser user, string CompanyUniqueID)
        {
            NotificationMessage msg = new NotificationMessage("Updating user details...");
            AddNotification(msg);

            if (OfflineMode)
            {
                msg.Detail = "Unable to save user details to the server in Offline mode, saved offline profile.";
                // The JSON round trip copies properties whose names match from qtUser into
                // UserFull; properties with no match in UserFull are dropped by the deserializer.
                var offProfileJson = DataObjectBase.GenericObjectToJson(user);
                var offProfile = Newtonsoft.Json.JsonConvert.DeserializeObject<SytaBex.Models.UserFull>(offProfileJson);
                return Global.OfflineManager.SaveUser(offProfile, 0, Global.Session.UniqueCompanyID);
            }

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            var propInfos = user.GetType().GetProperties();

            // Item is excluded because it is the name reflection reports for an indexer, and
            // calling GetValue on it without an index argument would throw.
            foreach (var prop in propInfos.Where(p => p.Name != "FullName" && p.Name != "UserProfileImage" && p.Name != "Item"))
            {
                eParam[prop.Name] = prop.GetValue(user, null);
            }

            string json = DataObjectBase.GenericObjectToJson(user);

            eParam["json"] = json;
            eParam["UniqueID"] = CompanyUniqueID;

            try
            {
                var baReturn = Service.UpdateUserDetails(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    msg.Detail = eReturn.ReturnValue.ToString();
                    msg.RemoveAfter(10);
                    return false;
                }
                else
                {
                    RemoveNotification(msg);

                    // On success the reply's value is the user's id and is written back, so a
                    // newly created user gets its id. int.Parse throws on a non-number; the catch
                    // below then reports failure after the notification was already removed.
                    user.idUser = int.Parse(eReturn.ReturnValue.ToString());

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Connection failures are sent to the server log through RemoteLogTrace and
                // reported in the notification, and the method returns false.
                msg.Detail = "Unable to update user details. Your internet connection may have been interrupted.";
                RemoteLogTrace(ex);
            }

            return false;
        }

        /// <summary>
        /// Uploads image bytes for a user, together with the image type and file format strings as
        /// given. Offline, or on any failure, it returns false with the reason in the notification.
        /// </summary>
        internal bool SetUserImage(qtUser user, byte[] baImageData, string sImageType, string sFileFormat)
        {
            NotificationMessage msg = new NotificationMessage("Updating user details...");
            AddNotification(msg);

            if (OfflineMode)
            {
                msg.Detail = "Unable to save user details to the server in Offline mode.";
                return false;
            }

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["UserID"] = user.idUser;
            eParam["ImageData"] = baImageData;
            eParam["ImageType"] = sImageType;
            eParam["FileFormat"] = sFileFormat;

            try
            {
                Quoter.QuoterWebService.SWWebParam baReturn = Service.SetUserImage(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    msg.Detail = eReturn.ReturnValue.ToString();
                    msg.RemoveAfter(10);
                    return false;
                }
                else
                {
                    RemoveNotification(msg);

                    return true;
                }
            }
            catch { msg.Detail = "Unable to update user image. Your internet connection may have been interrupted."; }

            return false;
        }

        /// <summary>
        /// Stores one named setting of the current user on the server (e.g. the catalogue the
        /// catalogue designer last published). A failure is thrown.
        /// </summary>
        internal void UserSettings_Set(string setting, string value)
        {
            if (OfflineMode)
                throw new Exception("Unable to save user settings to the server in Offline mode.");

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["UserID"] = UserID;
            eParam["Setting"] = setting;
            eParam["Value"] = value;

            // Settings go through the service's SetConfig call keyed by the session's UserID.
            Quoter.QuoterWebService.SWWebParam baReturn = Service.SetConfig(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);
            if (eReturn.IsError)
                throw new Exception(eReturn.ReturnValue.SafeToString());
        }

        /// <summary>
        /// Returns the stored image bytes for a user and image type, or null on an error reply or
        /// any exception.
        /// </summary>
        internal byte[] GetUserImage(int iUserID, string sImageType)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["UserID"] = iUserID;
            eParam["ImageType"] = sImageType;

            try
            {
                Quoter.QuoterWebService.SWWebParam baReturn = Service.GetUserImage(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    return null;
                }

                return eReturn["ImageData"].SafeTo<byte[]>();

            }
            catch { }

            return null;
        }

        /// <summary>
        /// Loads security settings for the user id. Each row is a JSON security record whose
        /// SecuritySettings field holds a second JSON document, so every row is parsed twice, and
        /// the email and team settings are copied over from the outer record. The two lists are
        /// parallel: names[i] belongs to items[i]. Offline or on an error reply it returns null;
        /// other exceptions propagate.
        /// </summary>
        internal Tuple<List<Quoter.Security.SecurityObject>, List<string>> GetSecurity(int userId)
        {
            if (Global.Session.OfflineMode)
                return null;

            List<Quoter.Security.SecurityObject> items = new List<Quoter.Security.SecurityObject>();
            List<string> names = new List<string>();

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();
            eParam["UserID"] = userId;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.GetSecurity(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            if (eReturn.IsError)
            {
                return null;
            }
            else
            {
                List<string> rows = eReturn["items"] as List<string>;

                if (rows != null && rows.Count > 0)
                {
                    foreach (string row in rows)
                    {
                        DataObjects.Web.Security secItem = DataObjects.DataObjectBase.FromJson<DataObjects.Web.Security>(row);

                        var item =
                         DataObjects.DataObjectBase.FromJson<Quoter.Security.SecurityObject>(secItem.SecuritySettings);
                        item.Email = secItem.Email;
                        item.TeamSecuritySettings = secItem.TeamSecuritySettings;
                        items.Add(item);
                        names.Add(secItem.FirstName + " " + secItem.Surname);
                    }
                }

                return new Tuple<List<Quoter.Security.SecurityObject>, List<string>>(items, names);
            }
        }

        /// <summary>
        /// Uses the first security object returned for UserID. When there is none, or the call
        /// returned null, a new SecurityObject is built for UserID, so callers get an object unless
        /// the server call throws.
        /// </summary>
        internal Quoter.Security.SecurityObject GetCurrentUserSecurity()
        {
            var list = GetSecurity(UserID);
            if (list != null && list.Item1.Count > 0)
            {
                return list.Item1[0];
            }
            else
            {
                return new Quoter.Security.SecurityObject(UserID, true);
            }
        }

        /// <summary>
        /// Sends every security object as a shallow JSON copy. An error reply throws with the
        /// server's text and a reply that does not decode as valid throws a generic message, so a
        /// normal return is always true.
        /// </summary>
        internal bool SaveSecurity(List<Quoter.Security.SecurityObject> items)
        {
            List<string> rows = new List<string>();
            foreach (Quoter.Security.SecurityObject item in items)
            {
                rows.Add(item.ShallowCopyToJson());
            }

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();
            eParam["items"] = rows;

            try
            {
                QuoterWebService.SWWebParam baReturn = Service.SaveSecurity(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.Valid)
                {
                    if (eReturn.IsError)
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }

                    return !eReturn.IsError;
                }
                else
                {
                    throw new Exception("Unknown return value from security save process.");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region COMPANY ADMIN

        /// <summary>
        /// Links an existing user id to a company. An error reply is shown in the notification and
        /// returns false; exceptions from the service call are not caught.
        /// </summary>
        internal bool AttachUserToCompany(int iUserID, int iCompanyID, string sUniqueID)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["UserID"] = iUserID;
            eParam["CompanyID"] = iCompanyID;
            eParam["UniqueID"] = sUniqueID;

            NotificationMessage msg = new NotificationMessage("Attaching user to company");
            AddNotification(msg);

            Quoter.QuoterWebService.SWWebParam baReturn = Service.AttachUserToCompany(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            if (eReturn.IsError)
            {
                msg.Detail = eReturn.ReturnValue.ToString();

                msg.RemoveAfter(10);

                return false;
            }
            else
            {
                RemoveNotification(msg);

                return true;
            }
        }

        /// <summary>
        /// Same link made by email address through AttachUserByEmail. On success the notification
        /// is kept and its text changed to tell the user to refresh rather than being removed; a
        /// transport failure returns false.
        /// </summary>
        internal bool AttachUserToCompany(string sEmail, int iCompanyID, string sUniqueID)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["Email"] = sEmail;
            eParam["CompanyID"] = iCompanyID;
            eParam["UniqueID"] = sUniqueID;

            NotificationMessage msg = new NotificationMessage("Attaching user to company");
            AddNotification(msg);

            try
            {
                Quoter.QuoterWebService.SWWebParam baReturn = Service.AttachUserByEmail(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    msg.Detail = eReturn.ReturnValue.ToString();

                    msg.RemoveAfter(10);

                    return false;
                }
                else
                {
                    msg.Detail = "User with email " + sEmail + " attached successfully. Refresh users to see results.";
                }
            }
            catch
            {
                msg.Detail = "Failed attaching user to the company. Your internet connection may have been interrupted.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the company name, logo bytes, unique id and offline profile expiry days, and
        /// returns the integer the server replies with. It returns 0 offline, on an error reply or
        /// on any exception, so 0 marks failure.
        /// </summary>
        internal int UpdateCompanyDetails(Quoter.CompanyAdmin.New.Models.CompanyViewModel company)
        {
            NotificationMessage msg = new NotificationMessage("Updating company details");
            AddNotification(msg);

            if (OfflineMode)
            {
                msg.Detail = "Unable to update company details in Offline mode.";
                msg.RemoveAfter(4);
                return 0;
            }

            var eParam = new SecCom.EncodedParam();

            // Add returns the EncodedParam itself, which lets the values be chained.
            eParam.Add("CompanyName", company.CompanyName).
                Add("Logo", HelperFunctions.BytesFromImage(company.Logo)).
                Add("UniqueID", company.UniqueID).
                Add("OfflineProfileExpiryDays", company.OfflineDays);

            try
            {
                var baReturn = Service.UpdateCompanyDetails(CreateWebParam(eParam));

                var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if(eReturn.IsError)
                {
                    msg.Detail = eReturn.ReturnValue.ToString();
                    msg.RemoveAfter(10);
                    return 0;
                }

                RemoveNotification(msg);

                return int.Parse(eReturn.ReturnValue.ToString());
            }
            catch(Exception ex)
            {
                msg.Detail = ex.Message;
                msg.RemoveAfter(10);
            }
            
            return 0;
        }

        /// <summary>
        /// Checks whether a subscription URL is already taken, and answers true in every uncertain
        /// case: a blank URL, an error reply and any exception. object.Equals matches only the
        /// string 1, so a reply value of 1 as a string gives true, while the integer 1 or any other
        /// value gives false.
        /// </summary>
        internal async Task<bool> SubscriptionURLUsed(string url, string identifier)
        {
            if (string.IsNullOrWhiteSpace(url)) return await Task.FromResult(true);

            // Task.Run moves the synchronous SOAP call off the caller's thread, and
            // ConfigureAwait(false) means the rest of the method does not return to the caller's
            // context. The catalog and subscription methods below use the same pattern.
            return await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam().Add("URL", url).Add("Identifier", identifier);

                    var baReturn = Service.SubscriptionURLUsed(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(eReturn.IsError)
                    {
                        return true;
                    }

                    return object.Equals(eReturn.ReturnValue, "1");
                }
                catch(Exception ex)
                {
                    return true;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the product subscription catalogs parsed from the Catalogs JSON. Offline it
        /// returns an empty sequence without a call; an error reply is thrown as an exception.
        /// </summary>
        internal async Task<IEnumerable<DataObjects.Web.SubscriptionCatalog>> GetSubscriptionCatalogs()
        {
            if (Global.Session.OfflineMode)
                return Enumerable.Empty<DataObjects.Web.SubscriptionCatalog>();

            return await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam();
                    var baReturn = Service.GetProductSubscriptionCatalogs(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(!eReturn.IsError)
                    {
                        var json = eReturn["Catalogs"].ToString();
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<IEnumerable<DataObjects.Web.SubscriptionCatalog>>(json);
                        return result;
                    }
                    else
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the catalog as JSON and returns the new id read from CatalogId; an error reply is
        /// thrown with the server's text.
        /// </summary>
        internal async Task<int> AddSubscriptionCatalog(DataObjects.Web.SubscriptionCatalog catalog)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam().Add("Catalog", catalog.ToJson());
                    var baReturn = Service.AddProductSubscriptionCatalog(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(!eReturn.IsError)
                    {
                        var newId = eReturn["CatalogId"].SafeToInt32();
                        return newId;
                    }
                    else
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes a catalog by its identifier; it returns true or throws, never false.
        /// </summary>
        internal async Task<bool> RemoveSubscriptionCatalog(string identifier)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam().Add("Identifier", identifier);
                    var baReturn = Service.RemoveSubscriptionCatalog(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(!eReturn.IsError)
                    {
                        return true;
                    }
                    else
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the subscription as JSON and returns the new id read from SubscriptionId; an error
        /// reply throws.
        /// </summary>
        internal async Task<int> SubscribeToCatalog(DataObjects.Web.Subscription subscription)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam().Add("Subscription", subscription.ToJson());
                    var baReturn = Service.SubscribeToCatalog(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(!eReturn.IsError)
                    {
                        var newId = eReturn["SubscriptionId"].SafeToInt32();
                        return newId;
                    }
                    else
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes a subscription by its identifier; it returns true or throws, never false.
        /// </summary>
        internal async Task<bool> RemoveSubscriptionToCatalog(string identifier)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam().Add("Identifier", identifier);
                    var baReturn = Service.RemoveSubscriptionToCatalog(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(!eReturn.IsError)
                    {
                        return true;
                    }
                    else
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the subscriptions parsed from the Subscriptions JSON; offline it returns an
        /// empty sequence without a call, and an error reply throws.
        /// </summary>
        internal async Task<IEnumerable<DataObjects.Web.Subscription>> GetSubscriptions()
        {
            if (Global.Session.OfflineMode)
                return Enumerable.Empty<DataObjects.Web.Subscription>();

            return await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam();
                    var baReturn = Service.GetSubscriptions(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(!eReturn.IsError)
                    {
                        var json = eReturn["Subscriptions"].ToString();
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<IEnumerable<DataObjects.Web.Subscription>>(json);
                        return result;
                    }
                    else
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }).ConfigureAwait(false);            
        }

        /// <summary>
        /// Publishes a catalog by identifier; it returns true or throws, never false.
        /// </summary>
        internal async Task<bool> PublishCatalog(string identifier)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam();
                    eParam["Identifier"] = identifier;

                    var baReturn = Service.PublishCatalog(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(!eReturn.IsError)
                    {
                        return true;
                    }
                    else
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Asks the server to check a subscription for updates, passing force through unchanged;
        /// only failures are reported, by throwing.
        /// </summary>
        internal async Task TriggerSubscriptionRefresh(string identifier, bool force)
        {
            await Task.Run(() =>
            {
                try
                {
                    var eParam = new SecCom.EncodedParam();
                    eParam["Identifier"] = identifier;
                    eParam["Force"] = force;

                    var baReturn = Service.CheckForSubscriptionUpdates(CreateWebParam(eParam));

                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if(eReturn.IsError)
                    {
                        throw new Exception(eReturn.ReturnValue.ToString());
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads a local file in pieces on a BackgroundWorker and returns the worker at once,
        /// already started. The server first creates an upload target whose path comes back as
        /// file, and every piece is sent with that path. The remote path becomes the worker's
        /// Result, and an exception thrown in DoWork reaches onComplete through the event's Error
        /// property.
        /// </summary>
        internal System.ComponentModel.BackgroundWorker UploadFile(
            string localFilePath,
            System.ComponentModel.ProgressChangedEventHandler onProgressChanged,
            RunWorkerCompletedEventHandler onComplete)
        {
            var bw = new System.ComponentModel.BackgroundWorker();

           

            bw.WorkerReportsProgress = true;

            // Handlers are attached before RunWorkerAsync so no progress or completion event can
            // be missed.
            bw.ProgressChanged += onProgressChanged;

            bw.RunWorkerCompleted += onComplete;

            bw.DoWork += (s, e) =>
            {
                var prog = new FileUploadProgress();

                var eParam = new SecCom.EncodedParam();
                var baReturn = Service.UploadCreate(CreateWebParam(eParam));

                var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);
                if (eReturn.IsError)
                {
                    throw new Exception(eReturn.ReturnValue.SafeToString());
                }

                string remoteUploadPath = eReturn["file"].SafeToString();

                // The same parameter object is reused for every piece: file stays set while
                // splinter is overwritten, so each request carries the target path and only the
                // current piece.
                eParam["file"] = remoteUploadPath;

                // FileShare.ReadWrite lets the file be read while another handle still has it open
                // for writing.
                using (var fs = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var br = new BinaryReader(fs))
                    {
                        prog.BytesTotal = fs.Length;
                        prog.BytesUploaded = 0;
                        int uploadedTotal = 0;
                        int fileLength = (int)fs.Length;

                        // Each piece is 1024 * 1024 * 20 / 80 = 262,144 bytes, which is 256 KB.
                        int iSplinterSize = 1024 * 1024 * 20 / 80;

                        byte[] buffer = new byte[iSplinterSize];
                        int iCount = 0;

                        while ((iCount = br.Read(buffer, 0, iSplinterSize)) > 0)
                        {
                            uploadedTotal += iCount;

                            // The last read may fill only part of the buffer, so exactly iCount
                            // bytes are copied into a new array; sending the whole buffer would
                            // repeat stale bytes from the previous piece.
                            byte[] toSend = new byte[iCount];
                            System.Array.Copy(buffer, toSend, iCount);
                            eParam["splinter"] = toSend;

                            baReturn = Service.UploadSplinter(CreateWebParam(eParam));

                            eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);
                            if (eReturn.IsError)
                            {
                                throw new Exception(eReturn.ReturnValue.SafeToString());
                            }

                            prog.BytesUploaded = uploadedTotal;

                            // Progress is computed in whole kilobytes. For a 1,048,576-byte file
                            // after the first piece: 262,144 / 1024 = 256 and 1,048,576 / 1024 =
                            // 1024, so 256 / 1024 * 100 = 25 percent.
                            bw.ReportProgress((int)(((float)(uploadedTotal / 1024) / (float)(fileLength / 1024)) * 100), prog);
                        }
                    }
                }

                e.Result = remoteUploadPath;
            };


            bw.RunWorkerAsync();

            return bw;
        }

        /// <summary>
        /// Registers an uploaded server file as an attachment, optionally tied to a quote id, and
        /// returns the new attachment id; 0 means failure, including any exception.
        /// </summary>
        internal int SaveAttachment(string serverFile, qtAttachment attachment, int quoteId = 0)
        {
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();
                eParam["json"] = DataObjectBase.GenericObjectToJson(attachment);
                eParam["idQuote"] = quoteId;
                eParam["fromFile"] = serverFile;

                Quoter.QuoterWebService.SWWebParam baReturn = Service.SaveAttachment(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    return eReturn.ReturnValue.SafeToInt32();
                }
                return 0;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Links an existing attachment to a quote and returns the server's reply value, or 0 on an
        /// error reply or any exception.
        /// </summary>
        internal int LinkAttachmentToQuote(int attachmentId, int quoteId)
        {
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();
                eParam["idQuote"] = quoteId;
                eParam["idAttachment"] = attachmentId;

                Quoter.QuoterWebService.SWWebParam baReturn = Service.LinkAttachmentToQuote(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    return eReturn.ReturnValue.SafeToInt32();
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Asks the server to prepare the attachment, then starts downloading it to a temp path and
        /// returns that path straight away; the file is complete only when onComplete fires. The
        /// address swap here is case-sensitive and matches the Service.asmx casing the constructor
        /// builds.
        /// </summary>
        internal string DownloadAttachment(
            qtAttachment attachment,
            DownloadProgressChangedEventHandler onProgressChanged,
            System.ComponentModel.AsyncCompletedEventHandler onComplete)
        {
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                eParam["idAttachment"] = attachment.idAttachment;

                Quoter.QuoterWebService.SWWebParam baReturn = Service.PrepareAttachmentDownload(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    string serverFileName = eReturn.ReturnValue as string;
                    // The path is a fresh temp file name with the attachment's original extension
                    // appended, so a name ending .tmp becomes one ending .tmp.pdf for a PDF.
                    string downloadPath = Path.GetTempFileName() + attachment.OriginalExtension;
                    string sAddress = Service.Endpoint.Address.Uri.AbsoluteUri;
                    sAddress = sAddress.Replace("Service.asmx", "Download.aspx");

                    WebClient wc = new WebClient();
                    wc.DownloadProgressChanged += onProgressChanged;
                    wc.DownloadFileCompleted += onComplete;

                    wc.DownloadFileAsync(new Uri(sAddress + "?file=" + serverFileName), downloadPath);

                    return downloadPath;
                }
                // An error reply is thrown with the server's text; the as cast gives a null
                // message when the value is not a string.
                throw new Exception(eReturn.ReturnValue as string);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Allows downloading files arbitrarily
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="onProgressChanged"></param>
        /// <returns></returns>
        internal async Task<string> DownloadAttachmentAsync(
            qtAttachment attachment,
            DownloadProgressChangedEventHandler onProgressChanged)
        {
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                eParam["idAttachment"] = attachment.idAttachment;

                Quoter.QuoterWebService.SWWebParam baReturn =
                    Service.PrepareAttachmentDownload(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    string serverFileName = eReturn.ReturnValue as string;

                    string downloadPath = Path.GetTempFileName() + attachment.OriginalExtension;

                    string sAddress = Service.Endpoint.Address.Uri.AbsoluteUri;

                    sAddress = sAddress.Replace("Service.asmx", "Download.aspx");


                    using (WebClient wc = new WebClient())
                    {
                        wc.DownloadProgressChanged += onProgressChanged;

                        // Here the download is awaited, so the returned path points at a finished
                        // file, and the WebClient is disposed once the download completes or
                        // fails.
                        await wc.DownloadFileTaskAsync(new Uri(sAddress + "?file=" + serverFileName), downloadPath);

                        return downloadPath;
                    }
                }

                throw new Exception(eReturn.ReturnValue as string);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        #endregion


        #region teams

        /// <summary>
        /// Fetches teams with idTeam sent as 0. It returns the list parsed from the Teams JSON, or
        /// null on an error reply; exceptions are rethrown.
        /// </summary>
        internal List<DataObjects.Web.Team> GetTeams()
        {
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();
                eParam["idTeam"] = 0;

                Quoter.QuoterWebService.SWWebParam baReturn = Service.GetTeams(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    var teamsJson = eReturn["Teams"].SafeToString();

                    return JsonConvert.DeserializeObject<IEnumerable<DataObjects.Web.Team>>(teamsJson).ToList();
                }

                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Converts each team view model and all of its members into web objects, sends them as one
        /// JSON array, and returns the team list parsed from the reply, or null on an error reply.
        /// </summary>
        internal List<DataObjects.Web.Team> SaveTeams(
            IEnumerable<CompanyAdmin.Teams.TeamViewModel> teamVms)
        {
            try
            {
                List<DataObjects.Web.Team> teams = new List<DataObjects.Web.Team>();

                foreach(var teamVm in teamVms)
                {
                    // The colour is sent as its ToString text and the image as the bytes from
                    // BytesFromImage.
                    var team = new DataObjects.Web.Team()
                    {
                        Colour = teamVm.TeamColour.ToString(),
                        Image = HelperFunctions.BytesFromImage(teamVm.TeamImage),
                        TeamName = teamVm.TeamName,
                        idTeam = teamVm.TeamID,
                        Members = new List<DataObjects.Web.TeamMember>(),
                    };

                    teams.Add(team);

                    foreach(var member in teamVm.AllMembers)
                    {
                        // View-model names differ from the server fields: CanSeeMembers is sent as
                        // CanSeeTeam, CanOpenTeamQuote as CanOpenQuotes, NeedsApproval as
                        // RequiresApproval and Leader as IsLeader.
                        team.Members.Add(new DataObjects.Web.TeamMember()
                        {
                            AddsToTargets = member.AddsToTargets,
                            AuthoriseQuotes = member.AuthoriseQuotes,
                            AuthoriseCompanyQuotes = member.AuthoriseCompanyQuotes,
                            CanOpenQuotes = member.CanOpenTeamQuote,
                            CanSeeCompany = member.CanSeeCompany,
                            CanSeeTeam = member.CanSeeMembers,
                            RequiresApproval = member.NeedsApproval,
                            IsLeader = member.Leader,
                            fidUser = member.UserID,
                        });
                    }
                }

                var eParam = new SecCom.EncodedParam();

                eParam["Teams"] = JsonConvert.SerializeObject(teams);

                Quoter.QuoterWebService.SWWebParam baReturn = Service.SaveTeams(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    var teamsJson = eReturn["Teams"].SafeToString();

                    return JsonConvert.DeserializeObject<IEnumerable<DataObjects.Web.Team>>(teamsJson).ToList();
                }

                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the team id for a user, or 0 on an error reply or any exception.
        /// </summary>
        internal int GetUserTeamID(int userId)
        {
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();
                eParam["UserID"] = userId;

                Quoter.QuoterWebService.SWWebParam baReturn = Service.GetUserTeamID(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    return eReturn["TeamID"].SafeTo<int>();
                }
                return 0;
            }
            catch (Exception ex)
            {
            }
            return 0;
        }

        #endregion

        #region misc Server stuff


        /// <summary>
        /// Asks the server to resend the welcome email on a BackgroundWorker and returns without
        /// waiting; the worker reports the outcome by changing the notification text from its own
        /// thread.
        /// </summary>
        internal void ResendWelcomeEmail(string sEmail, string sFirstName)
        {
            NotificationMessage msg = new NotificationMessage("Resend Welcome Email to " + sEmail, "Sending email...");
            AddNotification(msg);
            try
            {
                BackgroundWorker bw = new BackgroundWorker();

                bw.DoWork += (s, e) =>
                {
                    SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                    eParam["Email"] = sEmail;
                    eParam["FirstName"] = sFirstName;

                    Quoter.QuoterWebService.SWWebParam baReturn = Service.ResendWelcomeEmail(CreateWebParam(eParam));

                    SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if (!eReturn.IsError)
                    {
                        msg.Detail = "Resent welcome email successfully.";
                        msg.RemoveAfter(4);
                    }
                    else
                    {
                        msg.Detail = "Failed resending welcome email (server side error). Please try again.";
                        msg.RemoveAfter(10);
                    }

                };

                bw.RunWorkerAsync();
            }
            catch
            {
                // This catch covers only creating and starting the worker. An exception thrown
                // inside DoWork goes to the worker's completion result, which nothing here reads,
                // so the notification keeps its sending text.
                msg.Detail = "Failed resending welcome email (client side error). Please try again.";
            }
        }

        /// <summary>
        /// Detaches a user from the company with the given unique id. It returns true and removes
        /// the notification on success; an error reply or exception leaves the reason in the
        /// notification and returns false.
        /// </summary>
        internal bool DetachUser(int iUserID, string uniqueCompanyID)
        {
            NotificationMessage msg = new NotificationMessage("Detaching user from company");
            AddNotification(msg);

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["idUser"] = iUserID;
            eParam["UniqueID"] = uniqueCompanyID;

            try
            {
                Quoter.QuoterWebService.SWWebParam baReturn = Service.DetachUser(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    RemoveNotification(msg);

                    return true;
                }
                else
                {
                    msg.Detail = eReturn.ReturnValue.ToString();
                    msg.RemoveAfter(10);
                }
            }
            catch (Exception ex)
            {
                msg.Detail = ex.Message;
                msg.RemoveAfter(10);
            }

            return false;
        }

        /// <summary>
        /// Sends the quote id, an email address and PDF bytes to publish the quote for a client. It
        /// returns the server's reply text on success and an empty string offline or on an error
        /// reply; exceptions from the call are not caught.
        /// </summary>
        internal string PublishQuote(qtQuote quote, byte[] pdfData, string email)
        {
            NotificationMessage msg = new NotificationMessage("Saving", "Saving quote to the server...");
            AddNotification(msg);

            if (OfflineMode)
            {
                msg.Detail = "Unable to save quote to server in Offline mode.";
                return string.Empty;
            }

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["idQuote"] = quote.idQuote;
            eParam["Email"] = email;
            eParam["PDFData"] = pdfData;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.PublishQuoteForClient(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            if (eReturn.IsError)
            {
                msg.Detail = eReturn.ReturnValue.ToString();
                msg.RemoveAfter(10);

                return string.Empty;
            }
            else
            {
                RemoveNotification(msg);
                return eReturn.ReturnValue.SafeToString();
            }
        }

        /// <summary>
        /// Task.Yield makes the method return to its caller before any save work runs, so a UI
        /// caller is not held up by the synchronous preparation in SaveQuoteToServer.
        /// </summary>
        internal async Task<bool> SaveQuoteToServerTaskAsync(qtQuote quote, byte[] pdfData)
        {
            await Task.Yield();
            return await SaveQuoteToServer(quote, pdfData, false);
        }

        /// <param name="quote"></param>
        /// <param name="pdfData"></param>
        /// <param name="bAsync"></param>
        /// <returns>a Task for the result of the actual server saving part of the process, indicating success or failure</returns>
        internal async Task<bool> SaveQuoteToServer(qtQuote quote, byte[] pdfData, bool bAsync)
        {
            // Contacts are prepared before the busy check, so this also runs for a save that is
            // then refused.
            quote?.Client?.PrepareContactsForSave();
            bool acquiredSavingLock = false;
            try
            {
                quote.BusySaving = true;
                // The wait handle doubles as a busy flag. With no handle the save proceeds. With a
                // handle, WaitOne(1) waits one millisecond, and false means another save still
                // holds it, so this save is refused with a notification and returns false.
                if (SavingQuoteWaitHandle?.WaitOne(1) == false)
                {
                    NotificationMessage waitMessage = new NotificationMessage(
                        "Already Saving", "System is already saving a quote to the server, please wait before saving again.");
                    AddNotification(waitMessage)
                        .RemoveAfter(5);

                    return false;
                }

                // A new unsignalled event marks this save as in progress. acquiredSavingLock
                // records that this call owns it, so the finally block releases the handle only
                // for the save that created it.
                SavingQuoteWaitHandle = new AutoResetEvent(false);
                acquiredSavingLock = true;
                
                NotificationMessage msg = new NotificationMessage("Saving", "Saving quote to the server...");
                AddNotification(msg);
                msg.ExtraData = quote;                

                // Offline, the quote goes to the local repository and the method returns true; no
                // number is assigned and no server ids change.
                if (OfflineMode)
                {
                    var repo = new Quoter.OfflineMode.QuoteRepository();

                    repo.SaveQuote(quote);

                    RemoveNotification(msg);

                    SavingQuoteWaitHandle.Set();
                    SavingQuoteWaitHandle = null;
                }
                else
                {
                    // A quote without a number gets the company's next auto number from the server
                    // first. If that call fails, the quote is saved without a number and the error
                    // is ignored.
                    if (string.IsNullOrEmpty(quote.QuoteNumber))
                    {
                        try
                        {
                            SecCom.EncodedParam eParamAutoNumber = new SecCom.EncodedParam();

                            eParamAutoNumber["idCompany"] = CompanyID;


                            var baReturn = await Task.Run(() => Service.GetNextAutoNumber(CreateWebParam(eParamAutoNumber)));


                            SecCom.EncodedParam eReturnNumber = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                            if (!eReturnNumber.IsError)
                            {
                                quote.QuoteNumber = eReturnNumber.ReturnValue.ToString();
                                quote.ServerAssignedQuoteNumber = true;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // this sets the current userDef5 to pastel and also sets the default pastel_product_id to the
                    // product id by company type
                    // if the user has a selected target level, will also set that as the default level
                    // this is if pastel data is not selected to be shown for the quote 
                    quote.EnsurePastelProductIDs(null);
                    quote.EnsureAcceptedOptionSelection();
                    quote.EnsurePaymentOptionSelection();

                    // BackgroundWorkerSaveQuote does the upload itself and signals and clears
                    // SavingQuoteWaitHandle on both success and failure.
                    bool saveSuccess = await BackgroundWorkerSaveQuote(quote, msg);


                    if (saveSuccess)
                    {
                        // only save memos if we actually saved to the server, otherwise
                        // it leaves a bunch of orphan memos with a bad fk from a previous save
                        try
                        {
                            // Only memos that changed, or whose attachments changed, are saved.
                            // Each is first pointed at the quote, client and user ids that the
                            // server save just produced. A memo failure is logged but does not
                            // change the result.
                            foreach (var memo in quote.Memos.Where(m => m.IsChanged() ||
                                m.Attachments.Any(a => a.IsChanged())))
                            {
                                memo.Memo.fidQuote = quote.idQuote;
                                memo.Memo.fidClient = (int)quote.Client.ClientID;
                                memo.Memo.fidUser = quote.idUser;

                                await memo.Save();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Failed saving memos for quote {0} (id: {1})", quote.QuoteNumber, quote.idQuote);
                        }
                    }

                    return saveSuccess;
                }

                return true;
            }
            finally
            {
                if(acquiredSavingLock)
                {
                    // Release the handle only if this call created it; BackgroundWorkerSaveQuote
                    // normally clears it first, in which case these lines do nothing.
                    SavingQuoteWaitHandle?.Set();
                    SavingQuoteWaitHandle = null;
                }
                quote.BusySaving = false;
            }
        }

        /// <summary>
        /// Handles replies from the asynchronous SaveQuote SOAP call. It expects the notification
        /// as the call's user state with the quote in ExtraData, copies the returned quote and
        /// client ids onto the quote, caches a client logo and raises SaveQuoteToServerSuccess.
        /// Failures only set the notification text.
        /// </summary>
        private void OnSaveQuoteToServerComplete(object sender, QuoterWebService.SaveQuoteCompletedEventArgs e)
        {
            NotificationMessage msg = e.UserState as NotificationMessage;
            if (e.Error == null)
            {
                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(e.Result.Data, e.Result.Key);
                if (eReturn.Valid && !eReturn.IsError)
                {
                    msg.Detail = "Saved to the server successfully.";

                    qtQuote quote = msg.ExtraData as qtQuote;
                    if (quote != null)
                    {
                        quote.idQuote = eReturn["QuoteID"].SafeTo<int>();
                        int iClientID = eReturn["ClientID"].SafeTo<int>();
                        quote.Client.ClientID = iClientID;
                        // A client id of 0 in the reply marks the client as new.
                        quote.IsNewClient = (iClientID == 0);

                        if (quote.Client.Logo != null)
                        {
                            quote.Client.StoreClientLogoInCache();
                        }
                    }
                    msg.RemoveAfter(2);

                    SaveQuoteToServerSuccess?.Invoke(this, new SessionEventArgs(eReturn.ReturnValue));
                }
                else
                {
                    msg.Detail = eReturn.ReturnValue.ToString();
                }
            }
            else
            {
                msg.Detail = e.Error.Message;
            }
        }

        /// <summary>
        /// Performs the server save. Attachments are saved first, then the quote XML, client fields
        /// and per-option price averages are sent. On success the returned ids are copied onto the
        /// quote, a new quote's attachments are linked, config workbook attachments are saved and
        /// QuoteSaved is published. An error reply only sets the notification text; an exception
        /// also publishes a QuoteSaved error. Both return false.
        /// </summary>
        private async Task<bool> BackgroundWorkerSaveQuote(
            qtQuote quote, 
            NotificationMessage message)
        {            
            bool bReturn = false;

            // Taken before anything else because the save replaces idQuote: a quote whose id is 0
            // now is new, and its attachments must be linked once the server assigns an id.
            bool attachmentsNeedLinking = quote.idQuote == 0;

            await quote.SaveAttachments(message);

            string sXml = quote.OutputToXMLString();

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["idQuote"] = quote.idQuote;
            eParam["fidUser"] = quote.User.idUser;
            eParam["fidCompany"] = CompanyID;
            eParam["QuoteXML"] = sXml;
            eParam["QuoteXMLLength"] = sXml.Length;
            eParam["QuotePDF"] = null;

            eParam["QuotePDFLength"] = 0;
            eParam["QuoteNumber"] = quote.QuoteNumber;

            eParam["ClientName"] = quote.Client.ClientName;
            eParam["ContactName"] = quote.Client.ContactName;
            eParam["Salutation"] = quote.Client.Salutation;
            eParam["AccountNumber"] = quote.Client.AccountNumber;
            eParam["PhysicalAddress"] = quote.Client.PhysicalAddress;
            eParam["PostalAddress"] = quote.Client.PostalAddress;
            eParam["Phone"] = quote.Client.Phone;
            eParam["Fax"] = quote.Client.Fax;
            eParam["Email"] = quote.Client.Email;
            eParam["Position"] = quote.Client.Position;
            eParam["Department"] = quote.Client.Department;
            eParam["TaxNumber"] = quote.Client.TaxNumber;
            eParam["Logo"] = HelperFunctions.BytesFromImage(quote.Client.Logo);
            eParam["Country"] = quote.Client.Country;
            eParam["Region"] = quote.Client.Region;
            eParam["Area"] = quote.Client.Area;
            eParam["Sector"] = quote.Client.Sector;
            eParam["Status"] = quote.QuoteStatus.ToString();
            eParam["Version"] = quote.Version;

            eParam["PDFGenerated"] = quote.ApprovalInfo.PDFGenerated;
            eParam["RevisionLocked"] = quote.ApprovalInfo.RevisionLocked;

            // Averages divide by at least 1, so a quote with no options sends 0 instead of
            // dividing by zero. Two options with sales prices 1000 and 1500 give an average sales
            // price of 2500 / 2 = 1250.
            int iCount = Math.Max(1, quote.Options.Count);

            double dTotalSales = 0;
            double dTotalBase = 0;
            double dTotalGP = 0;

            foreach (qtOption o in quote.Options)
            {
                dTotalBase += o.Summary.BasePrice;
                dTotalSales += o.Summary.SalesPrice;
                dTotalGP += o.Summary.GrossProfit;
            }

            eParam["AverageBasePrice"] = dTotalBase / iCount;
            eParam["AverageSalesPrice"] = dTotalSales / iCount;
            eParam["AverageGrossProfit"] = dTotalGP / iCount;

            try
            {
                // Task.Run keeps the synchronous SOAP call off the awaiting thread.
                var baReturn = await Task.Run(() => Service.SaveQuote(CreateWebParam(eParam)));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (eReturn.IsError)
                {
                    message.Detail = eReturn.ReturnValue.ToString();
                }
                else
                {
                    int iQuoteID = eReturn["QuoteID"].SafeTo<int>();
                    int iClientID = eReturn["ClientID"].SafeTo<int>();

                    quote.idQuote = iQuoteID;
                    quote.Client.ClientID = iClientID;
                    quote.IsNewClient = iClientID == 0;

                    // When TransIds arrives as a Dictionary<string, int>, it is applied through
                    // ApplySavedIdsFromTransfer and the quote is marked SavedWithIds; otherwise
                    // both steps are skipped.
                    var appliedTransIds = eReturn["TransIds"] as Dictionary<string, int>;

                    if(appliedTransIds != null)
                    {
                        quote.ApplySavedIdsFromTransfer(appliedTransIds);

                        quote.SavedWithIds = true;
                    }

                    if (attachmentsNeedLinking)
                    {
                        foreach(var attachment in quote.Attachments)
                        {
                            // LinkAttachmentToQuote returns 0 on failure, and the result is not
                            // checked here.
                            LinkAttachmentToQuote(
                             attachment.idAttachment,
                            quote.idQuote);
                        }
                    }

                    await quote.SaveConfigWorkbookAttachments(message, System.Threading.CancellationToken.None);

                    RemoveNotification(message);

                    bReturn = true;

                    // The busy handle is released before SaveQuoteToServerSuccess and QuoteSaved
                    // are raised, so a handler can start another save without being refused.
                    SavingQuoteWaitHandle?.Set();
                    SavingQuoteWaitHandle = null;
                    SaveQuoteToServerSuccess?.Invoke(this, new SessionEventArgs(eReturn.ReturnValue));
                    Global.EventAggregator.GetEvent<QuoteSaved>()
                        .Publish(QuoteSaved.Success(quote));
                }
            }
            catch(Exception ex)
            {
                message.Detail = ex.Message;
                Global.EventAggregator.GetEvent<QuoteSaved>()
                    .Publish(QuoteSaved.Error(quote, ex.Message));
            }
            finally
            {
                // Releases the handle on failures as well; after the success path has already
                // cleared it, this does nothing.
                SavingQuoteWaitHandle?.Set();
                SavingQuoteWaitHandle = null;
            }

            return bReturn;
        }

        /// <summary>
        /// Closure percent and closure date go through the REST API client rather than the SOAP
        /// service, and exceptions reach the caller.
        /// </summary>
        internal async Task SetQuoteClosurePercent(int quoteId, int closurePercent)
        {
            await Global.APIClient.Quotes.SetClosurePercent(quoteId, closurePercent);
        }

        internal async Task SetQuoteClosureDate(int quoteId, DateTime closureDate)
        {
            await Global.APIClient.Quotes.SetClosureDate(quoteId, closureDate);
        }

        /// <summary>
        /// Saves the company's quote number prefix, zero padding and next number. It returns true
        /// only when the server reports no error, and false on any exception.
        /// </summary>
        internal bool SaveAutoNumberSettings(string sPrefix, int iPadding, int iNext)
        {
            bool bReturn = false;
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                eParam["idCompany"] = CompanyID;
                eParam["Prefix"] = sPrefix;
                eParam["ZeroPadding"] = iPadding;
                eParam["NextNumber"] = iNext;

                Quoter.QuoterWebService.SWWebParam baReturn = Service.SetAutoNumberOptions(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                bReturn = !eReturn.IsError;
            }
            catch (Exception ex)
            {

            }

            return bReturn;
        }

        /// <summary>
        /// Reads the company's numbering settings, starting from the defaults prefix Q, padding 5
        /// and next number 1. Empty or zero server values fall back to those defaults, so a reply
        /// with prefix empty, padding 0 and next 42 gives Q, 5 and 42. On failure the out values
        /// keep the defaults and false is returned.
        /// </summary>
        internal bool GetAutoNumberSettings(out string Prefix, out int ZeroPadding, out int NextNumber)
        {
            Prefix = "Q";
            ZeroPadding = 5;
            NextNumber = 1;

            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                eParam["idCompany"] = CompanyID;

                Quoter.QuoterWebService.SWWebParam baReturn = Service.GetAutoNumberOptions(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    DataObjects.Web.AutoNumber o =
                        DataObjectBase.FromJson<DataObjects.Web.AutoNumber>(eReturn["AutoNumberOptions"].SafeToString());

                    Prefix = string.IsNullOrEmpty(o.Prefix) ? "Q" : o.Prefix;
                    ZeroPadding = o.ZeroPadding == 0 ? 5 : o.ZeroPadding;
                    NextNumber = o.Next == 0 ? 1 : o.Next;

                    return true;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns the server's license statistics text, or an empty string on an error reply or
        /// any exception.
        /// </summary>
        internal string GetServerLicenseStats()
        {
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                Quoter.QuoterWebService.SWWebParam baReturn = Service.QueryServerLicenseStats(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    return eReturn.ReturnValue.ToString();
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs a named report through the REST API and returns each row as a JSON string, so a row
        /// with Total 5 becomes {"Total":5}. Offline, or on any failure, it returns null with the
        /// reason in the notification; a missing definition or blank report name fails with its own
        /// message.
        /// </summary>
        internal async Task<List<string>> RunReportAsync(
            SytaBex.Models.Reports.ReportDefinition reportDefinition,
            IDictionary<string, string> availableParameters)
        {
            NotificationMessage msg = new NotificationMessage("Querying server");
            AddNotification(msg);

            if(OfflineMode)
            {
                msg.Detail = "Unable to query server in Offline mode.";
                msg.RemoveAfter(5);
                return null;
            }

            try
            {
                if (reportDefinition == null || string.IsNullOrWhiteSpace(reportDefinition.Name))
                    throw new InvalidOperationException("The report definition is not available.");

                var executionParameters = GetReportExecutionParameters(reportDefinition, availableParameters);
                var reportRows = await Global.APIClient.Reports.Run(reportDefinition.Name, executionParameters).ConfigureAwait(false);
                // A null result from the API is treated as no rows, giving an empty list rather
                // than null.
                var rows = (reportRows ?? Enumerable.Empty<Dictionary<string, object>>()).Select(JsonConvert.SerializeObject).ToList();

                // After ConfigureAwait(false) this may run off the UI thread; RemoveNotification
                // marshals to the grid's dispatcher itself.
                RemoveNotification(msg);

                return rows;
            }
            catch (Exception ex)
            {
                msg.Detail = await GetReportErrorMessageAsync(ex).ConfigureAwait(false);
                msg.RemoveAfter(10);

                return null;
            }
        }

        /// <summary>
        /// Keeps only the parameters the report declares, matched by name ignoring case and keyed
        /// by the declared spelling. With fromdate=1 and extra=2 available and FromDate declared,
        /// the result is just FromDate=1. Declared names that are blank or have no value are
        /// skipped, and two declared names differing only by case would make Add throw.
        /// </summary>
        private static IDictionary<string, string> GetReportExecutionParameters(
            SytaBex.Models.Reports.ReportDefinition reportDefinition,
            IDictionary<string, string> availableParameters)
        {
            var executionParameters = availableParameters == null
                ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string>(availableParameters, StringComparer.OrdinalIgnoreCase);

            var filteredParameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var reportParameter in reportDefinition.Parameters ?? Array.Empty<SytaBex.Models.Reports.ReportParameterDefinition>())
            {
                if (string.IsNullOrWhiteSpace(reportParameter.Name) || !executionParameters.TryGetValue(reportParameter.Name, out var parameterValue))
                    continue;

                filteredParameters.Add(reportParameter.Name, parameterValue);
            }

            return filteredParameters;
        }

        /// <summary>
        /// API communication errors can carry the server's response body, whose message is
        /// preferred; the exception's own message is used when none can be read.
        /// </summary>
        private static async Task<string> GetReportErrorMessageAsync(Exception exception)
        {
            if (exception is SytaBex.ClientAPI.Exceptions.APICommunicationException apiException)
                return await apiException.GetResponseErrorMessageAsync().ConfigureAwait(false) ?? apiException.Message;

            return exception.Message;
        }

        /// <summary>
        /// Downloads a quote's XML and its approval info. It returns an empty string offline, on an
        /// error reply or on any exception, and shows the last two in a MessageBox on the calling
        /// thread; approvalInfo stays null in all three cases.
        /// </summary>
        internal string GetQuoteXML(int quoteID, out DataObjects.Web.QuoteApprovalInfo approvalInfo)
        {
            approvalInfo = null;

            if (OfflineMode)
            {
                return string.Empty;
            }
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["idQuote"] = quoteID;

            try
            {
                Quoter.QuoterWebService.SWWebParam baReturn = Service.GetQuote(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    // When SafeToString yields null, {} is parsed instead, giving a default
                    // approval object rather than null.
                    approvalInfo = 
                   DataObjectBase.FromJson<DataObjects.Web.QuoteApprovalInfo>(eReturn["Approval"].SafeToString() ?? "{}");
                    
                    return eReturn.ReturnValue.ToString();

                }
                else
                {
                    MessageBox.Show(eReturn.ReturnValue.ToString());
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes an audit entry through the API, filling in the session's UserID when the entry
        /// has no user or user 0. Failures are only logged as warnings, so auditing does not break
        /// the action being audited.
        /// </summary>
        internal async Task WriteAuditAsync(AuditLog auditLog)
        {
            try
            {
                // automatically write with our user id if none was given
                if (!auditLog.fidUser.HasValue || auditLog.fidUser == 0)
                    auditLog.fidUser = this.UserID;

                await Global.APIClient.AuditRepository.Create(auditLog);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Failed saving audit log entry");
            }
        }

        internal void WriteAudit(AuditLog auditLog)
        {
            // write the audit log without waiting for it to complete
            Task.Run(async () => { await WriteAuditAsync(auditLog).ConfigureAwait(false); });
        }

        /// <summary>
        /// Loads a quote from an XML file, adds it to the document manager on the UI thread and
        /// records an OpenQuote audit entry. It returns false and shows a message box on any
        /// failure.
        /// </summary>
        private bool OpenQuoteFromXmlFile(string xmlPath, DataObjects.Web.QuoteApprovalInfo approvalInfo = null)
        {
            bool bReturn = false;
            try
            {
                qtQuote quote = qtQuote.LoadFromFile(xmlPath, false);
                // A quote opened without approval info (an offline copy) keeps the one it was made with.
                if (approvalInfo != null)
                    quote.ApprovalInfo = approvalInfo;

                // Dispatcher.Invoke waits for the UI thread, so the quote is open and an option is
                // active before the method continues.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    Global.DocManager.Add(quote, true);
                    Global.DocManager.EnsureActiveOptionSelected();
                }));

                // force retrieval of stage history and tags from the database so we're not relying on a cache that could be out of date
                var stageHistoryTask = Task.Run(quote.GetStageHistory);
                // The stage history and tags loads run in the background and are not awaited, so
                // the quote can appear before they finish.
                var tagsTask = Task.Run(quote.GetTags);

                // A quote owned by the current user gets the live Global.User object as its User;
                // this happens after the quote was added to the document manager.
                if (quote.idUser == Global.Session.UserID)
                {
                    quote.User = Global.User;
                }

                WriteAudit(new AuditLog
                {
                    ActionType = AuditLog.AuditActionType.OpenQuote,
                    DataKey = quote.idQuote,
                    Description = $"Opened quote {quote.QuoteNumber}.{quote.Version}"
                });

                bReturn = true;
            }
            catch (Exception ex)
            {
                App.EmergencyWriteLog("Failed opening quote from file: " + ex.Message);
                App.EmergencyWriteLog(ex);

                Application.Current.Dispatcher.Invoke(()=> MessageBox.Show("Couldn't open quote: " + ex.Message));
            }

            return bReturn;
        }

        /// <summary>
        /// Opens a quote saved by the offline repository under its quote number. No approval info
        /// is passed, so the file's own approval info is kept.
        /// </summary>
        internal bool OpenOfflineQuote(string quoteNumber)
        {
            var repo = new Quoter.OfflineMode.QuoteRepository();

            var filePath = repo.FilePathForQuote(quoteNumber);

            return OpenQuoteFromXmlFile(filePath);
        }


        /// <summary>
        /// Downloads XML data from the server for the
        /// given quote ID and opens it.
        /// </summary>
        /// <param name="quoteID"></param>
        internal bool DownloadAndOpenQuote(int quoteID)
        {
            // Quotes need the package loaded first; otherwise the user is told to wait and nothing
            // is downloaded.
            if (!Global.Package.IsLoaded)
            {
                MessageBox.Show("Please wait for the package to load before opening a quote.", "Please Wait", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            // A quote that is already open is activated instead, so no second copy is loaded.
            if (Global.DocManager.HasQuote(quoteID))
            {
                Global.DocManager.Activate(quoteID);
                return true;
            }

            try
            {
                bool bReturn = false;

                // The AppStarting cursor is set on the UI thread, and the finally block resets it
                // on every path.
                Application.Current.Dispatcher.Invoke(new Func<Cursor>(() => Mouse.OverrideCursor = Cursors.AppStarting));

                DataObjects.Web.QuoteApprovalInfo approvalInfo = null;
                string sXML = GetQuoteXML(quoteID, out approvalInfo);
                // An empty string from GetQuoteXML covers offline mode, server errors and
                // exceptions, all of which that method has already dealt with.
                if (sXML.Length > 0)
                {
                    try
                    {
                        // strip ASCII control characters that are invalid in XML
                        sXML = sXML.RemoveInvalidXmlChars();

                        // The XML goes through a temp file because OpenQuoteFromXmlFile takes a
                        // path. GetTempFileName already creates the file, so OpenOrCreate writes
                        // into it.
                        string sTempFile = Path.GetTempFileName();

                        using (FileStream fs = new FileStream(sTempFile, System.IO.FileMode.OpenOrCreate))
                        {
                            using (StreamWriter sw = new StreamWriter(fs))
                            {
                                sw.Write(sXML);
                                sw.Flush();
                                sw.Close();
                            }
                        }
                        bReturn = OpenQuoteFromXmlFile(sTempFile, approvalInfo);
                        // The temp file is deleted whether or not opening succeeded, since
                        // OpenQuoteFromXmlFile reports failure by returning false rather than
                        // throwing.
                        HelperFunctions.TryDeleteTempFile(sTempFile);
                    }
                    catch (Exception ex)
                    {
                        App.EmergencyWriteLog("Failed downloading and opening quote: " + ex.Message);
                        App.EmergencyWriteLog(ex);

                        Application.Current.Dispatcher.Invoke(()=> MessageBox.Show("Couldn't open quote: " + ex.Message));
                    }

                }

                return bReturn;
            }
            catch(Exception ex)
            {
                App.EmergencyWriteLog("Failed downloading and opening quote: " + ex.Message);
                App.EmergencyWriteLog(ex);
            }
            finally
            {
                Application.Current.Dispatcher.Invoke(new Func<Cursor>(() => Mouse.OverrideCursor = null));
            }
            return false;
        }
        #endregion

        #region QuoteManager


        /// <summary>
        /// Submits a quote for approval with notes and a reason. It returns the new approval info,
        /// or null when the reply has none; an error reply is thrown with the server's text.
        /// </summary>
        internal async Task<DataObjects.Web.QuoteApprovalInfo> RequestApproval(int quoteId, string notes, string reason)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    await Task.Yield();
                    SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                    eParam["QuoteID"] = quoteId;
                    eParam["Notes"] = notes;
                    eParam["RequiredReason"] = reason;

                    Quoter.QuoterWebService.SWWebParam baReturn = Service.RequestApproval(CreateWebParam(eParam));
                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if (eReturn.IsError)
                    {
                        throw new Exception(eReturn.ReturnValue.SafeToString());
                    }

                    var approvalJson = eReturn["Approval"].SafeToString();

                    return String.IsNullOrWhiteSpace(approvalJson) ? null : DataObjects.DataObjectBase.FromJson<DataObjects.Web.QuoteApprovalInfo>(approvalJson);
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Approves a quote on the server and, only after success, publishes
        /// QuoteApprovedOrRejected with Approved status. Failures are logged with the quote number
        /// and id, then rethrown.
        /// </summary>
        internal async Task ApproveQuote(int quoteId, string notes, string quoteNumber)
        {
            try
            {
                await Task.Run(async () =>
                {
                    await Task.Yield();
                    try
                    {
                        SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                        eParam["QuoteID"] = quoteId;
                        eParam["Notes"] = notes;

                        Quoter.QuoterWebService.SWWebParam baReturn = Service.ApproveQuote(CreateWebParam(eParam));
                        var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                        if (eReturn.IsError)
                        {
                            throw new Exception(eReturn.ReturnValue.SafeToString());
                        }

                        Global.EventAggregator.GetEvent<QuoteApprovedOrRejected>()
                            .Publish(new QuoteApprovedOrRejected()
                            {
                                QuoteId = quoteId,
                                QuoteNumber = quoteNumber,
                                ApprovalStatus = SytaBex.Models.ApprovalStatus.Approved
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed approving quote {0} (id: {1})", quoteNumber, quoteId);
                        throw;
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Rejects a quote the same way, publishing Rejected status only after the server accepts
        /// it; failures are logged and rethrown.
        /// </summary>
        internal async Task RejectQuote(int quoteId, string notes, string quoteNumber)
        {
            try
            {
                await Task.Run(async () =>
                {
                    await Task.Yield();

                    try
                    {
                        SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                        eParam["QuoteID"] = quoteId;
                        eParam["Notes"] = notes;

                        Quoter.QuoterWebService.SWWebParam baReturn = Service.RejectQuote(CreateWebParam(eParam));
                        var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                        if (eReturn.IsError)
                        {
                            throw new Exception(eReturn.ReturnValue.SafeToString());
                        }

                        Global.EventAggregator.GetEvent<QuoteApprovedOrRejected>()
                            .Publish(new QuoteApprovedOrRejected()
                            {
                                QuoteId = quoteId,
                                QuoteNumber = quoteNumber,
                                ApprovalStatus = SytaBex.Models.ApprovalStatus.Rejected
                            });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed rejecting quote {0} (id: {1})", quoteNumber, quoteId);
                        throw;
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists quotes awaiting approval for the current user and company, optionally widened to
        /// all quotes or team quotes. An error reply yields an empty sequence rather than an
        /// exception.
        /// </summary>
        internal async Task<IEnumerable<DataObjects.Web.Quote.BasicInfo>>
            ListQuotesForApproval(bool allQuotes, bool teamQuotes)
        {
            return await Task.Run(async () =>
             {
                 await Task.Yield();
                 SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                 eParam["fidUser"] = UserID;
                 eParam["fidCompany"] = CompanyID;
                 eParam["AllQuotes"] = allQuotes;
                 eParam["TeamQuotes"] = teamQuotes;

                 Quoter.QuoterWebService.SWWebParam baReturn = Service.GetQuotesForApproval(CreateWebParam(eParam));
                 var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                 if (!eReturn.IsError)
                 {
                     var quoteJson = eReturn["Quotes"].SafeToString();
                     return DataObjects.DataObjectBase.FromJson<IEnumerable<DataObjects.Web.Quote.BasicInfo>>(quoteJson);
                 }

                 return Enumerable.Empty<DataObjects.Web.Quote.BasicInfo>();
             });
        }

        /// <summary>
        /// Turns the async list-quotes reply into one of two events. Success passes the Rows value.
        /// Failure passes one of three texts: the server's error, a fixed invalid-data message when
        /// the reply did not decode, or a fixed retrieval message on a transport error. In every
        /// case Value is the session itself.
        /// </summary>
        private void OnListQuotesComplete(object sender, QuoterWebService.ListQuotesCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(e.Result.Data, e.Result.Key);
                if (eReturn.Valid && !eReturn.IsError)
                {
                    if (ListQuotesComplete != null)
                    {
                        ListQuotesComplete(this, new SessionEventArgs(this, eReturn["Rows"]));
                    }
                }
                else
                {
                    if (eReturn.Valid)
                    {
                        if (ListQuotesFailed != null)
                        {
                            ListQuotesFailed(this, new SessionEventArgs(this, eReturn.ReturnValue.ToString()));
                        }
                    }
                    else
                    {
                        if (ListQuotesFailed != null)
                        {
                            ListQuotesFailed(this, new SessionEventArgs(this, "Return data from server was invalid."));
                        }
                    }
                }
            }
            else
            {
                if (ListQuotesFailed != null)
                {
                    ListQuotesFailed(this, new SessionEventArgs(this, "Couldn't retrieve quotes from the server."));
                }
            }
        }

        /// <summary>
        /// Returns the versions of a quote number and their approval records as two lists parsed
        /// from JSON; an error reply throws.
        /// </summary>
        internal async Task<Tuple<List<DataObjects.Web.Quote.VersionInfo>, List<DataObjects.Web.QuoteApprovalInfo>>> ListQuoteVersions(string quoteNumber)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    await Task.Yield();
                    SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                    eParam["QuoteNumber"] = quoteNumber;

                    Quoter.QuoterWebService.SWWebParam baReturn = Service.GetQuoteVersions(CreateWebParam(eParam));
                    var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if (eReturn.IsError)
                    {
                        throw new Exception(eReturn.ReturnValue.SafeToString());
                    }
                    var versionJson = eReturn["Versions"].SafeToString();
                    var versionList = DataObjects.DataObjectBase.FromJson<List<DataObjects.Web.Quote.VersionInfo>>(versionJson);

                    var approvalsJson = eReturn["Approvals"].SafeToString();
                    var approvalsList = DataObjects.DataObjectBase.FromJson<List<DataObjects.Web.QuoteApprovalInfo>>(approvalsJson);

                    return new Tuple<List<DataObjects.Web.Quote.VersionInfo>, List<DataObjects.Web.QuoteApprovalInfo>>(versionList, approvalsList);
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region login stuff (tbd)

        /// <summary>
        /// Starts the reset request asynchronously; the outcome arrives through
        /// OnRequestResetPasswordComplete and the RequestPasswordResetComplete event.
        /// </summary>
        internal void RequestPasswordReset(string sEmail)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["Email"] = sEmail;

            Service.RequestPasswordResetAsync(CreateWebParam(eParam));
        }

        /// <summary>
        /// Starts a password change, either from a reset with its code or with the old password;
        /// the outcome arrives through OnChangePasswordComplete.
        /// </summary>
        internal void ChangePassword(string sEmail, string sCode, bool bFromReset, string sOldPassword, string sNewPassword)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["Email"] = sEmail;
            eParam["Code"] = sCode;
            eParam["Reset"] = bFromReset;
            eParam["Password"] = sNewPassword;
            eParam["OldPassword"] = sOldPassword;

            Service.ChangePasswordAsync(CreateWebParam(eParam));
        }

        /// <summary>
        /// Value carries an error flag here, true meaning the request failed, and ReturnValue
        /// carries the message. A transport error always reports true; for a reply that did not
        /// decode, the flag is whatever IsError holds.
        /// </summary>
        private void OnRequestResetPasswordComplete(object sender, QuoterWebService.RequestPasswordResetCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(e.Result.Data, e.Result.Key);
                if (eReturn.Valid && !eReturn.IsError)
                {
                    if (RequestPasswordResetComplete != null)
                    {
                        RequestPasswordResetComplete(this, new SessionEventArgs(eReturn.IsError, eReturn.ReturnValue.ToString()));
                    }
                }
                else
                {
                    if (eReturn.Valid)
                    {
                        if (RequestPasswordResetComplete != null)
                        {
                            RequestPasswordResetComplete(this, new SessionEventArgs(eReturn.IsError, eReturn.ReturnValue.ToString()));
                        }
                    }
                    else
                    {
                        if (RequestPasswordResetComplete != null)
                        {
                            RequestPasswordResetComplete(this, new SessionEventArgs(eReturn.IsError, "Return data from server was invalid."));
                        }
                    }
                }
            }
            else
            {
                if (RequestPasswordResetComplete != null)
                {
                    RequestPasswordResetComplete(this, new SessionEventArgs(true, e.Error.Message));
                }
            }
        }

        /// <summary>
        /// Value has the opposite sense to the reset event: it is a success flag, false on failure,
        /// and a transport error always reports false.
        /// </summary>
        private void OnChangePasswordComplete(object sender, QuoterWebService.ChangePasswordCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(e.Result.Data, e.Result.Key);
                if (eReturn.Valid && !eReturn.IsError)
                {
                    if (ChangePasswordComplete != null)
                    {
                        ChangePasswordComplete(this, new SessionEventArgs(!eReturn.IsError, eReturn.ReturnValue.ToString()));
                    }
                }
                else
                {
                    if (eReturn.Valid)
                    {
                        if (ChangePasswordComplete != null)
                        {
                            ChangePasswordComplete(this, new SessionEventArgs(!eReturn.IsError, eReturn.ReturnValue.ToString()));
                        }
                    }
                    else
                    {
                        if (ChangePasswordComplete != null)
                        {
                            ChangePasswordComplete(this, new SessionEventArgs(!eReturn.IsError, "Return data from server was invalid."));
                        }
                    }
                }
            }
            else
            {
                if (ChangePasswordComplete != null)
                {
                    ChangePasswordComplete(this, new SessionEventArgs(false, e.Error.Message));
                }
            }
        }
        #endregion

        /// <summary>
        /// Sends an exception's message and stack trace to the server log. It never throws and
        /// returns false on any failure, so it can be called from catch blocks such as those in
        /// GrabTableFromServer.
        /// </summary>
        internal bool RemoteLogTrace(Exception exLog)
        {
            try
            {
                SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                eParam["Message"] = exLog.Message;
                eParam["Trace"] = exLog.StackTrace;

                Quoter.QuoterWebService.SWWebParam baReturn = Service.LogTrace(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                return !eReturn.IsError;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Receives a SyncedRecord and a ProductSaveSerialization to determine how
        /// to serialize the record, sends it up to the appropriate api endpoint
        /// to be saved.
        /// Yes, this is specifically for products.
        /// </summary>
        /// <param name="record"></param>
        /// <param name="transactionId"></param>
        /// <param name="imageSerialization"></param>
        /// <returns></returns>
        internal List<DataObjects.Web.SyncSaveResult> SaveRecord(
            Quoter.Integration.ServerSync.SyncedRecord record,
            Guid? transactionId,
            Quoter.Integration.ServerSync.ProductSaveSerialization imageSerialization)
        {
            if (record == null)
            {
                throw new ArgumentNullException(nameof(record));
            }

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            // imageSerialization decides how the record, including any images, becomes JSON, so it
            // must not be null.
            eParam["json"] = imageSerialization.Serialize(record);
            eParam["table"] = record.ServerTableName;
            eParam["transid"] = transactionId;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.SaveRecord(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            // The reply's value is a JSON list of per-record save results; an error reply is
            // thrown with the server's text.
            if (!eReturn.IsError)
                return DataObjects.DataObjectBase.FromJson<List<DataObjects.Web.SyncSaveResult>>(eReturn.ReturnValue.SafeToString());
            else
                throw new Exception(eReturn.ReturnValue.SafeToString());
        }

        /// <summary>
        /// Returns how many records, or for products how many image records, SaveRecords may put in
        /// one request. Defaults are 500 for price_list_prices, 100 for products and no limit
        /// otherwise. A numeric package setting overrides them: price_list_prices and products both
        /// read BatchSyncSize_products, and resources reads BatchSyncSize_resources, so a
        /// BatchSyncSize_products of 50 caps both of those tables at 50.
        /// </summary>
        private int GetMaxRecordsPerPacket(string tableName)
        {
            // by default we don't chunk at all
            int maxRecords =
                tableName switch
                {
                    "price_list_prices" => 500,
                    "products" => 100,
                    _ => int.MaxValue,
                };
            var maxSetting =
                tableName switch
                {
                    "price_list_prices" => PackageSettings.GetNumericValue(Global.Package, "BatchSyncSize_products", null),
                    "products" => PackageSettings.GetNumericValue(Global.Package, "BatchSyncSize_products", null),
                    "resources" => PackageSettings.GetNumericValue(Global.Package, "BatchSyncSize_resources", null),
                    _ => null,
                };
            if (maxSetting.HasValue)
                maxRecords = (int)maxSetting.Value;

            return maxRecords;
        }

        /// <summary>
        /// Saves multiple records to the API using chunking on the JSON serialized objects
        /// to make sure they're sent up in valid partial chunks.
        /// 
        /// This chunked approach is necessary because we try and save multiple records
        /// at once, and now because we potentially have hundreds of product images to push
        /// in sync operations so uploading them all at once isn't possible anymore.
        /// </summary>
        /// <param name="records"></param>
        /// <param name="transactionId"></param>
        /// <param name="imageSerialization"></param>
        /// <returns></returns>
        internal List<DataObjects.Web.SyncSaveResult> SaveRecords(
            IEnumerable<Quoter.Integration.ServerSync.SyncedRecord> records,
            Guid? transactionId,
            Quoter.Integration.ServerSync.ProductSaveSerialization imageSerialization,
            Action<Quoter.Integration.ServerSync.ServerSyncSaveProgressEventArgs> progressReport = null)
        {

            if (records == null)
            {
                throw new ArgumentNullException(nameof(records));

            }
            // Count enumerates the records once just for progress totals; the loop below
            // enumerates them again.
            int totalRecords = records.Count();
            int remainingRecords = totalRecords;
            List<DataObjects.Web.SyncSaveResult> syncSaveResults = new List<DataObjects.Web.SyncSaveResult>();
            List<string> sendRecords = new List<string>();

            // The limit is 2 MB, 2,097,152, counted in characters of JSON rather than encoded
            // bytes.
            int maxBytesPerRecordPacket = 1024 * 1024 * 2;

            // GetEnumerator pattern ensures we get all the items and it keeps a filled cache so we
            // don't have to worry about reenumerating them and things like that
            var recordEnumerator = records.GetEnumerator();
            // The enumerator is advanced once before the loop, and the loop stops when Current is
            // null, both for an empty sequence and after the last record; an empty input returns
            // an empty list.
            recordEnumerator.MoveNext(); // get the first entry
            int totalBytes = 0;

            // Every packet is sent under the first record's table name, so the records passed in
            // should all belong to one table.
            string sTable = recordEnumerator.Current == null ? null : recordEnumerator.Current.ServerTableName;
            int maxRecordsPerPacket = GetMaxRecordsPerPacket(sTable);

            // "inefficient" counter, but more clear than iterating over chunk batches of the collection
            int imageCount = 0;

            // continue over the enumerator until we run out of records, or we trip over the size
            // of what we're willing to send to the server at once.
            // note this isn't *perfectly* accurate because we add records and then check the byte count
            // this is to avoid a meaningless peek operation to the next enumerator item
            while (recordEnumerator.Current != null)
            {
                string currentJson = imageSerialization.Serialize(recordEnumerator.Current);
                totalBytes += currentJson.Length;
                // For products each record counts as many units as CountImageRecords reports, so a
                // product with several images fills a packet sooner; other tables count 1 per
                // record.
                imageCount += (sTable == "products" ? Quoter.Integration.ServerSync.ProductSaveSerialization
                                .CountImageRecords(recordEnumerator.Current) : 1);
                sendRecords.Add(currentJson);

                // break out if we're about to go over the thresholds
                if (!(recordEnumerator.MoveNext() && totalBytes < maxBytesPerRecordPacket &&
                    imageCount < maxRecordsPerPacket))
                {
                    // A packet is sent when there is no next record or when the byte or unit count
                    // has reached its limit. MoveNext runs first, so the enumerator already sits
                    // on the record that starts the next packet. With 250 single-image products
                    // and a limit of 100, the packets hold 100, 100 and 50 records.
                    SecCom.EncodedParam eParam = new SecCom.EncodedParam();

                    eParam["records"] = sendRecords.ToArray();
                    eParam["table"] = sTable;
                    eParam["transid"] = transactionId;
                    // remainingRecords drops before the call, so the progress report gives the
                    // count still to send after this packet, for example 150 after the first
                    // packet above.
                    remainingRecords -= sendRecords.Count;

                    var remainingInfo = new Quoter.Integration.ServerSync.ServerSyncSaveProgressEventArgs(
                        sendRecords.Count, remainingRecords);

                    Quoter.QuoterWebService.SWWebParam baReturn = Service.SaveRecord(CreateWebParam(eParam));

                    SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                    if (!eReturn.IsError)
                    {
                        List<DataObjects.Web.SyncSaveResult> newResult = 
                            DataObjects.DataObjectBase.FromJson<List<DataObjects.Web.SyncSaveResult>>(eReturn.ReturnValue.SafeToString());
                        syncSaveResults.AddRange(newResult);
                        // Progress is reported only after a successful packet. An error reply
                        // throws, and the results of earlier packets, already saved on the server,
                        // are not returned.
                        progressReport?.Invoke(remainingInfo);
                    }
                    else
                        throw new Exception(eReturn.ReturnValue.SafeToString());

                    // reset the records collection/memory usage
                    imageCount = 0;
                    totalBytes = 0;
                    sendRecords.Clear();
                }
            }

            return syncSaveResults;
        }

        /// <summary>
        /// Deletes one record by id in its server table with the given transaction id, returning
        /// the server's boolean reply; an error reply throws.
        /// </summary>
        internal bool DeleteRecord(
            Quoter.Integration.ServerSync.SyncedRecord record,
            Guid? transactionId)
        {
            if (record == null)
            {
                throw new ArgumentNullException(nameof(record));
            }

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["id"] = record.ID;
            eParam["table"] = record.ServerTableName;
            eParam["transid"] = transactionId;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.DeleteRecord(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            if (!eReturn.IsError)
                return eReturn.ReturnValue.SafeToBool();
            else
                throw new Exception(eReturn.ReturnValue.SafeToString());
        }

        /// <summary>
        /// Deletes several records in one request, sending their ids as an array under the first
        /// record's table name. An empty sequence sends a null table and an empty id array.
        /// </summary>
        internal bool DeleteRecord(
            IEnumerable<Quoter.Integration.ServerSync.SyncedRecord> records,
            Guid? transactionId)
        {
            if (records == null)
            {
                throw new ArgumentNullException(nameof(records));
            }

            string sTable = null;
            List<int> ids = new List<int>();

            foreach (var record in records)
            {
                if (sTable == null)
                    sTable = record.ServerTableName;

                ids.Add(record.ID);
            }

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["ids"] = ids.ToArray();
            eParam["table"] = sTable;
            eParam["transid"] = transactionId;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.DeleteRecord(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            if (!eReturn.IsError)
                return eReturn.ReturnValue.SafeToBool();
            else
                throw new Exception(eReturn.ReturnValue.SafeToString());
        }

        /// <summary>
        /// Runs a query text on the server, optionally for a specific company, and returns the Rows
        /// list of JSON strings. IsError is not consulted, so the result is null whenever Rows is
        /// not a List&lt;string&gt;; exceptions propagate.
        /// </summary>
        internal List<string> GenericQuery(string sQuery, string sSpecificCompanyUniqueID = null)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["Query"] = sQuery;
            eParam["SpecificUniqueID"] = sSpecificCompanyUniqueID;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.GenericQuery(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            return eReturn["Rows"] as List<string>;
        }

        /// <summary>
        /// Same shape through RoutingQuery, but null is returned on an error reply or any
        /// exception.
        /// </summary>
        internal List<string> RoutingQuery(string sQuery)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["Query"] = sQuery;

            try
            {
                Quoter.QuoterWebService.SWWebParam baReturn = Service.RoutingQuery(CreateWebParam(eParam));

                SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

                if (!eReturn.IsError)
                {
                    return eReturn["Rows"] as List<string>;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Asks the API whether generated quote documents should be uploaded; any failure answers
        /// false.
        /// </summary>
        internal async Task<bool> IsInterestedInQuoteDocuments()
        {
            try
            {
                return await Global.APIClient.Documents.DocumentsRequireUpload();
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the named file to the server and a template that has
        /// been generated for the quote specified. The upload will be flagged
        /// with the template name so an external service on the server can take it
        /// and process it in different ways for the admin user.
        /// 
        /// </summary>
        /// <param name="filePath">The generated file path</param>
        /// <param name="templateName">The name of the template that generated the file (ignoring the extension)</param>
        /// <param name="quoteNumber">The quote number for the generated quote, for server side reference</param>
        /// <param name="deleteWhenDone">Whether or not to delete the file once the upload is finished</param>
        /// <returns></returns>
        internal async Task SaveQuoteDocument(
           string filePath,
           string templateName,
           string quoteNumber,
           bool deleteWhenDone)
        {
            await Task.Run(() =>
            {
                // Opening the file first makes the task fail at once if the file is missing or
                // unreadable. The stream closes as soon as UploadFile has started its worker, so
                // the returned task completes before the upload does.
                using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    BackgroundWorker bw = Global.Session.UploadFile(
                        filePath,
                        (o, progChanged) =>
                        {
                        },
                        (o, workerComplete) =>
                        {
                            // The stored-document call runs only for a successful upload that
                            // returned a remote path; after a failed upload nothing is reported
                            // and the file is not deleted.
                            if (workerComplete.Error == null && workerComplete.Result is string)
                            {
                                var remoteFilePath = workerComplete.Result as string;

                                SecCom.EncodedParam eP = new SecCom.EncodedParam();
                                eP["File"] = remoteFilePath;
                                eP["QuoteNumber"] = quoteNumber;
                                // Only the template's file name without extension is sent, so a
                                // template called Quote.docx is sent as Quote.
                                eP["Template"] = Path.GetFileNameWithoutExtension(templateName);

                                Quoter.QuoterWebService.SWWebParam baReturn2 = Service.StoreGeneratedDocument(CreateWebParam(eP));

                                SecCom.EncodedParam eReturn2 = new SecCom.EncodedParam(baReturn2.Data, baReturn2.Key);

                                if (!eReturn2.IsError)
                                {
                                    Logger.Debug($"{templateName} document for quote {quoteNumber} sent to server successfully");
                                }
                                else
                                {
                                    Logger.Error($"Unable to upload {templateName} document for quote {quoteNumber} to the server:{eReturn2.ReturnValue}");
                                }

                                if (deleteWhenDone) HelperFunctions.TryDeleteTempFile(filePath);
                            }
                        }
                        );
                }
            });
        }

        #region SALES TARGETS


        /// <summary>
        /// Loads the company's target schedules through GenericQuery. The query aliases columns to
        /// the schedule's property names so each JSON row maps onto a TargetRecurrenceSchedule. Any
        /// exception yields the schedules read before it, often none.
        /// </summary>
        internal List<Targets.TargetRecurrenceSchedule> GetAllTargetSchedules()
        {
            List<Targets.TargetRecurrenceSchedule> schedules = new List<Targets.TargetRecurrenceSchedule>();
            string sBaseQuery = $"select idTargetSchedule, Name, pattern as PatternString, basedon as TargetBasedOn from target_schedules where fidcompany = {CompanyID}";

            // this call throws exceptions (mostly...) so wrap it in a catch and just return an empty list because we didn't
            // successfully retrieve anything
            try
            {
                var rows = GenericQuery(sBaseQuery);
                if (rows == null)
                {
                    // no targets were defined for this company, which is normal behaviour
                }
                else
                {
                    foreach (string s in rows)
                    {
                        Targets.TargetRecurrenceSchedule sc = DataObjects.DataObjectBase.FromJson<Targets.TargetRecurrenceSchedule>(s);
                        // force reload to be sure, we may become a dummy object from the fromjson call otherwise
                        sc.LoadInfo();
                        schedules.Add(sc);
                    }
                }
            }
            catch(Exception ex)
            {
            }

            return schedules;
        }

        /// <summary>
        /// Builds one row list that mixes targets with users and teams. Each target becomes a row
        /// tagged Teams when it has a team id and Users otherwise. Each user then names every
        /// target row with its id, or adds a bare row when it has none, and teams are merged the
        /// same way by team id. An error or undecodable reply gives an empty list.
        /// </summary>
        internal List<Targets.Setup.TargetUserViewModel> GetUserTargets(int iUserID = 0, int iTeamID = 0)
        {
            List<Targets.Setup.TargetUserViewModel> vmtus = new List<Targets.Setup.TargetUserViewModel>();

            SecCom.EncodedParam eParam = new SecCom.EncodedParam();
            eParam["UserID"] = iUserID;
            eParam["TeamID"] = iTeamID;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.GetTarget(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            if (eReturn.Valid && !eReturn.IsError)
            {
                List<string> listUsers = eReturn["Users"] as List<String>;
                List<string> listTeams = eReturn["Teams"] as List<String>;
                List<string> listTargets = eReturn["Targets"] as List<String>;

                if (listTargets != null)
                {
                    foreach (string serverTarget in listTargets)
                    {
                        DataObjects.Web.Target target =
                            DataObjectBase.FromJson<DataObjects.Web.Target>(serverTarget);

                        var tvm = new Targets.Setup.TargetUserViewModel()
                        {
                            idTargetUser = target.idTargetUser,
                            Bronze = target.Bronze,
                            Silver = target.Silver,
                            Gold = target.Gold,
                            Platinum = target.Platinum,
                            UserID = target.fidUser.GetValueOrDefault(),
                            TeamID = target.fidTeam.GetValueOrDefault(),
                            TargetID = target.idTargetUser,
                            Schedule = new Targets.TargetRecurrenceSchedule(target.Schedule.Pattern)
                            {
                                Name = target.Schedule.Name,
                                TargetBasedOn = (SytaBex.Models.Targets.TargetBasedOn)target.Schedule.BasedOn,
                                idTargetSchedule = target.Schedule.idTargetSchedule
                            },
                            EntityType = target.fidTeam.HasValue ? Targets.Setup.EntityType.Teams :
                            Targets.Setup.EntityType.Users,
                        };

                        vmtus.Add(tvm);
                    }
                }

                if (listUsers != null)
                {
                    foreach (string serverUser in listUsers)
                    {
                        DataObjects.Web.DetailedUser userDataObject =
                            DataObjectBase.FromJson<DataObjects.Web.DetailedUser>(serverUser);

                        bool bAdded = false;
                        // A user with two targets gets its name and email on both rows, while a
                        // user with no target adds one row with no schedule.
                        foreach (var tvm in vmtus.Where(item => item.UserID == userDataObject.idUser))
                        {
                            tvm.Name = string.Format("{0} {1}", userDataObject.Name, userDataObject.Surname);
                            tvm.Email = userDataObject.Email;
                            bAdded = true;
                        }

                        if (!bAdded)
                        {
                            var vm = new Targets.Setup.TargetUserViewModel()
                            {
                                UserID = userDataObject.idUser,
                                Name = string.Format("{0} {1}", userDataObject.Name, userDataObject.Surname),
                                Email = userDataObject.Email,
                                EntityType = Targets.Setup.EntityType.Users
                            };
                            vmtus.Add(vm);
                        }
                    }
                }
                if (listTeams != null)
                {
                    foreach (string serverTeam in listTeams)
                    {
                        DataObjects.Web.Team teamDataObject =
                            DataObjectBase.FromJson<DataObjects.Web.Team>(serverTeam);

                        bool bAdded = false;
                        foreach (var tvm in vmtus.Where(item => item.TeamID == teamDataObject.idTeam))
                        {
                            tvm.Name = teamDataObject.TeamName;
                            bAdded = true;
                        }

                        if (!bAdded)
                        {
                            var vm = new Targets.Setup.TargetUserViewModel()
                            {
                                TeamID = teamDataObject.idTeam,
                                Name = teamDataObject.TeamName,
                                EntityType = Targets.Setup.EntityType.Teams
                            };
                            vmtus.Add(vm);
                        }
                    }
                }
            }

            return vmtus;
        }

        /// <summary>
        /// Returns the current values for one target and user or team, parsed from the Values JSON,
        /// or null when the reply is an error or did not decode.
        /// </summary>
        internal DataObjects.Web.CurrentTargetValues GetTargetCurrentValue(
            int targetId,
            int userId,
            int teamId)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();
            eParam["idTargetUser"] = targetId;
            eParam["UserID"] = userId;
            eParam["TeamID"] = teamId;

            Quoter.QuoterWebService.SWWebParam baReturn = Service.GetTargetValue(CreateWebParam(eParam));

            SecCom.EncodedParam eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            if (eReturn.Valid && !eReturn.IsError)
            {
                return DataObjectBase.FromJson<DataObjects.Web.CurrentTargetValues>(eReturn["Values"].SafeToString());
            }
            else
            {
                // Problem occurred.
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Sends feedback text with its type. The reply is not checked, so the user sees only the
        /// sending notice, and exceptions from the call propagate.
        /// </summary>
        internal void SendFeedback(string feedbackType, string feedbackContent)
        {
            SecCom.EncodedParam eParam = new SecCom.EncodedParam();

            eParam["FeedbackType"] = feedbackType;
            eParam["Content"] = feedbackContent;

            AddNotification(new NotificationMessage("Sending feedback"))
                .RemoveAfter(5);

            var baReturn = Service.SendFeedback(CreateWebParam(eParam));
        }

        /// <summary>
        /// Sends a transaction id with a function name to the server; it returns true or throws
        /// with the server's text, never false.
        /// </summary>
        internal bool HandleTransaction(Guid transactionId, string function)
        {
            // mark the transactions complete
            var eParam = new SecCom.EncodedParam()
                .Add("transid", transactionId)
                .Add("Function", function);

            var baReturn = Service.HandleTransaction(CreateWebParam(eParam));
            var eReturn = new SecCom.EncodedParam(baReturn.Data, baReturn.Key);

            if (eReturn.IsError)
            {
                throw new Exception(eReturn.ReturnValue.SafeToString());
            }

            return true;
        }
    }
}
