/*
 * Part of ServerHandler that turns client requests (server info, password change, X-Ticker
 * registration, news, bar and tick history) into server messages sent through SendDataToServer,
 * and sends results back to the native client. Every outgoing client message goes through
 * SendDataJsonToNative, which queues it on _qOfMelneRag under a lock and sets
 * _signalSendMsgToClient. SendMelneRagToJSB is the loop that drains that queue, converts each
 * message to JSON and passes it to JsonString, pausing after bursts of 20. History requests store
 * a batch keyed by the request object in getTicksRqsts or getBarsRqsts before sending.
 * HandleGetTicksResponse and HandleGetBarsResponse find that batch, collect partial replies and,
 * once it is complete, build a GetBarsResponse whose Flag depends on per-RequestID counters in
 * _dicOfTempcounter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.BaseCache;
using SelreVel.IO;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.Msg.asapNotice;
using Newtonsoft.Json;
using System.Text;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.Internals;
using BrareLor;
using AM.SelreVel.Core.Util;
using AM.SelreVel.Core.API.ThaiNews;
using AM.SelreVel.Core.API;
using BarCacheHandler = AM.SelreVel.Core.BaseCache.BarCacheHandler;
using TSC = AM.SelreVel.Core.API.TSC;

namespace mellaRex
{
    public partial class ServerHandler
    {
        /// <summary>
        /// IsDeviceOptimized starts as false and MtabVersion as 4.5; both change only when the
        /// session has an AspenChartClient, and MtabVersion becomes 6 when that client is FlexV6.
        /// The reply is queued for the sender loop, not written out here.
        /// </summary>
        public void ProcessGetServerInfo(GetServerInfoRequest serverInfoReq)
        {
            var output = new GetServerInfoResponse();
            output.ServerName = this._svrName;
            output.IsDeviceOptimized = false;
            output.MtabVersion = 4.5;
            if (clientSession.AspenChartClient != null)
            {
                output.IsDeviceOptimized = clientSession.AspenChartClient.IsDeviceOptimized;
                if (clientSession.AspenChartClient.Client.IsFlexV6)
                {
                    output.MtabVersion = 6;
                }
            }

            SendDataJsonToNative(this.ClientSession, output);
        }

        public void ChangePassword(ChangePasswordRequest changePassword)
        {
            // Login name, current password and new password are forwarded as given, with 0 as the
            // last argument. Nothing waits for a reply here.
            var msg = new ValidateLongUserRqst(changePassword.LoginName, changePassword.Password, changePassword.NewPassword, 0);
            this.SendDataToServer(msg);
        }
        public void XTickerRequest(BrareLor.RegisterXTicker regisXticker)
        {
            // Any exception while building or sending the request is swallowed, so the caller gets
            // no sign of failure.
            try
            {
              

                // Every field, Flags included, is copied unchanged from the client's registration
                // message.
                GetXTickerRqst msg = new GetXTickerRqst(regisXticker.XTickerID,
                                                regisXticker.Flags,
                                                regisXticker.CoalesceTimer,
                                                regisXticker.InstConflactionTimer,
                                                regisXticker.RefreshTimer,
                                                regisXticker.Type,
                                                regisXticker.InstList,
                                                regisXticker.RequestID
                                                );
                Console.WriteLine("Regist X-Ticker: {0}", regisXticker.XTickerID);
                this.SendDataToServer(msg);
            }
            catch (Exception) { }
        }
        public void UnRegisterXTicker(BrareLor.UnRegisterXTicker unregisXticker)
        {
            try
            {
                // Unregistering sends the same GetXTickerRqst type as registering, but with the
                // client's flags replaced by the fixed value 16384. All other fields are copied
                // from the unregister message.
                GetXTickerRqst msg = new GetXTickerRqst(unregisXticker.XTickerID,
                                                16384,
                                                unregisXticker.CoalesceTimer,
                                                unregisXticker.InstConflactionTimer,
                                                unregisXticker.RefreshTimer,
                                                unregisXticker.Type,
                                                unregisXticker.InstList,
                                                unregisXticker.RequestID
                                                );
                Console.WriteLine("UnRegist X-Ticker: {0}", unregisXticker.XTickerID);
                this.SendDataToServer(msg);
            }
            catch (Exception) { }
        }
        #region::NEWS::

        /// <summary>
        /// The news ID must be a hex string. If HexUtils.HexToByteArray returns null, an error
        /// StoryResponse goes out through the _eOnMessageResp event instead of the JSON queue. The
        /// method returns 0 in every case, so callers cannot tell success from failure by the
        /// return value.
        /// </summary>
        public int RequestStory(string strNEWSID, int nSessionID, int nSEQ, DateTime dHDLDisplayTime, string strExpression)
        {
            if (HexUtils.HexToByteArray(strNEWSID) == null)
            {
                StoryResponse resp = new StoryResponse();
                resp.ErrorCode = -1;
                resp.SessionID = nSessionID;
                resp.TurnAround = nSEQ;
                resp.ErrorDescription = "News ID Incorrect";

                // If no handler is subscribed, the error response is dropped.
                if (this._eOnMessageResp != null) this._eOnMessageResp(this, resp);

                return 0;
            }
            // HTML is never requested. Highlighting follows IsSupportSymbolInHeadline, and company
            // and symbol data are always requested.
            bool bSupportHTML = false;
            bool bSupportHighlight = IsSupportSymbolInHeadline;
            bool bSupportCompanies = true;
            bool bSupportSymbols = true;

            // The hex ID is converted a second time here; the result of the earlier check is not
            // reused.
            var stoyreq = new TQStoryRqst(NewsClientID, nSessionID, nSEQ,
                HexUtils.HexToByteArray(strNEWSID),
                bSupportHTML,
                bSupportHighlight,
                bSupportCompanies,
                bSupportSymbols,
                true,
                strExpression);

            // The story request's raw bytes travel inside a ThaiNewsRqst together with
            // ThaiNewsHandler. It is sent like any other server message.
            var news = new ThaiNewsRqst(stoyreq.Data, 1, ThaiNewsHandler);
            SendDataToServer(news);
            return 0;
        }

        public void CloseNewsSession(BrareLor.CloseNewsSessionRequest msg)
        {
            // Does nothing when ThaiNewsHandler is null. Otherwise it cancels the query identified
            // by msg.SessionID under NewsClientID.
            if (ThaiNewsHandler == null) return;
            var reqmsg = new TQQueryCancelRqst(NewsClientID, msg.SessionID);

            var toBeSent = new ThaiNewsRqst(reqmsg.Data, 1, ThaiNewsHandler);
            SendDataToServer(toBeSent);
        }

        public void CloseNewsService()
        {
            // Has the same null guard as CloseNewsSession. The state is set to Closed right after
            // the close request is queued, without waiting for the server to answer.
            if (ThaiNewsHandler == null) return;
            var reqmsg = new TQCloseServiceRqst(NewsClientID);

            var toBeSent = new ThaiNewsRqst(reqmsg.Data, 1, ThaiNewsHandler);
            SendDataToServer(toBeSent);
            newsOpenServiceState = NewsOpenServiceState.Closed;
        }

        // Symbol ที่มีเครื่องหมาย @ เป็น Q-Macro Symbol
        public static bool IsQMacroSymbol(string symbol)
        {
            // A null symbol throws inside the try block on ToUpper and is reported as false.
            try
            {
                symbol = symbol.ToUpper();
                int at_index = 0;

                // Skips the run of leading '@' characters; at_index ends on the first character
                // that is not '@'.
                for (; at_index < symbol.Length; at_index++)
                {
                    if (symbol[at_index] != '@')
                    {
                        break;
                    }
                }

                // A symbol made only of '@', or with at most one character after the leading '@'
                // run, is not a macro. For example, "@A" gives at_index 1 and Length - 1 = 1, so
                // the result is false.
                if (at_index >= symbol.Length - 1)
                {
                    return false;
                }

                //If Present "." is QMacro
                if (symbol.IndexOf('.') > 0)
                    return true;

                // Reached only when no '.' appears after position 0 (for example, "@X.Y" returns
                // true just above). The symbol is a macro if another '@' follows the leading run.
                // "AB@C" gives nextAt 2 and returns true; "@@AB" finds none and returns false.
                int nextAt = symbol.IndexOf('@', at_index);

                return nextAt > 0;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Echoes the failed query's SessionID, QueryID (as TurnAround), Flag and IsAlert, so the
        /// client can match this error to its request. ErrorCode is fixed at -1.
        /// </summary>
        private void InvalidHeadlineRequest(TQHeadlineReturn TqH)
        {
            var resp = new HeadlineResponse();
            resp.ErrorCode = -1;
            resp.ErrorMessage = "Invalid query";
            resp.ClientSessionID = this.ClientSession.ClientID;
            resp.IsAlert = TqH.IsAlert;
            resp.SessionID = TqH.SessionID;
            resp.TurnAround = TqH.QueryID;
            resp.Flag = TqH.Flag;
            SendDataJsonToNative(this.ClientSession, resp);
        }

        #endregion::NEWS::

        /// <summary>
        /// Runs as long as _isSendMessageThreadAlive is set. It clears _isSendMessageThreadStop on
        /// entry and sets it on a normal exit. If the thread leaves through ThreadAbortException,
        /// the flag stays false.
        /// </summary>
        private void SendMelneRagToJSB()
        {
            BrareLor.BaseAspenMessage msg;
            string json = null;
            string jsonType = null;
            int msgCount = 0;
            DateTime startQuote = DateTime.MinValue;
            // Despite its name, this local only records when the last forced garbage collection
            // ran.
            DateTime _lastSendDataPath = DateTime.Now;
            bool isQuote = true;

            _isSendMessageThreadStop = false;

            while (this._isSendMessageThreadAlive)
            {
                try
                {
                    // Forces a full collection at most once every 30 seconds of loop activity.
                    if ((DateTime.Now - _lastSendDataPath).TotalSeconds >= 30)
                    {
                        GC.Collect();
                        _lastSendDataPath = DateTime.Now;
                    }
                    // Throttles bursts. After 20 dequeues the counter resets, and if the last
                    // message was handed on less than 200 ms ago the loop sleeps 50 ms and checks
                    // again. For example, 20 messages sent within 150 ms cause a pause. While
                    // startQuote is still MinValue the gap is huge, so there is no pause.
                    if (msgCount >= 20)
                    {
                        isQuote = false;
                        msgCount = 0;
                        if ((DateTime.Now.Subtract(startQuote).TotalMilliseconds < 200))
                        {
                            System.Threading.Thread.Sleep(50);
                            continue;
                        }
                    }

                    // Count is read without the lock. The Dequeue itself takes the same lock that
                    // SendDataJsonToNative uses for Enqueue.
                    if (_qOfMelneRag.Count > 0)
                    {
                        lock (_qOfMelneRag)
                        {
                            msg = _qOfMelneRag.Dequeue();
                        }

                        // Every dequeued entry counts toward the burst limit, including null
                        // entries and ones that fail to convert.
                        msgCount++;

                        json = null;
                        jsonType = null;

                        if (msg == null)
                        {
                            continue;

                        }
                        else if (msg is AspenChartJsonMessage)
                        {
                            // There are three conversion paths. A ready-made JSON string is used
                            // as is, an AspenChartMessage goes through
                            // AspenChart.ConvertAspenObjectToJSON, and anything else goes through
                            // JSONTools.ObjectToJSON, which also fills jsonType.
                            json = ((AspenChartJsonMessage)msg).AspenChartMsg;
                        }
                        else if (msg is BrareLor.AspenChartMessage)
                        {
                            json = AspenChart.ConvertAspenObjectToJSON((BrareLor.AspenChartMessage)msg);
                        }
                        else
                        {
                            // NotifyQuoteSymbol is left out of the debug log. LogDebug(string) has
                            // an empty body, so nothing is written either way, but string.Format
                            // still runs.
                            if (!(msg is NotifyQuoteSymbol))
                            {
                                LogDebug("MsgName : [{0}]", msg.GetType().Name);
                            }
                            json = JSONTools.ObjectToJSON(msg, ref jsonType, true);
                        }
                        if (json == null || msg == null)
                        {
                            continue;
                        }
                        // startQuote records when the last message was handed on; the burst
                        // throttle above measures from it.
                        startQuote = DateTime.Now;
                        this.JsonString(json, msg);
                    }
                    else
                    {
                        // This branch runs only when the message queue is empty.
                        isQuote = true;

                        // Sends at most one notification signal every 500 ms while
                        // _qOfNotification is not empty. The signal is a JSON dictionary holding
                        // the pending count, wrapped in a BlackboxNotice of kind 25 and passed to
                        // HandleBlackboxNotice. The notifications themselves are not dequeued
                        // here.
                        if (_qOfNotification.Count > 0 && (DateTime.Now.Subtract(_dtLastSendNotificationSignal).TotalMilliseconds > 500))
                        {
                            Dictionary<string, string> dicNotify = new Dictionary<string, string>();
                            dicNotify.Add("TriggerType", "Notification");
                            dicNotify.Add("Count", _qOfNotification.Count.ToString());

                            json = JsonConvert.SerializeObject(dicNotify);
                            BlackboxNotice blackBoxNotice = new BlackboxNotice(json, 25);
                            HandleBlackboxNotice(blackBoxNotice);

                            _dtLastSendNotificationSignal = DateTime.Now;
                        }
                        // Waits up to 2 seconds for SendDataJsonToNative to signal, so new
                        // messages wake the loop at once. The timeout lets the notification check
                        // and the alive flag be re-evaluated.
                        this._signalSendMsgToClient.WaitOne(2000, true);
                    }
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (System.Exception) { }
            }

            _isSendMessageThreadStop = true;
        }
        /// <summary>
        /// Overwrites the message's ClientSessionID with the session's ClientID before queuing, so
        /// a null cs or msg throws before anything is queued. Queuing never blocks on sending; the
        /// loop above does the actual delivery.
        /// </summary>
        public void SendDataJsonToNative(ClientSession cs, BrareLor.BaseAspenMessage msg)
        {
            msg.ClientSessionID = cs.ClientID;
            lock (_qOfMelneRag)
            {
                _qOfMelneRag.Enqueue(msg);
            }
            _signalSendMsgToClient.Set();
        }
        /// <summary>
        /// All format overloads end in a single-string overload. Only LogError passes anything on,
        /// to _eOnMessagelog with the tag "LogError"; the LogDebug, LogInfo, LogWarn and
        /// LogBlackbox targets have empty bodies. string.Format still runs in every overload, so a
        /// malformed format string throws even where nothing is logged.
        /// </summary>
        private void LogDebug(string strFormat, params object[] str)
        {
            this.LogDebug(string.Format(strFormat, str));
        }
        private void LogDebug(string strMessage)
        {
        }
        private void LogInfo(string strFormat, params object[] str)
        {
            this.LogInfo(string.Format(strFormat, str));
        }
        /// <summary>
        /// A single string argument selects this overload over the params one. It formats and then
        /// calls the one-argument LogInfo.
        /// </summary>
        private void LogInfo(string strFormat, string component)
        {
            this.LogInfo(string.Format(strFormat, component));
        }
        private void LogInfo(string strMessage)
        {
           
        }
        private void LogError(string strFormat, params object[] str)
        {
            this.LogError(string.Format(strFormat, str));
        }
        private void LogError(string strFormat, string component)
        {
            this.LogError(string.Format(strFormat, component));
        }
        /// <summary>
        /// Logging an error does nothing when no handler is attached to _eOnMessagelog.
        /// </summary>
        private void LogError(string strMessage)
        {
            if (_eOnMessagelog != null) _eOnMessagelog("LogError", strMessage);
        }
        private void LogWarn(string strFormat, params object[] str)
        {
            this.LogWarn(string.Format(strFormat, str));
        }
        private void LogWarn(string strMessage)
        {
           
        }
        private void LogBlackbox(string strMessage)
        {
        }

        /// <summary>
        /// Uses the request as a BaseClientSynchRqst, registers it with _seqNumHandler and returns
        /// the sequence number that handler assigns.
        /// </summary>
        private int GenerateSeqNumForBlackbox(BlackboxRqst bb)
        {
            BaseClientSynchRqst synchRqst = bb;
            int seqNum = _seqNumHandler.addNewSeqNum(synchRqst);
            return seqNum;
        }

        /// <summary>
        /// Creates the directory if it is missing and returns its absolute path, always ending in a
        /// backslash. A relative path such as "logs" is resolved against the current directory and
        /// comes back as that full path plus "logs\".
        /// </summary>
        private string GetPath(string strPath)
        {
            DirectoryInfo dir = null;
            if (!Directory.Exists(strPath))
            {
                dir = Directory.CreateDirectory(strPath);
            }
            else
            {
                dir = new DirectoryInfo(strPath);
            }
            strPath = dir.FullName;
            dir = null;
            if (!strPath.EndsWith("\\"))
            {
                strPath += "\\";
            }

            return strPath;
        }
        /// <summary>
        /// Only ASK and BID consult the trade rules; any other bate code can always make a new
        /// high.
        /// </summary>
        private bool CanMakeHigh(AspenBate.BateCode bateCode, InstEnums.TradeRules trule)
        {
            if (bateCode == AspenBate.BateCode.ASK)
            {
                return InstEnums.AskCanMakeHigh(trule);
            }
            else if (bateCode == AspenBate.BateCode.BID)
            {
                return InstEnums.BidCanMakeHigh(trule);
            }
            else
                return true;
        }
        /// <summary>
        /// Mirrors CanMakeHigh for lows: only ASK and BID are restricted by the trade rules.
        /// </summary>
        private bool CanMakeLow(AspenBate.BateCode bateCode, InstEnums.TradeRules trule)
        {
            if (bateCode == AspenBate.BateCode.ASK)
            {
                return InstEnums.AskCanMakeLow(trule);
            }
            else if (bateCode == AspenBate.BateCode.BID)
            {
                return InstEnums.BidCanMakeLow(trule);
            }
            else return true;
        }
        #region ::MatchMap::
        /// <summary>
        /// Gives whole seconds since m_baseTime_T, with any fractional part cut off by the int
        /// cast. A time before the base gives a negative value.
        /// </summary>
        private int GetTimeT(DateTime dDateTime)
        {
            return (int)(dDateTime.Subtract(m_baseTime_T).TotalSeconds);
        }
        /// <summary>
        /// The inverse of GetTimeT. A round trip loses the sub-second part.
        /// </summary>
        private DateTime GetDateFromTime_T(int nSeconds)
        {
            return m_baseTime_T.AddSeconds(nSeconds);
        }
        /// <summary>
        /// Writes two uppercase hex digits per byte; for example, { 0x0A, 0xFF } becomes "0AFF". A
        /// null array throws.
        /// </summary>
        private string Byte2Hex(byte[] b)
        {
            System.Text.StringBuilder retStr = new System.Text.StringBuilder();

            for (int i = 0; i < b.Length; i++)
                retStr.Append(b[i].ToString("X2"));

            return retStr.ToString();
        }

        #endregion

        /// <summary>
        /// An unknown symbol returns 0 and sends no reply at all. The end time is always MinValue,
        /// and IsTimeAndSale is passed as 1 or 0.
        /// </summary>
        public int GetBarsNative(BrareLor.GetBarsRequest barRqst)
        {
            DateTime requestTime = barRqst.RequestTime;
            DateTime endTime = DateTime.MinValue;
            var inst = instCollection.FindSymbol(barRqst.Symbol);
            int timeAndSale = 0;
            if (barRqst.IsTimeAndSale)
                timeAndSale = 1;

            if (inst == null)
                return 0;

            var nativeRqst = new GetBarsNativeRqst(inst.LookupInum, barRqst.BarBack, barRqst.RequestTime, endTime,
                (uint)barRqst.BarWidth, 0, barRqst.RequestID, timeAndSale, barRqst.Symbol);
            // The batch keeps the client's original parameters and is stored under the request
            // object before the request is sent, so the response can find it.
            var batch = new BarCacheHandler.GetBarsRespBatch(nativeRqst);
            batch._barRequestParams = barRqst;
            _lstgetBarsNativeRqsts.Add(nativeRqst, batch);
            SendDataToServer(nativeRqst);
            return 0;
        }

        public int GetBarsRequest(BrareLor.GetBarsRequest barRqst)
        {
            LogDebug("GetBarsRequest ... [{0}]", barRqst);
            // barWidth stays 1 unless the requested width is a positive multiple of
            // ServerIntradayBarWidth below 1440, or is at least SERVER_DAILY_BAR. Only the server
            // bar batches read it.
            int barWidth = 1;
            // A RequestTime of exactly 1970-01-01 means "no time given" (isDefaultTime).
            DateTime baseTime = new DateTime(1970, 1, 1);
            var inst = instCollection.FindSymbol(barRqst.Symbol);
            if (inst == null || inst.InstData == null)
                return 0;

            if (barRqst.BarWidth % DefaultConfig.ServerIntradayBarWidth == 0 && barRqst.BarWidth > 0 && barRqst.BarWidth < 1440)
            {
                barWidth = barRqst.BarWidth;
            }
            else if (barRqst.BarWidth >= DefaultConfig.SERVER_DAILY_BAR)
            {
                barWidth = barRqst.BarWidth;
            }

            DateTime startTime = DateTime.MinValue;
            DateTime endTime = DateTime.MinValue;
            bool isDefaultTime = barRqst.RequestTime == baseTime;
            bool isIntraday = barRqst.BarWidth > 0 && barRqst.BarWidth < 1440;
            // A width of 0 also counts as server intraday, since 0 % n is 0. This is why the
            // width-0 cases are tested separately from it below.
            bool isServerIntraday = barRqst.BarWidth % DefaultConfig.ServerIntradayBarWidth == 0;

            // Chooses the time window from three things: whether a time was given, the bar width,
            // and whether the width is a server multiple. Widths that fit none of the cases, such
            // as negative ones, leave both times at MinValue.
            if (barRqst.BarBack > 0)
            {
                // With no time given and daily or wider bars, the window runs from 200 days back
                // to 23:59 of today.
                if (isDefaultTime && barRqst.BarWidth >= 1440)
                {
                    startTime = DateTime.Now.Date.AddDays(-200);
                    endTime = DateTime.Now.Date.AddMinutes(1439);
                }
                else if (isDefaultTime && isIntraday && !isServerIntraday)
                {
                    startTime = DateTime.Now;
                    endTime = DateTime.MinValue;
                }
                else if (isDefaultTime && isIntraday && isServerIntraday)
                {
                    // Server-built intraday bars without a time run from midnight today to the
                    // instrument's last trade time.
                    startTime = DateTime.Now.Date;
                    endTime = inst.InstData.LastTime;
                }
                else if (isDefaultTime && barRqst.BarWidth == 0)
                {
                    startTime = DateTime.Now;
                    endTime = DateTime.MinValue;
                }
                else if (!isDefaultTime && barRqst.BarWidth >= 1440)
                {
                    // With a given date, the daily window starts REQUEST_BACK_DAY days from that
                    // date and ends SERVER_DAILY_BAR - 1 minutes after its midnight.
                    startTime = barRqst.RequestTime.Date.AddDays(DefaultConfig.REQUEST_BACK_DAY);
                    endTime = barRqst.RequestTime.Date.AddMinutes(DefaultConfig.SERVER_DAILY_BAR - 1);
                }
                else if (!isDefaultTime && isIntraday && !isServerIntraday)
                {
                    // Cuts the seconds off the requested time; for example, 10:15:42 becomes
                    // 10:15:00. Milliseconds are left in place.
                    startTime = barRqst.RequestTime.AddSeconds(-1 * barRqst.RequestTime.Second);
                    endTime = DateTime.MinValue;
                }
                else if (!isDefaultTime && barRqst.BarWidth == 0)
                {
                    startTime = barRqst.RequestTime;
                    endTime = DateTime.MinValue;
                }
                else if (!isDefaultTime && isIntraday && isServerIntraday)
                {
                    // With a given time, server intraday bars cover the ten days before it.
                    startTime = barRqst.RequestTime.AddDays(-10);
                    endTime = barRqst.RequestTime;
                }
            }
            else
            {
                // BarBack of zero or less queues an error reply with ErrorCode -1. Execution then
                // continues into the dispatch below with both times still at MinValue.
                var errorResp = new GetBarsResponse();
                errorResp.ErrorCode = -1;
                errorResp.Symbol = barRqst.Symbol;
                errorResp.RequestID = barRqst.RequestID;
                SendDataJsonToNative(this.ClientSession, errorResp);
            }

            // Width 0 with time-and-sale, plain width 0, and intraday widths that are not a server
            // multiple are all fetched as ticks. Each goes into a tick batch tagged with a
            // different BarWidthVal, which later picks the builder in HandleGetTicksResponse. The
            // remaining widths are fetched as server bars.
            if (barRqst.BarWidth == 0 && barRqst.IsTimeAndSale)
            {
                var ticksRqst = new GetTicksRqst(inst.InstData.ServerInum, startTime, endTime, 2048, 30, 22, inst.Id, barRqst.RequestID);
                var tickBatch = new BarCacheHandler.GetTickRespBatch(ticksRqst, TSC.BarWidthVal.TimeAndSalesBarWidth);
                tickBatch._barRequestParams = barRqst;
                getTicksRqsts.Add(ticksRqst, tickBatch);
                SendDataToServer(ticksRqst);
            }
            else if (barRqst.BarWidth == 0)
            {
                var ticksRqst = new GetTicksRqst(inst.InstData.ServerInum, startTime, endTime, 2048, 14, 32768, inst.Id, barRqst.RequestID);
                var tickBatch = new BarCacheHandler.GetTickRespBatch(ticksRqst, TSC.BarWidthVal.ZeroMinuteBarWidth);
                tickBatch._barRequestParams = barRqst;
                getTicksRqsts.Add(ticksRqst, tickBatch);
                SendDataToServer(ticksRqst);
            }
            else if (barRqst.BarWidth > 0 && barRqst.BarWidth < DefaultConfig.SERVER_DAILY_BAR && !isServerIntraday)
            {
                var ticksRqst = new GetTicksRqst(inst.InstData.ServerInum, startTime, endTime, 2048, 14, 32768, inst.Id, barRqst.RequestID);
                var tickBatch = new BarCacheHandler.GetTickRespBatch(ticksRqst, TSC.BarWidthVal.OneMinuteBarWidth);
                tickBatch._barRequestParams = barRqst;
                getTicksRqsts.Add(ticksRqst, tickBatch);
                SendDataToServer(ticksRqst);
            }
            else if (isIntraday && isServerIntraday)
            {
                // Server intraday bars are fetched at the server's base width
                // ServerIntradayBarWidth. The batch keeps the client's barWidth for later
                // grouping.
                var barsRqst = new GetBarsRqst(inst.InstData.ServerInum, 250, startTime, endTime, (uint)DefaultConfig.ServerIntradayBarWidth, inst.Id, barRqst.RequestID);
                var barBatch = new BarCacheHandler.GetBarsRespBatch(barsRqst);
                barBatch._barRequestParams = barRqst;
                barBatch.barWidth = barWidth;
                getBarsRqsts.Add(barsRqst, barBatch);
                SendDataToServer(barsRqst);
            }
            else
            {
                // Everything else, including daily, weekly, monthly and yearly widths, is fetched
                // as daily bars. The wider widths are then built from them in
                // HandleGetBarsResponse.
                var barsRqst = new GetBarsRqst(inst.InstData.ServerInum, 250, startTime, endTime, (uint)DefaultConfig.SERVER_DAILY_BAR, inst.Id, barRqst.RequestID);
                var barBatch = new BarCacheHandler.GetBarsRespBatch(barsRqst);
                barBatch._barRequestParams = barRqst;
                barBatch.barWidth = barWidth;
                getBarsRqsts.Add(barsRqst, barBatch);
                SendDataToServer(barsRqst);
            }
            return 0;
        }

        /// <summary>
        /// Returns true when handling of this request is over and false while more responses are
        /// expected. When a batch is complete, it builds the client reply with the builder chosen
        /// by the batch's BarWidthVal.
        /// </summary>
        internal bool HandleGetTicksResponse(GetTicksResp resp)
        {
            LogDebug("Handle Tick response for client [{0}], data [{1}]", m_strLoginName, resp);
            var ticksRqst = (GetTicksRqst)resp.Rqst;
            var inst = instCollection.Find(ticksRqst.InstID);

            // A system error returns at once and leaves the batch in getTicksRqsts.
            if (resp.SystemRetCode != 0)
            {
                return true;
            }
            // A service error drops the batch. Code 107 is also passed to HandleBadGetConResponse.
            if (resp.ServiceRetCode != 0)
            {
                getTicksRqsts.Remove(ticksRqst);
                if (resp.ServiceRetCode == 107)
                {
                    HandleBadGetConResponse(resp, inst);
                }
                return true;
            }
            // A response whose request has no batch, for example one already removed, is ignored.
            if (!getTicksRqsts.ContainsKey(ticksRqst))
            {
                return true;
            }

            var batch = getTicksRqsts[ticksRqst];
            var barParams = batch._barRequestParams;
            batch.Add(resp);
            if (batch.IsCompletedBatch())
            {
                batch.UpdateBarCache();
                var symbolInst = instCollection.FindSymbol(barParams.Symbol);
                var barsResp = new GetBarsResponse();
                barsResp.Symbol = inst.InstData.Symbol;
                barsResp.NextTime = batch.NextStartTime;
                barsResp.RequestID = barParams.RequestID;
                // Counters are kept per client RequestID, so follow-up pages of the same request
                // add to the same counter.
                if (!_dicOfTempcounter.ContainsKey(barParams.RequestID))
                {
                    _dicOfTempcounter.Add(barParams.RequestID, new TempCounter());
                }

                if (batch.BarWidth == TSC.BarWidthVal.TimeAndSalesBarWidth)
                {
                    TimeAndSale(batch, barParams, symbolInst, barsResp, ticksRqst);
                }
                else if (batch.BarWidth == TSC.BarWidthVal.ZeroMinuteBarWidth)
                {
                    Tick(batch, barParams, symbolInst, barsResp, ticksRqst);
                }
                else if (batch.BarWidth == TSC.BarWidthVal.OneMinuteBarWidth)
                {
                    XMinute(batch, barParams, symbolInst, barsResp, ticksRqst);
                }

                var counter = _dicOfTempcounter[barParams.RequestID];
                counter.respCounter++;
                if (barsResp.TimeSeries.Count > 0)
                    counter.responseToClient++;
                // The flag comes from chkFirstAndLastResp, using the batch's received count, the
                // requested BarBack and this RequestID's counters.
                barsResp.Flag = chkFirstAndLastResp(batch._count, barParams.BarBack, counter, barsResp.Flag);
                // int.MinValue is only written to the console. Its bit 8 is clear and it is not 1,
                // so such a reply is sent below only if it holds data.
                if (barsResp.Flag == int.MinValue)
                    Console.WriteLine("Error");
                // A reply is sent when it carries data, or when its flag has bit 8 set or equals
                // 1. Empty replies are sent only in those flag cases, so the client still learns
                // that the data ended.
                if (barsResp.TimeSeries.Count > 0 || (barsResp.Flag & 8) == 8 || barsResp.Flag == 1)
                {
                    SendDataJsonToNative(this.ClientSession, barsResp);
                }
                // Only the final batch removes the request. Otherwise false is returned and the
                // request stays registered for the next page.
                if (batch.IsFinal)
                {
                    getTicksRqsts.Remove(ticksRqst);
                    return true;
                }
            }
            else
            {
                // The batch is not complete yet; the request's timer is checked instead.
                ticksRqst.CheckSetTimer();
            }
            return false;
        }

        /// <summary>
        /// Returns true once this request is finished, and false when more responses are expected
        /// or the instrument is unknown. An unknown instrument returns false and leaves the batch
        /// registered.
        /// </summary>
        private bool HandleGetBarsResponse(GetBarsResp resp)
        {
            LogDebug("Handle bars response for client [{0}], data [{1}]", m_strLoginName, resp);
            var barsRqst = (GetBarsRqst)resp.Rqst;
            var inst = instCollection.Find(barsRqst.InstID);

            if (inst == null)
            {
                return false;
            }
            // A system error drops the batch and marks the instrument's request as fulfilled. Code
            // 107 is also passed to HandleBadGetConResponse.
            if (resp.SystemRetCode != 0)
            {
                getBarsRqsts.Remove(barsRqst);
                inst.BarRequestFulfilled(barsRqst.RequestID);
                if (resp.ServiceRetCode == 107)
                {
                    HandleBadGetConResponse(resp, inst);
                }
                return true;
            }
            if (resp.ServiceRetCode != 0)
            {
                getBarsRqsts.Remove(barsRqst);
                if (resp.ServiceRetCode == 107)
                {
                    HandleBadGetConResponse(resp, inst);
                }
                return true;
            }

            try
            {
                if (!getBarsRqsts.ContainsKey(barsRqst))
                {
                    return true;
                }
                var batch = getBarsRqsts[barsRqst];
                var barParams = batch._barRequestParams;
                var symbolInst = instCollection.FindSymbol(barParams.Symbol);
                // Tells the batch whether these are daily bars, which changes how AddGetBarsResp
                // stores them.
                bool isDaily = barsRqst.BarWidth == DefaultConfig.SERVER_DAILY_BAR;
                batch.AddGetBarsResp(resp, isDaily);
                if (batch.IsCompletedBatch())
                {
                    batch.UpdateBarCache();
                    // While the server has more data, the same request object, which is this
                    // batch's key in getBarsRqsts, is resent with an advanced StartTime. The batch
                    // keeps collecting, and false is returned.
                    if (batch.MoreDataOnServer())
                    {
                        barsRqst.StartTime = batch.GetNextStartTime();
                        SendDataToServer(barsRqst);
                        if (!_dicOfTempcounter.ContainsKey(barParams.RequestID))
                        {
                            _dicOfTempcounter.Add(barParams.RequestID, new TempCounter());
                        }
                        _dicOfTempcounter[barParams.RequestID].respCounter++;
                    }
                    else
                    {
                        var barsResp = new GetBarsResponse();
                        barsResp.Symbol = inst.InstData.Symbol;
                        barsResp.RequestID = barParams.RequestID;
                        if (!_dicOfTempcounter.ContainsKey(barParams.RequestID))
                        {
                            _dicOfTempcounter.Add(barParams.RequestID, new TempCounter());
                        }

                        // The builder is chosen from the client's width: exactly daily; between
                        // daily and yearly (weekly, monthly, quarterly); a server intraday
                        // multiple, tested on batch.barWidth; or exactly yearly.
                        if (barParams.BarWidth == DefaultConfig.SERVER_DAILY_BAR)
                        {
                            DailyBar(batch, barParams, symbolInst, barsResp, barsRqst);
                        }
                        else if (barParams.BarWidth > DefaultConfig.SERVER_DAILY_BAR && barParams.BarWidth < DefaultConfig.BAR_WIDTH_YEAR)
                        {
                            WeekyMonthlyQuarter(batch, barParams, symbolInst, barsResp, barsRqst);
                        }
                        else if (batch.barWidth % DefaultConfig.ServerIntradayBarWidth == 0 && batch.barWidth < 1440 && batch.barWidth > 0)
                        {
                            FiFTeenMinuteAnd15XMinute(batch, barParams, symbolInst, barsResp, barsRqst);
                        }
                        else if (barParams.BarWidth == DefaultConfig.BAR_WIDTH_YEAR)
                        {
                            Year(batch, barParams, symbolInst, barsResp, barsRqst);
                        }

                        var counter = _dicOfTempcounter[barParams.RequestID];
                        counter.respCounter++;
                        if (barsResp.TimeSeries.Count > 0)
                            counter.responseToClient++;
                        // Daily and wider replies use the batch's bar counter, not the tick count
                        // used in HandleGetTicksResponse.
                        barsResp.Flag = chkFirstAndLastResp(batch._counterBar, barParams.BarBack, counter, barsResp.Flag);
                        if (barsResp.Flag == int.MinValue)
                            Console.WriteLine("Error");
                        if (barsResp.TimeSeries.Count > 0 || (barsResp.Flag & 8) == 8 || barsResp.Flag == 1)
                        {
                            SendDataJsonToNative(this.ClientSession, barsResp);
                            LogDebug("Client = {0}, Flag = {1}, Barcount = {2}, RequestId = {3},", barParams.RequestID, barsResp.Flag, barsResp.TimeSeries.Count, barsResp.RequestID);
                        }
                        return true;
                    }
                }
                else
                {
                    barsRqst.CheckSetTimer();
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported through LogError, the only logger here that reaches
                // _eOnMessagelog, and handling of the request ends with true.
                LogError("Error in GetBarsResponse for inst: {0}, {1}", inst, ex);
                return true;
            }
            return false;
        }
    }
}
