/*
 * Logs a client in to the server over a CClientSocket and then routes every message the server
 * sends back. Authentication wires the socket's events, sends a ValidateLongUserRqst registered
 * with _seqNumHandler, and on success binds the session, starts the receive loop and asks for
 * server information. socket__eReceive sorts each incoming message by type, and
 * HandleServerSynchResponse finds the request that produced a response by its sequence number. It
 * then rebuilds a typed response through ServerSynchRespFactory, passes it to the handler for that
 * request type, and clears the sequence number once the handler reports the exchange is finished.
 * Blackbox, web-admin and XTicker handlers turn server payloads into objects sent to the native
 * side through SendDataJsonToNative. Connection-down reports are serialized by a lock on this
 * instance and keyed on the socket's connection state ID, so each new state ID is reported at most
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using CommandLine;
using CommandLine.Text;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.Util;
using AM.SelreVel.Core.API.XTicker;
using System.ComponentModel;
using System.Drawing;
using SelreVel.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using mellaRex;
using BrareLor;
using System.Data;
using CefSharp;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using ELNODOR.ChartAdapter;
using velritix;
using asapClientRqst = AM.SelreVel.Core.Msg.asapClientRqst;
using asapServerResp = AM.SelreVel.Core.Msg.asapServerResp;
using asapNotice = AM.SelreVel.Core.Msg.asapNotice;

namespace mellaRex
{
    public partial class ServerHandler
    {
        /// <summary>
        /// Returns 0 on success, including the empty-login path. It returns -2 for service codes
        /// 117 or 101, -1 for 115, and the server's ServiceRetCode for any other rejected login. It
        /// returns -3 when the connection cannot be opened, when the send/wait call fails, or when
        /// an exception happens before a response was parsed; if one was parsed, its ServiceRetCode
        /// is returned instead.
        /// </summary>
        public int Authentication()
        {
            AM.SelreVel.Core.Msg.ClientOpenSSL so = new AM.SelreVel.Core.Msg.ClientOpenSSL(_sesId);
            AM.SelreVel.Core.Msg.asapClientRqst.ValidateLongUserRqst sreq = null;
            AM.SelreVel.Core.Msg.asapServerResp.ValidateResponse sresp = null;
            string emsg = null;
            byte[] reqBytes = so.Bytes;
            byte[] respBytes = null;
            try
            {
                LogInfo("Client[{0}] login...", m_strLoginName);
                LogDebug("Client login request [{0}]", m_platFormInfo);

                // A new socket is created on every call, and all its events are attached before
                // Connect so they are in place before any traffic or connection-down event can
                // arrive.
                ServerSocket = new CClientSocket(m_strLoginName);

                ServerSocket._eReceive += new OnReceive(this.socket__eReceive);
                ServerSocket._eConnectionDown += new OnConnectionDown(this.ServerSocket__eConnectionDown);
                ServerSocket._eLogInfoNative += new OnLogInfoNative(LogInfo);
                ServerSocket._eLogErrorNative += new OnLogErrorNative(LogError);
                ServerSocket._eLogDebugNative += new OnLogDebugNative(LogDebug);
                ServerSocket._eOnSendMailConnectServerError += new OnSendMailConnectServerError(SendMailConnectJaccError);

                // Config.BeltaLia is the fallback address when no server address was set; the same
                // choice is repeated in the failure log below.
                if (ServerSocket.Connect(
                    m_strServerAddress == null ? Config.BeltaLia : m_strServerAddress,
                    ref emsg)
                    )
                {
                    Int32 reqSeqNumberIndex = 0;

                    // An empty login name skips validation entirely: the session is bound, the
                    // receive loop starts and 0 is returned without sending any request.
                    if (m_strLoginName == "")
                    {
                        ServerSocket.Session = this.ClientSession;
                        ServerSocket.BeginReceiveMessage();
                        return 0;
                    }

                    // Without a Server_Url the short constructor is used; otherwise the server
                    // URL, the literal "OA" and the socket's local IP address are sent as well.
                    if (m_platFormInfo.Server_Url == null)
                        sreq = new AM.SelreVel.Core.Msg.asapClientRqst.ValidateLongUserRqst(
                                m_strLoginName, m_strPassword, m_strNewPassword, 2
                                );
                    else
                        sreq = new AM.SelreVel.Core.Msg.asapClientRqst.ValidateLongUserRqst(
                                m_strLoginName, m_strPassword, m_strNewPassword, 2,
                                m_platFormInfo.Server_Url, "OA", ServerSocket.LocalIPAddr
                                );


                    reqBytes = sreq.Bytes;

                    // The request is registered with the sequence-number handler before sending,
                    // and the returned index is what gets cleared once the blocking call returns a
                    // response.
                    asapClientRqst.BaseClientSynchRqst clientSynchRequest = sreq;

                    //add new sequence number to a list of send sequence numbers
                    reqSeqNumberIndex = _seqNumHandler.addNewSeqNum(clientSynchRequest);


                    // This call blocks until the response bytes arrive or it fails. A false result
                    // skips to the socket close below and ends in the -3 return after the try
                    // block.
                    if (ServerSocket.SendMessageAndWaitForResponseData(reqBytes, out respBytes))
                    {
                        // The news service state is reset to Closed as soon as any validation
                        // response arrives, whether or not the login succeeded.
                        newsOpenServiceState = NewsOpenServiceState.Closed;
                        //remove the sequence number from the list of send sequence numbers
                        _seqNumHandler.clearSeqNum(reqSeqNumberIndex);
                        sresp = new AM.SelreVel.Core.Msg.asapServerResp.ValidateResponse(respBytes);
                        if (sresp.wasSuccessful())
                        {
                            if (this.ClientSession != null)
                            {
                                AspenChart.InitAspenChartInstance(this, sresp);
                            }
                            Profile = sresp.ProfileLabel;
                            FeatureBit = sresp.FeatureBits;
                            // The session must be attached before PreProcessLocalDatabase, which
                            // reads it back from ServerSocket.Session, and before the receive loop
                            // starts delivering messages.
                            ServerSocket.Session = this.ClientSession;
                            if (EnableTSE)
                                AspenChart.PreProcessLocalDatabase(ServerSocket.Session);
                            // The receive loop is started before waiting for the chart client to
                            // become ready. The GetServerInfoRqst sent next is answered
                            // asynchronously through HandleServerSynchResponse, which stores the
                            // server time and name.
                            ServerSocket.BeginReceiveMessage();
                            this.ClientSession.AspenChartClient.WaitForConStateReady();
                            LogInfo("Client[{0}] login success", m_strLoginName);
                            //Get ServerTime
                            AM.SelreVel.Core.Msg.asapClientRqst.GetServerInfoRqst req = new AM.SelreVel.Core.Msg.asapClientRqst.GetServerInfoRqst(2);
                            SendDataToServer(req);
                            return 0;   // success            
                        }
                        // close socket
                        try { if (ServerSocket.Connected) ServerSocket.Close(); } catch (Exception ind) { };
                        if (sresp.ServiceRetCode == 117 || sresp.ServiceRetCode == 101)
                        {
                            LogError("Client[{0}] login failed", m_strLoginName);
                            return -2;
                        }
                        else if (sresp.ServiceRetCode == 115)
                        {
                            LogError("Client[{0}] Cannot connect Server", m_strLoginName);
                            return -1;
                        }
                        else
                        {
                            LogError("Client[{0}] Service in Server Error", m_strLoginName);
                            return sresp.ServiceRetCode;
                        }
                    }
                    // close socket
                    try { if (ServerSocket.Connected) ServerSocket.Close(); } catch (Exception ind) { };
                }
                else
                {
                    // Connect failed: the socket is closed and the effective address (explicit or
                    // Config.BeltaLia) is logged together with the error text filled in by
                    // Connect.
                    if (ServerSocket != null)
                        ServerSocket.Close();
                    LogError("Client[{0}] Cannot Connect to WSA[{2}]: {1}", m_strLoginName, emsg, m_strServerAddress == null ? Config.BeltaLia : m_strServerAddress);
                    return -3;
                }
            }
            catch (Exception ec)
            {
                LogError("Authentication: {0}", ec.ToString());
            }
            finally
            {
            }
            // Only reached after an exception or a failed send: a parsed response still yields its
            // service code, otherwise the connection is treated as unreachable (-3).
            if (sresp != null)
            {
                LogError("Client[{0}] Service in Server Error", m_strLoginName);
                return sresp.ServiceRetCode;
            }
            else
            {
                LogError("Client[{0}] Cannot Connect WSA", m_strLoginName);
                return -3;
            }
        }

        /// <summary>
        /// Builds a TSNS.SubscribeMessage describing this device and user and serializes it to
        /// JSON. It then sends it as a single, uncompressed blackbox request of type
        /// Config.BB_TSS_CODE through the session's server. Serialization failure (a null result)
        /// makes the method return silently without sending anything.
        /// </summary>
        public void SendDesktopSubscribeNotificationMessage(ClientSession cs, LoginRequest loginReq)
        {
            string Metadata = null;
            string emsg = null;
            TSNS.SubscribeMessage smsg = new TSNS.SubscribeMessage();
            smsg.ServiceID = Config.TWP_ServiceID;
            smsg.GroupID = Config.TWP_GroupID;
            smsg.DeviceName = System.Environment.MachineName;
            smsg.DeviceTokenID = Form1.APPID;
            smsg.OSVersion = Environment.OSVersion.Version.ToString();
            smsg.OSName = "Windows";
            smsg.Username = cs.LoginName;
            smsg.ServerName = cs.ServerName ;

            // Built-in metadata always wins. For example, a login request carrying DeviceType
            // "Tablet" keeps "PC", while an extra key such as "Locale" is added alongside the
            // built-in ones.
            Dictionary<string, string> mdData = new Dictionary<string, string> {
					    {"AppName",  Form1._AppName} ,
					    {"AppVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString()} ,
					    {"AppPath", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)} ,
					    {"AGChartVersion", AGChartInfo.GetVersion() } ,
					    {"ScreenResolution", string.Format("{0}x{1}", System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)},
					    {"IPAddress", cs.DeviceEndPoint()},
					    {"DeviceType", "PC"}
					};
            if (loginReq != null  && loginReq.MetaData != null)
            {
                foreach (var data in loginReq.MetaData)
                {
                    if (!mdData.ContainsKey(data.Key))
                    {
                        mdData.Add(data.Key, data.Value);
                    }
                }
            }
            
            // The merged metadata is embedded as a JSON string inside the message, so the outer
            // serialization below encodes it a second time as a string value.
            Metadata = JsonConvert.SerializeObject(mdData);
            smsg.MetaData = Metadata;

            // Metadata is reused here to hold the whole serialized message, not just the metadata.
            Metadata = TSNS.JSONTools.ObjectToJSON(smsg, ref emsg);
            if (Metadata == null)
                return;
            BlackboxRequest request = new BlackboxRequest();
            request.IsLast = true;
            // The "N" format gives 32 hex digits with no hyphens, producing a fresh ID for each
            // subscription request.
            request.RequestID = Guid.NewGuid().ToString("N");
            request.IsCompress = false;
            request.TypeOfService = Config.BB_TSS_CODE;
            request.ClientSessionID = cs.ClientID;
            request.Data = Metadata;
            cs.Server.ProcessBlackbox(request, false);
        }

        public void ConnectedServer(string connectedIP)
       {
       }
        /// <summary>
        /// Relays the socket's _eOnSendMailConnectServerError event, wired in Authentication, to
        /// this handler's own _eOnSendMailConncetJaccError subscribers.
        /// </summary>
        public void SendMailConnectJaccError(String serverIP)
        {
            _eOnSendMailConncetJaccError(serverIP);
        }

        /// <summary>
        /// Handles the socket's connection-down event. Nothing is reported after a kick by the
        /// server, while the socket is retrying login, or when this connection state ID was already
        /// reported. Otherwise the state ID is recorded, the chart layer is told, and an ErrorCode
        /// -1 "Connection Down" response goes to the native side.
        /// </summary>
        public void ServerSocket__eConnectionDown(string m_strLoginName)
        {
            // The lock and _strLastConnectionStateID are shared with CheckSocketConnection, so
            // whichever of the two sees a new state ID first reports the drop and the other stays
            // quiet.
            lock (this)
            {
                if (_iskickByServer)
                {
                    return;
                }
                else
                {
                    if (ServerSocket._isRetryLogging == false && this._strLastConnectionStateID != ServerSocket._strConnectionStateID)
                    {
                        this._strLastConnectionStateID = ServerSocket._strConnectionStateID;
                        ConnectionResponse conResp = new ConnectionResponse();
                        conResp.ErrorCode = -1;
                        conResp.Description = "Connection Down";
                        AspenChart.ProcessConnectionDown(clientSession);
                        SendDataJsonToNative(this.ClientSession, conResp);
                    }
                    else
                    {
                        return;

                    }
                }
            }
        }
        /// <summary>
        /// Reports the socket state to the native side: ErrorCode 0 when connected, and -2 "Session
        /// time out" when disconnected with IsSessionTimeout set. Otherwise it sends -1 "Connection
        /// Down" once per new connection state ID. Unlike the event handler, this path does not
        /// check the kick or retry flags.
        /// </summary>
        public void CheckSocketConnection(ClientSession cs,Boolean IsSessionTimeout)
        {
            if (ServerSocket.Connected)
            {
                ConnectionResponse conResp = new ConnectionResponse();
                conResp.ErrorCode = 0;
                conResp.Description = "Connected";
                SendDataJsonToNative(cs,conResp);
            }
            else
            {
                if (IsSessionTimeout)
                {
                    ConnectionResponse conResp = new ConnectionResponse();
                    conResp.ErrorCode = -2;
                    conResp.Description = "Session time out";
                    SendDataJsonToNative(cs, conResp);
                }
                else
                {
                    lock (this)
                    {
                        if (this._strLastConnectionStateID != ServerSocket._strConnectionStateID)
                        {
                            this._strLastConnectionStateID = ServerSocket._strConnectionStateID;
                            ConnectionResponse conResp = new ConnectionResponse();
                            conResp.ErrorCode = -1;
                            conResp.Description = "Connection Down";
                            SendDataJsonToNative(cs, conResp);
                        }
                    }
                }
            }
        }

        
        //wsa msg
        private void socket__eReceive(String strLoginName, MelneRag melneRag)
        {
            // Receive callback for every server message. It adds one packet and the message's byte
            // length to the running totals on Form1, copies those totals into this instance, and
            // reports them tagged "WR". It then dispatches on the message type, and the first
            // matching type check wins. Exceptions are logged and swallowed, so a bad message does
            // not propagate into the socket's receive path.
            try
            {
                
                Form1._WRPacketCounter++;
                Form1._WRLengthCounter += melneRag.Bytes.Length;
                this.BytesReceived = Form1._WRLengthCounter;
                this._packetWSAReceive = Form1._WRPacketCounter;
                _eOnStatuslog("WR", this.BytesReceived, this._packetWSAReceive);
                if (melneRag is asapNotice.BaseServerNotice)
                {
                    
                    HandleNotice(strLoginName, (asapNotice.BaseServerNotice)melneRag);
                    return;
                }
                else if (melneRag is BaseSSL)
                {
                    Console.WriteLine("BaseSSL");
                    return;
                }
                else if (melneRag is KeepAlive)
                {
                    // A server heartbeat is answered only toward the native side with a
                    // KeepAliveResponse; nothing is sent back to the server here.
                    KeepAliveResponse keepAliveResponse = new KeepAliveResponse();
                    SendDataJsonToNative(this.ClientSession, keepAliveResponse);
                    Console.WriteLine("KeepAlive");
                    LogDebug("Server send heartbeat to Client[{0}]", strLoginName);
                    return;
                }
                else if (melneRag is SocketClose)
                {
                    LogDebug("Aspen Socket Close for client [{0}]", m_strLoginName);
                    return;
                }
                else if (melneRag is asapServerResp.BaseServerSynchResp)
                {
                    HandleServerSynchResponse((asapServerResp.BaseServerSynchResp)melneRag);
                }
                else
                {
                    LogError("Unexpected message from server: ClientName[{0}] {1}", strLoginName, melneRag);
                }
            }
            catch (Exception e)
            {
                LogError("socket_eReceive: {0}", e.ToString());
            }
        }
        // Aspen Message
        private void HandleServerSynchResponse(asapServerResp.BaseServerSynchResp tempResp)
        {
            // A response with no registered request is forwarded to the chart layer when its
            // sequence number is at or above _seqNumHandler.MaxSeqNo. Any other unmatched response
            // is logged and dropped.
            int respSequenceNum = tempResp.Seqnum;
            String respTypeClass = tempResp.GetType().Name;

            asapClientRqst.BaseClientSynchRqst req = _seqNumHandler.getOutSeqNum(respSequenceNum);

            Console.WriteLine(string.Format("=====Response SeqNum:{0}=====",respSequenceNum));
            if (req == null)
            {
                if (respSequenceNum >= _seqNumHandler.MaxSeqNo)
                {
					AspenChart.HandleAspenChartMsgWSAndNative(this.ClientSession, tempResp);                   
                }
                else 
                {
                    LogError("LoginName: {0} Can't match sequence number:{1}  for msg: {2}", m_strLoginName, respSequenceNum, tempResp.ToDebugString());
                    Console.WriteLine("LoginName: {0} Can't match sequence number:{1}  for msg: {2}", m_strLoginName, respSequenceNum, tempResp.ToDebugString());
                    Console.WriteLine("Not Match = {0}", tempResp);
                }
                return;
            }
            
            // The original request is attached before the factory call so the typed response can
            // refer back to it.
            tempResp.Rqst = req;
            // A timed-out request is only logged. Its response is not handled and its sequence
            // number is left registered.
            if (req.IsTimedOut)
            {
                LogError("LoginName: {0} Request timed out:", m_strLoginName, req);
            }
            else {
                req.CancelTimer();
                // The raw response is rebuilt as a concrete type chosen from the request's
                // Service. If that fails, the sequence number is cleared so the request does not
                // stay registered.
                asapServerResp.BaseServerSynchResp tt = asapServerResp.ServerSynchRespFactory.create(tempResp, req.Service);
                if (tt != null)
                {
                    respTypeClass = tt.GetType().Name;
                }
                if (tt == null)
                {
                    LogError("LoginName: {0} Unable to create response for {1}", m_strLoginName, req);
                    _seqNumHandler.clearSeqNum(respSequenceNum);
                    return;
                }
                // This stays false unless a handler reports completion. A registered request keeps
                // matching later responses that carry the same sequence number, which is how
                // multi-part replies are collected.
                Boolean clearsequenceNumber = false;
                tt.Rqst = req;
                // The type checks below form four separate chains (this single check, then the
                // GetBars, GetSymbol and ThaiNews chains). A request is tested against each chain,
                // and a later chain can overwrite clearsequenceNumber set by an earlier one.
                if (req is asapClientRqst.FindMultipleRqst)
                {
                    clearsequenceNumber = HandleFindMultipleResponse((asapServerResp.FindMultipleResp)tt);
                }
                if (req is asapClientRqst.GetBarsRqst)
                {
                    // GetBars parts never clear the sequence number here; the request's timer is
                    // re-set through CheckSetTimer after each part is handled.
                    HandleGetBarsResponse((asapServerResp.GetBarsResp)tt);
                    req.CheckSetTimer();
                }
                else if (req is asapClientRqst.GetBarsNativeRqst)
                {
                    clearsequenceNumber = HandleGetNativeResponse((asapServerResp.GetBarsNativeResp)tt);
                }
                else if (req is asapClientRqst.GetTicksRqst)
                {
                    clearsequenceNumber = HandleGetTicksResponse((asapServerResp.GetTicksResp)tt);
                }
                else if (req is asapClientRqst.BlackboxRqst)
                {
                    
                    clearsequenceNumber = HandleBlackboxResp((asapServerResp.BlackboxResp)tt);
                    Console.WriteLine(string.Format("=====Response SeqNum:{0},LastResp:{1} =====", respSequenceNum,clearsequenceNumber.ToString()));
                }
                if (req is asapClientRqst.GetSymbolRqst)
                {
                    string cs = ((asapClientRqst.GetSymbolRqst)req).Symbol;
                    LogInfo("Client[{0}] Get first response for symbol[{1}]", m_strLoginName, cs);
                    // Symbol and contract lookups, like XTicker requests, are cleared after their
                    // first response is handled.
                    HandleFindInstrumentResponse((asapServerResp.GetSymbolResp)tt);
                    clearsequenceNumber = true;
                }
                else if (req is asapClientRqst.GetContractRqst)
                {
                    HandleGetContractResponse((asapServerResp.GetContractResp)tt);
                    clearsequenceNumber = true;
                }
                else if (req is asapClientRqst.QMacrosRqst)
                {
                    clearsequenceNumber = HandleQMacroResponse((asapServerResp.QMacroResp)tt);
                }
                else if (req is asapClientRqst.GetXTickerRqst)
                {
                    HandleXTickerResponse((asapServerResp.GetXTickerResp)tt);
                    clearsequenceNumber = true;
                }
                if (req is asapClientRqst.ThaiNewsRqst)
                {
                    LogInfo("Client[{0}] Get news response", m_strLoginName);
                    HandleThaiNewsResponse(tt);
                }
                else if (req is asapClientRqst.GetServerInfoRqst)
                {
                    asapServerResp.GetServerInfoResp resp = (asapServerResp.GetServerInfoResp)tt;
                    // A failed server-info reply is retried by sending a fresh request, and the
                    // counter is incremented before the comparison. Failures one to three each
                    // resend, and the fourth failure (counter 4 > 3) stops retrying. A success
                    // resets the counter to 0.
                    if (!tt.wasSuccessful())
                    {
                        if (++serverInfoRetryCount > 3)
                            return;
                        AM.SelreVel.Core.Msg.asapClientRqst.GetServerInfoRqst clientReq = new AM.SelreVel.Core.Msg.asapClientRqst.GetServerInfoRqst(2);
                        SendDataToServer(clientReq);
                        return;
                    }
                    _timeOfServer = resp.Time;
                    _svrName = resp.ServerName;
                    
                    LogInfo("Client[{0}] got server information from {1}", m_strLoginName,_svrName );
                    serverInfoRetryCount = 0;
                    clearsequenceNumber = true;
                }
                else if (req is asapClientRqst.GetServerTimeRqst)
                {
                    handleGetServerTimeResponse((asapServerResp.GetServerTimeResp)tt);
                    clearsequenceNumber = true;
                    Console.WriteLine("GetServerTimeRqst");
                }
                else if (req is asapClientRqst.GetServerTimeZoneTextRqst)
                {
                    clearsequenceNumber = handleServerTimeZoneTextResponse( 
                        (asapServerResp.GetServerTimeZoneTextResp)tt);
                    Console.WriteLine("GetServerTimeZoneTextRqst");
                }
                else if (req is asapClientRqst.GetServerVersionRqst)
                {
                    clearsequenceNumber = true;
                    Console.WriteLine("GetServerVersionRqst");
                }
                else if (req is asapClientRqst.GetExchangeInfoRqst)
                {
                    clearsequenceNumber = handleGetExchangeInfoResponse(
                        (asapServerResp.GetExchangeInfoResp)tt);
                }
                else if (req is asapClientRqst.BaseFFRqst)
                {
                    // Fixed-format responses never set clearsequenceNumber, so their request stays
                    // registered after handling.
                    LogDebug("Handle fixed format response for client [{0}]", m_strLoginName);
                    HandleFFResponse(tt);
                }
                else if (req is asapClientRqst.BaseClientDataRqst)
                {
                    clearsequenceNumber = HandleCDResponse(tt);
                }
                else if (req is asapClientRqst.GetFund)
                {
                    HandleGetFundResponse(tt as asapServerResp.GetFundResp);
                    clearsequenceNumber = true;
                }
                else if (req is asapClientRqst.ValidateLongUserRqst)
                {
                    // A ValidateLongUserRqst answered through this asynchronous path, rather than
                    // through Authentication's blocking send, is treated as a password-change
                    // result.
                    HandleChangePassword((asapServerResp.ValidateResponse)tt);
                    clearsequenceNumber = true;
                }
                if (clearsequenceNumber)
                {
                    _seqNumHandler.clearSeqNum(respSequenceNum);
                }
            }
        }

        /// <summary>
        /// Maps the validation result to ErrorCode 0 with a success message, or -1 with "Fail". In
        /// both cases the response is tagged with this handler's ClientID and sent to the native
        /// side.
        /// </summary>
        private void HandleChangePassword(asapServerResp.ValidateResponse resp)
        {
            ChangePasswordResponse respMsg = new ChangePasswordResponse();
            if (resp.wasSuccessful())
            {
                respMsg.ErrorCode = 0;
                respMsg.ErrorMessage = "Change password success";
                respMsg.ClientSessionID = ClientID;
            }
            else
            {
                respMsg.ErrorCode = -1;
                respMsg.ErrorMessage = "Fail";
                respMsg.ClientSessionID = ClientID;
            }
            SendDataJsonToNative(this.ClientSession, respMsg);
        }


        /// <summary>
        /// Public pass-through that sends any message to the native side for this handler's own
        /// session.
        /// </summary>
        public void SendResponseToClient(BaseAspenMessage respMsg)
        {
            SendDataJsonToNative(this.ClientSession, respMsg);
        }

        /// <summary>
        /// Returns true when the request's sequence number should be cleared. Type 8 replies finish
        /// immediately without being forwarded. Type 44 replies go to the chart client's SQLite
        /// manager, and the server's IsLast flag decides. Any exception is logged and returns true,
        /// which clears the request.
        /// </summary>
        private bool HandleBlackboxResp( asapServerResp.BlackboxResp resp)
        {
            try
            {
                asapClientRqst.BlackboxRqst clireq = (asapClientRqst.BlackboxRqst)resp.Rqst;
                asapServerResp.BlackboxResp serResp = resp;
                BlackboxResponse _resp = new BlackboxResponse();
                _resp.TypeOfService = serResp.Type_Service;
                _resp.Data = serResp.Service;
                _resp.RequestID = clireq.RequestID;
                // The request ID is dropped from _TableBBMultipleSeqRequest as soon as any part of
                // its reply arrives, not only the last one.
                if(clireq.RequestID != null && _TableBBMultipleSeqRequest.ContainsKey(clireq.RequestID))
                    _TableBBMultipleSeqRequest.Remove(clireq.RequestID);
                if(_resp.TypeOfService == 8)
                {
                    return true;
                }
                if(_resp.TypeOfService == 44)
                {
                    if(this.ClientSession.AspenChartClient != null)this.ClientSession.AspenChartClient.SQLiteMgr.HandleTSSResponse(clireq.Service, _resp.Data, serResp.IsLast);
                    return serResp.IsLast;
                }
                // Byte 5 of the raw message carries the flags; BitArray index 0 is its least
                // significant bit. For example, 0x03 means last and compressed, 0x01 last and
                // uncompressed, and 0x02 compressed with more parts to follow.
                byte[] b = new byte[1];
                b[0] = serResp.Bytes[5];
                BitArray bitarray = new BitArray(b);
                _resp.IsLast = bitarray[0];    // first bit
                _resp.IsCompress = bitarray[1];    // second bit
                if (_resp.IsCompress)
                {
                    LogBlackbox(string.Format("Decompress Blackbox Response from WSA Type : {0} , Message Byte : {1} "
                                    , _resp.TypeOfService, resp.Bytes.Length));
                    // Code page 1252 carries raw bytes through strings in both directions: the
                    // payload string becomes bytes for the LZW decoder, and the decoded string
                    // becomes bytes again, which are then read as UTF-8 text.
                    byte[] AsciiBytes = Encoding.GetEncoding(1252).GetBytes(serResp.Service);
                    string decompress = LZWDecoder.DecodeFromCodes(AsciiBytes);
                    byte[] decompressutf8bytes = Encoding.GetEncoding(1252).GetBytes(decompress);
                    _resp.Data = Encoding.UTF8.GetString(decompressutf8bytes);
                    LogBlackbox(string.Format("Decompress Finish Blackbox Response from WSA Type : {0} , Message Byte : {1} "
                        , _resp.TypeOfService, resp.Bytes.Length));
                }


                SendDataJsonToNative(this.ClientSession, _resp);
                // Type 1 parts are concatenated per request ID, and the full text is parsed as a
                // JSON object once the last part arrives. Invalid JSON throws into the catch
                // below, which still returns true.
                if (serResp.Type_Service == 1 && _resp.RequestID != null)
                {
                    if (!_SILMsg.ContainsKey(_resp.RequestID))
                        _SILMsg.Add(_resp.RequestID, _resp.Data);
                    else
                        _SILMsg[_resp.RequestID] += _resp.Data;
                    if (_resp.IsLast)
                    {
                        JObject al = JObject.Parse(_SILMsg[_resp.RequestID]);
                        Console.WriteLine(_SILMsg[_resp.RequestID]);
                    }
                }

                


                return _resp.IsLast;
            }
            catch (Exception ex)
            {
                LogError("HandleBlackboxResp Error {0} for client [{1}]", ex.ToString() , m_strLoginName);
                return true;
            }
        }

        #region Blackbox 

        /// <summary>
        /// Routes server-pushed blackbox notices by service type. Type 0 carries web-admin
        /// commands, and type 34 is an alert that is reshaped and queued on _qOfNotification rather
        /// than sent directly. Every other type is optionally decompressed and forwarded to the
        /// native side. Errors are logged and the notice is dropped.
        /// </summary>
        private void HandleBlackboxNotice(asapNotice.BlackboxNotice notice)
        {
            try
            {
                if (notice.Type_Service == 0)
                {
                    HandleDeviceFromWebAdmin(notice);
                }
                else if (notice.Type_Service == 34)//alert
                {
                    Dictionary<string, JToken> _sps = new Dictionary<string, JToken>();
                    Dictionary<string, object> _all = new Dictionary<string, object>();
                    // Json.NET's default parsing turns date-like strings into dates, and the ISO
                    // setting writes them back in ISO 8601 form when the payload is re-serialized.
                    JObject notic = JObject.Parse(notice.Data);
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                    Dictionary<string, JToken> objpData = notic.ToObject<Dictionary<string, JToken>>(serializer);
                    // Any key equal to "alert" ignoring case moves under an "aps" object, and all
                    // other keys stay at the top level. Two such keys, e.g. "Alert" and "alert",
                    // make the second Add throw, and the notice is only logged.
                    foreach (KeyValuePair<string, JToken> pData in objpData)
                    {
                        if (string.Compare(pData.Key, "alert", true) == 0)
                        {
                            _sps.Add("alert", pData.Value);
                            _all.Add("aps", _sps);
                        }
                        else
                        {
                            _all.Add(pData.Key, pData.Value);
                        }
                    }

                    // The reshaped alert is wrapped as a string value, so {"alert":"Hi","id":5} is
                    // queued as {"APS":"{\"aps\":{\"alert\":\"Hi\"},\"id\":5}"}.
                    Dictionary<string, string> _data = new Dictionary<string, string>();
                    _data.Add("APS", JsonConvert.SerializeObject(_all, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.IsoDateFormat }));
                    string _processData = JsonConvert.SerializeObject(_data); ;
                    _qOfNotification.Enqueue(_processData);
                }
                else
                {
                    BlackboxResponse bb = new BlackboxResponse();
                    bb.TypeOfService = notice.Type_Service;
                    bb.Data = notice.Data;
                    // Only the compression bit is read from byte 5 here, using the same decoding
                    // as HandleBlackboxResp. IsLast stays at its default unless the type 8 branch
                    // below sets it.
                    byte[] b = new byte[1];
                    b[0] = notice.Bytes[5];
                    BitArray bitarray = new BitArray(b);
                    bb.IsCompress = bitarray[1];    // second bit
                    if (bb.IsCompress)
                    {
                        byte[] AsciiBytes = Encoding.GetEncoding(1252).GetBytes(notice.Data);
                        string decompress = LZWDecoder.DecodeFromCodes(AsciiBytes);
                        byte[] decompressutf8bytes = Encoding.GetEncoding(1252).GetBytes(decompress); 
                        
                        bb.Data = Encoding.UTF8.GetString(decompressutf8bytes);
                    }
                    // A type 8 notice whose JSON carries a RequestID is tagged with that ID and
                    // marked last, so the native side can tie it to its request.
                    if (notice.Type_Service == 8)
                    {
                        JObject aps = JObject.Parse(bb.Data);
                        if ((aps["RequestID"] != null) == true)
                        {
                            String requestID = aps["RequestID"] + "";
                            
                            bb.RequestID = requestID;
                            bb.IsLast = true;
                        }
                    }
                    SendDataJsonToNative(this.ClientSession,bb);
                }
            }
            catch (Exception ec)
            {
                LogError("HandleBlackboxNotice Error {0} for client [{1}]", ec.ToString(), m_strLoginName);
            }
        }

        /// <summary>
        /// Answers web-admin commands that arrive as exact strings. "Log" sends back at most the
        /// first 10000 characters of the log, or "---" when none is supplied. "Information" sends
        /// eight platform fields joined by commas in a fixed order, and "OpenLogConsole" raises the
        /// console event. Any other command is ignored.
        /// </summary>
        private void HandleDeviceFromWebAdmin(asapNotice.BlackboxNotice notice)
        {
            try
            {
                if (notice.Data == "Log")
                {
                    String data = "";
                    _eOnGetLogForWebAdmin(ref data);
                    // The length check comes before the null substitution and guards against null
                    // itself, so both cases are handled whatever the event supplies.
                    if (data != null && data.Length > 10000)
                        data = data.Substring(0, 10000);
                    if (data == null)
                        data = "---";
                    AM.SelreVel.Core.Msg.WebAdminMelneRag adminMsg = new AM.SelreVel.Core.Msg.WebAdminMelneRag(data);
                    SendDataToServer(adminMsg);
                }
                else if (notice.Data == "Information")
                {
                    String device = String.Format("{0},{1},{2},{3},{4},{5},{6},{7}",
                        m_platFormInfo.DeviceName, m_platFormInfo.DeviceType, m_platFormInfo.AppVersion
                        , m_platFormInfo.AppBuildVersion, m_platFormInfo.Connection, m_platFormInfo.OSVersion
                        , m_platFormInfo.Free_Storage, m_platFormInfo.Total_Storage);
                    AM.SelreVel.Core.Msg.WebAdminMelneRag adminMsg = new WebAdminMelneRag(device);
                    SendDataToServer(adminMsg);
                }
                else if (notice.Data == "OpenLogConsole")
                {
                    _eOnOpenLogConsole();
                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                LogError(string.Format("Error DeviceDataToWebadmin : {0}", e.ToString()));
            }
        }


        #endregion
        #region XTicker

        /// <summary>
        /// Turns each ticker packet of the notice into one NotifyXTicker and sends it to the native
        /// side. Because the try wraps the whole loop, an exception in one packet also skips every
        /// packet after it in the same notice.
        /// </summary>
        internal void HandleXTickerNotice(asapNotice.XTickerNotice notice)
        {
            try
            {
                ICollection<asapNotice.XTickerNotice.TickerPacket> packet = notice.getData();
                foreach (asapNotice.XTickerNotice.TickerPacket p in packet)
                {
                    XTickerData tickerData = new XTickerData(p.inum);

                    foreach (asapNotice.XTickerNotice.TickerData td in p.tickerDataCollection)
                    {
                        tickerData.addNotice(td);
                    }

                    XTickerEventArgs xtickerEventArgs = new XTickerEventArgs(tickerData);
                    xtickerEventArgs.XTickerID = p.xtickerID;
                    NotifyXTicker broadXTicker = new NotifyXTicker();
                    broadXTicker.XTickerID = p.xtickerID;

                    String str = "";
                    int intTicker = 0;
                    // Fields are applied in the order UpdateFields yields them, and later fields
                    // overwrite earlier ones. Both the volume and trade-size fields write Volume,
                    // so whichever comes later wins. Double fields are only written to the
                    // console.
                    foreach (XTickerData.XTickerField xtickerField in xtickerEventArgs.Data.UpdateFields)
                    {
                        if (xtickerField is XTickerData.IntTickerField)
                        {
                            intTicker = ((XTickerData.IntTickerField)xtickerField).IntVal;
                            // Side is decided from bits of the value: 553 shifts right by 9 to 1
                            // and gives "B"; 8 shifts to 0 but has bit 3 set and gives "S". A
                            // value matching neither leaves TradeSide unset.
                            if (xtickerField.FieldID == XTickerData.XTickerFieldID.GTFID_BATE)
                            {
                                //Bid
                                if (intTicker >> 9 == 1)
                                {
                                    // Buy = 553 , Bid = 1577
                                    broadXTicker.TradeSide = "B";
                                //Offer
                                }
                                else if ((8 & intTicker)== 8)
                                {
                                    // Offer = 552 , Sell = 8
                                    broadXTicker.TradeSide = "S";
                                }
                            //Trade
                            }
                            else if (xtickerField.FieldID == XTickerData.XTickerFieldID.GTFID_TRADE)
                            {
                                broadXTicker.Trade = intTicker.ToString();
                            //Volume
                            }
                            else if (xtickerField.FieldID == XTickerData.XTickerFieldID.GTFID_VOLUME)
                            {
                                broadXTicker.Volume = intTicker.ToString();
                            //Size
                            }
                            else if (xtickerField.FieldID == XTickerData.XTickerFieldID.GTFID_TRADESIZE)
                            {
                                broadXTicker.Volume = intTicker.ToString();
                            //Previos
                            }
                            else if (xtickerField.FieldID == XTickerData.XTickerFieldID.GTFID_PREV)
                            {
                                broadXTicker.Prev = intTicker.ToString();
                            //Trade Date Time
                            }
                            else if (xtickerField.FieldID == XTickerData.XTickerFieldID.GTFID_TIME)
                            {
                                broadXTicker.TradeTime = intTicker.ToString();
                            //Units
                            }
                            else if (xtickerField.FieldID == XTickerData.XTickerFieldID.GTFID_UNITS)
                            {
                                broadXTicker.Units = intTicker.ToString();
                            }
                        }
                        else if (xtickerField is XTickerData.StringTickerField)
                        {
                            // Only the symbol field is kept from string fields; other string
                            // fields are read and then discarded.
                            str = ((XTickerData.StringTickerField)xtickerField).StringVal.ToString();
                            if (xtickerField.FieldID == XTickerData.XTickerFieldID.GTFID_SYMBOL)
                                broadXTicker.Symbol = str.ToString();
                        }
                        else if (xtickerField is XTickerData.DoubleTickerField)
                        {
                            str = ((XTickerData.DoubleTickerField)xtickerField).DoubleVal.ToString();
                            Console.Write(string.Format("{0} ", str));
                        }
                        else
                        {
                            str = "";

                        }

                    }

                    // One message is sent per packet, even when no field was recognized, in which
                    // case only XTickerID is filled in.
                    SendDataJsonToNative(this.ClientSession, broadXTicker);
                }
            }
            catch (Exception ec)
            {
                LogError("HandleXTickerNotice Error {0} for client [{1}]", ec.ToString(), m_strLoginName);
            }
        }
        #endregion

    }
}
