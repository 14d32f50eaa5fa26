/*
 * Handles the form's network-facing work: an HTTP POST helper that takes its proxy settings from
 * the registry and retries after the user enters proxy credentials, plus a dispatcher that routes
 * each incoming session message by its runtime type to a small handler. Most handlers only forward
 * the request to the session's server object and log any exception. News headline and story
 * handlers first open the news service if it is closed. When IsBackDoor() is true, blackbox and
 * chart requests are kept in static lists capped at 100 entries, newest first, and guarded by
 * locks on the lists themselves. The file also declares shared static settings, a docked text
 * window positioned relative to a parent form, and serializable window-layout records.
 */
namespace velritix
{
    using CefSharp;
    using CefSharp.WinForms;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using AM.SelreVel.Core.Util;
    using mellaRex;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Sends parameters as a UTF-8 form-encoded POST body and returns the trimmed response
        /// text, or null on any failure that is not followed by a retry; the loop repeats only
        /// after a 407 proxy challenge that the user answers with OK.
        /// </summary>
        public string HttpPost(string url, string parameters, ref string strErrorMessage)
        {
            StreamReader streamReader = null;
            WebResponse response = null;
            // Starts true so the loop runs once; after that it becomes true again only in the 407
            // branch of the catch.
            bool bDoAgain = true;

            while (bDoAgain)
            {
                try
                {
                    try
                    {
                        // Cleared at the start of each pass so that a success or an ordinary
                        // failure ends the loop.
                        bDoAgain = false;

                        WebRequest req = WebRequest.Create(url);

                        // All six settings are read again on every pass of the loop, so values
                        // changed while the credential dialog was open are used by the retry.
                        string noProxyServer = Utilities.ReadRegistryKey("NoProxyServer");
                        string autoDetectSetting = Utilities.ReadRegistryKey("AutoDetectProxy");
                        // Server name, username and password pass through DecodeParameter; the
                        // flags and the port are used as read.
                        string proxyServer = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyServer"));
                        string proxyPort = Utilities.ReadRegistryKey("ProxyPort");
                        string proxyUsername = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyUsername"));
                        string proxyPassword = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyPassword"));

                        // "1" means connect directly with no proxy; otherwise an explicit proxy is
                        // built only when auto-detect is "0", and in any other case req.Proxy
                        // keeps the WebRequest default.
                        if (noProxyServer == "1")
                        {
                            req.Proxy = null;
                        }
                        else
                        {

                            if (autoDetectSetting == "0")
                            {
                                // int.Parse throws on an empty or non-numeric port; that is not a
                                // WebException, so the catch returns null without prompting.
                                req.Proxy = new WebProxy(proxyServer, int.Parse(proxyPort));
                            }
                        }

                        // An empty username means the request uses the logged-on user's
                        // credentials; a non-empty username is attached to the proxy only, and
                        // only when a proxy object exists, so it is ignored in direct mode.
                        if (proxyUsername == "")
                        {
                            req.UseDefaultCredentials = true;
                        }
                        else
                        {
                            if (req.Proxy != null)
                            {
                                req.Proxy.Credentials = new NetworkCredential(proxyUsername, proxyPassword);
                            }
                        }

                        req.Timeout = 30000; // 30 seconds
                        req.ContentType = "application/x-www-form-urlencoded";
                        req.Method = "POST";
                        byte[] postBytes = Encoding.UTF8.GetBytes(parameters);
                        // ContentLength must be the byte count, not the character count: "a=é" is
                        // 3 characters but 4 UTF-8 bytes.
                        req.ContentLength = postBytes.Length;

                        // The body is written and the stream closed before GetResponse, which
                        // sends the completed request.
                        Stream requestStream = req.GetRequestStream();
                        requestStream.Write(postBytes, 0, postBytes.Length);
                        requestStream.Close();

                        // Get response message
                        response = req.GetResponse();
                        // The finally block still runs on this early return.
                        if (response == null) return null;

                        streamReader = new StreamReader(response.GetResponseStream());
                        string strWebResponse = streamReader.ReadToEnd().Trim();

                        return strWebResponse;
                    }
                    catch (Exception eq)
                    {
                        // Only a WebException that carries an HTTP response yields a status code;
                        // timeouts and name-resolution failures leave fx null.
                        WebException webEx = eq as WebException;
                        HttpWebResponse fx = webEx != null ? webEx.Response as HttpWebResponse : null;

                        // A 407 Proxy Authentication Required response opens the modal credential
                        // dialog; OK sets bDoAgain so the loop retries, and any other result falls
                        // through to return null.
                        if (fx != null && fx.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        {
                            ProxyUPSettingForm xb = new ProxyUPSettingForm();
                            xb.BringToFront();
                            if (xb.ShowDialog() == DialogResult.OK)
                            {
                                bDoAgain = true;
                            }
                        }

                        // Every other exception, and a cancelled dialog, ends the method with
                        // null.
                        if (!bDoAgain) return null;
                    }
                }
                finally
                {
                    // Runs at the end of every pass, including a return and a retry, so the reader
                    // and response of that attempt are closed.
                    if (streamReader != null) streamReader.Close();
                    if (response != null) response.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Routes one decoded message from a session to its handler; the first matching type check
        /// wins, so if one message type derives from another, the order of these branches decides
        /// which handler runs.
        /// </summary>
        private void ProcessMessageReceived(mellaRex.ClientSession cs, BrareLor.BaseAspenMessage msg)
        {
            // Stamped before the null check, so even an empty message counts as session activity.
            cs.LastActive = DateTime.Now;

            if (msg == null) return;

            // The runtime type name of every message is logged before dispatch.
            LogForWsa("LogDebug", String.Format("{0}", msg.GetType().ToString()));
            try
            {
                if (msg is BrareLor.Heartbeat)
                {
                    // A heartbeat is answered only once the session has a ClientID.
                    if (cs.ClientID != null) SendHeartbeatMessage(cs);
                }
                else if (msg is BrareLor.BlackboxRequest)
                {
                    ProcessBlackboxRequest(cs, (BrareLor.BlackboxRequest)msg);
                }
                else if (msg is BrareLor.GetServerInfoRequest)
                {
                    ProcessGetServerInfoRequest(cs, (BrareLor.GetServerInfoRequest)msg);
                }
                else if (msg is BrareLor.ChangePasswordRequest)
                {
                    ProcessChangePassword(cs, (BrareLor.ChangePasswordRequest)msg);
                }
                else if (msg is BrareLor.GetServerTimeRequest)
                {
                    ProcessGetServerTimeRequest(cs, (BrareLor.GetServerTimeRequest)msg);
                }
                else if (msg is BrareLor.OpenNewsServiceRequest)
                {
                    ProcessOpenNewsServiceRequest(cs, (BrareLor.OpenNewsServiceRequest)msg);
                }
                else if (msg is BrareLor.HeadlineRequest)
                {
                    ProcessHeadlineRequest(cs, (BrareLor.HeadlineRequest)msg);
                }
                else if (msg is BrareLor.StoryRequest)
                {
                    ProcessStoryRequest(cs, (BrareLor.StoryRequest)msg);
                }
                else if (msg is BrareLor.CloseNewsSessionRequest)
                {
                    ProcessCloseNewsSessionRequest(cs, (BrareLor.CloseNewsSessionRequest)msg);
                }
                else if (msg is BrareLor.CloseNewsServiceRequest)
                {
                    ProcessCloseNewsServiceRequest(cs);
                }
                else if (msg is BrareLor.GetSymbolRequest)
                {
                    // When AspenQuote.UseActualShare is set, all four quote messages (symbol,
                    // register, unregister, clear all) go to AspenQuote.ProcessQuoteRequest as the
                    // raw message; otherwise each one goes to its typed handler below.
                    if (mellaRex.AspenQuote.UseActualShare) mellaRex.AspenQuote.ProcessQuoteRequest(cs, msg);
                    else ProcessGetSymbolRequest(cs, (BrareLor.GetSymbolRequest)msg);
                }
                else if (msg is BrareLor.GetBarsRequest)
                {
                    // With UseActualShare set, a bars request matches this branch but nothing is
                    // done with it here.
                    if (!mellaRex.AspenQuote.UseActualShare)
                    {
                        ProcessGetBarsRequest(cs, (BrareLor.GetBarsRequest)msg);
                    }
                }

                //--------------------Start Data Transport Process--------------------
                else if (msg is BrareLor.ClientDataCreateDirRequest)
                {
                    // Each data-transport branch hands the request to a wrapper that calls the
                    // same-named method on cs.Server.
                    ProcessCreateDir(cs, (BrareLor.ClientDataCreateDirRequest)msg);
                }
                else if (msg is BrareLor.ClientDataDirRequest)
                {
                    ProcessGetDataDir(cs, (BrareLor.ClientDataDirRequest)msg);
                }
                else if (msg is BrareLor.ClientDataGetFileRequest)
                {
                    ProcessDownloadFile(cs, (BrareLor.ClientDataGetFileRequest)msg);
                }
                else if (msg is BrareLor.ClientDataWriteFileRequest)
                {
                    ProcessUploadFile(cs, (BrareLor.ClientDataWriteFileRequest)msg);
                }
                else if (msg is BrareLor.ClientDataGetFileInfoRequest)
                {
                    ProcessGetFileInfo(cs, (BrareLor.ClientDataGetFileInfoRequest)msg);
                }
                else if (msg is BrareLor.ClientDataDeleteRequest)
                {
                    ProcessDeleteData(cs, (BrareLor.ClientDataDeleteRequest)msg);
                }
                else if (msg is BrareLor.ClientDataRenameRequest)
                {
                    ProcessRenameData(cs, (BrareLor.ClientDataRenameRequest)msg);
                }
                else if (msg is BrareLor.ClientDataDirExRequest)
                {
                    ProcessWildCard(cs, (BrareLor.ClientDataDirExRequest)msg);
                }
                //--------------------End Data Transport Process--------------------
                else if (msg is BrareLor.GetFFRequest)
                {
                    ProcessGetFixFormatRequest(cs, (BrareLor.GetFFRequest)msg);
                }
                else if (msg is BrareLor.RegisterQuoteSymbol)
                {
                    if (mellaRex.AspenQuote.UseActualShare) mellaRex.AspenQuote.ProcessQuoteRequest(cs, msg);
                    else ProcessRegisterQuoteSymbol(cs, (BrareLor.RegisterQuoteSymbol)msg);
                }
                else if (msg is BrareLor.UnRegisterSymbol)
                {
                    if (mellaRex.AspenQuote.UseActualShare) mellaRex.AspenQuote.ProcessQuoteRequest(cs, msg);
                    else ProcessUnRegisterSymbol(cs, (BrareLor.UnRegisterSymbol)msg);
                }
                else if (msg is BrareLor.ClearAllRegisterQuoteSymbol)
                {
                    if (mellaRex.AspenQuote.UseActualShare) mellaRex.AspenQuote.ProcessQuoteRequest(cs, msg);
                    else ProcessClearAllRegisterSymbol(cs, (BrareLor.ClearAllRegisterQuoteSymbol)msg);
                }
                else if (msg is BrareLor.LogoutRequest)
                {
                    // ProcessLogout catches its own exceptions, so the chart client is always
                    // cleaned up and cleared afterwards, and later messages see it as null.
                    ProcessLogout(cs, (BrareLor.LogoutRequest)msg);
                    if (cs.AspenChartClient != null)
                    {
                        cs.AspenChartClient.Cleanup();
                        cs.AspenChartClient = null;
                    }
                }
                else if (msg is BrareLor.RegisterXTicker)
                {
                    ProcessRegistXTicker(cs, (BrareLor.RegisterXTicker)msg);
                }
                else if (msg is BrareLor.UnRegisterXTicker)
                {
                    ProcessUnRegistXTicker(cs, (BrareLor.UnRegisterXTicker)msg);
                }
                else if (msg is BrareLor.AspenChartMessage)
                {
                    BrareLor.AspenChartMessage aspenChartMsg = (BrareLor.AspenChartMessage)msg;
                    // The chart payload is processed first; the debug log entry below is only an
                    // extra record.
                    mellaRex.AspenChart.ProcessAspenChartRequestForWSAndNative(cs, aspenChartMsg.AspenChartMsg);

                    if (IsBackDoor())
                    {
                        AspenChartMessageLog log = new AspenChartMessageLog();
                        log.IsRequest = true; // Request
                        log.ReceiveTime = DateTime.Now;

                        // The whole message is stored as JSON text, not as the object.
                        log.Msg = mellaRex.AspenChart.ConvertAspenObjectToJSON(aspenChartMsg);

                        // The list is static and shared, so every change is made under a lock on
                        // the list itself.
                        lock (_lstOfAGChartMessage)
                        {
                            _lstOfAGChartMessage.Insert(0, log);
                            // Newest first at index 0; with 100 entries an insert makes 101, and
                            // the entry at index 100 is dropped, which keeps 100. The equality
                            // test depends on each insert being followed by this check.
                            if (_lstOfAGChartMessage.Count == 101) _lstOfAGChartMessage.RemoveAt(100);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions from any handler end here, so one bad message does not stop the
                // handling of later ones.
                LogForWsa("ProcessMessageReceived: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Returns false only when the socket is connected and SendHBRequest fails, after the
        /// session is stopped. A null session, a missing server or socket, or a socket that is not
        /// connected all return true without sending anything.
        /// </summary>
        public bool SendHeartbeatMessage(mellaRex.ClientSession cs)
        {
            if (cs != null)
            {
                if (cs.Server != null && cs.Server.ServerSocket != null)
                {
                    if (cs.Server.ServerSocket.Connected)
                    {
                        if (!cs.Server.SendHBRequest())
                        {
                            //
                            // Server was disconnected.
                            //
                            cs.Stop();
                            // The session is stopped before this is logged and before false is
                            // returned.
                            LogForWsa("Error", "send heartbeat error");
                            return false;
                        }

                        // Written only after a send that succeeded.
                        LogTextToFile("Send Heartbeat to server");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Optionally records the request in the capped debug list, logs its service type and data,
        /// then forwards it to the server.
        /// </summary>
        private void ProcessBlackboxRequest(mellaRex.ClientSession cs, BrareLor.BlackboxRequest blackboxRqst)
        {
            try
            {
                if (IsBackDoor())
                {
                    BlackBoxLog log = new BlackBoxLog();
                    log.RequestID = blackboxRqst.RequestID;
                    log.RequestTime = DateTime.Now;
                    log.BBRequest = blackboxRqst;

                    // The same newest-first cap of 100 as the chart message log.
                    lock (_lstOfBlackBoxLog)
                    {
                        _lstOfBlackBoxLog.Insert(0, log);
                        if (_lstOfBlackBoxLog.Count == 101) _lstOfBlackBoxLog.RemoveAt(100);
                    }
                }

                LogForBlackbox(String.Format("Blackbox Request from Web Type : {0} , Data : {1}", blackboxRqst.TypeOfService, blackboxRqst.Data));
                cs.Server.ProcessBlackbox(blackboxRqst, false);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessBlackbox : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Forwards the request to the server; the reply, if any, is produced there.
        /// </summary>
        private void ProcessGetServerInfoRequest(mellaRex.ClientSession cs, BrareLor.GetServerInfoRequest serverInfoReq)
        {
            try
            {
                cs.Server.ProcessGetServerInfo(serverInfoReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessGetServerInfo : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Same pattern as the server-info wrapper: a direct forward with the exception logged.
        /// </summary>
        private void ProcessGetServerTimeRequest(mellaRex.ClientSession cs, BrareLor.GetServerTimeRequest serverTimeReq)
        {
            try
            {
                cs.Server.ProcessGetServerTime(serverTimeReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessGetServerInfo : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Opens the news service at most once per server state. The headline and story handlers
        /// call it with null, because it works only from cs.Server's state and the session's login
        /// name.
        /// </summary>
        private void ProcessOpenNewsServiceRequest(mellaRex.ClientSession cs, BrareLor.OpenNewsServiceRequest msg)
        {
            // The lock makes the Closed check and the move to Opening one step, so two requests
            // arriving together cannot both send an open request.
            lock (this)
            {
                //
                // check is Close yet or not
                //
                if (cs.Server.newsOpenServiceState == NewsOpenServiceState.Closed)
                {
                    // Set before sending, so any later call sees Opening and takes the else branch
                    // instead of opening again.
                    cs.Server.newsOpenServiceState = NewsOpenServiceState.Opening;

                    AM.SelreVel.Core.API.ThaiNews.TQOpenServiceRqst openReq = new AM.SelreVel.Core.API.ThaiNews.TQOpenServiceRqst(cs.LoginName);

                    // A new handler is created on every open and given to the open request, which
                    // is sent with sequence number 1.
                    cs.Server.ThaiNewsHandler = new AM.SelreVel.Core.API.ThaiNews.ThaiNewsHandler();
                    AM.SelreVel.Core.Msg.asapClientRqst.ThaiNewsRqst rqst =
                        new AM.SelreVel.Core.Msg.asapClientRqst.ThaiNewsRqst(openReq.Data, 1, cs.Server.ThaiNewsHandler);
                    cs.Server.SendDataToServer(rqst);
                }
                else
                {
                    // In any state other than Closed, the caller gets the stored DownloadURL only
                    // when it is non-empty; otherwise nothing is sent back.
                    if (!String.IsNullOrEmpty(cs.Server.DownloadURL))
                    {
                        BrareLor.OpenNewsServiceResponse msgResp = new BrareLor.OpenNewsServiceResponse();
                        msgResp.ErrorCode = 0;
                        msgResp.DownloadURL = cs.Server.DownloadURL;

                        cs.Server.SendDataJsonToNative(cs, msgResp);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a news headline query for a first page, a next page or a previous page, and sends
        /// it with the session's news sequence number.
        /// </summary>
        private void ProcessHeadlineRequest(mellaRex.ClientSession cs, BrareLor.HeadlineRequest queryReq)
        {
            try
            {
                //
                // check open and open
                //
                if (cs.Server.newsOpenServiceState == NewsOpenServiceState.Closed)
                {
                    // Only sends the open request; the query below is built and sent at once,
                    // without waiting for the service to finish opening.
                    ProcessOpenNewsServiceRequest(cs, null);
                }

                AM.SelreVel.Core.API.ThaiNews.TQQueryRqst hdlRqst = null;

                // A missing query defaults to "%all"; the request object itself is changed.
                if (queryReq.SearchParameter.Query == null)
                    queryReq.SearchParameter.Query = "%all";
                if (queryReq.IsNext)
                {
                    // Next and first-page queries send bit 1 when OldestFirst is set. Bit 1 passes
                    // the dates as DateFrom, DateTo, and bit 0 passes them as DateTo, DateFrom.
                    int bit = queryReq.SearchParameter.OldestFirst ? 1 : 0;
                    if (bit == 1)
                        hdlRqst = new AM.SelreVel.Core.API.ThaiNews.TQQueryRqst(cs.Server.NewsClientID, queryReq.SessionID,
                                                                                        queryReq.TurnAround, true, cs.Server.IsSupportSymbolInHeadline,
                                                                                        true, true, true, true, bit,
                                                                                        queryReq.SearchParameter.DateFrom, queryReq.SearchParameter.DateTo,
                                                                                        queryReq.SearchParameter.Query, queryReq.SearchParameter.ReturnCount,
                                                                                        HexUtils.HexToByteArray(queryReq.NewsID), queryReq.DisplayTime);
                    else
                        hdlRqst = new AM.SelreVel.Core.API.ThaiNews.TQQueryRqst(cs.Server.NewsClientID, queryReq.SessionID,
                                                                                        queryReq.TurnAround, true, cs.Server.IsSupportSymbolInHeadline,
                                                                                        true, true, true, true, bit,
                                                                                        queryReq.SearchParameter.DateTo, queryReq.SearchParameter.DateFrom,
                                                                                        queryReq.SearchParameter.Query, queryReq.SearchParameter.ReturnCount,
                                                                                        HexUtils.HexToByteArray(queryReq.NewsID), queryReq.DisplayTime);
                }
                else if (queryReq.IsPrev)
                {
                    // Previous-page queries invert the flag: with OldestFirst true, bit is 0 and
                    // the dates go in swapped order (DateTo, DateFrom), which walks the other way
                    // from the anchor story.
                    int bit = queryReq.SearchParameter.OldestFirst ? 0 : 1;
                    if (bit == 1)
                        hdlRqst = new AM.SelreVel.Core.API.ThaiNews.TQQueryRqst(cs.Server.NewsClientID, queryReq.SessionID,
                                                                                    queryReq.TurnAround, true, cs.Server.IsSupportSymbolInHeadline,
                                                                                    true, true, true, true, bit,
                                                                                    queryReq.SearchParameter.DateFrom, queryReq.SearchParameter.DateTo,
                                                                                    queryReq.SearchParameter.Query, queryReq.SearchParameter.ReturnCount,
                                                                                    HexUtils.HexToByteArray(queryReq.NewsID), queryReq.DisplayTime);
                    else
                        hdlRqst = new AM.SelreVel.Core.API.ThaiNews.TQQueryRqst(cs.Server.NewsClientID, queryReq.SessionID,
                                                                                    queryReq.TurnAround, true, cs.Server.IsSupportSymbolInHeadline,
                                                                                    true, true, true, true, bit,
                                                                                    queryReq.SearchParameter.DateTo, queryReq.SearchParameter.DateFrom,
                                                                                    queryReq.SearchParameter.Query, queryReq.SearchParameter.ReturnCount,
                                                                                    HexUtils.HexToByteArray(queryReq.NewsID), queryReq.DisplayTime);
                }
                else
                {
                    // A first-page query has no anchor, so it passes no NewsID or DisplayTime.
                    int bit = queryReq.SearchParameter.OldestFirst ? 1 : 0;
                    if (bit == 1)
                        hdlRqst = new AM.SelreVel.Core.API.ThaiNews.TQQueryRqst(cs.Server.NewsClientID, queryReq.SessionID,
                                                                                        queryReq.TurnAround, true, cs.Server.IsSupportSymbolInHeadline,
                                                                                        true, true, true, true, bit,
                                                                                        queryReq.SearchParameter.DateFrom, queryReq.SearchParameter.DateTo,
                                                                                        queryReq.SearchParameter.Query, queryReq.SearchParameter.ReturnCount);
                    else
                        hdlRqst = new AM.SelreVel.Core.API.ThaiNews.TQQueryRqst(cs.Server.NewsClientID, queryReq.SessionID,
                                                                                        queryReq.TurnAround, true, cs.Server.IsSupportSymbolInHeadline,
                                                                                        true, true, true, true, bit,
                                                                                        queryReq.SearchParameter.DateTo, queryReq.SearchParameter.DateFrom,
                                                                                        queryReq.SearchParameter.Query, queryReq.SearchParameter.ReturnCount);
                }


                // Post-increment: the current NewsSEQNum goes into this request and the session
                // counter moves on by one, e.g. 5 is sent and 6 is stored.
                AM.SelreVel.Core.Msg.asapClientRqst.ThaiNewsRqst rqst =
                        new AM.SelreVel.Core.Msg.asapClientRqst.ThaiNewsRqst(hdlRqst.Data, cs.NewsSEQNum++, cs.Server.ThaiNewsHandler);
                cs.Server.SendDataToServer(rqst);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the news service if needed, records the request in the session's story list under
        /// its lock, then asks the server for the story.
        /// </summary>
        private void ProcessStoryRequest(mellaRex.ClientSession cs, BrareLor.StoryRequest storyReq)
        {
            try
            {
                //
                // check open and open
                //
                if (cs.Server.newsOpenServiceState == NewsOpenServiceState.Closed)
                {
                    ProcessOpenNewsServiceRequest(cs, null);
                }

                //
                // Add story request to list for retry when close
                lock (cs.LstStoryReq)
                {
                    // The request object is stored before its Query default is set, but it is the
                    // same object, so the stored entry also sees "%all".
                    cs.LstStoryReq.Add(storyReq);
                }
                //
                if (storyReq.Query == null)
                    storyReq.Query = "%all";

                // All the arguments come straight from the request, with Query already defaulted.
                cs.Server.RequestStory(storyReq.NEWSID, storyReq.SessionID, storyReq.TurnAround, storyReq.DisplayTime, storyReq.Query);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessStoryRequest : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Forwards the whole close-session message; any exception is logged.
        /// </summary>
        private void ProcessCloseNewsSessionRequest(mellaRex.ClientSession cs, BrareLor.CloseNewsSessionRequest closeSessionMsg)
        {
            try
            {
                cs.Server.CloseNewsSession(closeSessionMsg);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessGetSymbolRequest: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Takes no message fields; it closes the service on the session's server.
        /// </summary>
        private void ProcessCloseNewsServiceRequest(mellaRex.ClientSession cs)
        {
            try
            {
                cs.Server.CloseNewsService();
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessGetSymbolRequest: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// The symbol and request ID come from the message; the two boolean flags are fixed.
        /// </summary>
        private void ProcessGetSymbolRequest(mellaRex.ClientSession cs, BrareLor.GetSymbolRequest symbolReq)
        {
            try
            {
                cs.Server.GetSymbolRequest(symbolReq.Symbol, true, false, symbolReq.RequestID);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessGetSymbolRequest: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Reached only when UseActualShare is off, because the dispatcher drops bars requests
        /// otherwise.
        /// </summary>
        private void ProcessGetBarsRequest(mellaRex.ClientSession cs, BrareLor.GetBarsRequest barsReq)
        {
            try
            {
                cs.Server.GetBarsNative(barsReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessBarRequest: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Like the other data-transport wrappers below, a direct forward to cs.Server with the
        /// exception logged under a label.
        /// </summary>
        private void ProcessCreateDir(mellaRex.ClientSession cs, BrareLor.ClientDataCreateDirRequest createDirReq)
        {
            try
            {
                cs.Server.ProcessCreateDir(createDirReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessCreateDir: {0}", ex.ToString());
            }
        }

        private void ProcessGetDataDir(mellaRex.ClientSession cs, BrareLor.ClientDataDirRequest getDataDirReq)
        {
            try
            {
                cs.Server.ProcessGetDataDir(getDataDirReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessGetDataDir: {0}", ex.ToString());
            }
        }

        private void ProcessDownloadFile(mellaRex.ClientSession cs, BrareLor.ClientDataGetFileRequest downloadFileReq)
        {
            try
            {
                // Forwards the download request unchanged; any exception is logged.
                cs.Server.ProcessDownloadFile(downloadFileReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessDownloadFile: {0}", ex.ToString());
            }
        }

        private void ProcessUploadFile(mellaRex.ClientSession cs, BrareLor.ClientDataWriteFileRequest uploadFileReq)
        {
            try
            {
                // Forwards the upload request unchanged.
                cs.Server.ProcessUploadFile(uploadFileReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessUploadFile: {0}", ex.ToString());
            }
        }

        private void ProcessGetFileInfo(mellaRex.ClientSession cs, BrareLor.ClientDataGetFileInfoRequest fileInfoReq)
        {
            try
            {
                cs.Server.ProcessGetFileInfo(fileInfoReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessGetFileInfo: {0}", ex.ToString());
            }
        }

        private void ProcessRenameData(mellaRex.ClientSession cs, BrareLor.ClientDataRenameRequest renameReq)
        {
            try
            {
                // Forwards the rename request unchanged.
                cs.Server.ProcessRenameData(renameReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessRenameData: {0}", ex.ToString());
            }
        }
        private void ProcessDeleteData(mellaRex.ClientSession cs, BrareLor.ClientDataDeleteRequest delReq)
        {
            try
            {
                cs.Server.ProcessDeleteData(delReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessDeleteData: {0}", ex.ToString());
            }
        }

        private void ProcessWildCard(mellaRex.ClientSession cs, BrareLor.ClientDataDirExRequest wildCardReq)
        {
            try
            {
                // The request is passed on unchanged; any exception is logged.
                cs.Server.ProcessWildCard(wildCardReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessRenameData: {0}", ex.ToString());
            }
        }

        private void ProcessGetFixFormatRequest(mellaRex.ClientSession cs, BrareLor.GetFFRequest ffReq)
        {
            try
            {
                cs.Server.ProcessGetFixFormatRequest(ffReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessGetFixFormatRequest: {0}", ex.ToString());
            }
        }

        private void ProcessRegisterQuoteSymbol(mellaRex.ClientSession cs, BrareLor.RegisterQuoteSymbol quoteReq)
        {
            try
            {
                // Reached only when UseActualShare is off; the false flag is fixed here.
                cs.Server.RegisterQuoteSymbol(quoteReq, false);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessRegisterSymbol: {0}", ex.ToString());
            }
        }

        private void ProcessClearAllRegisterSymbol(mellaRex.ClientSession cs, BrareLor.ClearAllRegisterQuoteSymbol clearRegisReq)
        {
            try
            {
                // Like the unregister handler below, reached only when UseActualShare is off.
                cs.Server.ClearAllRegisterSymbol(clearRegisReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessClearAllRegisterSymbol: {0}", ex.ToString());
            }
        }

        private void ProcessUnRegisterSymbol(mellaRex.ClientSession cs, BrareLor.UnRegisterSymbol unRegisReq)
        {
            try
            {
                cs.Server.UnRegisterSymbol(unRegisReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessUnRegisterSymbol: {0}", ex.ToString());
            }
        }

        private void ProcessLogout(mellaRex.ClientSession cs, BrareLor.LogoutRequest logoutReq)
        {
            try
            {
                // The dispatcher cleans up the chart client after this returns, whether or not the
                // server call threw.
                cs.Server.ProcessLogout(logoutReq);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessLogout: {0}", ex.ToString());
            }
        }

        private void ProcessChangePassword(mellaRex.ClientSession cs, BrareLor.ChangePasswordRequest ChangePassword)
        {
            try
            {
                // Passes the whole change-password message to the server; any exception is logged.
                cs.Server.ChangePassword(ChangePassword);
            }
            catch (Exception ex)
            {
                LogForWsa("ProcessChangePassword: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Any exception from the ticker registration is discarded without being logged.
        /// </summary>
        private void ProcessRegistXTicker(mellaRex.ClientSession cs, BrareLor.RegisterXTicker registXTicker)
        {
            try
            {
                cs.Server.XTickerRequest(registXTicker);
            }
            catch (Exception)
            {
            }
        }

        private void ProcessUnRegistXTicker(mellaRex.ClientSession cs, BrareLor.UnRegisterXTicker unregistXTicker)
        {
            try
            {
                // Like the register handler, any exception is discarded without being logged.
                cs.Server.UnRegisterXTicker(unregistXTicker);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Computed once when the type is first used, from the user's local application data
        /// folder.
        /// </summary>
        public static string _strAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AspenDesktop");

        /// <summary>
        /// These connection and run-mode strings start empty and are shared by every Form1
        /// instance.
        /// </summary>
        public static string _strDebugKeySetting = "";
        public static string _WSAServer = "";
        public static string _JACCServer = "";
        public static string _WSAServerConnected = "";
        public static string _JACCServerConnected = "";
        public static string _CEFRunMode = "";

        public static bool _PersistSessionCookies = false;

        public static string _AppName = "AM_IQ_WIN";

        public static string _DefaultURL = "http://webapp.example/portal";

        /// <summary>
        /// Phone mode is off by default; the width and height are its default window size.
        /// </summary>
        public static bool _isPhoneMode = false;
        public static int _defaultPhoneWidth = 400;
        public static int _defaultPhoneHeight = 500;

        /// <summary>
        /// Shared debug history of blackbox requests; writers lock the list itself and keep it at
        /// most 100 entries, newest first.
        /// </summary>
        public static List<BlackBoxLog> _lstOfBlackBoxLog = new List<BlackBoxLog>();

        /// <summary>
        /// Shared debug history of chart requests, kept the same way as the blackbox list.
        /// </summary>
        public static List<AspenChartMessageLog> _lstOfAGChartMessage = new List<AspenChartMessageLog>();
    }

    /// <summary>
    /// A fixed tool window holding a docked, multiline, scrollable text box that callers fill
    /// through the public txtResult.
    /// </summary>
    public class PropertiesForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.TextBox txtResult;

        private System.ComponentModel.IContainer components = null;

        public PropertiesForm()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Expects Tag to hold the parent Form before the window is shown: a Tag that is not a Form
        /// throws InvalidCastException, and a null Tag throws NullReferenceException at
        /// parent.Location.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Form parent = (Form)Tag;
            // Position Debug Window at the bottom right corner
            Screen s = Screen.FromPoint(parent.Location);
            // Offsets use the parent's size, not this window's: with a working area ending at 1920
            // by 1040 and an 800 by 600 parent, Location becomes (1120, 440).
            Location = new Point(s.WorkingArea.Right - parent.Width, s.WorkingArea.Bottom - parent.Height);

            // The location is set before the base load runs.
            base.OnLoad(e);
        }

        /// <summary>
        /// Releases the designer components container only when disposing from code, then lets the
        /// base form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the controls are built; the text box fills the group box,
        /// which fills a 482 by 311 client area.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtResult = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtResult);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(482, 311);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // txtResult
            // 
            this.txtResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtResult.Location = new System.Drawing.Point(3, 16);
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtResult.Size = new System.Drawing.Size(476, 292);
            this.txtResult.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 311);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PropertiesForm";
            this.Text = "Properties Form";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Serializable list of saved window layouts, kept as an array that grows by one element on
    /// each add.
    /// </summary>
    [Serializable()]
    public class WindowsStates
    {
        /// <summary>
        /// Public so that serializers include it; it stays null until the first AddWindow.
        /// </summary>
        public WindowsState[] WindowsState;

        public WindowsStates() { }

        /// <summary>
        /// Ignores null; otherwise copies the array into one that is one element longer and puts ws
        /// last. From null the length becomes 1, and from length 2 it becomes 3 with ws at index 2.
        /// </summary>
        public void AddWindow(WindowsState ws)
        {
            if (ws == null) return;
            if (this.WindowsState == null)
            {
                this.WindowsState = new WindowsState[1];
            }
            else
            {
                Array.Resize(ref this.WindowsState, this.WindowsState.Length + 1);
            }
            this.WindowsState[this.WindowsState.Length - 1] = ws;
        }
    }

    /// <summary>
    /// One saved window: its bounds, window state, an ID, a URL and two display flags.
    /// </summary>
    [Serializable()]
    public class WindowsState
    {
        /// <summary>
        /// Holds both the position and the size of the window.
        /// </summary>
        public Rectangle WindowPosition;
        public System.Windows.Forms.FormWindowState WindowState;
        public string FormID;
        public string URL;
        public bool FullScreen;
        public bool AlwaysOnTop;

        public WindowsState() { }
    }
}
