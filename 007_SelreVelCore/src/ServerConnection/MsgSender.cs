/*
 * Runs the client side of one server session. It opens a link as a raw TCP socket, through
 * AspenWSIO, or through an assigned ExtConGateway, then drives the OpenSSL, validate and
 * initial-info handshake and tracks each synchronous request by sequence number until its response
 * arrives. Most entry points enqueue delegates on coreMain.CoreDQ, so opening, closing, sending
 * and handling run in queue order. OnRecievedData and sendKeepAlive run on other threads and hand
 * their work back through that queue. conInfo, seqNumHandler, tcpClient and the isConnected,
 * primary and StopAutoReconnect flags are the state these paths share.
 */
using System;
using System.Collections.Generic;

using System.Net;
using System.Net.Sockets;
using System.Threading;

using SelreVel.Logging;

using SelreVel.Core.Util;

using SelreVel.Core.Msg;
using SelreVel.Core.Msg.TQExtRqst;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Msg.asapNotice;

using SelreVel.Core.API.Config;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;

using SelreVel.Core.TimeServices;

using SelreVel.Core.API.Holiday;
using SelreVel.Core.API.Exchange;

namespace SelreVel.Core.ServerConnection {
    /// <summary>
    /// Implements IAspenDisposable so it can be the sender for CoreDQ work items and a GlobalEvents
    /// registrant; Dispose only stops the keep-alive thread.
    /// </summary>
    sealed class MsgSender : IAspenDisposable {
        /// <summary>
        /// Milliseconds passed to WaitOne in sendKeepAlive, so a keep-alive, or a reconnect attempt
        /// when SSL is not open, happens about every 20 seconds.
        /// </summary>
        private const Int32 KA_TIME_INTERVAL = 20000;
        /// <summary>
        /// Used when the optional-port overload of OpenConnection gets a value outside 1..65535,
        /// including its default of 0.
        /// </summary>
        private const Int32 DEFAULT_PORT = 4530;

        readonly private ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passed as the session id to each ClientOpenSSL; nothing in this class changes it.
        /// </summary>
        private Int32 sesId = 1;

        private Int32 port = DEFAULT_PORT;

        /// <summary>
        /// Set true once a TCP stream is readable or a web-service open starts, and cleared only by
        /// closeConnectionForNow. It differs from Connected, which probes the transport;
        /// closeConnectionForNow reads it to decide whether a teardown and a CONNECTION_CLOSED
        /// alert are needed.
        /// </summary>
        private Boolean isConnected = false;

        /// <summary>
        /// Maps outgoing sequence numbers to their requests so handleServerSynchResponse can match
        /// responses; its initialNum is also the base for the fixed numbers of the initial-info
        /// requests.
        /// </summary>
        private SeqNumHandler seqNumHandler = new SeqNumHandler();

        private AspenWSIO aspenWSIO = null;
        /// <summary>
        /// Set true by sendFailureCallback after a web-service send fails, and cleared when
        /// reOpenConnection starts a web-service attempt or an OpenSSL reply arrives in web-service
        /// mode.
        /// </summary>
        private Boolean forceAttemptPoll = false;

        // Network transport...
        private TcpClient tcpClient = null;

        /// <summary>
        /// Created at most once by startKeepAliveThread and joined by Dispose.
        /// </summary>
        private Thread keepAliveThread = null;
        private ConnectionInfo conInfo = null;
        private CoreMain coreMain = null;

        private GlobalConfig config = null;
        private GlobalEvents events = null;

        /// <summary>
        /// Each delegate wraps a private handler so it can be queued on CoreDQ; they are built once
        /// in the constructor and the same instances are reused for every enqueue.
        /// </summary>
        private DQDelegate melneRagDel = null;
        private DQDelegate SendMsgDelegateWS = null;
        private DQDelegate SendMsgDelegateTCP = null;
        private DQDelegate CloseConnectionDelegate = null;
        private DQDelegate OpenConnectionDelegate = null;
        private DQDelegate ReOpenConnectionDelegate = null;
        private TimeOutCallbackDelegate timeoutDelegate = null;

        /// <summary>
        /// Each initial-info handler resends on failure while its counter is at most 3, so failures
        /// one to three resend and the fourth raises an alert; a success resets that counter.
        /// </summary>
        private const Int32 MAX_INIT_MSG_RETRY_COUNT = 3;
        private Int32 serverInfoRetryCount = 0;
        private Int32 serverTimeRetryCount = 0;
        private Int32 serverTimeZoneTextRetryCount = 0;
        private Int32 serverVersionRetryCount = 0;
        private Int32 serverHolidaysRetryCount = 0;
        private Int32 serverExchangeInfoRetryCount = 0;

        /// <summary>
        /// Chooses which host reOpenConnection assigns on its next counted pass; it only flips when
        /// a secondary server is configured.
        /// </summary>
        private Boolean primary = true;

        /// <summary>
        /// Starts true, so reOpenConnection does nothing until DoOpenConnectionButDontCallDirectly
        /// clears it.
        /// </summary>
        private Boolean _stopAutoReconnect = true;
        /// <summary>
        /// Set by the first queued open; until then reOpenConnection returns before any transport
        /// work.
        /// </summary>
        private Boolean connectionOpenedFirstTime = false;

        private DQDelegate GlobalVariableChangedDelegate = null;

        private String secondaryServer = null;
        private Int32 maximumReconnectAttempts = 0;
        /// <summary>
        /// Limit for connectionAttemptsPerServer, refreshed from config on GLOBAL_VARIABLES events.
        /// </summary>
        private Int32 maxConnectionAttemptsPerServer = 0;
        /// <summary>
        /// Captured from conInfo.HostName when an open request is handled, and reused by every
        /// later reconnect pass.
        /// </summary>
        private String primaryServer = null;
        /// <summary>
        /// Incremented on each reOpenConnection pass that gets past its guards; reset on a
        /// successful validate and whenever the host rotates.
        /// </summary>
        private Int32 connectionAttemptsPerServer = 0;

        /// <summary>
        /// Chosen per open request from OpenConnectionParms; it decides whether Connected, sending
        /// and closing use AspenWSIO or tcpClient.
        /// </summary>
        private Boolean useAspenWebService = false;

        private const String SERIAL_ISO_FNAME = "pcre875hn2i87br";

        /// <summary>
        /// When set, open, reopen and close return early, Connected asks the gateway, and TCP sends
        /// go to its SendMessage.
        /// </summary>
        private ExtConGateway m_conGateway = null;

        /// <summary>
        /// Static so the numbering is shared across instances; incremented with Interlocked because
        /// receive callbacks run on several threads.
        /// </summary>
        private static Int64 OnReceiveDataThreadNum = 0;

        public ExtConGateway ConGateway
        {
            get { return m_conGateway; }
            // The setter reads InitSeqNumRqst from the new value to seed seqNumHandler, so
            // assigning null throws a NullReferenceException after the field is already stored.
            set { 
                m_conGateway = value;
                seqNumHandler.SetInitialSeqNum(m_conGateway.InitSeqNumRqst);
            }
        }

        /// <summary>
        /// Handles an incoming message right away on the calling thread, skipping the CoreDQ
        /// ordering that EnqueueToProceedMelneRag keeps.
        /// </summary>
        internal void ProceedMelneRagDirectly(MelneRag melneRag)
        {
            handleMelneRag(this, melneRag);
        }

        internal void EnqueueToProceedMelneRag(MelneRag melneRag)
        {
            coreMain.CoreDQ.Enqueue(melneRagDel, this, melneRag);
        }

        /// <summary>
        /// Drops all pending request tracking; any later response for one of those numbers is
        /// logged as unmatched and ignored by handleServerSynchResponse.
        /// </summary>
        public void clearSeqNumHandler() {
            seqNumHandler.clearAllSeqNum();
        }
        
        /// <summary>
        /// Runs the TCP send handler synchronously; SendMsgToServer uses it when it is already on
        /// the core thread or the gateway does not use the core thread.
        /// </summary>
        internal void SendMsgToServerDirectlyTCP(BaseMelneRag msg) 
        {
            DoSendMsgButDontCallDirectlyTCP(this, msg);
        }

        /// <summary>
        /// Gateway path for a validate result that arrives as raw bytes. Unlike
        /// handleValidateResponseTCP there is no success branch: the state always becomes VALIDATED
        /// with the response's error string, entitlements are stored and announced, and then the
        /// initial requests go out.
        /// </summary>
        internal void ExtValidateCompleted(byte[] bresp)
        {
            var resp = new ValidateResponse(bresp);

            var tmpStr = resp.errorString();

            setValidated(true, resp.errorString());

            conInfo.SetFeatureEntitlements(new FeatureEntitlements(resp));

            events.RaiseEvent(GlobalEvents.EventVals.FEATURE_ENTITLEMENTS, new FeatureEntitlementsEventArgs(conInfo.Features));

            // These five requests are sent in this order; the server-time request is not among
            // them because handleServerTimeZoneTextResponse sends it once the last time-zone text
            // part arrives.
            sendGetServerInfo();
            sendGetServerVersion();
            sendGetServerTimeZone();
            sendGetHolidays();
            sendGetExchangeInfo();
        }

        internal MsgSender(CoreMain coreMain) 
        {
            IsDisposed = false;
            // Created before any keep-alive thread exists, since that thread waits on it and
            // Dispose signals it.
            _disposedEvent = new AutoResetEvent(false);

            this.coreMain = coreMain;
            // Binding the handlers here means every later enqueue passes a prebuilt delegate
            // instead of allocating one per message.
            this.melneRagDel = new DQDelegate(handleMelneRag);
            this.SendMsgDelegateWS = new DQDelegate(DoSendMsgButDontCallDirectlyWS);
            this.SendMsgDelegateTCP = new DQDelegate(DoSendMsgButDontCallDirectlyTCP);
            this.CloseConnectionDelegate = new DQDelegate(DoCloseConnectionButDontCallDirectly);
            this.OpenConnectionDelegate = new DQDelegate(DoOpenConnectionButDontCallDirectly);
            this.ReOpenConnectionDelegate = new DQDelegate(DoReOpenConnection);
            this.timeoutDelegate = new TimeOutCallbackDelegate(handleTimeoutResponse);

            conInfo = new ConnectionInfo(coreMain);

            config = coreMain.GlobalConfig;

            secondaryServer = config.SecondaryServer;
            maximumReconnectAttempts = config.MaxConnectionAttempts;
            maxConnectionAttemptsPerServer = config.MaxConnectionAttemptsPerServer;

            events = coreMain.GlobalEvents;

            GlobalVariableChangedDelegate = new DQDelegate(onGlobalVariableChanged);
            // After this registration onGlobalVariableChanged runs whenever GLOBAL_VARIABLES is
            // raised, keeping the server and retry settings in step with config.
            events.Register(this, GlobalEvents.EventVals.GLOBAL_VARIABLES, GlobalVariableChangedDelegate);


            if (useAspenWebService)
            {
                aspenWSIO = new AspenWSIO(this);
            }
        }

        /// <summary>
        /// Refreshes the reconnect settings and applies config.TimeZone as the display zone. Only
        /// when the display number actually changes does it raise TIMEZONE, redraw the clock and
        /// post an alert naming the zone's standard name and configured number; if config holds the
        /// same zone as before, nothing is raised.
        /// </summary>
        private void onGlobalVariableChanged(IAspenDisposable sender, Object parms) {
            secondaryServer = config.SecondaryServer;
            maximumReconnectAttempts = config.MaxConnectionAttempts;
            maxConnectionAttemptsPerServer = config.MaxConnectionAttemptsPerServer;

            int tmpTimeZone = config.TimeZone;
            // The old value is captured before overwriting so the comparison below can detect a
            // change.
            int tmpTZInfo = AspenTimeZoneInfo.DisplayTimeZoneNumber;
            AspenTimeZoneInfo.DisplayTimeZoneNumber = tmpTimeZone;
            if (tmpTZInfo != AspenTimeZoneInfo.DisplayTimeZoneNumber)
            {
                events.RaiseEvent(GlobalEvents.EventVals.TIMEZONE, null);
                coreMain.DisplayTime(coreMain.TimeKeeper.UtcNow);
                
                var tz = AspenTimeZoneInfo.GetAspenTimeZone(AspenTimeZoneInfo.DisplayTimeZoneNumber)
                    ;
                var tmpTZText =
                    CoreMain.GetLocalizedString("TimezoneCommand") + " "
                    + tz.StdName + " (" + config.TimeZone + ")";
                events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new
                    AlertMsgEventArgs(tmpTZText, 20,true));
            }
        }

        internal Boolean UseAspenWebService
        {
            get { return useAspenWebService; }
        }
        /// <summary>
        /// Checks transports in a fixed priority: the web-service link if that mode is on, then the
        /// gateway, then a live probe of the TCP socket.
        /// </summary>
        internal Boolean Connected 
        {
            get 
            {
                if (useAspenWebService)
                {
                    return (aspenWSIO != null && aspenWSIO.Connected);
                }
                else if (m_conGateway != null)
                {
                    return m_conGateway.CheckConStatus();
                }
                else if (tcpClient != null && tcpClient.Connected) 
                {
                    // Probes the socket by sending zero bytes in non-blocking mode; a success or a
                    // would-block error counts as connected, any other SocketException as
                    // disconnected, and the original blocking mode is restored afterwards.
                    var tmpBlocking = tcpClient.Client.Blocking;
                    var tmpConnected = false;
                    try {
                        var buf = new byte[1];
                        tcpClient.Client.Blocking = false;
                        tcpClient.Client.Send(buf, 0, SocketFlags.None);
                        tmpConnected = true;
                    } catch (SocketException e) {
                        // Ignore Would Block Exceptions...
                        if (e.NativeErrorCode.Equals(10035)) {
                            tmpConnected = true;
                        } else {
                            tmpConnected = false;
                        }
                    } finally {
                        // Guarded because tcpClient is a field that closeConnectionForNow can set
                        // to null.
                        if (tcpClient != null && tcpClient.Client != null) {
                            tcpClient.Client.Blocking = tmpBlocking;
                        }
                    }

                    return tmpConnected;
                } else {
                    return false;
                }
            }
        }

        internal Boolean ForceAttemptPoll 
        {
            get { return forceAttemptPoll; }
        }

        internal ConnectionInfo ConInfo 
        {
            get { return conInfo; }
        }

        internal String LocalIPAddress
        {
            // Returns an empty string when there is no client, the socket is not connected, or
            // reading the endpoint throws.
            get {
                try {
                    return (tcpClient != null) && tcpClient.Client.Connected ? 
                        ((IPEndPoint)tcpClient.Client.LocalEndPoint).Address.ToString() : String.Empty;
                } catch {
                    return String.Empty;
                }
            }
        }

        internal Boolean StopAutoReconnect 
        {
            get 
            {
                return _stopAutoReconnect;
            }
            // Mirrors the value into conInfo.stopAutoReconnect so ConnectionInfo reads the same
            // flag.
            set 
            {
                _stopAutoReconnect = value;
                if (conInfo != null) {
                    conInfo.stopAutoReconnect = value;
                }
            }
        }

        internal TimeOutCallbackDelegate TimeoutDelegate 
        {
            get { return timeoutDelegate; }
        }

        /// <summary>
        /// Stores the port at once on the caller's thread while the open itself is queued. Example:
        /// port 0 or 70000 becomes 4530, while 5000 is kept.
        /// </summary>
        internal void OpenConnection(String login, String password, String hostName, Boolean useWebServiceConnection, Int32 port = 0)
        {
            Object parms = null;

            this.port = (port > 0 && port <= UInt16.MaxValue ? port : DEFAULT_PORT);

            parms = new OpenConnectionParms(login, password, hostName, useWebServiceConnection);

            log.Info("Open connection invoked login " + login + " host " + hostName);
            coreMain.CoreDQ.Enqueue(OpenConnectionDelegate, this, parms);
        }

        /// <summary>
        /// Unlike the other overload this takes the port without a range check, so the value
        /// reaches TcpClient.Connect unchanged.
        /// </summary>
        internal void OpenConnection(String login, Int32 port, String password, String hostName, Boolean useWebServiceConnection) 
        {
            this.port = port;

            log.Info("Open connection invoked login " + login + " host " + hostName + ":" + port);
            coreMain.CoreDQ.Enqueue(OpenConnectionDelegate, this, new OpenConnectionParms(login, password, hostName, useWebServiceConnection));
        }

        /// <summary>
        /// Immutable carrier that lets the open arguments travel through the object-typed parameter
        /// of a CoreDQ work item.
        /// </summary>
        class OpenConnectionParms 
        {
            private String login = null;
            private String password = null;
            private String hostName = null;
            private Boolean useWebServiceConnection = false;

            public OpenConnectionParms(String login, String password, String hostName, Boolean useWebServiceConnection) 
            {
                this.login = login;
                this.password = password;
                this.hostName = hostName;
                this.useWebServiceConnection = useWebServiceConnection;
            }

            public String Login {
                get { return login; }
            }

            public String Password {
                get { return password; }
            }

            public String HostName {
                get { return hostName; }
            }

            public Boolean UseWebServiceConnection
            {
                get { return useWebServiceConnection; }
            }
        }

        /// <summary>
        /// Queue handler for an open request. It marks the login as good and the first open as
        /// done, and uppercases the login only for comparison. On a live link a different host,
        /// compared case-insensitively, closes it; on the same host with changed credentials a
        /// validated session is invalidated. Auto-reconnect is then cleared and reOpenConnection
        /// does the actual connect.
        /// </summary>
        private void DoOpenConnectionButDontCallDirectly(IAspenDisposable sender, Object parms) 
        {
            if (m_conGateway != null)
                return;

            log.Debug("Core thread Open connection");
            
            connectionOpenedFirstTime = true;
            conInfo.MyLoginInfo.LoginPasswordGood = true;

            // parms must be an OpenConnectionParms; anything else makes tp null and the next line
            // throws.
            var tp = parms as OpenConnectionParms;

            var tmpLogin = tp.Login;
            useAspenWebService = tp.UseWebServiceConnection;
            if (tmpLogin != null) {
                tmpLogin = tmpLogin.ToUpper();
            }

            if (Connected) {
                if (String.Compare(conInfo.HostName, tp.HostName, StringComparison.OrdinalIgnoreCase) != 0) {
                    closeConnectionForNow(AGError.GetErrorObj(AGError.AGErrorCode.CLOSED_BECAUSE_SERVER_CHANGED).LocalizedString, false);
                } else if (conInfo.Login != tmpLogin || conInfo.Password != tp.Password) {
                    if (conInfo.Validated) {
                        if (conInfo.Login != tmpLogin) {
                            log.Warn("login:" + tmpLogin + " " + conInfo.Login + " changed");
                        } else if (conInfo.Password != tp.Password) {
                            log.Warn("Password changed");
                        }
                        setValidated(false, AGError.GetErrorObj(AGError.AGErrorCode.LOGIN_OR_PASSWORD_CHANGED).LocalizedString);
                        conInfo.SetConnectionState(ConnectionInfo.ConState.CLOSED);
                        sendInvalidateRqst();
                    }
                }
            }

            // Clear the stopAutoReconnect flag...
            primaryServer = conInfo.HostName;
            // Must come before reOpenConnection, which returns immediately while StopAutoReconnect
            // is true.
            StopAutoReconnect = false;
            reOpenConnection();
        }

        /// <summary>
        /// Time the first reOpenConnection pass saw the OPENING state; MinValue means no opening is
        /// being timed.
        /// </summary>
        private DateTime _dtCheckOpeningState = DateTime.MinValue;
        /// <summary>
        /// In milliseconds, compared against the time elapsed since _dtCheckOpeningState.
        /// </summary>
        private const Int32 _nConnectionStateOpeningTimeout = 60000;    //60s
        /// <summary>
        /// Signalled by Dispose so the keep-alive wait ends at once instead of after its full
        /// interval.
        /// </summary>
        private AutoResetEvent _disposedEvent = null;

        /// <summary>
        /// Single reconnect step, safe to call repeatedly. It passes several guards, times out a
        /// stuck OPENING state, rotates the host, and then either re-sends validation on a live
        /// link or builds a new transport.
        /// </summary>
        private void reOpenConnection() 
        {
            if (m_conGateway != null)
                return;

            if (StopAutoReconnect) {
                return;
            }
            if (!conInfo.MyLoginInfo.LoginPasswordGood) {
                return;
            }

            // Example: with keep-alive passes about 20 s apart, the first pass in OPENING stamps
            // the time and returns, later passes return until more than 60 s have passed, and then
            // closeConnectionForNow is called and the stamp is reset.
            if (conInfo.ConnectionState == ConnectionInfo.ConState.OPENING)
            {
                //初次超时要检查
                if (_dtCheckOpeningState == DateTime.MinValue)
                {
                    _dtCheckOpeningState = DateTime.Now;
                    return;
                }
                else if (DateTime.Now.Subtract(_dtCheckOpeningState).TotalMilliseconds > _nConnectionStateOpeningTimeout)
                {
                    // Keeps auto-reconnect enabled so a following pass can try again after this
                    // timeout close.
                    StopAutoReconnect = false;
                    closeConnectionForNow("Closed by Connection Timeout", false);
                    _dtCheckOpeningState = DateTime.MinValue;
                    return;
                }

                return;
            }
            _dtCheckOpeningState = DateTime.MinValue;
            log.Debug("reOpenConnection cleared checks");

            // Example with primary A, secondary B and a limit of 3: a pass sets host A and flips
            // to secondary with the count at 0, the next sets host B and flips back. Without a
            // secondary, the host stays A and the count grows; once it exceeds the limit, no host
            // is assigned but the attempt still proceeds with the current host.
            if (++connectionAttemptsPerServer <= maxConnectionAttemptsPerServer) {
                if (primary) {
                    if (primaryServer == null) {
                        return;
                    }
                    conInfo.MyLoginInfo.HostName = primaryServer;
                    if (secondaryServer != null && secondaryServer.Length > 0) {
                        primary = false;
                        connectionAttemptsPerServer = 0;
                    } 
                } else {
                    if (secondaryServer != null && secondaryServer.Length > 0) {
                        // use the secondary server
                        conInfo.MyLoginInfo.HostName = secondaryServer;
                        // rotate back to primary
                        primary = true;
                        connectionAttemptsPerServer = 0;
                    }
                }
            }
            // Placed after the rotation, so the rotation state above still advances before this
            // check.
            if (!connectionOpenedFirstTime) {
                return;
            }

            if (useAspenWebService) 
                forceAttemptPoll = false;

            // A link that is up but not validated gets a fresh validate request through the
            // transport in use.
            if (Connected) {
                if (!conInfo.Validated) {
                    if (useAspenWebService) {
                        sendValidateRqstWS();
                    } else {
                        sendValidateRqstTCP();
                    }
                } else if (log.IsDebugEnabled) {
                    log.Debug("Connection already open to:" + conInfo.HostName);
                }
            } else {
                try {
                    log.Debug("Attempting connection");
                    if (!useAspenWebService) {
                        // Open TCP connection...
                        tcpClient = new TcpClient();
                        tcpClient.Connect(conInfo.HostName, port);
                        conInfo.SetConnectionStr(AGError.GetErrorObj(AGError.AGErrorCode.CREATE_NEW_CONNECTION).LocalizedString + conInfo.HostName + ":" + port);

                        // The reader is only armed when the stream can read; otherwise the
                        // connection is closed as TCP_FAIL.
                        if (Connected) {
                            var tempStream = tcpClient.GetStream();
                            if (tempStream.CanRead) {
                                isConnected = true;
                                var tempReader = new MsgReader(tempStream);
                                SetupRecieveCallback(tempReader);
                            } else {
                                conInfo.SetConnectionStr(AGError.GetErrorObj(AGError.AGErrorCode.CANT_READ_STREAM).LocalizedString);
                                closeConnectionForNow(AGError.GetErrorObj(AGError.AGErrorCode.CANT_READ_STREAM).LocalizedString, !useAspenWebService);
                            }
                        }
                        // For TCP, a link only becomes usable after OpenSSL is answered. The
                        // validate request is sent from handleMelneRag when ServerOpenSSL arrives.
                        if (isConnected) {
                            // The TCP connection does not become actually connected until we login and validate.

                            // WebService connections will log in and validate with the same process, because all of the messages are packed
                            // together.
                            ClientOpenSSL sslOpenMsg = new ClientOpenSSL(sesId);

                            // The state is set to OPENING before sending, so later passes apply
                            // the 60-second opening timeout until the OpenSSL reply arrives.
                            conInfo.SetConnectionState(ConnectionInfo.ConState.OPENING);
                            log.Info("Sending OpenSSL");

                            SendMsgToServer(sslOpenMsg);
                        }
                    } else {
                        // The web-service path marks itself connected right away and, only from a
                        // closed state, sends OpenSSL and the whole validate sequence as one
                        // batch; the capacity of 7 is OpenSSL plus the six messages
                        // getValidateSequence adds.
                        isConnected = true;
                        if (conInfo.ConnectionStateClosed) {
                            conInfo.SetConnectionState(ConnectionInfo.ConState.OPENING);
                            conInfo.SetConnectionStr("");
                            setValidated(false, AGError.GetErrorObj(AGError.AGErrorCode.VALIDATE_REQUEST_PENDING).LocalizedString);
                            log.Info("Sending OpenSSL and validate sequence");

                            var melneRags = new List<MelneRag>(7);
                            ClientOpenSSL sslOpenMsg = new ClientOpenSSL(sesId);
                            melneRags.Add(sslOpenMsg);

                            getValidateSequence(melneRags);

                            SendMultiMsgToServerWS(melneRags);
                        }
                    }
                } catch (Exception e) {
                    String msg = e.Message;
                    // If the failure came before the stream was usable, the localized text is
                    // reused with its " BeltaLia" part replaced by host and port. Example: host
                    // srv on 4530 gives ": srv:4530".
                    if ((!isConnected)) {
                        msg = AGError.GetErrorObj(AGError.AGErrorCode.CANT_OPEN_TCP_CONNECTION).LocalizedString.Replace(" BeltaLia", String.Format(": {0}:{1}", conInfo.HostName, port));
                    } 
                    conInfo.SetConnectionStr(msg);
                    // For TCP the state becomes TCP_FAIL, which stops
                    // DoSendMsgButDontCallDirectlyTCP from triggering reconnects from the send
                    // path.
                    closeConnectionForNow(AGError.GetErrorObj(AGError.AGErrorCode.SERVER_CONNECT_FAILED).LocalizedString + msg, !useAspenWebService);
                }
            }
        }

        /// <summary>
        /// Only true moves the state to VALIDATED, while false leaves it alone. Either way the text
        /// is stored and an ALERT_MSG is raised; example: false with "x" gives "False, x". False
        /// also tells the cache handler the connection is gone.
        /// </summary>
        private void setValidated(Boolean isValidated, String valStr) 
        {
            if (isValidated) 
            {
                conInfo.SetConnectionState(ConnectionInfo.ConState.VALIDATED);
            }
            conInfo.SetValidatedStr(valStr);
            events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(AGError.AGErrorCode.VALIDATED,
                isValidated.ToString() + ", " + valStr));
            if (!isValidated) {
                coreMain.MyCacheMsgHandler.HandleConnection(false);
            }
        }

        private void closeSSL() 
        {
            // SSL is marked closed before sending, so a read failure that follows is logged at
            // Info by OnRecievedData instead of queuing another close.
            conInfo.SetSslOpened(false);
            if (Connected) {
                ClientCloseSSL sslCloseMsg = new ClientCloseSSL();

                SendMsgToServer(sslCloseMsg);

                log.Info("Sent:" + sslCloseMsg);

                // Leaves a short pause between sending the close-SSL message and the caller
                // closing the stream.
                Thread.Sleep(10);
            }
        }

        internal void CloseConnection() 
        {
            // Set on the caller's thread before the close is queued, so reconnect passes already
            // in the queue return early.
            StopAutoReconnect = true;
            coreMain.CoreDQ.Enqueue(CloseConnectionDelegate, this, AGError.GetErrorObj(AGError.AGErrorCode.CLOSED_BY_APPLICATION).LocalizedString);
        }

        private void DoCloseConnectionButDontCallDirectly(IAspenDisposable sender, Object parms) 
        {
            var reasonForClose = parms as String;
            closeConnectionForNow(reasonForClose, false);
        }

        /// <summary>
        /// Returns without any change when a gateway is set or when the link still probes as
        /// connected. Otherwise it tears down a link that was marked connected, sets the CLOSED or
        /// TCP_FAIL state, and alerts only if there had been a connection.
        /// </summary>
        private void closeConnectionForNow(String reasonForClose, Boolean isTcpFail) 
        {
            // Captured first because the teardown below clears isConnected, and the final alert
            // depends on the earlier value.
            var tmpIsConnected = isConnected;
            if (m_conGateway != null)
                return;

            if (Connected) {
                log.Info("Connection already connected. Ignore close connection command for now");
                return;
            }

            if (tmpIsConnected)
            {
                try 
                {
                    conInfo.SetConnectionStr(reasonForClose);
                    if (conInfo.SslOpened) {
                        closeSSL();
                    }

                    if (!useAspenWebService) {
                        try 
                        {
                            // Errors from closing the stream or client are swallowed so the
                            // finally block always resets the transport and validation state.
                            if (tcpClient != null) 
                            {
                                tcpClient.GetStream().Close();
                                tcpClient.Close();
                            }
                        } catch (Exception) {
                            //Nothing to do
                        }
                    }
                } catch (Exception ex) {
                    log.Warn("Server Disconnect failed! " + ex.Message + ": " + ex);
                } finally 
                {
                    if (!useAspenWebService) {
                        tcpClient = null;
                    }
                    setValidated(false, AGError.GetErrorObj(AGError.AGErrorCode.CONNECTION_CLOSED).LocalizedString);
                    isConnected = false;
                }
            }
            else
            {
                if (log.IsDebugEnabled) {
                    log.Debug("Connection already closed");
                }
            }
            // TCP_FAIL is only chosen by the callers that pass true: the TCP connect failures in
            // reOpenConnection.
            if (isTcpFail) {
                conInfo.SetConnectionState(ConnectionInfo.ConState.TCP_FAIL);
            } else {
                conInfo.SetConnectionState(ConnectionInfo.ConState.CLOSED);
            }

            // Repeated closes of an already closed link raise no second alert.
            if (tmpIsConnected)
            {
                events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(AGError.AGErrorCode.CONNECTION_CLOSED, reasonForClose));
            }
        }

        /// <summary>
        /// Starts at most one keep-alive thread per instance; as a background thread it does not
        /// keep the process alive.
        /// </summary>
        private void startKeepAliveThread() 
        {
            if (keepAliveThread == null) 
            {
                keepAliveThread = new Thread(sendKeepAlive);
                keepAliveThread.Name = "Keep Alive";
                keepAliveThread.IsBackground = true;
                keepAliveThread.Priority = ThreadPriority.BelowNormal;
                keepAliveThread.Start();
            }
        }

        /// <summary>
        /// Called by the TCP receive callback as well as by name for web-service reads. It adds the
        /// bytes to the splitter, queues each complete message to handleMelneRag, and returns true
        /// if at least one was found. An ArgException before validation, or any other exception,
        /// queues a close and returns false; after validation an ArgException is logged and the
        /// loop continues.
        /// </summary>
        internal Boolean processWSRead(MsgSplitter msgSplit, Byte[] bytes, int offset, int byteCount) 
        {
            Boolean foundMsg = false;

            msgSplit.addBytes(bytes, offset, byteCount);

            while (true) 
            {
                try 
                {
                    MelneRag melneRagTmp = msgSplit.nextMsg();

                    if (melneRagTmp == null) 
                    {
                        break;
                    }

                    foundMsg = true;

                    coreMain.CoreDQ.Enqueue(melneRagDel, this, melneRagTmp);
                } 
                catch (ArgException ex) 
                {
                    log.Warn("Error handling aspen message", ex);
                    if (!conInfo.Validated) {
                        coreMain.CoreDQ.Enqueue(CloseConnectionDelegate, this,
                            AGError.GetErrorObj(AGError.AGErrorCode.CANT_BEGIN_READ_ON_STREAM).LocalizedString
                            + ": " + ex.Message);
                        return false;
                    }
                } 
                catch (Exception ex) 
                {
                    log.Warn("Error handling aspen message", ex);
                    coreMain.CoreDQ.Enqueue(CloseConnectionDelegate, this,
                        AGError.GetErrorObj(AGError.AGErrorCode.CANT_BEGIN_READ_ON_STREAM).LocalizedString
                        + ": " + ex.Message);
                    return false;
                }
            }
            return foundMsg;
        }

        /// <summary>
        /// On success it validates, stores entitlements and resets the attempt count; the
        /// initial-info requests are not sent here because getValidateSequence already batched
        /// them. On failure the login is marked bad and auto-reconnect stops, so no retry loop
        /// follows a rejected password.
        /// </summary>
        private void handleValidateResponseWS(ValidateResponse resp) 
        {
            if (resp.wasSuccessful()) {
                setValidated(true, resp.errorString());

                conInfo.SetFeatureEntitlements(new FeatureEntitlements(resp));

                events.RaiseEvent(GlobalEvents.EventVals.FEATURE_ENTITLEMENTS, new FeatureEntitlementsEventArgs(conInfo.Features));

                // Reset the connection attempt count...
                connectionAttemptsPerServer = 0;
            } else {
                conInfo.MyLoginInfo.LoginPasswordGood = false;
                StopAutoReconnect = true;
                closeConnectionForNow(resp.errorString(), false);
            }
        }

        /// <summary>
        /// Keeps the callback on the reader so OnRecievedData can re-arm the next read with the
        /// same delegate and buffer; a failure to start reading queues a close.
        /// </summary>
        private void SetupRecieveCallback(MsgReader msgReader) 
        {
            try 
            {
                AsyncCallback recieveData = new AsyncCallback(OnRecievedData);

                msgReader.acb = recieveData;

                var stream = msgReader.ReadStream;

                stream.BeginRead(msgReader.ByBuff, 0, msgReader.ByBuff.Length, recieveData, msgReader);

                conInfo.SetConnectionStr(AGError.GetErrorObj(AGError.AGErrorCode.RECEIVING_DATA).LocalizedString);
            } catch (Exception ex) {
                String msg = AGError.GetErrorObj(AGError.AGErrorCode.SETUP_RECEIVE_DATA_FAILED).LocalizedString + ex.Message;
                coreMain.CoreDQ.Enqueue(CloseConnectionDelegate, this, msg);
            }
        }

        /// <summary>
        /// Runs on a stream callback thread and never closes the link itself; every close is queued
        /// to CoreDQ. A positive byte count is processed and the read is re-armed. A zero count
        /// means the peer closed and queues CLIENT_DISCONNECTED.
        /// </summary>
        private void OnRecievedData(IAsyncResult ar) 
        {
            Int32 localBytesRead = 0;
            MsgReader msgReader1 = (MsgReader)ar.AsyncState;
            try {
                // Named only while unnamed, so each callback thread keeps the first number it got,
                // for example OnReceiveData1.
                if (Thread.CurrentThread.Name == null) {
                    Thread.CurrentThread.Name = "OnReceiveData" + Interlocked.Increment(ref OnReceiveDataThreadNum);
                }

                var stream = msgReader1.ReadStream;

                if (!stream.CanRead) {
                    if (Connected) {
                        coreMain.CoreDQ.Enqueue(CloseConnectionDelegate, this, AGError.GetErrorObj(AGError.AGErrorCode.CANT_READ_STREAM).LocalizedString);
                    }
                    return;
                }

                localBytesRead = stream.EndRead(ar);

                if (localBytesRead > 0) {
                    var msgSplitter = msgReader1.msgSplitter;
                    var ByBuff = msgReader1.ByBuff;

                    processWSRead(msgSplitter, ByBuff, 0, localBytesRead);

                    if (stream.CanRead) {
                        var acb = msgReader1.acb;

                        stream.BeginRead(ByBuff, 0, ByBuff.Length, acb, msgReader1);
                    } else if (Connected) {
                        coreMain.CoreDQ.Enqueue(CloseConnectionDelegate, this, AGError.GetErrorObj(AGError.AGErrorCode.CANT_BEGIN_READ_ON_STREAM).LocalizedString);
                    }
                } else {
                    coreMain.CoreDQ.Enqueue(CloseConnectionDelegate, this, AGError.GetErrorObj(AGError.AGErrorCode.CLIENT_DISCONNECTED).LocalizedString);
                }
            } catch (Exception ex) {
                // With SSL already closed a read error is expected during shutdown, so it is only
                // logged.
                if (ConInfo.SslOpened) {
                    log.Warn("Unusual error during Recieve: msg: ", ex);
                    coreMain.CoreDQ.Enqueue(CloseConnectionDelegate, this, AGError.GetErrorObj(AGError.AGErrorCode.ERROR_DURING_RECEIVE).LocalizedString + ex.Message);
                } else {
                    log.Info("Error in Receive msg after SSLClose: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// On success it validates, stores and announces entitlements, sends the five initial-info
        /// requests in the same order as ExtValidateCompleted, and resets the attempt count. A
        /// failure marks the login bad, stops auto-reconnect and closes.
        /// </summary>
        private void handleValidateResponseTCP(ValidateResponse resp) {
            if (resp.wasSuccessful()) {
                setValidated(true, resp.errorString());

                conInfo.SetFeatureEntitlements(new FeatureEntitlements(resp));

                events.RaiseEvent(GlobalEvents.EventVals.FEATURE_ENTITLEMENTS, new FeatureEntitlementsEventArgs(conInfo.Features));

                var extra = 1;
                // Now request server info 
                sendGetServerInfo();
                sendGetServerVersion();
                if (extra != 0) {
                    sendGetServerTimeZone();
                    sendGetHolidays();
                    sendGetExchangeInfo();
                }
                // Reset the connection attempt count...
                connectionAttemptsPerServer = 0;
            } else {
                conInfo.MyLoginInfo.LoginPasswordGood =
                     false;
                StopAutoReconnect = true;
                closeConnectionForNow(resp.errorString(), false);
            }
        }

        /// <summary>
        /// On success it stores the server info and time zone number. A negative configured zone
        /// means the display follows the server: the display number becomes resp.TZ and TIMEZONE is
        /// raised only if it differed. A non-negative configured zone always raises TIMEZONE.
        /// </summary>
        private void handleGetServerInfoResponse(GetServerInfoResp resp) {
            if (!resp.wasSuccessful()) {
                if (++serverInfoRetryCount > MAX_INIT_MSG_RETRY_COUNT) {
                    events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(AGError.AGErrorCode.FAILED_GET_SERVER_INFO, resp.errorString(), false));
                } else {
                    sendGetServerInfo();
                }
            } else {
                conInfo.SetConnectedServerInfo(new
                    ServerInfo(resp));

                AspenTimeZoneInfo.ServerTimeZoneNumber = resp.TZ;

                int tmpTZ = config.TimeZone;
                AspenTimeZoneInfo.DisplayTimeZoneNumber = tmpTZ;
                if (tmpTZ < 0)
                {
                    if (AspenTimeZoneInfo.DisplayTimeZoneNumber != resp.TZ)
                    {
                        AspenTimeZoneInfo.DisplayTimeZoneNumber = resp.TZ;
                        events.RaiseEvent(GlobalEvents.EventVals.TIMEZONE, null);
                    }
                }
                else
                {
                    events.RaiseEvent(GlobalEvents.EventVals.TIMEZONE, null);
                }

                // Logs the negated local UTC offset; a machine at UTC+08:00 logs -08:00:00.
                log.Info("Timezone difference (UTC - machineTZ = <" +
                    (-(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now))).ToString()
                    + ">");

                // Only DTN feeds get the extra news-categories request.
                if (conInfo.ConnectedServerInfo.Feed == AspenFeed.DTN) {
                    sendGetDTNCategories();
                }

                serverInfoRetryCount = 0;
            }             
        }

        /// <summary>
        /// A success sets the TimeKeeper delta from the server time and resets the counter; a
        /// failure retries until the retry limit is passed.
        /// </summary>
        private void handleGetServerTimeResponse(GetServerTimeResp resp) {
            if (!resp.wasSuccessful()) {
                if (++serverTimeRetryCount > MAX_INIT_MSG_RETRY_COUNT) {
                    events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(AGError.AGErrorCode.FAILED_GET_SERVER_TIME, resp.errorString(), true));
                } else {
                    sendGetServerTime();
                }
            } else {
                serverTimeRetryCount = 0;

                coreMain.TimeKeeper.SetDelta(resp.Time, true);
            }
        }

        /// <summary>
        /// Returns whether the request entry should be cleared. The time-zone text arrives in parts
        /// appended by sequence number; a part that is not last returns false so the entry stays
        /// matched for more parts. The last part completes the collection and then sends the
        /// server-time request.
        /// </summary>
        private Boolean handleServerTimeZoneTextResponse(GetServerTimeZoneTextResp resp) {
            if (!resp.wasSuccessful()) {
                if (++serverTimeZoneTextRetryCount > MAX_INIT_MSG_RETRY_COUNT) {
                    events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(AGError.AGErrorCode.FAILED_GET_SERVER_TIMEZONE, resp.errorString(), true));
                } else {
                    sendGetServerTimeZone();
                }
                return true;
            }
            // A part the collection refuses ends the exchange: true clears the entry and no time
            // request is sent.
            if (!TimeZoneInfoCollection.Instance.AppendTimeZoneTextInfo(resp.Seqnum, resp.Text)) return true;
            if (resp.IsLast) 
            {
                if (resp.wasSuccessful()) {
                    TimeZoneInfoCollection.Instance.CompleteTimeZoneTextInfo();
                    serverTimeZoneTextRetryCount = 0;
                }
                sendGetServerTime();
                return true;
            }
            return false;
        }

        /// <summary>
        /// On success it stores the version and derives both flags from MtabVersion. Example:
        /// version 5 gives FlexMtab true and FlexLargeVol false; version 6 sets both. Both flags
        /// are copied to the UberMgr core only when FlexLargeVol differs there.
        /// </summary>
        private void handleServerVersionResponse(GetServerVersionResp resp) {
            if (!resp.wasSuccessful()) {
                if (++serverVersionRetryCount > MAX_INIT_MSG_RETRY_COUNT) {
                    events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(AGError.AGErrorCode.FAILED_GET_SERVER_VERSION, resp.errorString(), false));
                } else {
                    sendGetServerVersion();
                }
            } else {
                conInfo.SetConnectedServerVersion(new ServerVersionInfo(resp));
                coreMain.FlexMtab = conInfo.ConnectedServerVersion.MtabVersion > 4;
                coreMain.FlexLargeVol = conInfo.ConnectedServerVersion.MtabVersion > 5;
                if (coreMain.FlexLargeVol != UberMgr.Instance.CoreMain.FlexLargeVol) {
                    UberMgr.Instance.CoreMain.FlexMtab = coreMain.FlexMtab;
                    UberMgr.Instance.CoreMain.FlexLargeVol = coreMain.FlexLargeVol;
                }
                serverVersionRetryCount = 0;
                log.Info("Connected to server " + resp.ToString());
            }
        }

        /// <summary>
        /// Returns whether to clear the entry. Parse result 1 means complete: HOLIDAYS is raised
        /// and the entry cleared. A result of 0 means more is expected: a 10-second timer is armed,
        /// the counter resets and false keeps the entry. Any other result re-requests and clears.
        /// </summary>
        private Boolean handleGetHolidaysResponse(GetHolidaysResp resp) {
            if (!resp.wasSuccessful()) {
                if (++serverHolidaysRetryCount > MAX_INIT_MSG_RETRY_COUNT) {
                    events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(AGError.AGErrorCode.FAILED_GET_SERVER_HOLIDAYS, resp.errorString(), false));
                } else {
                    sendGetHolidays();
                }
                return true;
            }
            var parse = HolidayCollection.Instance.Parse(resp);
            if (parse == 1) {
                events.RaiseEvent(GlobalEvents.EventVals.HOLIDAYS, null);
                return true;
            }
            if (parse == 0) {
                resp.Rqst.CheckSetTimer(coreMain, 10000L);
            } else {
                sendGetHolidays();
                return true;
            }
            serverHolidaysRetryCount = 0;
            return false;
        }

        /// <summary>
        /// Same parse codes as the holidays handler, except the counter is reset before parsing.
        /// True is returned on failure and re-request as well as on completion, and the caller acts
        /// on any true.
        /// </summary>
        private Boolean handleGetExchangeInfoResponse(GetExchangeInfoResp resp) {
            if (!resp.wasSuccessful()) {
                if (++serverExchangeInfoRetryCount > MAX_INIT_MSG_RETRY_COUNT) {
                    events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(AGError.AGErrorCode.FAILED_GET_SERVER_EXCH_INFO, resp.errorString(), false));
                } else {
                    sendGetExchangeInfo();
                }

                return true;
            }
            serverExchangeInfoRetryCount = 0;
            if (log.IsDebugEnabled) {
                log.Debug(resp);
            }
            var tmpParse = ExchangeCollection.Instance.Parse(resp);
            if (tmpParse == 1) {
                if (log.IsDebugEnabled) {
                    log.Debug(ExchangeCollection.Instance.ToString());
                }
                return true;
            }
            if (tmpParse == 0) {
                resp.Rqst.CheckSetTimer(coreMain, 10000L);
            } else {
                sendGetExchangeInfo();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A timer firing is routed through normal response matching, where the request's
        /// IsTimedOut flag decides whether it is dropped.
        /// </summary>
        private void handleTimeoutResponse(BaseServerSynchResp tempResp) 
        {
            if (log.IsDebugEnabled) {
                log.Debug("Timeout:" + tempResp);
            }
            handleServerSynchResponse(tempResp);
        }

        /// <summary>
        /// Matches a response to its request by sequence number, then drops it if that request
        /// timed out and is not a re-request, and otherwise cancels the timer. A typed response is
        /// built for the request's Service and dispatched by request type. Only when cleanupRqst
        /// ends true is the entry cleared; false keeps it so later parts or re-requests still
        /// match.
        /// </summary>
        private void handleServerSynchResponse(BaseServerSynchResp tempResp) {
            Int32 myseqnum = tempResp.Seqnum;
            var rqst = seqNumHandler.getOutSeqNum(myseqnum);
            if (rqst == null) {
                log.Error("Can't match sequence number:" + myseqnum + " for msg:" + tempResp);
                return;
            }
            tempResp.Rqst = rqst;
            if (rqst.IsTimedOut && !rqst.IsReRequest) {
                log.Info("Request timed out:" + rqst);
                seqNumHandler.clearSeqNum(myseqnum);
                return;
            } else {
                rqst.CancelTimer();
            }
            var resp = ServerSynchRespFactory.create(tempResp, rqst.Service);
            if (resp == null) {
                log.Error("Unable to create response for " + rqst);
                seqNumHandler.clearSeqNum(myseqnum);
                return;
            }
            Boolean cleanupRqst = false;
            resp.Rqst = rqst;
            // Types are checked in order and the first match wins, so a request type that also
            // derives from BaseFFRqst or BaseClientDataRqst is handled by its own earlier branch.
            if (rqst is FindMultipleRqst) {
                cleanupRqst = coreMain.MyCacheMsgHandler.HandleFindMultipleResponse(
                    (FindMultipleResp)resp);
            } else if (rqst is GetBarsRqst) {
                cleanupRqst = coreMain.MyCacheMsgHandler.HandleGetBarsResponse(
                    (GetBarsResp)resp);
            } else if (rqst is GetTicksRqst) {
                cleanupRqst = coreMain.MyCacheMsgHandler.HandleGetTicksResponse(
                    (GetTicksResp)resp);
            } else if (rqst is GetSymbolRqst) {
                coreMain.MyCacheMsgHandler.HandleFindInstrumentResponse(
                    (GetSymbolResp)resp);
                cleanupRqst = true;
            } else if (rqst is GetContractRqst) {
                if (coreMain.FlexMtab) {
                    // On Flex servers the contract reply is re-read from a copy of its bytes as
                    // FlexGetConResp, carrying the original request along.
                    var flexResp = new FlexGetConResp((Byte[]) resp.Bytes.Clone());
                    flexResp.Rqst = resp.Rqst;
                    cleanupRqst = coreMain.MyCacheMsgHandler.HandleGetFlexContractResponse(
                        flexResp);
                } else {
                    cleanupRqst = coreMain.MyCacheMsgHandler.HandleGetContractResponse(
                        (GetContractResp)resp);
                }
            } else if (rqst is QMacrosRqst) {
                coreMain.MyCacheMsgHandler.HandleQMacroResponse(
                    (QMacroResp)resp);
            } else if (rqst is GetNewsIndexRqst ||
                rqst is GetNewsStoryRqst ||
                rqst is GetNumberedStoryRqst ||
                rqst is GetStoryInfoRqst ||
                rqst is SetNewsWatchRqst) {
                coreMain.MyCacheMsgHandler.HandleNewsResponse(resp);
                if (rqst is SetNewsWatchRqst) {
                    cleanupRqst = true;
                }
            } else if (rqst is ThaiNewsRqst) {
                cleanupRqst = coreMain.MyCacheMsgHandler.HandleThaiNewsResponse((ThaiNewsResp)resp);
            } else if (rqst is GetXTickerRqst) {
                coreMain.MyCacheMsgHandler.HandleXTickerResponse(
                    (GetXTickerResp)resp);
                cleanupRqst = true;
            } else if (rqst is GetPredefXTicker) {
                coreMain.MyCacheMsgHandler.HandlePredefXTickerResponse(
                    (GetXTickerResp)resp);
                cleanupRqst = true;
            } else if (rqst is CreateContractRqst) {
                coreMain.MyCacheMsgHandler.HandleCreateContractResponse(
                    (CreateContractResp)resp);
                cleanupRqst = true;
            } else if (rqst is PutContractRqst) {
                coreMain.MyCacheMsgHandler.HandlePutContractResponse(
                    (PutContractResp)resp);
                cleanupRqst = true;
            } else if (rqst is ApplyTicksInitRqst) {
                coreMain.MyCacheMsgHandler.
                    HandleApplyTicksResponse(resp);
            } else if (rqst is ApplyBarsInitRqst) {
                coreMain.MyCacheMsgHandler.
                    HandleApplyBarsResponse(resp);
            } else if (rqst is ValidateLongUserRqst) {
                if (useAspenWebService) {
                    handleValidateResponseWS((ValidateResponse)resp);
                } else {
                    handleValidateResponseTCP((ValidateResponse)resp);
                }
                cleanupRqst = true;
            } else if (rqst is InvalidateRqst) 
            {
                // Completes the invalidate sent when credentials change: validation is dropped,
                // the state closes and auto-reconnect stops.
                setValidated(false, AGError.GetErrorObj(AGError.AGErrorCode.INVALIDATED_BY_APPLICATION).LocalizedString);
                conInfo.SetConnectionState(ConnectionInfo.ConState.CLOSED);
                cleanupRqst = true;
                StopAutoReconnect = true;
            } else if (rqst is GetServerInfoRqst) {
                handleGetServerInfoResponse((GetServerInfoResp)resp);
                cleanupRqst = true;
            } else if (rqst is GetServerTimeRqst) {
                handleGetServerTimeResponse((GetServerTimeResp)resp);
                cleanupRqst = true;
                // For non-Flex servers the server-time reply ends the initial chain, moving
                // VALIDATED to READY and telling the cache handler the link is up.
                if (!coreMain.FlexMtab && coreMain.ConInfo.ConnectionState == ConnectionInfo.ConState.VALIDATED) {
                    coreMain.ConInfo.SetConnectionState(ConnectionInfo.ConState.READY);
                    coreMain.MyCacheMsgHandler.HandleConnection(true);
                }
            } else if (rqst is GetServerTimeZoneTextRqst) {
                cleanupRqst = handleServerTimeZoneTextResponse((GetServerTimeZoneTextResp)resp);
            } else if (rqst is GetServerVersionRqst) {
                handleServerVersionResponse((GetServerVersionResp)resp);
                cleanupRqst = true;
            } else if (rqst is GetHolidaysRqst) {
                cleanupRqst = handleGetHolidaysResponse((GetHolidaysResp)resp);
            } else if (rqst is GetExchangeInfoRqst) {
                cleanupRqst = handleGetExchangeInfoResponse((GetExchangeInfoResp)resp);
                if (cleanupRqst) {
                    if (coreMain.FlexMtab) {
                        coreMain.MyCacheMsgHandler.RequestFlexDefaultContracts();
                    }
                }
            } else if (rqst is GetDTNNewsCategoriesRqst) {
                coreMain.MyCacheMsgHandler.HandleDTNCategoriesResp(
                    (GetDTNNewsCategoriesResp)resp);
            } else if (rqst is BaseFFRqst) {
                coreMain.MyCacheMsgHandler.HandleFFResponse(resp);
            } else if (rqst is BaseClientDataRqst) {
                cleanupRqst = coreMain.MyCacheMsgHandler.HandleCDResponse(resp);
            } else if (rqst is GetFund) {
                coreMain.MyCacheMsgHandler.HandleGetFundResponse(resp as GetFundResp);
            } else if (rqst is HistoricalRefreshRqst) {
                cleanupRqst = true;
                if (!resp.wasSuccessful()) {
                    log.Warn("Error processing Historical refresh:" + resp.errorString() + " Rqst:" + rqst);
                }
            } else {
                log.Warn("Unexpected response from server: request:" + rqst + ", resp:" + resp.errorString());
            }
            if (cleanupRqst) {
                if (log.IsDebugEnabled) {
                    log.Debug("clearSeqNum:" + myseqnum + ", rqst:" + rqst);
                }
                seqNumHandler.clearSeqNum(myseqnum);
            }
        }
        /// <summary>
        /// Dispatches unsolicited server notices by type. Contract, news, fund and similar notices
        /// go to the cache handler, a time-set notice resets the clock delta, and unknown notices
        /// are only logged.
        /// </summary>
        private void handleNotice(BaseServerNotice melneRag) {
            if (melneRag is ContractUpdateNotice) {
                coreMain.MyCacheMsgHandler.HandleContractUpdateNotice(
                    (ContractUpdateNotice)melneRag);
            } else if (melneRag is FlexContractUpdateNotice) {
                coreMain.MyCacheMsgHandler.HandleFlexContractUpdateNotice(
                    (FlexContractUpdateNotice)melneRag, false);
            } else if (melneRag is AlertNotice) {
                var tmpAlertNotice = (AlertNotice)melneRag;
                // Alert notices are raised on UberMgr's global events rather than this instance's
                // events field.
                UberMgr.Instance.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG,
                    new AlertMsgEventArgs(
                        tmpAlertNotice.Handle, AGError.AGErrorCode.ALERT_NOTICE,
                        tmpAlertNotice.Text, tmpAlertNotice.Timeout, tmpAlertNotice.Erase,
                        tmpAlertNotice.DisplayOnStatusBar));
            } else if (melneRag is ClosureNotice) {
                var closureNotice = (ClosureNotice)melneRag;
                events.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(0,
                    AGError.AGErrorCode.CLOSURE_NOTICE,
                    closureNotice.Text, 2147450879, false, false));
                // The flag is set before closing, so a notice that forbids reconnect leaves
                // StopAutoReconnect true and later reconnect passes return early.
                StopAutoReconnect = !closureNotice.AllowReconnect;
                closeConnectionForNow(AGError.GetErrorObj(AGError.AGErrorCode.GOT_CLOSURE_NOTICE).LocalizedString, false);
            } else if (melneRag is HistoricalUpdateNotice) {
                if (log.IsDebugEnabled) {
                    log.Debug("Notice:" + melneRag);
                }
                coreMain.MyCacheMsgHandler.HandleHistoricalUpdateNotice(
                    (HistoricalUpdateNotice)melneRag);
            } else if (melneRag is SymbolChangeNotice) {
                var symbolChangeNotice = (SymbolChangeNotice)
                    melneRag;
                if (log.IsDebugEnabled) {
                    log.Debug("SymChgNotice: " + symbolChangeNotice);
                }
                coreMain.MyCacheMsgHandler.HandleSymbolChangeNotice(
                    symbolChangeNotice);
            } else if (melneRag is NewsNotice || melneRag is NewsDeleteNotice ||
                melneRag is NewsNotifyNotice) {
                coreMain.MyCacheMsgHandler.HandleNewsNotice(melneRag);
            } else if (melneRag is ThaiNewsNotice) {
                coreMain.MyCacheMsgHandler.HandleThaiNewsNotice((ThaiNewsNotice)melneRag);
            } else if (melneRag is TimeSetNotice) {
                if (log.IsDebugEnabled) {
                    log.Debug("Rcvd TimeSetNotice:" + melneRag);
                }

                coreMain.TimeKeeper.SetDelta(((TimeSetNotice)melneRag).Time, true);
            } else if (melneRag is FixedFormatNotice) {
                coreMain.MyCacheMsgHandler.HandleFFNotice(melneRag);
            } else if (melneRag is ObjectNotice) {
                coreMain.MyCacheMsgHandler.HandleObjectNotice(melneRag as ObjectNotice);
            } else if (melneRag is FundNotice) {
                coreMain.MyCacheMsgHandler.HandleFundNotice(melneRag as FundNotice);
            } else if (melneRag is XTickerNotice) {
                coreMain.MyCacheMsgHandler.HandleXTickerNotice(melneRag as XTickerNotice);
            } else {
                log.Info("Unhandled notice:" + melneRag);
            }
        }

        /// <summary>
        /// Core-thread entry for every received message, whether queued or handed in directly. An
        /// IndexOutOfRangeException from a malformed message closes and immediately calls
        /// reOpenConnection; other exceptions are not caught here.
        /// </summary>
        private void handleMelneRag(IAspenDisposable sender, Object parms) 
        {
            try {
                var tempMsg = (MelneRag) parms;

                if (log.IsDebugEnabled) {
                    log.Debug("Received:" + tempMsg);
                }

                if (tempMsg is BaseServerNotice) 
                {
                    handleNotice((BaseServerNotice)tempMsg);
                } else if (tempMsg is BaseSSL) 
                {
                    var sslMsg = (BaseSSL) tempMsg;
                    // Only a ServerOpenSSL with SubType 2 opens the session; any other SSL
                    // message, including ServerOpenSSL with another subtype, closes the link.
                    if (tempMsg is ServerOpenSSL && sslMsg.SubType == 2) {
                        conInfo.SetSslOpened(true);
                        conInfo.SetConnectionState(ConnectionInfo.ConState.OPEN);
                        if (!useAspenWebService) {
                            log.Info("Sending validate request");
                            if (useAspenWebService) {
                                sendValidateRqstWS();
                            } else {
                                sendValidateRqstTCP();
                            }
                            // Starting here ties the keep-alive thread to the first successful TCP
                            // OpenSSL; later calls find the thread already made.
                            startKeepAliveThread();
                        } else {
                            forceAttemptPoll = false;
                        }
                    } else {
                        closeConnectionForNow(CoreMain.GetLocalizedString("MsgSender.ReceivedSslClose"), false);
                    }
                } else if (tempMsg is KeepAlive) 
                {
                    if (log.IsDebugEnabled) {
                        log.Debug("Received keepAlive");
                    }
                    // Stores the receive time so ConnectionInfo holds when the server last
                    // answered.
                    conInfo.SetKeepAliveRcvdTime(coreMain.TimeKeeper.DisplayNow);
                } else if (tempMsg is SocketClose) 
                {
                    closeConnectionForNow(CoreMain.GetLocalizedString("MsgSender.ReceivedSocketClose"), false);
                } else if (tempMsg is BaseServerSynchResp) 
                {
                    handleServerSynchResponse((BaseServerSynchResp)
                        tempMsg);
                } else {
                    log.Error("Unexpected message from server:" + tempMsg);
                }
            } catch (IndexOutOfRangeException ex) {
                log.Warn("Error in handleMelneRag", ex);
                closeConnectionForNow(CoreMain.GetLocalizedString("MsgSender.CantReadStream"), false);
                reOpenConnection();
            }
        }

        internal void SendMsgToServer(BaseMelneRag msg) 
        {
            // In web-service mode only MelneRag messages are sent, each wrapped in a one-item list
            // and always queued; others are silently dropped.
            if (useAspenWebService) 
            {
                if (!(msg is MelneRag)) return;

                var msgs = new List<MelneRag>(1);
                msgs.Add(msg as MelneRag);

                coreMain.CoreDQ.Enqueue(SendMsgDelegateWS, this, msgs);
            } else {
                // && binds tighter than ||, so this reads: on the core thread, or a gateway is set
                // that does not use the core thread.
                if (coreMain.OnCoreThread() || m_conGateway != null && !m_conGateway.UseCoreMainThread)
                {
                    SendMsgToServerDirectlyTCP(msg);
                    return;
                }
                coreMain.CoreDQ.Enqueue(SendMsgDelegateTCP, this, msg);
            }
        }

        internal void SendMultiMsgToServerWS(List<MelneRag> parms) 
        {
            coreMain.CoreDQ.Enqueue(SendMsgDelegateWS, this, parms);
        }

        internal void QueueReConnect()
        {
            coreMain.CoreDQ.Enqueue(ReOpenConnectionDelegate, this, null);
        }

        /// <summary>
        /// Hands the bytes to aspenWSIO with the login's current host. Any exception, including one
        /// from a missing aspenWSIO, closes the link and returns false.
        /// </summary>
        internal Boolean AspenWSMessage(Byte[] bytes, int byteCount) 
        {
            try 
            {
                aspenWSIO.sendAspenWSMsg(bytes, byteCount, conInfo.MyLoginInfo.HostName);
            } 
            catch (Exception ex) 
            {
                log.Error("Error in AspenWSMessage:" + ex, ex);
                closeConnectionForNow(AGError.GetErrorObj(AGError.AGErrorCode.SEND_MESSAGE_FAILED_ON_TRY).LocalizedString, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports an asynchronous web-service send failure: the link is closed and
        /// forceAttemptPoll is raised for callers that poll it.
        /// </summary>
        internal void sendFailureCallback(String error) {

            log.Error("Error in AspenWSMessage: " + error);
            closeConnectionForNow(AGError.GetErrorObj(AGError.AGErrorCode.SEND_MESSAGE_FAILED_ON_TRY).LocalizedString, false);
            forceAttemptPoll = true;
        }

        /// <summary>
        /// Packs a list of messages into one buffer in two passes: sizes first, then copies.
        /// Example: messages of 10 and 25 bytes make a 35-byte buffer with the second copied at
        /// offset 10. A re-request whose entry was already cleared abandons the whole batch,
        /// including messages copied before it.
        /// </summary>
        private void DoSendMsgButDontCallDirectlyWS(IAspenDisposable sender, Object parms) 
        {
            log.Debug("WS Send Message invoked");
            if (log.IsDebugEnabled) {
                log.Debug("DoSendMsg:" + parms);
            }

            var list = parms as List<MelneRag>;

            Int32 msgSize = 0;

            foreach (var m in list)
            {
                msgSize += m.Bytes.Length;
            }

            byte[] msgToSend = new byte[msgSize];
            Int32 offset = 0;

            foreach (var m in list) {
                if (log.IsDebugEnabled) {
                    log.Debug("DoSendMsg:" + m);
                }
                // Data and write requests reuse their init request's sequence number so the
                // server's replies match that one tracked entry.
                if (m is ApplyTicksDataRqst) {
                    var appTicks = (ApplyTicksDataRqst)m;
                    appTicks.Seqnum = appTicks.InitRqst.Seqnum;
                } else if (m is ApplyBarsDataRqst) {
                    var appBars = (ApplyBarsDataRqst)m;
                    appBars.Seqnum = appBars.InitRqst.Seqnum;
                } else if (m is ClientDataWriteFileRqst && ((ClientDataWriteFileRqst)m).InitRqst != null) {
                    var cliDataWrite = (ClientDataWriteFileRqst)m;
                    cliDataWrite.Seqnum = cliDataWrite.InitRqst.Seqnum;
                } else if (m is ClientDataSyncedWriteRqst && ((ClientDataSyncedWriteRqst)m).InitRqst != null) {
                    var cliDataWrite = (ClientDataSyncedWriteRqst)m;
                    cliDataWrite.Seqnum = cliDataWrite.InitRqst.Seqnum;
                } else if (m is ClientDataSyncedGetFileRqst && ((ClientDataSyncedGetFileRqst)m).InitRqst != null) {
                    var cliDataWrite = (ClientDataSyncedGetFileRqst)m;
                    cliDataWrite.Seqnum = cliDataWrite.InitRqst.Seqnum;
                } else if (m is BaseClientSynchRqst) {
                    var rqst = (BaseClientSynchRqst)m;
                    if (!rqst.IsReRequest) {
                        Int32 seqNum = seqNumHandler.addNewSeqNum(rqst);
                        if (log.IsDebugEnabled) {
                            log.Debug("AddNewSeqNUM:" + seqNum + ", msg:" + m);
                        }
                    } else {
                        // Check the SeqNumHandler to see if the request times out
                        if (seqNumHandler.getOutSeqNum(rqst.Seqnum) == null) {
                            if (log.IsDebugEnabled) {
                                log.Debug("ReReqSeqNUM:" + rqst.Seqnum + " cleared, cancel request.");
                            }
                            return;
                        }
                        log.Info("ReReqSeqNUM:" + rqst.Seqnum + " found.");
                    }
                    // Holidays and exchange info get a 30-second timer; every other tracked
                    // request passes -1 to CheckSetTimer.
                    if (rqst is GetHolidaysRqst || rqst is GetExchangeInfoRqst) {
                        rqst.CheckSetTimer(coreMain, 30000L);
                    } else {
                        rqst.CheckSetTimer(coreMain, -1L);
                    }
                }
                Array.Copy(m.Bytes, 0, msgToSend, offset, m.Bytes.Length);
                offset += m.Bytes.Length;

                // A down link triggers a reconnect while the batch is still being packed, except
                // for a close-SSL message.
                if (!Connected && !(m is ClientCloseSSL)) 
                {
                    reOpenConnection();
                }
            }

            if (!AspenWSMessage(msgToSend, msgToSend.Length)) { 
                return;
            }

            if (log.IsDebugEnabled) {
                log.Debug("Sent " + msgToSend.Length + " bytes of data");
            }
        }

        /// <summary>
        /// Sends one message over the gateway or TCP socket, assigning or checking its sequence
        /// number first. Untracked messages skip the timer step after the write.
        /// </summary>
        private void DoSendMsgButDontCallDirectlyTCP(IAspenDisposable sender, Object parms) 
        {
            if (log.IsDebugEnabled) {
                log.Debug("DoSendMsg:" + parms);
            }
            var msg = parms as BaseMelneRag;
            Boolean msgIsTracked = false;
            Byte[] localMsgBytes = (Byte[])msg.Bytes;

            if (msg is ApplyTicksDataRqst) 
            {
                var appTicks = (ApplyTicksDataRqst)msg;
                appTicks.Seqnum = appTicks.InitRqst.Seqnum;
            } else if (msg is ApplyBarsDataRqst) 
            {
                var appBars = (ApplyBarsDataRqst)msg;
                appBars.Seqnum = appBars.InitRqst.Seqnum;
            } else if (msg is ClientDataWriteFileRqst && ((ClientDataWriteFileRqst)msg).InitRqst != null) 
            {
                var cliDataWrite = (ClientDataWriteFileRqst)msg;
                cliDataWrite.Seqnum = cliDataWrite.InitRqst.Seqnum;
            } else if (msg is ClientDataSyncedWriteRqst && ((ClientDataSyncedWriteRqst)msg).InitRqst != null) 
            {
                var cliDataWrite = (ClientDataSyncedWriteRqst)msg;
                cliDataWrite.Seqnum = cliDataWrite.InitRqst.Seqnum;
            } else if (msg is ClientDataSyncedGetFileRqst && ((ClientDataSyncedGetFileRqst)msg).InitRqst != null) 
            {
                var cliDataWrite = (ClientDataSyncedGetFileRqst)msg;
                cliDataWrite.Seqnum = cliDataWrite.InitRqst.Seqnum;
            } else if (msg is BaseClientSynchRqst) 
            {
                var rqst = (BaseClientSynchRqst)msg;
                if (!rqst.IsReRequest) 
                {
                    Int32 seqNum = seqNumHandler.addNewSeqNum(rqst);
                    if (log.IsDebugEnabled) {
                        log.Debug("AddNewSeqNUM:" + seqNum + ", msg:" + msg);
                    }
                } else 
                {
                    // Check the SeqNumHandler to see if the request times out
                    if (seqNumHandler.getOutSeqNum(rqst.Seqnum) == null) 
                    {
                        if (log.IsDebugEnabled) {
                            log.Debug("ReReqSeqNUM:" + rqst.Seqnum +
                                " cleared, cancel request.");
                        }
                        // A re-request whose entry has been cleared is not sent at all.
                        return;
                    }
                }
                msgIsTracked = true;
            }

            // Setup the fast fail var as local
            Int32 circuitBreaker = 0;

            // Implement a tiny retry loop for Send Message errors
            while (true) 
            {
                // One gateway send ends the loop whatever happens there; the reconnect and retry
                // logic below applies only to the TCP socket.
                try 
                {
                    if (m_conGateway != null)
                    {
                        m_conGateway.SendMessage(localMsgBytes);
                        break;
                    }

                    // No reconnect is tried for a close-SSL message or after a TCP_FAIL; if the
                    // link is still down the message is dropped without error.
                    if (!Connected && !(msg is ClientCloseSSL) && conInfo.ConnectionState != ConnectionInfo.ConState.TCP_FAIL) 
                    {
                        reOpenConnection();
                    }
                    if (!Connected) 
                    {
                        break;
                    }
                    if (tcpClient != null) {
                        tcpClient.GetStream().Write(localMsgBytes, 0, localMsgBytes.Length);
                    }

                    if (log.IsDebugEnabled) {
                        log.Debug("Sent " + localMsgBytes.Length + " bytes of data, msg:" +
                            msg);
                    }

                    // Timers are armed only after the write succeeds, with the same 30-second rule
                    // for holidays and exchange info as in the web-service sender.
                    if (msgIsTracked) {
                        var rqst = (BaseClientSynchRqst)msg;
                        if (rqst is GetHolidaysRqst || rqst is GetExchangeInfoRqst) {
                            rqst.CheckSetTimer(coreMain, 30000L);
                        } else {
                            rqst.CheckSetTimer(coreMain, -1L);
                        }
                    }
                } catch (Exception ex) {
                    // Example: a first failed write closes the link and loops, reconnecting
                    // through the check above; a second failure brings the count to 2 and ends the
                    // loop, dropping the message while any tracked entry stays registered.
                    circuitBreaker++;                        
                    log.Error("Error in SendMsgToServer:" + ex);

                    // Process generic TCP exception
                    closeConnectionForNow(AGError.GetErrorObj(AGError.AGErrorCode.SEND_MESSAGE_FAILED_ON_TRY).LocalizedString +
                        circuitBreaker +
                        "[" +
                        ex +
                        "]"
                        , false);

                    // Catch the fast fail conditions
                    if (circuitBreaker >= 2) {
                        break;
                    }
                    continue;
                }
                break;
            }
        }
        /**
          * Send a keep alive to the server
          */
        private void sendKeepAlive() {
            // Wakes every 20 s until disposed. With SSL open it sends the same KeepAlive instance
            // through CMSendMsgToServer and records the send time; otherwise it queues a
            // reconnect, which is what drives retries and the OPENING timeout check.
            var keepAlive = new KeepAlive();
            log.Debug("Keep alive thread started");
            while (!IsDisposed) {
                try 
                {
                    // WaitOne returns true only when Dispose signals, ending the loop without
                    // waiting out the interval.
                    if (_disposedEvent.WaitOne(KA_TIME_INTERVAL)) 
                    {
                        break;
                    }

                    if (conInfo.SslOpened) {
                        coreMain.CMSendMsgToServer(keepAlive);
                        conInfo.SetKeepAliveSentTime(
                            coreMain.TimeKeeper.DisplayNow);
                    } else {
                        coreMain.CoreDQ.Enqueue(ReOpenConnectionDelegate, this, null);
                    }
                } catch (ThreadAbortException) {
                    log.Info("Keep alive thread got thread abort exception");
                    break;
                }
            }
        }

        private void DoReOpenConnection(IAspenDisposable sender, Object parms) {
            reOpenConnection();
        }

        /// <summary>
        /// Initial requests use fixed offsets from initialNum. Example with initialNum 100: version
        /// 100, info 101, time-zone text 102, holidays 103, exchange 104, time 105, DTN categories
        /// 106, and the batched web-service validate 107.
        /// </summary>
        private void sendGetServerVersion() {
            var getServerVersionRqst = new GetServerVersionRqst(seqNumHandler.initialNum);
            SendMsgToServer(getServerVersionRqst);
        }

        private void sendGetServerInfo() {
            var
            getServerInfoRqst = new GetServerInfoRqst(seqNumHandler.
                initialNum + 1);
            SendMsgToServer(getServerInfoRqst);
        }

        private void sendGetServerTimeZone() {
            var gstzRqst = new GetServerTimeZoneTextRqst(
                seqNumHandler.initialNum + 2);
            SendMsgToServer(gstzRqst);
        }

        private void sendGetHolidays() {
            var ghRqst = new GetHolidaysRqst(
                seqNumHandler.initialNum + 3);
            SendMsgToServer(ghRqst);
        }

        private void sendGetExchangeInfo() {
            var geiRqst = new GetExchangeInfoRqst(
                seqNumHandler.initialNum + 4);
            SendMsgToServer(geiRqst);
        }

        private void sendGetServerTime() {
            var getServerTimeRqst = new GetServerTimeRqst(
                seqNumHandler.initialNum + 5);
            SendMsgToServer(getServerTimeRqst);
        }

        private void sendGetDTNCategories() {
            var getDTNCategories = new GetDTNNewsCategoriesRqst(
                seqNumHandler.initialNum + 6);
            SendMsgToServer(getDTNCategories);
        }

        /// <summary>
        /// Builds the authentication request as JSON text by concatenation, inserting the local IP,
        /// login and password, and sends it under the caller's request id.
        /// </summary>
        private void sendAAAauthenRqst(UInt16 reqId) 
        {
            var localIP = LocalIPAddress;

            var userName = conInfo.Login;
            var password = conInfo.Password;

            var jsonStr =
            "{" +
            "\"__type\":\"ExtValidateRequest:#TQAAA.Message\"," +
            "\"MsgType\":\"ValidateAspenUser\"," +
            "\"Data\":{" +
            "\"AppID\":\"1\"," +
            "\"AppName\":null," +
            "\"BrokerName\":\"DEMO\"," +
            "\"DeviceId\":\"TestToolDeviceId\"," +
            "\"DeviceName\":\"TestToolDeviceName\"," +
            "\"Endpoint\":null," +
            "\"EndpointKey\":null," +
            "\"ExpireMinute\":0," +
            "\"ForwardMetaTag\":null," +
            "\"FromServer\":\"\"," +
            "\"GUID\":\"\"," +
            "\"IP\":\"" + localIP + "\"," +
            "\"OsID\":\"TestOS\"," +
            "\"Password\":\"" + password + "\"," +
            "\"PluginFileName\":null," +
            "\"PreemptMode\":\"FIFO\"," +
            "\"SSOTicket\":null," +
            "\"User\":\"" + userName + "\"," +
            "\"UserGroup\":null" +
            "}" +
            "}";

            var rqst = new AAAauthenRqst(reqId, jsonStr);
            SendMsgToServer(rqst);
        }

        /// <summary>
        /// Builds the permission lookup JSON around the supplied token and sends it under the
        /// caller's request id.
        /// </summary>
        internal void sendAAAauthorizeRqst(UInt16 reqId, String token) 
        {
            var jsonStr =
            "{" +
            "\"__type\":\"ExtProdPermRequest:#TQAAA.Message\"," +
            "\"MsgType\":\"LookupProdPerm\"," +
            "\"Data\":{" +
            "\"JHUBProfileName\":\"\"," +
            "\"JHUBServerId\":\"\"," +
            "\"Product\":\"1\"," +
            "\"ProductGroupID\":" + "0" + "," +
            "\"Service\":null," +
            "\"Token\":\"" + token + "\"" +
            "}" +
            "}";

            var rqst = new AAAauthorizeRqst(reqId, jsonStr);
            SendMsgToServer(rqst);
        }

        /** these elements are needed to successfully
          * do the opensll and validation messages
          */
        private void getValidateSequence(List<MelneRag> rqsts) 
        {
            // Puts the validate request first, then version, info, time zone, holidays and
            // exchange info: six messages in total. The address comes from tcpClient if one
            // exists, and the catch below leaves it null otherwise.
            var tempSeqNum = seqNumHandler.initialNum;

            Byte[] byPublicIp = null;
            String mac = null;

            try {
                byPublicIp = ((IPEndPoint)tcpClient.Client.LocalEndPoint).Address.GetAddressBytes();
            } catch (Exception) {
                // If we can't get the IP address, just pass null
            }

            MelneRag tempMsg = new ValidateLongUserRqst(conInfo.Login, conInfo.Password, conInfo.NewPassword,
                tempSeqNum + 7, byPublicIp, mac);
            rqsts.Add(tempMsg);

            tempMsg = new GetServerVersionRqst(tempSeqNum);
            rqsts.Add(tempMsg);

            tempMsg = new GetServerInfoRqst(tempSeqNum + 1);
            rqsts.Add(tempMsg);

            tempMsg = new GetServerTimeZoneTextRqst(
                tempSeqNum + 2);
            rqsts.Add(tempMsg);

            tempMsg = new GetHolidaysRqst(tempSeqNum + 3);
            rqsts.Add(tempMsg);

            tempMsg = new GetExchangeInfoRqst(tempSeqNum + 4);
            rqsts.Add(tempMsg);
        }

        /**
         * send a validate user
         */
        private void sendValidateRqstWS() {
            // Needs a non-empty login; setValidated(false) marks the request pending and also
            // tells the cache handler the connection is down.
            if (conInfo.Login != null && conInfo.Login.Length > 0) {
                setValidated(false, AGError.GetErrorObj(AGError.AGErrorCode.VALIDATE_REQUEST_PENDING).LocalizedString);
                var rqsts = new List<MelneRag>(6);
                getValidateSequence(rqsts);
                SendMultiMsgToServerWS(rqsts);
            } else {
                log.Warn("Can't send validate request, no login to send");
            }
        }

        /// <summary>
        /// The TCP variant sends only the validate request, numbered initialNum; the info requests
        /// follow from handleValidateResponseTCP after a successful reply.
        /// </summary>
        private void sendValidateRqstTCP() {
            if (conInfo.Login != null && conInfo.Login.Length > 0) {
                setValidated(false, AGError.GetErrorObj(AGError.AGErrorCode.VALIDATE_REQUEST_PENDING).LocalizedString);
                Byte[] byPublicIp = null;
                String mac = null;
                try {
                    byPublicIp = ((IPEndPoint)tcpClient.Client.LocalEndPoint).Address.
                        GetAddressBytes();
                } catch (Exception) {
                    // If we can't get the IP address, just pass null
                }
                ValidateLongUserRqst rqst = new ValidateLongUserRqst(conInfo.Login,
                    conInfo.Password, conInfo.NewPassword, seqNumHandler.initialNum,
                    byPublicIp, mac);
                SendMsgToServer(rqst);
            } else {
                log.Warn("Can't send validate request, no login to send");
            }
        }

        private void sendInvalidateRqst() {
            // Built with the literal 9 as its argument rather than a number from seqNumHandler.
            InvalidateRqst rqst = new InvalidateRqst(9);
            SendMsgToServer(rqst);
        }

        public Boolean IsDisposed { get; private set; }

        /// <summary>
        /// Sets the flag and signals the event so the keep-alive loop exits, then joins that
        /// thread; the wait returns at once unless a send is in progress.
        /// </summary>
        public void Dispose() 
        {
            IsDisposed = true;
            _disposedEvent.Set();

            if (keepAliveThread != null)
            {
                keepAliveThread.Join();

                keepAliveThread = null;
            }
        }
    }
}
