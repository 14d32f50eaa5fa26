/*
 * Hosts an embedded Chromium page and connects it to a server session. JSON from the page arrives
 * through RecieveMsgFromWeb and DataFromWeb: connect and login requests run at once, and all other
 * messages are queued for the jsonToObjectFromWeb worker loop, which parses them and hands them to
 * ProcessMessageReceived with the shared _cs session. Messages coming back from the server enter
 * through JsonString, where they are counted, adjusted or consumed, and the rest are pushed to the
 * page under FN_HANDLENATIVEEVENT. The worker loop and the page-load handler share an idle counter
 * that sends the user back to the login page when the queues stay empty too long. Logging and
 * status updates are marshalled to the UI thread with BeginInvoke and written to an optional log
 * window.
 */
using AM.SelreVel.Core.Msg;
using CefSharp;
using CefSharp.WinForms;
using CommandLine;
using mellaRex;
using BrareLor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;

namespace velritix
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Turns a MailMessage into EML text by letting SmtpClient send it into a pickup directory
        /// instead of to a server, then copying the resulting file into str. A fresh GUID folder
        /// such as &lt;temp&gt;/&lt;assembly name&gt;/MailMessageToEMLTemp/&lt;guid&gt; means the
        /// directory holds only this message, which Single() relies on; Single() throws if the
        /// folder holds zero files or several. The data is written at str's current position, and
        /// str is left positioned after it.
        /// </summary>
        public static void ToEMLStream(MailMessage msg, System.IO.Stream str)
        {
            using (var client = new SmtpClient())
            {
                var guid = Guid.NewGuid();
                var filepath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Assembly.GetExecutingAssembly().GetName().Name);
                filepath = System.IO.Path.Combine(filepath, "MailMessageToEMLTemp");
                filepath = System.IO.Path.Combine(filepath, guid.ToString());
                if (!System.IO.Directory.Exists(filepath))
                {
                    System.IO.Directory.CreateDirectory(filepath);
                }

                // With SpecifiedPickupDirectory, Send makes no network connection and writes one
                // .eml file into PickupDirectoryLocation, so the directory has to exist first,
                // which is why it is created above.
                client.UseDefaultCredentials = true;
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = filepath;
                client.Send(msg);

                var file = System.IO.Directory.GetFiles(filepath).Single();
                using (var fileStream = new System.IO.FileStream(file, System.IO.FileMode.Open))
                {
                    fileStream.CopyTo(str);
                }
            }
        }

        /// <summary>
        /// Handles the frame-load-end event. Only main-frame loads count, so subframe loads neither
        /// reset the idle counter nor change _currentURL before HandleLoadStartedPage compares it
        /// with the last page.
        /// </summary>
        private void _browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Frame.IsMain)
            {
                ChromiumWebBrowser browser = (ChromiumWebBrowser)sender;
                // Resetting the counter here keeps jsonToObjectFromWeb from counting the time
                // spent loading a page toward its redirect-to-login limit.
                _nCountTimeFailedToGetWebReqQueue = 0;
                LogForBlackbox("start Finish" + DateTime.Now.ToString("HH:mm:ss:fff"));
                _currentURL = e.Url;
                LogForBlackbox("end finish" + DateTime.Now.ToString("HH:mm:ss:fff"));


                HandleLoadStartedPage();



            }


        }

        /// <summary>
        /// When a session with a server exists and the URL differs from the previous load, tells
        /// the server to drop this client's quote symbol registrations and close its news session,
        /// so registrations made for the old page do not carry over. Reloading the same URL keeps
        /// them. _prevURL must be non-null here, because Equals is called on it.
        /// </summary>
        private void HandleLoadStartedPage()
        {
            _nCountTimeFailedToGetWebReqQueue = 0;
            LogForBlackbox("Start Load" + DateTime.Now.ToString("HH:mm:ss:fff"));
            LogForApp("Load start");
            if (_cs != null && _cs.Server != null && !_prevURL.Equals(_currentURL))
            {
                
                ClearAllRegisterQuoteSymbol request = new ClearAllRegisterQuoteSymbol();
                request.ClientSessionID = _cs.ToString();
                _cs.Server.ClearAllRegisterSymbol(request);
                LogForApp("Clear all symbol");

                CloseNewsSessionRequest closeNewsSessionReq = new CloseNewsSessionRequest();
                closeNewsSessionReq.ClientSessionID = _cs.ToString();
                _cs.Server.CloseNewsSession(closeNewsSessionReq);
                LogForApp("Close Newsession");
            }
            // This is recorded on every load, so the next load compares against this page even
            // when no server was connected.
            _prevURL = _currentURL;
            LogForBlackbox("End Load" + DateTime.Now.ToString("HH:mm:ss:fff"));
        }

        /// <summary>
        /// Handles a connect-only request from the page: it creates or reuses the shared _cs
        /// session and its ServerHandler, starts the handler without credentials and reports the
        /// result to the page. It returns false when ServiceIP is null or when any exception
        /// occurs, including an InvalidCastException if the message is not a
        /// ConnectionServiceRequest. Otherwise it returns true, even if Start reported an error,
        /// because that outcome reaches the page through ErrorCode.
        /// </summary>
        private bool ConnectToService(BaseAspenMessage AspenMessage)
        {
            try
            {
                ConnectionServiceRequest connectionReqeust = (ConnectionServiceRequest)AspenMessage;
                if (_cs == null)
                    _cs = new ClientSession();
                _cs.ClientID = AspenMessage.ClientSessionID;
                BrareLor.PlatformInfo platformInfo = new BrareLor.PlatformInfo();


                String strServerAddress = null;

                strServerAddress = connectionReqeust.ServiceIP;
                if (strServerAddress == null)
                {
                    return false;
                }

                // Event handlers are attached only when the handler is created, so reusing an
                // existing ServerHandler does not subscribe them twice.
                if (_cs.Server == null)
                {
                    _cs.Server = new ServerHandler(_cs, strServerAddress, "", "", null, "", platformInfo, null);
                    _cs.Server.JsonString += JsonString;
                    _cs.Server._eOnMessagelog += LogForWsa;
                    _cs.Server._eOnOpenLogConsole += OpenLogConsole;
                    _cs.Server._eOnGetLogForWebAdmin += Server__eOnGetLogForWebAdmin;
                    _cs.Server._eOnStatuslog += StatusLogForWsa;
                }



                // Credentials are cleared on every call, so a handler left over from an earlier
                // login starts this connection with an empty login name and password.
                _cs.Server.M_strLoginName = "";
                _cs.Server.M_strPassword = "";
                _cs.Server.M_strNewPassword = null;
                _cs.Server.ClientSession = _cs;
                _cs.Server.M_strServerAddress = strServerAddress;
                ConnectionServiceResponse connectionResponse = new ConnectionServiceResponse();
                connectionResponse.ClientSessionID = _cs.ClientID;
                // Start returns a numeric code where 0 means connected; any other value is
                // reported as "Connect Failed".
                connectionResponse.ErrorCode = _cs.Server.Start();
                
                if (connectionResponse.ErrorCode == 0) connectionResponse.ErrorMessage = "Connected";
                else connectionResponse.ErrorMessage = "Connect Failed";

                string jsonString = null;
                string strForRemoveLog = null;

                // The response is serialized and pushed to the page under FN_HANDLENATIVEEVENT,
                // the same entry point JsonString uses for server messages.
                jsonString = JSONTools.ObjectToJSON((BaseAspenMessage)connectionResponse, ref strForRemoveLog, true);
                _jsHandler.SendDataToWeb(FN_HANDLENATIVEEVENT, jsonString);
                return true;
            }
            catch (Exception e)
            {
                LogForApp(String.Format("Connection Service Error: {0}", e.ToString()));
                return false;
            }

        }



        /// <summary>
        /// Logs in with the credentials in a LoginRequest. It builds platform details for the
        /// server, applies the TSE menu choice to the request metadata, starts the ServerHandler
        /// and reports a LoginResponse to the page. It returns true only when Start returns 0;
        /// nLastErrorCode is 0 on success and holds the Start code otherwise. Passwords arrive
        /// XOR-encoded and are decoded with DecryptText and ENCODE_KEY before use.
        /// </summary>
        public bool login(BaseAspenMessage AspenMessage, ref int nLastErrorCode)
        {
            

            String strServerAddress = null;
            BrareLor.LoginRequest loginReq = (BrareLor.LoginRequest)AspenMessage;
            bool bComplete = false;
            nLastErrorCode = 0;
            if (_cs == null)
                _cs = new ClientSession();
            _cs.ClientID = AspenMessage.ClientSessionID;
            BrareLor.PlatformInfo platformInfo = new BrareLor.PlatformInfo();
            platformInfo.ApplicationName = "Aspen for Windows";
            platformInfo.BrowserName = RequestHandler.VersionNumberString;
            platformInfo.OSName = "Windows";
            platformInfo.OSVersion=_informationDevice.VersionOS;
            platformInfo.DeviceType = _informationDevice.TypeDevice;
            platformInfo.DeviceName = _informationDevice.DeviceName;
            platformInfo.Connection = _informationDevice.TypeConnection;
            platformInfo.AppVersion = _informationDevice.AppVersion;
            platformInfo.AppBuildVersion = _informationDevice.BuildVersion;
            platformInfo.Free_Storage = _informationDevice.FreeSpace;
            platformInfo.Total_Storage = _informationDevice.TotalSpace;
            platformInfo.Server_Url = loginReq.Server_Url?.ToString();
            // Uses the form's outer size in pixels, so a 1280 by 800 window gives "1280x800".
            platformInfo.ScreenResolution = String.Format("{0}x{1}", this.Width, this.Height);
            platformInfo.TimeZone = 7;

            // The handler connects to WSA_Url; Server_Url only goes into the platform details.
            strServerAddress = loginReq.WSA_Url;

            if (strServerAddress == null)
            {
                return false;
            }

            // The TSE metadata and the new handler are set up only when no handler exists; a
            // failed login sets Server to null below, so the next attempt repeats this setup.
            // MetaData must be non-null when the lite, delay or disabled option is checked, since
            // ContainsKey is called on it.
            if (_cs.Server == null)
            {
                // Options are tested in the order lite, delay, not-override, disabled, and the
                // first checked one wins. Lite and delay set EnableTSE to "true" and TSEPackage to
                // "Lite" or "Delay", overwriting existing values. Not-override leaves the page's
                // values. Disabled removes both keys. With none checked, the metadata is left as
                // it is.
                if(tseliteToolStripMenuItem.Checked)
                {
                    if (loginReq.MetaData.ContainsKey("EnableTSE"))
                        loginReq.MetaData["EnableTSE"] = "true";
                    else
                        loginReq.MetaData.Add("EnableTSE", "true");

                    if (loginReq.MetaData.ContainsKey("TSEPackage"))
                        loginReq.MetaData["TSEPackage"] = "Lite";
                    else
                        loginReq.MetaData.Add("TSEPackage", "Lite");
                }
                else if (tseDelayToolStripMenuItem.Checked)
                {
                    if (loginReq.MetaData.ContainsKey("EnableTSE"))
                        loginReq.MetaData["EnableTSE"] = "true";
                    else
                        loginReq.MetaData.Add("EnableTSE", "true");

                    if (loginReq.MetaData.ContainsKey("TSEPackage"))
                        loginReq.MetaData["TSEPackage"] = "Delay";
                    else
                        loginReq.MetaData.Add("TSEPackage", "Delay");
                }
                else if(notOvrrideTSEToolStripMenuItem.Checked)
                {
                   
                }
                else if(disabledTSEToolStripMenuItem.Checked)
                {
                    if (loginReq.MetaData.ContainsKey("EnableTSE"))
                        loginReq.MetaData.Remove("EnableTSE");

                    if (loginReq.MetaData.ContainsKey("TSEPackage"))
                        loginReq.MetaData.Remove("TSEPackage");
                }
                    

               

                // Without a new password the handler receives null for it; otherwise the decoded
                // new password is passed as well.
                if (loginReq.NewPassword == null)
                    _cs.Server = new ServerHandler(_cs, strServerAddress, loginReq.LoginName, DecryptText(ENCODE_KEY, loginReq.Password), null, "192.168.2.164", platformInfo, loginReq.MetaData);
                else
                    _cs.Server = new ServerHandler(_cs, strServerAddress, loginReq.LoginName, DecryptText(ENCODE_KEY, loginReq.Password), DecryptText(ENCODE_KEY, loginReq.NewPassword), "192.168.2.164", platformInfo, loginReq.MetaData);

                _cs.Server.JsonString += JsonString;
                _cs.Server._eOnMessagelog += LogForWsa;
                _cs.Server._eOnOpenLogConsole += OpenLogConsole;
                _cs.Server._eOnGetLogForWebAdmin += Server__eOnGetLogForWebAdmin;
                _cs.Server._eOnStatuslog += StatusLogForWsa;
            }



            // These fields are assigned even when the handler already existed, so a reused handler
            // picks up the current credentials, platform details and metadata before Start.
            _cs.Server.M_strLoginName = loginReq.LoginName;
            _cs.Server.M_strPassword = DecryptText(ENCODE_KEY, loginReq.Password);
            if (loginReq.NewPassword != null)
                _cs.Server.M_strNewPassword = DecryptText(ENCODE_KEY, loginReq.NewPassword);

            _cs.Server.M_platFormInfo = platformInfo;
            _cs.Server.M_strServerAddress = strServerAddress;
            _cs.Server.M_loginReqMetaData = loginReq.MetaData;

            LoginResponse loginResponse = new LoginResponse();

            // Start decides the result: 0 is success, and -1, -2 and -3 get messages below. Other
            // non-zero codes leave ErrorMessage unset.
            loginResponse.ErrorCode = _cs.Server.Start();
            
            // On success the session and form state are set for a live connection. The idle limit
            // used by jsonToObjectFromWeb becomes 16 empty waits, the retry and kick flags are
            // cleared, the login is audited and desktop notifications are subscribed.
            if (loginResponse.ErrorCode == 0)
            {
                
                loginResponse.Profile = _cs.Server.Profile;
                loginResponse.FeatureBits = _cs.Server.FeatureBit;
                _cs.LoginName = loginReq.LoginName;
                _cs.ServerName = _cs.Server.Profile;
                bComplete = true;
                _isConnected = true;
                _isFirstLogin = false;
                _cs.Server.ServerSocket._isRetryLogging = false;
                _timeSinceBackground = DateTime.MinValue;
                LogForApp("Login success");
                _cs.Server._iskickByServer = false;
                _IsAppLogging = false;
                _nMaxCountTimeFailedToGetWebReqQueue = 16;
                _nCountTimeFailedToGetWebReqQueue = 0;
                // This runs after _cs.LoginName is set above, because the audit reads the login
                // name from the session.
                ProcessSendAuditTradingStat(_cs, _informationDevice, loginReq);
                _cs.Server.SendDesktopSubscribeNotificationMessage(_cs, loginReq);
               
            }
            else
            {
                nLastErrorCode = loginResponse.ErrorCode;
                if (loginResponse.ErrorCode == -1)
                {
                    loginResponse.ErrorMessage = "Connect Server Failed";
                }
                else if (loginResponse.ErrorCode == -2)
                {
                    loginResponse.ErrorMessage = "Username or Password Invalid";
                }
                else if (loginResponse.ErrorCode == -3)
                {
                    loginResponse.ErrorMessage = "Otherwise Error";
                }
                // Dropping the handler makes the next login build a fresh one, with new event
                // subscriptions and freshly applied metadata.
                _isConnected = false;
                _cs.Server = null;
            }

            string strJSON = null;
            string strForRemoveLog = null;

                // The response goes to the page on both success and failure.
                strJSON = JSONTools.ObjectToJSON((BaseAspenMessage)loginResponse, ref strForRemoveLog, true);
                _jsHandler.SendDataToWeb(FN_HANDLENATIVEEVENT, strJSON);
            



            return bComplete;

        }

        /// <summary>
        /// Sends a login audit to the server as a BlackboxNotice. It contains fixed fields for
        /// login name, device, endpoints, OS and app versions, plus each login metadata entry whose
        /// key is not already used. Fixed fields win over metadata: a metadata key "OS" is skipped,
        /// while "EnableTSE" is added. Endpoints come from the form's _cs and the other session
        /// data from cs; login passes _cs for both.
        /// </summary>
        public void ProcessSendAuditTradingStat(ClientSession cs, InformationDevice informationDevice, BrareLor.LoginRequest loginReq)
        {
            string strMsg = null;
            Dictionary<string, string> dictAudit = new Dictionary<string, string>();
            dictAudit.Add("Type", "Login");
            dictAudit.Add("LoginName", cs.LoginName);
            dictAudit.Add("DeviceName", informationDevice.DeviceName);
            dictAudit.Add("DeviceType", informationDevice.TypeDevice);
            dictAudit.Add("DeviceEndPoint", _cs.DeviceEndPoint());
            dictAudit.Add("WSAEndPoint", _cs.ServerEndPoint());
            dictAudit.Add("OS", "Windows");
            dictAudit.Add("OSVersion", informationDevice.VersionOS);
            dictAudit.Add("AppName", _AppName);
            dictAudit.Add("AppVersion", informationDevice.AppVersion);
            dictAudit.Add("AppBuildVersion", informationDevice.BuildVersion);

            if (loginReq != null && loginReq.MetaData != null)
            {
                foreach (var item in loginReq.MetaData)
                {
                    if (!dictAudit.ContainsKey(item.Key))
                    {
                        dictAudit.Add(item.Key, item.Value);
                    }
                }
            }
         
            // SerializeObject produces one flat JSON object, such as
            // {"Type":"Login","LoginName":...}, which becomes the notice's payload.
            strMsg= JsonConvert.SerializeObject(dictAudit);
            if (strMsg == null) return;
            var blackBoxNotice = new AM.SelreVel.Core.Msg.asapNotice.BlackboxNotice(strMsg, 1);
            cs.Server.SendDataToServer(blackBoxNotice);
        }

        /// <summary>
        /// Worker loop that drains queued page messages until isAppTerminated is set. Each pass
        /// handles at most one message and prefers _qOfJSONMsg over _qChartMsg, so chart traffic
        /// waits while general requests are pending. When both queues are empty, it waits up to 2
        /// seconds for _signalSendMsgToWSA, which DataFromWeb sets, and counts the empty pass.
        /// Processing a message resets that count.
        /// </summary>
        private void jsonToObjectFromWeb()
        {
            while (true)
            {
                if (this.isAppTerminated ) break;
                if (_qOfJSONMsg.Count > 0)
                {
                    String strJSON = null;
                    string strForRemoveLog = null;
                    BaseAspenMessage aspenMessage = null;
                    strJSON = _qOfJSONMsg.Dequeue();
                    aspenMessage = JSONTools.JSONToObject(strJSON, ref strForRemoveLog);
                    // Strings that fail to parse are dropped without resetting the idle counter.
                    if ((strJSON == null) || (aspenMessage == null))
                    {
                        continue;
                    }

                    // Session timeout settings are applied locally and never passed to
                    // ProcessMessageReceived.
                    if (aspenMessage is BrareLor.AutoSessionTimeout)
                    {
                        BrareLor.AutoSessionTimeout asapNotice = (BrareLor.AutoSessionTimeout)aspenMessage;
                        setThreadSessionTimeout(asapNotice);
                        continue;
                    }
                    
                    if(aspenMessage is Heartbeat)
                    {
                        Console.WriteLine("HB");
                    }
                    
                    ProcessMessageReceived(_cs, aspenMessage);
                    _nCountTimeFailedToGetWebReqQueue = 0;
                    continue;
                }
                else if (_qChartMsg.Count > 0)
                {
                    String strJSON = null;
                    string strForRemoveLog = null;
                    BaseAspenMessage aspenMessage = null;
                    strJSON = _qChartMsg.Dequeue();
                    aspenMessage = JSONTools.JSONToObject(strJSON, ref strForRemoveLog);
                    if ((strJSON == null) || (aspenMessage == null))
                    {
                        continue;
                    }
                    ProcessMessageReceived(_cs, aspenMessage);
                    _nCountTimeFailedToGetWebReqQueue = 0;
                    continue;
                }
                else
                {
                    // Exit is honoured only when both queues are empty, so queued messages are
                    // processed before the form closes.
                    if (_isAppExit)
                    {
                        this.Close();
                        return;
                    }
                    // The wait ends early when DataFromWeb signals new work. The counter rises
                    // whether or not the wait was signalled, and it is reset only once a message
                    // is actually processed.
                    _signalSendMsgToWSA.WaitOne(2000, true);
                   
                   
                    this._nCountTimeFailedToGetWebReqQueue++;
                    
                }
                // With the limit of 16 set after login, 17 consecutive empty waits (about 34
                // seconds when nothing is signalled) send the user to the login page. The redirect
                // is posted to the UI thread. While _IsAppLogging is set, the queues are kept and
                // only the counter is reset.
                if (this._nCountTimeFailedToGetWebReqQueue > this._nMaxCountTimeFailedToGetWebReqQueue)
                {
                  

                    // BeginInvoke throws if the form's window handle is not available; the
                    // exception is ignored so the loop keeps running until isAppTerminated.
                    try
                    {
                        this.BeginInvoke(
                        new MethodInvoker(
                            () =>
                            {
                                if (!this._IsAppLogging)
                                {
                                    _qOfJSONMsg.Clear();
                                    _qChartMsg.Clear();
                                    RedirectToLoginPage("No internet connection or invalid server setting.", "Please check your internet connection/server setting and try again.", _nCountTimeFailedToGetWebReqQueue);
                                }
                                _nCountTimeFailedToGetWebReqQueue = 0;

                            }));
                    }
                    catch (System.Exception )
                    {
                        
                    }

                   
                }


                // Clears the click counter for opening the log console when the seconds part of
                // the time since the first click exceeds 6, for example 8 seconds after that
                // click.
                if (_DTFirstClick != DateTime.MinValue)
                {
                    if (DateTime.Now.Subtract(_DTFirstClick).Seconds > 6)
                    {
                        _DTFirstClick = DateTime.MinValue;
                        _CounterClickForInitlogConsole = 0;
                    }
                }
            }


        }

        /// <summary>
        /// Receives each JSON message from the server handler, together with its parsed form,
        /// before it reaches the page. It updates the JS counters, completes pending file-service
        /// requests, may rewrite a connection response and records blackbox responses. It then
        /// forwards jsonString to the page unless ProcessDialogResponse consumes the message.
        /// </summary>
        public void JsonString(string jsonString, BaseAspenMessage msg)
        {
            _JSPacketCounter++;
            _JSLengthCounter += jsonString.Length;
            changeStatusLabelText("JS", _JSLengthCounter, _JSPacketCounter);


            if (msg is FileServiceResponse)
            {
                // A response that matches a pending request releases _waitSaveScreenSignal
                // whatever the operation; only download requests are processed and removed from
                // _lstOfFileServiceCommand here.
                if ((_lstOfFileServiceCommand.Count > 0) && (_lstOfFileServiceCommand.ContainsKey(((FileServiceResponse)msg).RequestID)))
                {
                    _waitSaveScreenSignal.Set();

                    FileServiceRequest fsReq = _lstOfFileServiceCommand[((FileServiceResponse)msg).RequestID];
                    if (fsReq.FileOperation == FileServiceOperation.DownloadFile)
                    {
                        ProcessDownloadFile((FileServiceResponse)msg, fsReq);
                        _lstOfFileServiceCommand.Remove(((FileServiceResponse)msg).RequestID);
                    }
                }
            }

            if (msg is ConnectionResponse)
            {

                ConnectionResponse conn =
                     (ConnectionResponse)msg;
                LogForApp("send resp connection1 = " + conn.ErrorCode);
                // When the session has timed out and auto timeout is on, a -1 connection error
                // becomes -2 "Session Time out". jsonString is then re-serialized, so the page
                // receives the rewritten response instead of the original text.
                if (checkSessionTimeOut() && conn.ErrorCode==-1)
                {
                    if(_AutoSessionTimeout)
                    {
                        conn.ErrorCode = -2;
                        conn.Description = "Session Time out";
                        conn.ClientSessionID = msg.ClientSessionID;
                        jsonString = null;
                        string strForRemoveLog = "";
                        jsonString = JSONTools.ObjectToJSON((BaseAspenMessage)conn, ref strForRemoveLog, true);
                    }
                    else
                    {
                        LogForApp("retry for session time out");
                    }
                    

                }
                else
                {
                    LogForApp("retry for session not time out");
                }
                _timeSinceBackground =DateTime.MinValue;

                // While _isFirstLogin is set, connection responses are not forwarded to the page.
                if (_isFirstLogin ) return;

                LogForApp("send resp connection2 = " + conn.ErrorCode);
            }
            else if(msg is BlackboxResponse)
            {
                BlackboxResponse bbRes = (BlackboxResponse)msg;
                // Responses are attached to each log entry with the same RequestID only when
                // IsBackDoor is true; the lock guards _lstOfBlackBoxLog while the list is walked.
                if(IsBackDoor())
                {
                    lock(_lstOfBlackBoxLog)
                    {
                        foreach(BlackBoxLog item in _lstOfBlackBoxLog)
                        {
                            if(item.RequestID==bbRes.RequestID)
                            {
                                item.BBResponse.Add(bbRes);
                                item.ResponseTime = DateTime.Now;
                            }
                        }
                    }
                   
                }
                LogForBlackbox(String.Format("Blackbox Response To Web Type : {0} , Data : {1}", bbRes.TypeOfService, bbRes.Data));
            }

            // When ProcessDialogResponse returns true it has consumed the message, so the message
            // is not forwarded.
            if (ProcessDialogResponse(msg))
                return;
            this._jsHandler.SendDataToWeb(Form1.FN_HANDLENATIVEEVENT, jsonString);
        }



        /// <summary>
        /// Builds the log window without showing it. The log menu item is enabled only when
        /// ShowLogForm in the configuration parses as true; a missing or unparseable value leaves
        /// it disabled. The window title shows x64 or x86 for the process bitness, and the window's
        /// events are wired to the counter reset, symbol listing and matrix request handlers.
        /// </summary>
        public void initLogConsole()
        {
            string cmd = null;
            bool bLogConsole = false;


            ReadConfig("ShowLogForm", ref cmd);
            bool.TryParse(cmd, out bLogConsole);


            logToolStripMenuItem.Enabled = bLogConsole;

            string word = Environment.Is64BitProcess ? "x64" : "x86";


            _logFrm = new LogFrm();
            _logFrm.Text = string.Format("Log: - {0}", word);
            _logFrm._eOnResetCounter += _logFrm__eOnResetCounter;
            _logFrm._eOnGetSymbolOnStaleState += GetSymbolInStaleState;
            _logFrm._eOnGetSymbolOnWatchState += GetSymbolInWatchState;
            _logFrm._eOnGetMatrixData += _logFrm__eOnGetMatrixData;

        }

        /// <summary>
        /// Runs getMatrixTable() in the browser page from the UI thread; the script's result is not
        /// awaited here.
        /// </summary>
        private void _logFrm__eOnGetMatrixData()
        {
            this.BeginInvoke(
             new MethodInvoker(
                 () =>
                 {
                     _browser.EvaluateScriptAsync($"getMatrixTable()");
                    
                 }));
        }

        private void _logFrm__eOnResetCounter()
        {
            SetDefaultConsoleTable();

           
           
        }

        /// <summary>
        /// Writes each symbol whose state is STALE, with its last time, to the stale log, then
        /// writes the total; two stale symbols give two lines and "Total symbol: 2". Nothing is
        /// logged when the collection is null or empty.
        /// </summary>
        private void GetSymbolInStaleState()
        {
            if (this._cs == null)
            {
                return;
            }
            int nTotalSymbol = 0;
            Dictionary<string, StateAndLastTimeSymbol> symbols = this._cs.Server.GetSymbolCollection();

            if(symbols == null || symbols.Count == 0)
                return;

            foreach (KeyValuePair<string, StateAndLastTimeSymbol> item in symbols)
            {
                if(item.Value.State == "STALE")
                {
                    LogForStale(string.Format("{0}   \t\t\t   {1}", item.Key,item.Value.LastTime));
                    nTotalSymbol++;
                }
            }
            LogForStale(string.Format("Total symbol: {0}", nTotalSymbol));
        }

        /// <summary>
        /// Writes one line per watched symbol returned by AspenQuote.GetWatchedSymbol for the
        /// session; nothing is logged when the list is null or empty.
        /// </summary>
        private void GetSymbolInWatchState()
        {
            if (this._cs == null)
            {
                return;
            }
            int nTotalSymbol = 0;
            List<string> symbols = new List<string>();
            symbols = AspenQuote.GetWatchedSymbol(this._cs);

            if (symbols == null || symbols.Count == 0)
                return;

            foreach (string item in symbols)
            {
                LogForWatch(string.Format("Symbol: {0}", item));
                nTotalSymbol++;
            }
        }



        /// <summary>
        /// Stores a formatted counter string for the traffic type (WR, WS, JR or JS), then
        /// refreshes the log window's status line with all four strings and both queue lengths.
        /// "#,###" groups thousands, so length 12345 and packet 7 give "JS: 12,345/7". An unknown
        /// type changes no string but still triggers the refresh.
        /// </summary>
        private void changeStatusLabelText(string type, int length, int packet)
        {
            if (type == "WR")
            {
                _wrMessage = string.Format("{0}: {1}/{2}", type, length.ToString("#,###"), packet.ToString("#,###"));


            }
            else if (type == "WS")
            {
                _wsMessage = string.Format("{0}: {1}/{2}", type, length.ToString("#,###"), packet.ToString("#,###"));


            }
            else if (type == "JR")
            {
                _jrMessage = string.Format("{0}: {1}/{2}", type, length.ToString("#,###"), packet.ToString("#,###"));


            }
            else if (type == "JS")
            {
                _jsMessage = string.Format("{0}: {1}/{2}", type, length.ToString("#,###"), packet.ToString("#,###"));


            }
            // The refresh is posted to the UI thread because callers may run on other threads;
            // exceptions from BeginInvoke are ignored.
            try
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            if (_logFrm != null)
                                _logFrm.ProcessStatusText(string.Format("{0} {1} {2} {3} ReqQ={4} ReqChartQ={5}", _wsMessage, _wrMessage, _jsMessage, _jrMessage, _qOfJSONMsg.Count, _qChartMsg.Count));
                            

                        }));
            }
            catch (System.Exception e)
            {
            }


        }

        /// <summary>
        /// Runs on the UI thread when queued by Server__eOnGetLogForWebAdmin, and stores the log
        /// window's text in _strLogForWebAdmin.
        /// </summary>
        public void GetLogForWebAdmin()
        {
            if (_logFrm != null)
                _strLogForWebAdmin = _logFrm.GetLog(false);
        }

        /// <summary>
        /// On the UI thread, shows the log window, brings it to the front and restores it if
        /// minimized; does nothing if initLogConsole has not created it.
        /// </summary>
        public void OpenLogConsole()
        {
            try
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            if (_logFrm == null) return;

                            _logFrm.BringToFront();
                            _logFrm.Show();
                            if (_logFrm.WindowState == FormWindowState.Minimized)
                                _logFrm.WindowState = FormWindowState.Normal;
                        }));
            }
            catch (System.Exception e)
            {

            }
        }

        /// <summary>
        /// Answers the server's request for the log text with whatever _strLogForWebAdmin holds
        /// now. The refresh through GetLogForWebAdmin is only queued to the UI thread, so its
        /// result is what a later request returns.
        /// </summary>
        private void Server__eOnGetLogForWebAdmin(ref string log)
        {
            try
            {
                this.BeginInvoke(new MethodInvoker(GetLogForWebAdmin));
                log = _strLogForWebAdmin;
            }
            catch (System.Exception e)
            {

            }
           
        }

        /// <summary>
        /// Adds a blackbox entry as "type , message". Here BeginInvoke is outside the try, so an
        /// exception from posting reaches the caller; only exceptions inside the posted call are
        /// swallowed.
        /// </summary>
        public void LogForBlackbox(string typeMsg, string msg)
        {

            this.BeginInvoke(
                   new MethodInvoker(
                       () =>
                       {
                           try
                           {
                               if (_logFrm != null)
                                   _logFrm.ProcessAddLogMessage(LogMode.BlackBox, String.Format("{0} , {1}", typeMsg, msg));
                           }
                           catch (System.Exception e)
                           {
                           }
                       }));
        }

        /// <summary>
        /// Posts the write to the UI thread and writes only when the log window exists. Exceptions
        /// from posting are swallowed, so this can be called from any thread and before the form's
        /// handle exists.
        /// </summary>
        public void LogForBlackbox(string msg)
        {
            try
            {
                this.BeginInvoke(
                   new MethodInvoker(
                       () =>
                       {
                           if (_logFrm != null)
                               _logFrm.ProcessAddLogMessage(LogMode.BlackBox, msg);
                       }));
            }
            catch (System.Exception e)
            {
            }

        }

        /// <summary>
        /// WSA entries are written as "type , message", so ("Send", "x") gives "Send , x".
        /// </summary>
        public void LogForWsa(string typeMsg, string msg)
        {
            try
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            if (_logFrm != null)
                                _logFrm.ProcessAddLogMessage(LogMode.WSA, String.Format("{0} , {1}", typeMsg, msg));
                        }));
            }
            catch (System.Exception e)
            {
            }

        }
        public void LogForAGChart(string typeMsg, string msg)
        {
            try
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            if (_logFrm != null)
                                _logFrm.ProcessAddLogMessage(LogMode.AGChart, String.Format("{0} , {1}", typeMsg, msg));
                        }));
            }
            catch (System.Exception e)
            {
            }
        }

        public void LogForApp(string msg)
        {
            try
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            if (_logFrm != null)
                                _logFrm.ProcessAddLogMessage(LogMode.App, msg);
                        }));
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// Like LogForBlackbox(string, string), this posts without a try, so a failed BeginInvoke
        /// reaches the caller, for example RecieveMsgFromWeb for printLog.
        /// </summary>
        public void LogForWeb(string msg)
        {
            this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            if (_logFrm != null)
                                _logFrm.ProcessAddLogMessage(LogMode.Web, msg);
                        }));
        }

        public void LogForStale(string msg)
        {
            try
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            if (_logFrm != null)
                                _logFrm.ProcessAddLogMessage(LogMode.StaleSymbol, msg);
                        }));
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// state is passed through to the log window together with the message.
        /// </summary>
        public void LogForWatch(string msg, object state = null)
        {
            try
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            if (_logFrm != null)
                                _logFrm.ProcessAddLogMessage(LogMode.WatchSymbol, msg, state);
                        }));
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// Called by the server handler with counter values; it posts to the UI thread, where
        /// changeStatusLabelText posts the status refresh once more.
        /// </summary>
        private void StatusLogForWsa(string typeMsg, int length, int packet)
        {
            try
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            changeStatusLabelText(typeMsg, length, packet);
                        }));
            }
            catch (System.Exception e)
            {
            }

        }

        /// <summary>
        /// Resets all eight traffic counters and their display strings. It then refreshes the
        /// status line through changeStatusLabelText, which also re-formats the WR string from the
        /// zero values.
        /// </summary>
        private void SetDefaultConsoleTable()
        {
            _JRPacketCounter = 0;
            _JRLengthCounter = 0;
            _JSPacketCounter = 0;
            _JSLengthCounter = 0;
            _WRPacketCounter = 0;
            _WRLengthCounter = 0;
            _WSPacketCounter = 0;
            _WSLengthCounter = 0;

            _wrMessage = "WR: 0/0";
            _wsMessage = "WS: 0/0";
            _jrMessage = "JR: 0/0";
            _jsMessage = "JS: 0/0";

            changeStatusLabelText("WR", 0, 0);
        }

        


        /// <summary>
        /// Decodes an XOR-encoded string: each character is XORed with the key character at the
        /// same position, wrapping around the key. With a 3-character key, value index 4 uses key
        /// index 1. Applying it twice with the same key gives back the input. A null value returns
        /// null.
        /// </summary>
        private string DecryptText(string key, string value)
        {
            string decryptedTextOutput = string.Empty;
            if (value == null) return null;
            for (int i = 0; i < value.Length; i++)
            {
                int charCode;
                charCode = key[i % key.Length] ^ value[i];
                decryptedTextOutput = decryptedTextOutput + System.Convert.ToChar(charCode);
            }
            return decryptedTextOutput;
        }


        /// <summary>
        /// Copies ASPEN_KEY, replaces positions 0, 2, 4, 6 and 8 with random characters from _char,
        /// and returns those five characters through key. For example, if the template were
        /// "abcdefghij" and the picks were V, W, X, Y and Z, the result would be "VbWdXfYhZj" and
        /// key would be "VWXYZ". ASPEN_KEY needs at least 9 characters. Next(_char.Length - 1)
        /// picks indexes 0 through Length - 2.
        /// </summary>
        public string RandomStringForSendToWebServer(ref string key)
        {
            string str = "";
            int size = 10;
            
            char[] arrString = ASPEN_KEY.ToCharArray();



           
            for (int i = 0; i < (size / 2); i++)
            {
               
                arrString[i * 2] =_char[random.Next(_char.Length - 1)];
            }
            
            str =new String(arrString);
            key = new String(new char[] { arrString[0], arrString[2], arrString[4], arrString[6], arrString[8] });
            return str;
        }

        /// <summary>
        /// Delegates to GennerateAuthenKey.Encryption; DecryptTextForWeb uses the matching
        /// DecodeText with the same key.
        /// </summary>
        private string EncryptTextForWeb(string value, string key)
        {
            string text = "";
            text = GennerateAuthenKey.Encryption.EncodeText(value, key);
            return text;
        }
        private string DecryptTextForWeb(string value, string key)
        {
            string text = "";
            text = GennerateAuthenKey.Encryption.DecodeText(value, key);
            return text;
        }

        public void ResetBadgeState()
        {

        }

        /// <summary>
        /// Entry point for calls from the page, dispatched by function name. promptUser carries a
        /// message for DataFromWeb; ControlApplicationAPI carries a JSON object whose key/value
        /// pairs are applied one by one; printLog text goes to the web log. Other names are
        /// ignored.
        /// </summary>
        public void RecieveMsgFromWeb(String fnName, String param)
        {
            if (fnName == "promptUser")
                DataFromWeb(param);
            else if (fnName == "ControlApplicationAPI")
            {
                string strForRemoveLog = "";
                Dictionary<string, string> conObj = JSONTools.JSONToObjectNoType(param, ref strForRemoveLog);

                foreach (KeyValuePair<string, string> entry in conObj)
                {
                    ControlApplicationAPIFromWeb(entry.Key, entry.Value);
                }

            }
            else if (fnName == "printLog")
                LogForWeb(param);
        }
        
         
        /// <summary>
        /// Parses a message from the page and routes it. Connection and login requests run on the
        /// calling thread. Chart messages go to _qChartMsg, and everything else, logout included,
        /// is queued as raw JSON for jsonToObjectFromWeb to parse again. The JR counters count
        /// every non-empty string, even one that fails to parse.
        /// </summary>
        private void DataFromWeb(String str)
        {

            if (String.IsNullOrEmpty(str)) return;

           
            BrareLor.BaseAspenMessage iMsg;
            string strForRemoveLog = null;
            iMsg = JSONTools.JSONToObject(str, ref strForRemoveLog);
            _JRPacketCounter++;
            _JRLengthCounter += str.Length;
            changeStatusLabelText("JR", _JRLengthCounter, _JRPacketCounter);
           
            if (iMsg == null) return;



            if (iMsg is BrareLor.ConnectionServiceRequest)
            {
                ConnectToService(iMsg);

            }
            else if(iMsg is BrareLor.LoginRequest)
            {
                // Only the first login goes through login; later login requests are passed to
                // checkconnectionStateForRetry.
                int errCode = 0;
                if (_isFirstLogin)
                    login(iMsg, ref errCode);
                else
                    checkconnectionStateForRetry(iMsg);

            }
            else if (iMsg is BrareLor.LogoutRequest)
            {
                Console.WriteLine("Logout");
                _qOfJSONMsg.Enqueue(str);
            }else if (iMsg is BrareLor.AspenChartMessage)
            {
                _qChartMsg.Enqueue(str);
            }
            
            else
            {

                


                _qOfJSONMsg.Enqueue(str);
            }
            // Wakes the worker loop. This also runs after connect and login requests, which queue
            // nothing, in which case the worker just counts one more empty pass.
            _signalSendMsgToWSA.Set();
        }
    }
}
