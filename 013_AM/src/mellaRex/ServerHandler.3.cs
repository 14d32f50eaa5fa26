/*
 * Turns server responses and notices into JSON messages for the native client, and sends this
 * session's requests to the server. Each response handler gets the original request from resp.Rqst
 * and checks wasSuccessful. The exchange info, server time and time zone text handlers resend
 * their request up to three times on failure. Multi-part replies are collected before anything is
 * sent: client data chunks go into requestMap, time zone text into TimeZoneInfoCollection, and
 * symbol lookups into the builders in qMacroSet. Quote field changes are queued in
 * _quoteNotifyTable and _signalSendMsgToClient is set. Every outgoing request passes through
 * SendDataToServer, which updates the shared traffic counters, assigns sequence numbers and writes
 * to ServerSocket.
 */
using AM.SelreVel.Core;
using SelreVel.Core.API.Exchange;
using AM.SelreVel.Core.API.Instruments;
using AM.SelreVel.Core.API.ThaiNews;
using AM.SelreVel.Core.BaseCache;
using AM.SelreVel.Core.BaseCache.BarCacheHandler;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg.asapNotice;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.TimeServices;
using AM.SelreVel.Core.Util;
using SelreVel.IO;
using BrareLor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace mellaRex
{
    public partial class ServerHandler
    {
        #region Handle
        /// <summary>
        /// On failure the client gets only ErrorCode -1 and the request's RequestID. On success it
        /// also gets Flags, copied from the request, and XTickerID, taken from the response. Any
        /// exception, such as resp.Rqst not being a GetXTickerRqst, is logged and not rethrown, so
        /// the client may get no reply at all.
        /// </summary>
        internal void HandleXTickerResponse(GetXTickerResp resp)
        {
            try
            {
                var rqst = (GetXTickerRqst)resp.Rqst;
                var xtickerResponse = new XTickerResponse();

                if (!resp.wasSuccessful())
                {
                    LogDebug("HandleXTickerResponse Unsuccess for Client {0}", m_strLoginName);
                    xtickerResponse.ErrorCode = -1;

                    xtickerResponse.RequestID = rqst.RequestID;
                    SendDataJsonToNative(ClientSession, xtickerResponse);
                    return;
                }

                xtickerResponse.ErrorCode = 0;
                xtickerResponse.Flags = rqst.Flags;
                xtickerResponse.XTickerID = resp.XTickerID;
                xtickerResponse.RequestID = rqst.RequestID;
                // Subscribers to _eOnMessageResp see the filled response before it is sent to the
                // native client.
                _eOnMessageResp?.Invoke(this, xtickerResponse);

                SendDataJsonToNative(ClientSession, xtickerResponse);
                Console.WriteLine("XTickerID = " + resp.XTickerID + " Flag = " + rqst.Flags);
                LogDebug("HandleXTickerResponse Success Flags = {0} XTickerID = {1} for Client {2}", rqst.Flags, resp.XTickerID, m_strLoginName);
            }
            catch (Exception e)
            {
                LogError("HandleXTickerResponse Error {0} for client [{1}]", e.ToString(), m_strLoginName);
            }
        }
        /// <summary>
        /// Returns true when the response is used up: either it failed, whether or not a retry was
        /// sent, or ExchangeCollection.Parse returned 1. Any other Parse result returns false.
        /// </summary>
        private bool handleGetExchangeInfoResponse(GetExchangeInfoResp resp)
        {
            if (!resp.wasSuccessful())
            {
                // The counter is incremented before the test, so the first three consecutive
                // failures (counts 1, 2, 3) each trigger a resend and the fourth stops retrying.
                if (++serverExchangeInfoRetryCount > 3)
                {
                }
                else
                {
                    sendGetExchangeInfo();
                }

                return true;
            }

            // Success resets the counter, so a later failure gets a fresh set of three retries.
            serverExchangeInfoRetryCount = 0;

            // The raw bytes are wrapped in the GetExchangeInfoResp type from the
            // SelreVel.Core.Msg.asapServerResp namespace, which is the type
            // ExchangeCollection.Parse takes.
            if (ExchangeCollection.Instance.Parse(new global::SelreVel.Core.Msg.asapServerResp.GetExchangeInfoResp(resp.Bytes)) == 1)
            {
                Console.WriteLine("Parse exchange info");
                return true;
            }

            return false;
        }

        private void sendGetExchangeInfo()
        {
        }
        /// <summary>
        /// Uses the same retry pattern as exchange info: up to three resends, then an error is
        /// logged on the fourth consecutive failure. On success the server time goes to the client
        /// as a UTC DateTime.
        /// </summary>
        private void handleGetServerTimeResponse(GetServerTimeResp resp)
        {
            if (!resp.wasSuccessful())
            {
                if (++serverTimeRetryCount > 3)
                {
                    LogError("Client[{0}] Faile To GetServerTime", m_strLoginName);
                }
                else
                {
                    sendGetServerTime();
                }
            }
            else
            {
                serverTimeRetryCount = 0;
                var timeRes = new GetServerTimeResponse();
                // The DateTimeOffset(DateTime) constructor takes a zero offset when resp.Time has
                // Kind Utc, and the local offset otherwise, so UtcDateTime depends on resp.Time's
                // Kind.
                var timeoffs = new DateTimeOffset(resp.Time);
                timeRes.ServerTime = timeoffs.UtcDateTime;
                this.SendDataJsonToNative(ClientSession, timeRes);
            }
        }

        /// <summary>
        /// Time zone text arrives in several numbered pieces. Returns false only while more pieces
        /// are expected, that is, after a successful non-final append. It returns true after a
        /// failure, after a rejected append, or after the last piece.
        /// </summary>
        private bool handleServerTimeZoneTextResponse(GetServerTimeZoneTextResp resp)
        {
            if (!resp.wasSuccessful())
            {
                if (++serverTimeZoneTextRetryCount > 3)
                {
                    LogError("Client[{0}] Faile To GetServerTimeZone", m_strLoginName);
                }
                else
                {
                    this.sendGetServerTimeZone();
                }
                return true;
            }
            else
            {
                // If AppendTimeZoneTextInfo rejects a piece, for example one with an unexpected
                // Seqnum, the exchange is treated as finished and the collection is not completed.
                if (!(TimeZoneInfoCollection.Instance.AppendTimeZoneTextInfo(resp.Seqnum, resp.Text)))
                    return true;

                if (resp.IsLast)
                {
                    if (resp.wasSuccessful())
                    {
                        TimeZoneInfoCollection.Instance.CompleteTimeZoneTextInfo();
                        // The retry counter is reset only once the whole text is complete, not
                        // after each successful piece.
                        serverTimeZoneTextRetryCount = 0;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called by the retry branch of handleServerTimeZoneTextResponse to request the text
        /// again.
        /// </summary>
        private void sendGetServerTimeZone()
        {
            var rqst = new GetServerTimeZoneTextRqst(3);

            this.SendDataToServer(rqst);
        }
        #endregion

        /// <summary>
        /// Stamps the shared quote table with the current session's client ID and queues one field.
        /// Setting _signalSendMsgToClient wakes whatever waits on it to send the queued fields.
        /// </summary>
        public void AddFieldToQuoteTable(string symbol, string id, string value)
        {
            this._quoteNotifyTable._ClientID = ClientSession.ClientID;
            this._quoteNotifyTable.Add(symbol, id, value);
            this._signalSendMsgToClient.Set();
        }


        /// <summary>
        /// Used both by the retry branch of handleGetServerTime and by ProcessGetServerTime.
        /// </summary>
        private void sendGetServerTime()
        {
            var rqst = new GetServerTimeRqst(6);
            this.SendDataToServer(rqst);
        }

        /// <summary>
        /// Handles a batch of field updates for one instrument. The symbol is taken from the first
        /// element only, and every entry is queued under that symbol. The whole batch is dropped if
        /// the first element is null or that instrument is stale.
        /// </summary>
        private void baseInst__eOnNotifyFieldChange(InstFieldUpdate[] fieldUpdate)
        {
            BitArray bSymbol = new BitArray(8), b2 = new BitArray(8);
            var notify = new NotifyQuoteSymbol();

            if (fieldUpdate[0] != null)
            {
                notify.Symbol = fieldUpdate[0].Symbol;
                var inst = instCollection.FindSymbol(notify.Symbol);
                if (inst.IsStale)
                    return;
            }
            else
                return;

            for (var i = 0; i < fieldUpdate.Length; i++)
            {
                string fieldValue = "";
                int fieldId = 0;

                b2.SetAll(false);
                bSymbol.SetAll(false);

                if (fieldUpdate[i] != null)
                {
                    // Field names missing from FieldIDDic keep fieldId 0, so they are queued under
                    // "000".
                    if (InstField.FieldIDDic.ContainsKey(fieldUpdate[i].InstrumentField.InvariantName))
                    {
                        fieldId = InstField.FieldIDDic[fieldUpdate[i].InstrumentField.InvariantName];
                    }
                    fieldValue = fieldUpdate[i].FieldUpdate.ToString();

                    // A "Gap" value is sent as a single NUL character instead of the word.
                    if (fieldValue == "Gap")
                    {
                        fieldValue = "\0";
                    }
                    _quoteNotifyTable._ClientID = ClientSession.ClientID;
                    // The field ID is zero-padded to three digits, so ID 7 becomes "007" and ID
                    // 123 stays "123".
                    _quoteNotifyTable.Add(notify.Symbol, fieldId.ToString("000"), fieldValue);
                    _signalSendMsgToClient.Set();
                }
            }
        }

        /// <summary>
        /// The result goes into the response field and is not returned. Chunks for one request are
        /// collected in requestMap until the final chunk arrives, then joined in arrival order. A
        /// failed chunk, or any exception, discards what was collected and sets a failed
        /// ClientDataResponse.
        /// </summary>
        private void OnCDResponse(ClientDataResp resp)
        {
            BaseClientDataRqst rqst = null;

            try
            {
                rqst = (BaseClientDataRqst)resp.Rqst;
                if (!resp.wasSuccessful())
                {
                    // Removing the request drops any chunks already buffered for it, so a later
                    // retry starts from an empty list.
                    requestMap.Remove(rqst);
                    response = new ClientDataResponse(false);
                    return;
                }

                // Only message types that carry response data buffer their chunks. Other types
                // reach the final step with data still null.
                if (rqst.getClientDataMsgType().HasResponseData())
                {
                    if (!requestMap.ContainsKey(rqst))
                    {
                        requestMap.Add(rqst, new List<ClientDataResp>());
                    }
                    requestMap[rqst].Add(resp);
                }

                if (resp.isFinal())
                {
                    byte[] data = null;

                    if (rqst.getClientDataMsgType().HasResponseData())
                    {
                        // Two passes: the first totals the chunk lengths so the array can be sized
                        // exactly. For example, chunks of 3 and 5 bytes give size 8, with bytes
                        // 0-2 from the first chunk and 3-7 from the second.
                        int size = 0;
                        foreach (ClientDataResp r in requestMap[rqst])
                        {
                            size += r.Data.Length;
                        }

                        data = new byte[size];
                        int j = 0;

                        foreach (ClientDataResp tempClientDataResp in requestMap[rqst])
                        {
                            byte[] d = tempClientDataResp.Data;

                            for (int i = 0; i < d.Length; i++)
                            {
                                data[j++] = d[i];
                            }
                        }
                        requestMap.Remove(rqst);
                    }

                    // For file-info message types the result comes from the attributes of the
                    // final chunk only, and any buffered data is ignored.
                    if (rqst.getClientDataMsgType().HasFileInfo())
                        response = new ClientDataResponse(resp.fileExists(), resp.isDirectory(),
                            resp.modDateLow(), resp.modDateHigh(), resp.fileSize());
                    else
                        response = new ClientDataResponse(data);
                }
            }
            catch (Exception)
            {
                response = new ClientDataResponse(false);
            }
        }

        #region Thai News
        /// <summary>
        /// Returns true in every case except a headline response with no headlines, where the
        /// result is the response's SignalBit.
        /// </summary>
        internal bool HandleThaiNewsResponse(BaseServerSynchResp resp)
        {
            var rqst = resp.Rqst as ThaiNewsRqst;
            var thaiNewsHandler = rqst.ThaiNewsHandler;

            if (!resp.wasSuccessful())
            {
                if (rqst != null && thaiNewsHandler != null)
                {
                    // Per the inline constant name, a failed open-service request resets the
                    // handler's TQClientID to -1.
                    if (rqst.TQMsg.getMessageType() == 1/*TQNewsMessageBase.MESSAGEID_OPEN_SERVICE_v2*/)
                    {
                        thaiNewsHandler.TQClientID = -1;
                    }
                }
                return true;
            }

            if (thaiNewsHandler != null)
            {
                var respThaiNewsResp = (ThaiNewsResp)resp;

                // IsSupportSymbolInHeadline is passed to the parser, and the open-service branch
                // below updates it, so that branch changes how later news messages are parsed.
                var msg = TQNewsMessageBase.factory(respThaiNewsResp.getResponseData(), IsSupportSymbolInHeadline);

                if (msg.getMessageType() == 2/*TQNewsMessageBase.MESSAGEID_OPEN_SERVVICE_RESP_v2*/)
                {
                    var openResp = (TQOpenServiceResp)msg;

                    thaiNewsHandler.TQClientID = openResp.ClientID;

                    NewsClientID = openResp.ClientID;
                    DownloadURL = openResp.DownloadURL;
                    QueryList = openResp.QueryList;
                    OpenWebKeyword = openResp.OpenWebKeyword;


                    // Symbols in headlines are enabled only when the adapter info contains
                    // IsSymbolInHeadlineReturn with the value "1". Empty info, a parse failure
                    // (null dictionary), a missing key or any other value disables them.
                    if (!string.IsNullOrEmpty(openResp.JACCAdapterInfo))
                    {
                        var dicInfo = GetJACCAdapterInfo(openResp.JACCAdapterInfo);
                        if (dicInfo != null && dicInfo.ContainsKey("IsSymbolInHeadlineReturn"))
                        {
                            var value = dicInfo["IsSymbolInHeadlineReturn"];
                            if (value == "1")
                                IsSupportSymbolInHeadline = true;
                            else
                                IsSupportSymbolInHeadline = false;
                        }
                        else
                            IsSupportSymbolInHeadline = false;
                    }
                    else
                    {
                        IsSupportSymbolInHeadline = false;
                    }
                    newsOpenServiceState = NewsOpenServiceState.Opening;
                    var thairesp = new OpenNewsServiceResponse();
                    thairesp.ErrorCode = 0;
                    thairesp.DownloadURL = this.DownloadURL;
                    newsOpenServiceState = NewsOpenServiceState.Opened;
                    this.SendDataJsonToNative(ClientSession, thairesp);
                }
                else if (msg.getMessageType() == 7/*TQNewsMessageBase.MESSAGEID_HEADLINE_RESP_V2*/)
                {
                    LogInfo("News Headline Response for client [{0}]", m_strLoginName);
                    var headlineResp = (TQHeadlineReturn)msg;
                    // A non-zero error code is handed to InvalidHeadlineRequest and nothing more
                    // is sent from here.
                    if (headlineResp.ErrorCode != 0)
                    {
                        this.InvalidHeadlineRequest(headlineResp);
                        return true;
                    }
                    var thairesp = new HeadlineResponse();
                    thairesp.ClientSessionID = this.ClientSession.ClientID;
                    thairesp.ErrorCode = headlineResp.ErrorCode;
                    thairesp.IsAlert = headlineResp.IsAlert;
                    thairesp.SessionID = headlineResp.SessionID;
                    thairesp.TurnAround = headlineResp.QueryID;
                    thairesp.Flag = headlineResp.Flag;

                    if (((TQHeadlineReturn)msg).Headlines != null && ((TQHeadlineReturn)msg).Headlines.Count > 0)
                    {
                        thairesp.Count = headlineResp.Headlines.Count;
                        thairesp.News = new List<HeadlineProperty>();
                        HeadlineProperty globalnewsProperty;
                        for (int i = 0; i < headlineResp.Headlines.Count; i++)
                        {
                            globalnewsProperty = new HeadlineProperty();
                            // The binary news ID is turned into text by Byte2Hex so the client can
                            // use it as a string key.
                            globalnewsProperty.NewsID = this.Byte2Hex(headlineResp.Headlines[i].NewsID);
                            globalnewsProperty.Headline = headlineResp.Headlines[i].Headline;
                            globalnewsProperty.ProductCode = headlineResp.Headlines[i].Source;
                            globalnewsProperty.Symbol = headlineResp.Headlines[i].Symbol;
                            globalnewsProperty.Categories = headlineResp.Headlines[i].Categories;
                            globalnewsProperty.Keywords = headlineResp.Headlines[i].Keywords;
                            globalnewsProperty.DisplayTime = GetDateFromTime_T(headlineResp.Headlines[i].DisplayTime);
                            // The round trip through a zero-offset DateTimeOffset keeps the clock
                            // value from GetDateFromTime_T and returns it with
                            // DateTimeKind.Unspecified.
                            var dt = new DateTimeOffset(globalnewsProperty.DisplayTime, new TimeSpan(0));
                            globalnewsProperty.DisplayTime = dt.DateTime;

                            thairesp.News.Add(globalnewsProperty);
                        }
                        this.SendDataJsonToNative(ClientSession, thairesp);
                        return true;
                    }
                    else
                    {
                        // With no headlines, the client still gets the header fields, but Count
                        // and News are left unset.
                        this.SendDataJsonToNative(this.ClientSession, thairesp);
                    }
                }
                else if (msg.getMessageType() == 10/*TQNewsMessageBase.MESSAGEID_STORY_RESP_v2*/)
                {
                    var storyResp = (TQStoryResp)msg;
                    var thairesp = new StoryResponse();
                    thairesp.ClientSessionID = this.ClientSession.ClientID;
                    thairesp.SessionID = storyResp.SessionID;
                    thairesp.TurnAround = storyResp.QueryID;
                    thairesp.ErrorCode = storyResp.ErrorCode;
                    thairesp.HeadlineText = storyResp.Headline;
                    // Marker characters are inserted into the headline at the hilite positions
                    // before the non-breaking spaces are removed, as is also done for the story.
                    this.ReplaceHiliteText(ref thairesp.HeadlineText, storyResp.HilitesHeadline);
                    thairesp.HeadlineText = thairesp.HeadlineText.Replace("\u00A0", "");
                    thairesp.ProductName = storyResp.Source;
                    thairesp.StoryText = storyResp.Story;
                    thairesp.Symbol = storyResp.Symbol;
                    thairesp.Categories = storyResp.Categories;
                    thairesp.Keywords = storyResp.Keywords;
                    // The download tag is searched on a copy with non-breaking spaces removed and
                    // before any hilite markers are inserted, so the markers cannot break the tag
                    // pattern.
                    this.FindDownloadTagInStory(thairesp.StoryText.Replace("\u00A0", ""), ref thairesp.DownloadFileSource, ref thairesp.DownloadFilename);
                    // The story is highlighted before the non-breaking spaces are removed, so the
                    // hilite positions apply to the text as sent.
                    this.ReplaceHiliteText(ref thairesp.StoryText, storyResp.HilitesStory);
                    thairesp.StoryText = thairesp.StoryText.Replace("\u00A0", "");

                    thairesp.IsUseFixedFont = storyResp.IsUseFixedFont;
                    thairesp.HeadlineDisplayTime = GetDateFromTime_T(storyResp.DisplayTime);
                    var dt = new DateTimeOffset(thairesp.HeadlineDisplayTime, new TimeSpan(0));
                    thairesp.HeadlineDisplayTime = dt.DateTime;

                    LogDebug("News Story Response for client [{0}], data [{1}]", m_strLoginName, thairesp.ToString());


                    this.SendDataJsonToNative(ClientSession, thairesp);
                }

                // Only headline responses with an empty list reach this line, because the error
                // and non-empty cases have already returned.
                if (msg.getMessageType() == 7/*TQNewsMessageBase.MESSAGEID_HEADLINE_RESP_V2*/)
                    return respThaiNewsResp.SignalBit;
            }

            return true;
        }

        /// <summary>
        /// Entries are separated by "&lt;:d:&gt;", and key and value by "&lt;:c:&gt;". For example,
        /// "A&lt;:c:&gt;1&lt;:d:&gt;B&lt;:c:&gt;2" gives {A: "1", B: "2"}. An entry that does not
        /// split into exactly two parts is skipped. A duplicate key or a null input throws, and the
        /// method then returns null.
        /// </summary>
        private Dictionary<string, string> GetJACCAdapterInfo(string strInfo)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();

                string[] arrInfo = strInfo.Split(new string[] { "<:d:>" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in arrInfo)
                {
                    string[] tmpArr = item.Split(new string[] { "<:c:>" }, StringSplitOptions.RemoveEmptyEntries);
                    if (tmpArr.Length == 2)
                        dic.Add(tmpArr[0], tmpArr[1]);
                }
                return dic;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private int ReplaceHiliteText(ref string str, List<TQHilite> HLList)
        {
            int i = 0;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int nStartPos = 0;
            int nStopPos = 0;
            sb.Append(str);
            for (i = 1; i <= HLList.Count; i++)
            {
                // If both marker strings have length 1, hilites at (2, len 3) and (10, len 4) give
                // start 2 and stop 6, then start 12 and stop 17.
                nStartPos = HLList[i - 1].Position + (i - 1) * (_strStartHighlight.Length + _strStopHilight.Length);
                nStopPos = nStartPos + HLList[i - 1].Length + _strStartHighlight.Length;
                // An out-of-range start returns before str is assigned, so all insertions already
                // made are discarded and the text stays unmarked.
                if (nStartPos > sb.Length)
                    return 0;
                sb.Insert(nStartPos, '\u0002');
                sb.Insert(nStopPos, '\u0003');
            }
            str = sb.ToString();   // update original
            return 0;
        }

        /// <summary>
        /// Looks for a tag of the form "--Type: name.ext--" running from the first "--" to the end
        /// of the story, where ext is doc, pdf or zip. The outputs stay null unless the whole tag
        /// matches.
        /// </summary>
        private void FindDownloadTagInStory(string story, ref String strDownloadFileSource, ref String strDownloadFilename)
        {
            strDownloadFileSource = null;
            strDownloadFilename = null;
            string pattern = @"^--(?<type>\w+): (?<filename>(\w+\.(doc|pdf|zip)))--";
            if (story != null)
            {
                if (story.Contains("--"))
                {
                    // The candidate runs from the first "--" to the end of the story, so a tag
                    // followed by any other text, or preceded by an earlier "--", is not found.
                    string str = story.Substring(story.IndexOf("--"));
                    if (str.StartsWith("--") && str.EndsWith("--") && str.Contains(":"))
                    {
                        var m = System.Text.RegularExpressions.Regex.Match(str, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (m.Success)
                        {
                            // For example, "--PDF: report.pdf--" has its dashes trimmed to "PDF:
                            // report.pdf" and is split on the colon, giving source "PDF" and
                            // filename "report.pdf".
                            str = str.TrimStart("-".ToCharArray());
                            str = str.TrimEnd("-".ToCharArray());
                            String[] arrStr = str.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            if (arrStr.Length == 2)
                            {
                                strDownloadFileSource = arrStr[0].Trim();
                                strDownloadFilename = arrStr[1].Trim();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region OnNoticeMessage
        /// <summary>
        /// Dispatches a server notice by its runtime type. Contract and fund updates go to the
        /// chart handler. Alerts, forced logout, Thai news headlines, fixed-format pages, blackbox
        /// and XTicker notices are forwarded. Historical, symbol change, news, time set and object
        /// notices are ignored, and unknown types are logged.
        /// </summary>
        private void HandleNotice(string strLoginName, AM.SelreVel.Core.Msg.asapNotice.BaseServerNotice melneRag)
        {
            #region Chart

            if (melneRag is ContractUpdateNotice)
            {
                AspenChart.HandleAspenChartMsgWSAndNative(ClientSession, melneRag);
                // Contract updates also go to the quote-side handler, but only when
                // AspenQuote.UseActualShare is false.
                if (!AspenQuote.UseActualShare)
                    HandleContractUpdateNotice((ContractUpdateNotice)melneRag);
            }
            else if (melneRag is FlexContractUpdateNotice)
            {
                AspenChart.HandleAspenChartMsgWSAndNative(ClientSession, melneRag);
                if (!AspenQuote.UseActualShare)
                    HandleFlexContractUpdateNotice((FlexContractUpdateNotice)melneRag);
            }
            #endregion
            else if (melneRag is AlertNotice)
            {
                Console.WriteLine("AlertNotice");
                var alert = (AlertNotice)melneRag;

                // Alerts whose text is empty or only whitespace produce no message.
                if (alert.Text == "")
                {
                    return;
                }

                if (!string.IsNullOrEmpty(alert.Text.Trim()))
                {
                    var redAlertMessage = new RedAlertMessage();
                    redAlertMessage.Handle = alert.Handle;
                    redAlertMessage.Text = alert.Text;
                    redAlertMessage.BrushForeGround = alert.BrushForeGround;
                    redAlertMessage.BrushBackGround = alert.BrushBackGround;
                    redAlertMessage.Timeout = alert.Timeout;
                    redAlertMessage.Erase = alert.Erase;

                    this.SendDataJsonToNative(ClientSession, redAlertMessage);
                }
            }
            else if (melneRag is ClosureNotice)//forceLogout
            {
                LogInfo("Force logout Client[{0}]", strLoginName);
                var response = new LogoutRequest();
                // The client is told it was logged out. _iskickByServer records that the server
                // ended the session, and the news service is marked closed.
                response.LogoutCode = "-1";
                response.LogoutMessage = "Logged is elsewhere";

                this.SendDataJsonToNative(ClientSession, response);

                _iskickByServer = true;
                newsOpenServiceState = NewsOpenServiceState.Closed;
            }
            else if (melneRag is HistoricalUpdateNotice)
            {
                return;
            }
            else if (melneRag is SymbolChangeNotice)
            {
                return;
            }
            else if (melneRag is NewsNotice || melneRag is NewsDeleteNotice || melneRag is NewsNotifyNotice)
            {
                return;
            }
            else if (melneRag is ThaiNewsNotice)
            {
                HandleThaiNewsNotice((ThaiNewsNotice)melneRag);
            }
            else if (melneRag is TimeSetNotice)
            {
                return;
            }
            else if (melneRag is FixedFormatNotice)
            {
                var ffn = (FixedFormatNotice)melneRag;
                var ffres = new FFNotice();
                ffres.PageID = ffn.Page;
                ffres.PageType = ffn.PageType.ToString();
                this.SendDataJsonToNative(ClientSession, ffres);
            }
            else if (melneRag is ObjectNotice)
            {
                return;
            }
            else if (melneRag is FundNotice)
            {
                AspenChart.HandleAspenChartMsgWSAndNative(ClientSession, melneRag);
                HandleFundNotice(melneRag as FundNotice);
            }
            else if (melneRag is BlackboxNotice)
            {
                HandleBlackboxNotice((BlackboxNotice)melneRag);
            }
            else if (melneRag is XTickerNotice)
            {
                HandleXTickerNotice(melneRag as XTickerNotice);
            }
            else
                LogError("Unhandled notice:" + melneRag);
        }

        /// <summary>
        /// Matches the response to its QMacroBuilder by the original request. Returns true when the
        /// request is unknown or its lookup is complete, and false on failure or while the builder
        /// still expects more parts. Finished or failed requests are removed from qMacroSet.
        /// </summary>
        internal bool HandleQMacroResponse(QMacroResp resp)
        {
            QMacrosRqst rqst = (QMacrosRqst)resp.Rqst;
            QMacroBuilder builder = null;
            var jqmacroRes = new GetSymbolResponse();

            if (qMacroSet.ContainsKey(rqst))
            {
                builder = qMacroSet[rqst];
            }

            if (builder == null)
            {
                if (resp.wasSuccessful())
                {
                }
                return true;
            }

            if (!resp.wasSuccessful())
            {
                qMacroSet.Remove(rqst);

                jqmacroRes.ErrorCode = -1;
                jqmacroRes.ErrorMessage = "Symbol not found";
                jqmacroRes.LookupSymbol = rqst.MacroSymbol;
                // Even on failure, the client gets whatever symbols the builder had gathered so
                // far.
                jqmacroRes.Symbols = builder.GetSymbolList();

                this.SendDataJsonToNative(ClientSession, jqmacroRes);
                return false;
            }
            else
            {
                // AddData returns true once the builder has all the parts it needs. Only then is a
                // result sent and the entry removed.
                if (builder.AddData(resp))
                {
                    if (builder.IsOptList)
                    {
                        var optList = builder.GetOptList();
                        List<string> optSymList = new List<string>(optList.Count);

                        foreach (QMacroOptList option in optList)
                        {
                            optSymList.Add(option.Symbol);
                        }
                    }
                    else
                    {
                        jqmacroRes.ErrorCode = 0;
                        jqmacroRes.ErrorMessage = "Valid";
                        jqmacroRes.LookupSymbol = rqst.MacroSymbol;
                        jqmacroRes.Symbols = builder.GetSymbolList();

                        this.SendDataJsonToNative(ClientSession, jqmacroRes);
                    }

                    qMacroSet.Remove(rqst);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Converts a pushed news headline into a one-item HeadlineResponse marked IsAlert. Other
        /// Thai news message types are ignored.
        /// </summary>
        internal void HandleThaiNewsNotice(ThaiNewsNotice notice)
        {
            var thaiMessage = TQNewsMessageBase.factory(notice.getNoticeData(), IsSupportSymbolInHeadline);
            var thaiHeadlineNotice = thaiMessage as TQHeadlineNotice;

            HeadlineResponse response = null;
            HeadlineProperty globalnewsProperty = null;

            if (thaiHeadlineNotice != null)
            {
                var clientId = thaiHeadlineNotice.ClientID;
                response = new HeadlineResponse();
                response.ClientSessionID = ClientSession.ClientID;
                response.Count = 1;
                response.ErrorCode = 0;
                response.IsAlert = true;
                response.SessionID = thaiHeadlineNotice.SessionID;
                response.TurnAround = thaiHeadlineNotice.QueryID;
                response.Flag = thaiHeadlineNotice.Flag;

                response.News = new List<HeadlineProperty>();

                globalnewsProperty = new HeadlineProperty();
                globalnewsProperty.NewsID = Byte2Hex(thaiHeadlineNotice.Headline.NewsID);
                globalnewsProperty.DisplayTime = GetDateFromTime_T(thaiHeadlineNotice.Headline.DisplayTime);
                var dt = new DateTimeOffset(globalnewsProperty.DisplayTime, new TimeSpan(0));
                globalnewsProperty.DisplayTime = dt.DateTime;
                // The headline text is whatever follows the first '>', trimmed, so "<x> Rates up"
                // becomes "Rates up". Without a '>', Headline is left unset.
                var headlineIndex = thaiHeadlineNotice.Headline.Headline.IndexOf('>');
                if (headlineIndex > -1)
                {
                    globalnewsProperty.Headline = thaiHeadlineNotice.Headline.Headline.Substring(headlineIndex + 1).Trim();
                }

                globalnewsProperty.ProductCode = thaiHeadlineNotice.Headline.Source;
                globalnewsProperty.Symbol = thaiHeadlineNotice.Headline.Symbol;
                globalnewsProperty.Categories = thaiHeadlineNotice.Headline.Categories;
                globalnewsProperty.Keywords = thaiHeadlineNotice.Headline.Keywords;
                response.News.Add(globalnewsProperty);
                this.SendDataJsonToNative(ClientSession, response);
            }
        }
        #endregion
        /// <summary>
        /// The heartbeat goes through the normal send path, so it is counted and logged like any
        /// other request.
        /// </summary>
        public bool SendHBRequest()
        {
            return SendDataToServer(_hb); ;
        }

        /// <summary>
        /// Every request sent to the server goes through here. The packet and byte counters are
        /// static fields on velritix.Form1, shared by all handlers, and are copied into this
        /// session's fields and reported through _eOnStatuslog before sending. Returns false when
        /// there is no ServerSocket (the counters are still updated), otherwise the socket's
        /// result.
        /// </summary>
        public bool SendDataToServer(MelneRag msg)
        {
            if (msg is GetExchangeInfoRqst)
            {
                Console.WriteLine("XXXXX");
            }
            LogDebug("Client[{0}], send data to server ...  ArgMsg: {1}", m_strLoginName, msg.GetType().Name);

            velritix.Form1._WSPacketCounter++;
            velritix.Form1._WSLengthCounter = velritix.Form1._WSLengthCounter + msg.Bytes.Length;
            BytesSent = velritix.Form1._WSLengthCounter;
            _packetWSASent = velritix.Form1._WSPacketCounter;
            _eOnStatuslog("WS", BytesSent, _packetWSASent);




            // A follow-up file-write request reuses the Seqnum of its initial request, so the
            // server can tie all parts of one write together.
            if ((msg is ClientDataWriteFileRqst) && ((ClientDataWriteFileRqst)msg).InitRqst != null)
            {
                ClientDataWriteFileRqst rqst = (ClientDataWriteFileRqst)msg;
                rqst.Seqnum = rqst.InitRqst.Seqnum;
                Console.WriteLine(string.Format("=====Request SeqNum: {0}=====", rqst.Seqnum));
            }
            else if (msg is BaseClientSynchRqst)
            {
                // Synchronous requests for service 145 keep the Seqnum they already have. All
                // others get a new one from _seqNumHandler. Both kinds start their timer via
                // CheckSetTimer before sending.
                if (((BaseClientSynchRqst)msg).Service == 145)
                {
                    BaseClientSynchRqst rqst = (BaseClientSynchRqst)msg;
                    Console.WriteLine(string.Format("=====Request SeqNum: {0}=====", rqst.Seqnum));
                    rqst.CheckSetTimer();
                }
                else
                {
                    BaseClientSynchRqst rqst = (BaseClientSynchRqst)msg;
                    var seqnum = _seqNumHandler.addNewSeqNum(rqst);
                    Console.WriteLine(string.Format("=====Request SeqNum: {0}=====", seqnum));
                    rqst.CheckSetTimer();
                }
            }

            if (ServerSocket != null)
            {
                return ServerSocket.SendMessage(msg.Bytes);
            }
            else
            {

                return false;
            }
        }
        public void ProcessLogout(LogoutRequest serverInfoReq)
        {
            var rqst = new AM.SelreVel.Core.Msg.ClientCloseSSL();
            SendDataToServer(rqst);
        }
        public void ProcessGetServerTime(GetServerTimeRequest serverTimeReq)
        {
            this.sendGetServerTime();
        }

        /// <summary>
        /// Builds a BlackboxRqst from a client request and sends it. Chunks that share a RequestID
        /// share one sequence number. Errors are logged with the service type and data, and not
        /// rethrown.
        /// </summary>
        public void ProcessBlackbox(BlackboxRequest blackboxRqst, bool isWorkerThread = false)
        {
            try
            {
                // BitArray.CopyTo packs bit 0 into the lowest bit, so the flag byte is 1 for
                // last-only, 2 for compress-only and 3 for both. It is written into byte 5 of the
                // encoded request.
                var bs = new BitArray(8);
                bs[0] = blackboxRqst.IsLast;
                bs[1] = blackboxRqst.IsCompress;
                byte[] inputData = new byte[1];
                bs.CopyTo(inputData, 0);

                // A chunk without a RequestID is dropped unless it is the last one.
                if (blackboxRqst.RequestID == null && !blackboxRqst.IsLast)
                    return;

                if (blackboxRqst.IsCompress)
                {
                    // The UTF-8 bytes are reread as Windows-1252 so that each byte becomes one
                    // character for the LZW encoder. The encoded bytes are mapped back to a string
                    // the same way.
                    byte[] tempDataByte = System.Text.Encoding.UTF8.GetBytes(blackboxRqst.Data);
                    string newString = System.Text.Encoding.GetEncoding(1252).GetString(tempDataByte);
                    byte[] tempDataByteConvert = LZWEncoder.EncodeToByteList(newString);
                    blackboxRqst.Data = System.Text.Encoding.GetEncoding(1252).GetString(tempDataByteConvert);
                }

                var bbRqst = new BlackboxRqst(blackboxRqst.Data.ToString(), blackboxRqst.TypeOfService);
                bbRqst.RequestID = blackboxRqst.RequestID;
                bbRqst.Bytes[5] = inputData[0];

                // Without a RequestID every request gets a fresh sequence number. With one, the
                // first chunk creates and stores it in _TableBBMultipleSeqRequest and later chunks
                // reuse it.
                if (bbRqst.RequestID == null)
                {
                    bbRqst.Seqnum = GenerateSeqNumForBlackbox(bbRqst);
                }
                else if (!_TableBBMultipleSeqRequest.ContainsKey(bbRqst.RequestID))
                {
                    var seqnum = GenerateSeqNumForBlackbox(bbRqst);
                    _TableBBMultipleSeqRequest.Add(bbRqst.RequestID, seqnum);
                    bbRqst.Seqnum = seqnum;
                }
                else
                {
                    bbRqst.Seqnum = _TableBBMultipleSeqRequest[bbRqst.RequestID];
                }

                SendDataToServer(bbRqst);
            }
            catch (Exception)
            {
                LogError(string.Format("Process Blackbox Request Error : {0} ,Data : {1}", blackboxRqst.TypeOfService, blackboxRqst.Data));
            }
        }
    }
}
