/*
 * Holds the login, TSE and connection state for one server connection. It turns requests from a
 * client session into server request messages, then turns the server's replies into responses sent
 * back to that session. Start shuts down any earlier send thread and socket, launches a new send
 * thread and then runs authentication. Each file-service request becomes one server request
 * carrying the caller's request ID, and its replies are gathered per request in requestMap until
 * the final part arrives, then merged and sent. Fixed-format page replies are decoded into a page
 * number, page type and body before being sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Text;

using System.Threading;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.BaseCache;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.Util;
using System.IO;
using AM.SelreVel.Core.API.FFPage;
using AM.SelreVel.Core.API.ThaiNews;
using System.Globalization;

using AM.SelreVel.Core.Msg.asapNotice;
using SelreVel.IO;
using ELNODOR.ChartAdapter;
using ELNODOR.ChartAdapter.Message;
using System.Net.Sockets;
using BrareLor;

using CefSharp;
using CefSharp.WinForms;
using BarCacheHandler = AM.SelreVel.Core.BaseCache.BarCacheHandler;
using FFPageHolder = SelreVel.Core.API.FFPage.FFPageHolder;
using FFResponseEventArgs = SelreVel.Core.API.FFPage.FFResponseEventArgs;

namespace mellaRex
{
    public partial class ServerHandler
    {
        private DateTime _timeOfServer;
		private string _svrName;

		private CultureInfo _enUS = new CultureInfo("en-US");
        /// <summary>
        /// These TSE values are derived from the login metadata by the M_loginReqMetaData setter
        /// and are read through EnableTSE, TSEDelay and TSEPackage.
        /// </summary>
        private bool m_enableTSE = false;
        private bool m_TSEDelay = false;
        private string m_TSEPackage = "";

        private string m_strServerAddress;
        private string m_strLoginName;
        private string m_strPassword;
        private string m_strNewPassword;
        private string m_strUserIP;
        private BrareLor.PlatformInfo m_platFormInfo;
        private Dictionary<string, string> m_loginReqMetaData;
        private Dictionary<string, object> m_clientAppParams;
        private uint featureBit;
        private string profile;

        public CClientSocket ServerSocket;
        /// <summary>
        /// The constructor copies this handler's MaxSeqNo into AMClientManager.Instance.InitSeqNum.
        /// </summary>
        public SeqNumHandler _seqNumHandler = new SeqNumHandler();
        private Dictionary<string, int> _TableBBMultipleSeqRequest = new Dictionary<string, int>();
        /// <summary>
        /// Pending macro, bar and tick requests are keyed by the request object itself, so lookups
        /// depend on how those request types define equality and hash codes.
        /// </summary>
        private Dictionary<QMacrosRqst, AM.SelreVel.Core.BaseCache.BarCacheHandler.QMacroBuilder> qMacroSet = new Dictionary<QMacrosRqst, AM.SelreVel.Core.BaseCache.BarCacheHandler.QMacroBuilder>();
        private Dictionary<GetBarsRqst, AM.SelreVel.Core.BaseCache.BarCacheHandler.GetBarsRespBatch> getBarsRqsts = new Dictionary<GetBarsRqst, AM.SelreVel.Core.BaseCache.BarCacheHandler.GetBarsRespBatch>();
        private Dictionary<GetTicksRqst, AM.SelreVel.Core.BaseCache.BarCacheHandler.GetTickRespBatch> getTicksRqsts = new Dictionary<GetTicksRqst, AM.SelreVel.Core.BaseCache.BarCacheHandler.GetTickRespBatch>();

        private ClientSession clientSession;

        /// <summary>
        /// Midnight, 1 January 1970, parsed with a fixed en-US culture so the result does not
        /// depend on the machine's culture settings; ParseExact without styles gives a DateTime of
        /// unspecified kind.
        /// </summary>
        private DateTime m_baseTime_T = DateTime.ParseExact("19700101 00:00:00", @"yyyyMMdd HH:mm:ss", new System.Globalization.CultureInfo("en-US"));
        public NewsOpenServiceState newsOpenServiceState = NewsOpenServiceState.Closed;
        public bool IsSupportSymbolInHeadline = false;
        public event OnConnectionDownEventHandler _eOnConnectionDown;
        private int _packetWSASent;
        private int _packetWSAReceive;
        public int BytesReceived = 0;
        public int BytesSent = 0;

        /// <summary>
        /// Stop clears _isSendMessageThreadAlive and then waits until _isSendMessageThreadStop is
        /// true; Start sets both flags before it launches the thread.
        /// </summary>
        private bool _isSendMessageThreadAlive = false;
        private bool _isSendMessageThreadStop = true;
        public bool _iskickByServer = false;
        public static DateTime _dtLastSendNotificationSignal;
        private int _sesId = 1;
        private string _strLastConnectionStateID = "";
        private Dictionary<string, string> _SILMsg = new Dictionary<string, string>();
        private KeepAlive _hb = new KeepAlive();

        /// <summary>
        /// Stop sets the auto-reset event below after clearing the alive flag, which releases one
        /// thread waiting on it, if any.
        /// </summary>
        private Queue<BaseAspenMessage> _qOfMelneRag = new Queue<BaseAspenMessage>();
        public QuoteNotifyTable _quoteNotifyTable = new QuoteNotifyTable();
        private System.Threading.AutoResetEvent _signalSendMsgToClient = new System.Threading.AutoResetEvent(false);

        //event function
        public event OnMessageResponse _eOnMessageResp;
        public event OnLog _eOnLog;
        public event OnMessageResponseNative JsonString;
        private int count = 0;
        public event OnIpConnectedServer _eOnIpConnectedServer;//Add for check ipconnect 
        private DateTime timecouter = DateTime.Now;

        private Dictionary<string, TempCounter> _dicOfTempcounter = new Dictionary<string, TempCounter>();

        private Dictionary<GetBarsNativeRqst, AM.SelreVel.Core.BaseCache.BarCacheHandler.GetBarsRespBatch> _lstgetBarsNativeRqsts = new Dictionary<GetBarsNativeRqst, AM.SelreVel.Core.BaseCache.BarCacheHandler.GetBarsRespBatch>();
        private Dictionary<GetBarsNativeRqst, GetBarsNativeResp> _lstrespBarNatives = new Dictionary<GetBarsNativeRqst, AM.SelreVel.Core.Msg.asapServerResp.GetBarsNativeResp>();

        private BarCacheHandler.InstrumentCollection instCollection = new BarCacheHandler.InstrumentCollection();
        private List<string> _symbolStaleColletion = new List<string>();
        private BarCacheHandler.QMacroCollection _qMacroCollection = new BarCacheHandler.QMacroCollection();
        private int _numberOfSymbolStale = 120;
        private TimeSpan _timeUntilStopUpdate = new TimeSpan(0, 2, 0);

        //for send mail service
        public event OnSendMailConncetJaccError _eOnSendMailConncetJaccError;
        public event OnSendMailConnectServiceBackendError _eOnSendMailConnectServiceBackendError;
        public event OnSetMailFlagServiceBackend _eOnSetMailFlagServiceBackend;

        //for logconsole
        public event OnMessageResponseForLogConsole _eOnMessagelog;
        public event OnMessageResponseForBlackboxExtraConsole _eOnMessageBlackboxLog;
        public event OnGetLogForWebAdmin _eOnGetLogForWebAdmin;
        public event OnOpenLogConsole _eOnOpenLogConsole;

        public event OnStatusResponseForLogConsole _eOnStatuslog;
        public event OnMessageChangeStateisRetry _eOnChangeStateisRetry;

        internal uint FeatureBit
        {
            get { return featureBit; }
            set { featureBit = value; }
        }
        internal string Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        internal string M_strLoginName
        {
            get { return m_strLoginName; }
            set { m_strLoginName = value; }
        }
        internal string M_strPassword
        {
            get { return m_strPassword; }
            set { m_strPassword = value; }
        }
        internal string M_strNewPassword
        {
            get { return m_strNewPassword; }
            set { m_strNewPassword = value; }
        }
        internal string M_strServerAddress
        {
            get { return m_strServerAddress; }
            set { m_strServerAddress = value; }
        }

        internal BrareLor.PlatformInfo M_platFormInfo
        {
            get { return m_platFormInfo; }
            set { m_platFormInfo = value; }
        }

        internal ClientSession ClientSession
        {
            get { return clientSession; }
            set { clientSession = value;}
        }

        /// <summary>
        /// Setting the metadata also recomputes the TSE settings. The constructor assigns it, so a
        /// handler built without metadata starts with TSE disabled and ClientAppParams null.
        /// </summary>
        internal Dictionary<string, string> M_loginReqMetaData
        {
            get {return m_loginReqMetaData; }
            set { m_loginReqMetaData = value; 
                 // The package, the delay and ClientAppParams are reset only when the EnableTSE
                 // key is present. The value counts as enabled when it trims and lowercases to
                 // "true", so " True " enables it. Example: EnableTSE "true" and a TSEPackage of
                 // pro in double quotes give EnableTSE true, TSEPackage "PRO" and TSEDelay false.
                 if (m_loginReqMetaData != null && m_loginReqMetaData.ContainsKey(CONFIG_ENABLE_TSE))
                 {
                     m_enableTSE = m_loginReqMetaData[CONFIG_ENABLE_TSE].Trim().ToLower() == "true";
                     m_TSEPackage = "";
                     m_TSEDelay = false;
                     m_clientAppParams = new Dictionary<string, object>()
                     {
                         {CONFIG_ENABLE_TSE, m_enableTSE}
                     };

                     if (m_enableTSE)
                     {
                         // A TSEPackage key takes precedence: TSEDelay is read only when no
                         // package key is given, and a true delay sets the package to "DELAY".
                         if (m_loginReqMetaData.ContainsKey(CONFIG_TSE_PACKAGE))
                         {
                             m_TSEPackage = m_loginReqMetaData[CONFIG_TSE_PACKAGE].Replace("\"", "").Trim().ToUpper();
                         }
                         else if (m_loginReqMetaData.ContainsKey(CONFIG_TSE_DELAY))
                         {
                             m_TSEDelay = m_loginReqMetaData[CONFIG_TSE_DELAY].Trim().ToLower() == "true";
                             if (m_TSEDelay) m_TSEPackage = "DELAY";
                         }

                         // When TSE is enabled, ClientAppParams holds all three keys; when
                         // disabled, it holds only EnableTSE, set to false.
                         m_clientAppParams.Add(CONFIG_TSE_DELAY, m_TSEDelay);
                         m_clientAppParams.Add(CONFIG_TSE_PACKAGE, m_TSEPackage);
                     }
                 }
                 else
                 {
                     // Without the key, only the enable flag is cleared; TSEPackage, TSEDelay and
                     // ClientAppParams keep whatever values an earlier assignment left.
                     m_enableTSE = false;
                 }
               }
        }
        /// <summary>
        /// These strings are the keys looked up in the login metadata and reused as keys in
        /// ClientAppParams. Matching follows the comparer of the metadata dictionary passed in.
        /// </summary>
        public const string CONFIG_ENABLE_TSE = "EnableTSE";
        public const string CONFIG_TSE_DELAY = "TSEDelay";
        public const string CONFIG_TSE_PACKAGE = "TSEPackage";
       
        internal bool EnableTSE
        {
            get { return m_enableTSE; }
        }
        internal bool TSEDelay
        {
            get { return m_TSEDelay; }
        }
        internal string TSEPackage
        {
            get { return m_TSEPackage; }
        }
        internal IDictionary<string, object> ClientAppParams
        {
            get { return m_clientAppParams; }
        }

        public ServerHandler(ClientSession session, string strServerAddress, string strLoginName, string strPassword, string strNewPassword, string strUSERIP, BrareLor.PlatformInfo platForm, Dictionary<string, string> metaData = null)
        {
            M_strServerAddress = strServerAddress;
            M_strLoginName = strLoginName;
            M_strPassword = strPassword;
            M_strNewPassword = strNewPassword;
            if (string.IsNullOrWhiteSpace(strUSERIP))
                strUSERIP = "127.0.0.1";
            m_strUserIP = strUSERIP;

            M_platFormInfo = platForm;            
            // Assigned through the property rather than the field so that the TSE settings are
            // computed at construction.
            M_loginReqMetaData = metaData;
            this.ClientSession = session;

            // set the log-delegates
            this.ClientSession._eLogErrorNative += new ClientSession.OnLogErrorNative(LogError);
            this.ClientSession._eLogInfoNative += new ClientSession.OnLogInfoNative(LogInfo);

            AMClientManager.Instance.InitSeqNum = _seqNumHandler.MaxSeqNo;
        }

        /// <summary>
        /// Calls Stop first so any earlier send thread and socket are shut down, then starts a new
        /// thread running SendMelneRagToJSB and returns whatever Authentication returns.
        /// </summary>
        public int Start()
        {
            Stop();
            _tSendMessageToClient = new Thread(new ThreadStart(SendMelneRagToJSB));
            _isSendMessageThreadAlive = true;
            // With the stop flag already true, a Stop call made before the new thread changes it
            // leaves the wait loop at once.
            _isSendMessageThreadStop = true;
            _tSendMessageToClient.Start();
            
            return Authentication();
        }


        /// <summary>
        /// Clears the alive flag, sets the event and polls every 100 ms until
        /// _isSendMessageThreadStop is true, then closes the socket. Exceptions raised while
        /// signalling are ignored, so the socket close still runs.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (_tSendMessageToClient != null)
                {
                    _isSendMessageThreadAlive = false;
                    _signalSendMsgToClient.Set();
                    while (!_isSendMessageThreadStop)
                        Thread.Sleep(100);
                }
            }
            catch (Exception)
            {
            }
            
            CloseSocket();
        }
        /// <summary>
        /// Closes ServerSocket when one exists; any exception from Close is swallowed.
        /// </summary>
        private void CloseSocket()
        {
            try
            {
                if (ServerSocket != null)
                {
                    ServerSocket.Close();
                }
            }
            catch
            {
            }
        }

        private int serverExchangeInfoRetryCount = 0;
        public string ClientID;
        /// <summary>
        /// Initializer messages are requested and returned when the client first starts.
        /// </summary>
        private const int MAX_INIT_MSG_RETRY_COUNT = 3;

        int serverInfoRetryCount = 0;
        int serverTimeRetryCount = 0;
        int serverHolidaysRetryCount = 0;
        int serverTimeZoneTextRetryCount = 0;
        public ThaiNewsHandler ThaiNewsHandler;
        public int NewsClientID;
        public string DownloadURL;
        public string QueryList;
        public string OpenWebKeyword;
        private Thread _tSendMessageToClient;
        private ClientDataResponse response;
        

        #region download_file_cs
        /// <summary>
        /// Builds a get-file request for the branch and file name and tags it with the client's ID,
        /// so that HandleClientDataResponse reports the reply under that same ID.
        /// </summary>
        public void ProcessDownloadFile(ClientDataGetFileRequest downloadFileReq)
        {
            ClientDataGetFileRqst downloadFileRqst = new ClientDataGetFileRqst(downloadFileReq.Branch, downloadFileReq.Filename);
            downloadFileRqst.RequestID = downloadFileReq.ID;
            SendDataToServer(downloadFileRqst);
        }

        public void ProcessUploadFile(ClientDataWriteFileRequest uploadFileReq)
        {
            // The text is sent as UTF-8 bytes, and the factory splits those bytes into one or more
            // write requests.
            byte[] uploadData = System.Text.Encoding.UTF8.GetBytes(uploadFileReq.Data);

            List<ClientDataWriteFileRqst> rqsts = ClientDataWriteFileRqst.factory(uploadFileReq.Branch, uploadFileReq.Filename, uploadData);
            // Breakup large writes into smaller chunks of data. Every write shares the same request ID.
            foreach (ClientDataWriteFileRqst rqst in rqsts)
            {
                // Requests go out in the order the factory returns them.
                rqst.RequestID = uploadFileReq.ID;
                SendDataToServer(rqst);
            }
        }

        /// <summary>
        /// Follows the same pattern as ProcessDownloadFile: one request per call, tagged with the
        /// client's ID.
        /// </summary>
        public void ProcessCreateDir(ClientDataCreateDirRequest downloadFileReq)
        {
            ClientDataCreateDirRqst createDirRqst = new ClientDataCreateDirRqst(downloadFileReq.Branch,
                downloadFileReq.Path);
            createDirRqst.RequestID = downloadFileReq.ID;
            SendDataToServer(createDirRqst);
        }

        /// <summary>
        /// The Recursive flag of the client request is passed through unchanged to the server
        /// request.
        /// </summary>
        public void ProcessGetDataDir(ClientDataDirRequest getDataDirReq)
        {
            ClientDataDirRqst dirRqst = new ClientDataDirRqst(getDataDirReq.Branch, getDataDirReq.Path,
                getDataDirReq.Recursive);
            dirRqst.RequestID = getDataDirReq.ID;
            SendDataToServer(dirRqst);
        }

        /// <summary>
        /// The reply to this request becomes a file-info response in HandleClientDataResponse when
        /// its message type reports HasFileInfo.
        /// </summary>
        public void ProcessGetFileInfo(ClientDataGetFileInfoRequest getFileInfoReq)
        {
            ClientDataGetFileInfoRqst fileInfoRqst = new ClientDataGetFileInfoRqst(getFileInfoReq.Branch,
                getFileInfoReq.Path);
            fileInfoRqst.RequestID = getFileInfoReq.ID;
            SendDataToServer(fileInfoRqst);
        }

        public void ProcessRenameData(ClientDataRenameRequest getRenameDataReq)
        {
            ClientDataRenameRqst renameRqst = new ClientDataRenameRqst(getRenameDataReq.Branch,
                getRenameDataReq.SourcePath, getRenameDataReq.DestPath);
            renameRqst.RequestID = getRenameDataReq.ID;
            SendDataToServer(renameRqst);
        }
        //add new function ClientDataDirExRequest 2012-04-19
        public void ProcessWildCard(ClientDataDirExRequest getWildCardDataReq)
        {
            int cut_index = 0;
            if (getWildCardDataReq.Path.IndexOf('*') != -1)
                cut_index = getWildCardDataReq.Path.IndexOf('*');
            if (getWildCardDataReq.Path.IndexOf('?') != -1)
                cut_index = getWildCardDataReq.Path.IndexOf('?');
            string path = getWildCardDataReq.Path.Substring(0, cut_index);
           
            ClientDataDirRqst dirExRqst = new ClientDataDirRqst(getWildCardDataReq.Branch, path,
                getWildCardDataReq.Recursive);
            dirExRqst.RequestID = getWildCardDataReq.ID;
            dirExRqst.FileType = getWildCardDataReq.Path.Substring(cut_index+1);
            dirExRqst.Path = path;
            SendDataToServer(dirExRqst);
        }

        public void ProcessDeleteData(ClientDataDeleteRequest getDeleteDataReq)
        {
            ClientDataDeleteRqst deleteRqst = new ClientDataDeleteRqst(getDeleteDataReq.Branch,
                getDeleteDataReq.Path);
            deleteRqst.RequestID = getDeleteDataReq.ID;
            SendDataToServer(deleteRqst);
        }

        /// <summary>
        /// Collects the data-bearing responses for each file-service request, keyed by the request
        /// object, until the final response arrives. The entry is removed on failure or after its
        /// parts are merged.
        /// </summary>
        Dictionary<BaseClientDataRqst, List<ClientDataResp>> requestMap = new Dictionary<BaseClientDataRqst, List<ClientDataResp>>();

        /*
		 * Returns true if this is the last message for this request.
		 */
        internal bool HandleCDResponse(BaseServerSynchResp resp)
        {
            // The final flag normally comes from the response. For a ClientDataSyncedWriteRqst,
            // the request's own isFinal decides it instead. The response is handled in both cases
            // before the flag is returned.
            BaseClientDataRqst rqst = (BaseClientDataRqst)resp.Rqst;
            bool isLastMsg = ((ClientDataResp)resp).isFinal();
            if (rqst is ClientDataSyncedWriteRqst)
            {
                isLastMsg = ((ClientDataSyncedWriteRqst)rqst).isFinal();
            }
            HandleClientDataResponse((ClientDataResp)resp);
            return isLastMsg;
        }

        /// <summary>
        /// Sends a FileServiceResponse to the session only on an unsuccessful part, on an
        /// exception, or when the final part arrives; successful non-final parts only store data.
        /// </summary>
        private void HandleClientDataResponse(ClientDataResp resp)
        {
            FileServiceResponse fsResp = null;
            BaseClientDataRqst request = null;
            try
            {
                request = (BaseClientDataRqst)resp.Rqst;
                if (!resp.wasSuccessful())
                {
                    // Dropping the gathered parts means a later part for the same request starts a
                    // new list.
                    requestMap.Remove(request);

                    fsResp = new FileServiceResponse(request.RequestID, false);
                    SendDataJsonToNative(this.ClientSession, fsResp);
                    return;
                }

                // if response has data, capture it to accumulate response
                if (request.getClientDataMsgType().HasResponseData())
                {
                    // The list is created on the first data part, so a request answered by a
                    // single final part still gets a one-element list before merging.
                    if (!requestMap.ContainsKey(request))
                    {
                        requestMap.Add(request, new List<ClientDataResp>());
                    }
                    requestMap[request].Add(resp);
                }
                if (resp.isFinal())
                {
                    // first, combine all the data responses (if any)
                    byte[] combinedMessage = null;
                    if (request.getClientDataMsgType().HasResponseData())
                    {

                        // allocate the combined response
                        int totalBytes = 0;
                        // Merging takes two passes. The first sums the lengths to size the buffer,
                        // and the second copies each part at a running offset. Example: parts of 3
                        // and 5 bytes give an 8-byte buffer, with the second part copied from
                        // offset 3.
                        foreach (ClientDataResp cdr in requestMap[request])
                        {
                            totalBytes += cdr.Data.Length;
                        }
                        combinedMessage = new byte[totalBytes];

                        // combine the array
                        int offset = 0;
                        foreach (ClientDataResp cdr in requestMap[request])
                        {
                            byte[] cbytes = cdr.Data;
                            for (int i = 0; i < cbytes.Length; i++)
                            {
                                combinedMessage[offset++] = cbytes[i];
                            }
                        }
                        requestMap.Remove(request);
                    }

                    // if its a GetFileInfoRqst, the resp requires special processing
                    if (request.getClientDataMsgType().HasFileInfo())
                    {
                        // File-info requests report existence, the directory flag, the two halves
                        // of the modification date and the size, all read from the final response;
                        // gathered data, if any, is not used here.
                        fsResp = new FileServiceResponse(request.RequestID, 
                            resp.fileExists(), resp.isDirectory(), resp.modDateLow(), resp.modDateHigh(), resp.fileSize());
                    }
                    else
                    {
                        // Types with response data decode the merged bytes as UTF-8, and types
                        // without response data send an empty string.
                        string data = "";
                        if (combinedMessage != null)
                            data = System.Text.Encoding.UTF8.GetString(combinedMessage);
                        fsResp = new FileServiceResponse(request.RequestID, data);

                    }
                }
            }
            catch (Exception)
            {
                // Any exception while gathering or merging is reported to the session as a failure
                // for the request ID.
                fsResp = new FileServiceResponse(request.RequestID, false);

            }
            if (fsResp != null)
            {
                BaseClientDataRqst bc = (BaseClientDataRqst)resp.Rqst;
                // A non-null FileType marks a wildcard listing, and the request is then treated as
                // a ClientDataDirRqst. The data is split on NUL separators, only entries
                // containing FileType are kept, and each kept entry is terminated with NUL again.
                if (bc.FileType != null)
                {
                    ClientDataDirRqst dirRqst = (ClientDataDirRqst)resp.Rqst;
                    string[] sFileName = fsResp.Data.Split('\0');
                    fsResp.Data = "";
                    for (int i = 0; i < sFileName.Length; i++)
                    {
                        if (sFileName[i].IndexOf(dirRqst.FileType) != -1)
                            if (sFileName[i].IndexOf('/') != -1)
                            {
                                // An entry containing a slash keeps only its last segment, or, for
                                // a trailing slash, the segment before it plus "/". So "a/b/"
                                // becomes "b/" and "a/c.txt" becomes "c.txt".
                                string[] slash = sFileName[i].Split('/');
                                if (slash[slash.Length - 1] == "")
                                {
                                    fsResp.Data = fsResp.Data + slash [slash.Length - 2]+ "/" + '\0';
                                }
                                else
                                    fsResp.Data = fsResp.Data + slash[slash.Length - 1] + '\0';
                            }
                            else
                            {
                                // An entry without a slash drops as many leading characters as the
                                // request's directory path has.
                                int length = dirRqst.Path.Length;
                                fsResp.Data = fsResp.Data + sFileName[i].Substring(length) + '\0';
                            }
                    }                    
                    SendDataJsonToNative(this.ClientSession, fsResp);
                }
                else
                {
                    SendDataJsonToNative(this.ClientSession, fsResp);
                }
            }
        }
        #endregion
        #region fix_format_cs
        public void ProcessGetFixFormatRequest(GetFFRequest ffReq)
        {
            // Passes the page number and page type twice and casts BtMode to the BTSearchType scan
            // type; the client's RequestID travels with the request so the reply can be matched.
            GetFFRqst ffRqst = new GetFFRqst(ffReq.Page, ffReq.PageType, new BTSearchType((BTSearchType.ScanType)ffReq.BtMode), ffReq.Page, ffReq.PageType);
            ffRqst.RequestID = ffReq.RequestID;
            SendDataToServer(ffRqst);
        }

        internal void HandleFFResponse(BaseServerSynchResp resp)
        {
           
            // Only GetFFResp replies produce a message to the session. On failure, only the
            // service return code is sent with the request ID; otherwise FFPageHolder decodes the
            // page data.
            BaseFFRqst ffRqst = (BaseFFRqst)resp.Rqst;

            if (resp is GetFFResp)
            {
                GetFFResp expand3x40resp = resp as GetFFResp;
                GetFFResponse ffResp = new GetFFResponse();
                ffResp.RequestID = ((GetFFRqst)ffRqst).RequestID;
                if (!resp.wasSuccessful())
                {
                    ffResp.ErrorCode = resp.ServiceRetCode;
                    SendDataJsonToNative(this.ClientSession, ffResp);
                }else
                {
                    FFPageHolder pageHolder = new FFPageHolder(expand3x40resp.Data);
                    FFResponseEventArgs args = new FFResponseEventArgs(expand3x40resp.Page, pageHolder);
                    string thPadStr = string.Empty; 
                    // The pad text keeps the non-zero characters of GWPad in their original order;
                    // when every character is zero, the plain page number is sent.
                    foreach (char pad in pageHolder.GWPad) { 
                        if (pad != 0) {
                            thPadStr += pad.ToString();
                        }
                    }

                    if (thPadStr != string.Empty)
                    {
                        //pad the operation thai character        
                        int pageNum = pageHolder.Page;
                        // Pages above 99 drop the first two digits of their number and add the pad
                        // text in front. Example: page 12005 with pad "X" gives "X5", because the
                        // leading zeros go when the text is parsed as Int16. Lower page numbers
                        // keep their whole number after the pad text.
                        if (pageNum > 99)
                        {
                            string ThaiNewsPage = pageNum.ToString().Substring(2, pageNum.ToString().Length - 2);
                            short newsPage = Int16.Parse(ThaiNewsPage);
                            ffResp.PageNo = thPadStr + newsPage.ToString();
                        }
                        else
                        {
                            ffResp.PageNo = thPadStr + pageHolder.Page.ToString();
                        }


                    }//end if
                    else
                    {
                        ffResp.PageNo = pageHolder.Page.ToString();
                    }
                    ffResp.PageCreateTime = pageHolder.Time;

                    // A NonSpecify page sends its page number and time with PageTypeID 0 but no
                    // body. The other four types also send the body characters as Data, with IDs 1
                    // to 4.
                    switch (CheckFixedFormatPageType(pageHolder))
                    {
                        case FixFormatTypeModel.NonSpecify:
                            ffResp.PageType = "Non-Specify";
                            ffResp.PageTypeID = 0;
                            break;
                        case FixFormatTypeModel.TextPage:
                            ffResp.PageTypeID = 1;
                            ffResp.PageType = "Text Page";
                            ffResp.Data = new string(pageHolder.Body);
                            break;
                        case FixFormatTypeModel.ThaiFixedFormatPage:
                            ffResp.PageTypeID = 2;
                            ffResp.PageType = "Thai Fixed Format Page";
                            ffResp.Data = new string(pageHolder.Body);
                            break;
                        case FixFormatTypeModel.QuotePage:
                            ffResp.PageTypeID = 3;
                            ffResp.PageType = "Quote Page";
                            ffResp.Data = new string(pageHolder.Body);
                            break;
                        case FixFormatTypeModel.RealTimeQuotePage:
                            ffResp.PageTypeID = 4;
                            ffResp.PageType = "Real Time Quote Page";
                            ffResp.Data = new string(pageHolder.Body);
                            break;
                    }

                    SendDataJsonToNative(this.ClientSession, ffResp);
                }
            }
            else if (resp is GetObjectResp)
            {
                
            }
        }

        /// <summary>
        /// Maps five header flags to a page type. Each type needs an exact combination, and the
        /// first match wins; a null holder or any other combination gives NonSpecify. Example:
        /// BIUnicode true, BIWrap 16, GWCharSet 1, GWQuotePage true and GWRTFF false give
        /// ThaiFixedFormatPage.
        /// </summary>
        private FixFormatTypeModel CheckFixedFormatPageType(FFPageHolder pageHolder)
        {

            if (pageHolder == null)
                return FixFormatTypeModel.NonSpecify;

            // Real-time quote pages and text pages differ only in BIWrap (8 versus 0) and GWRTFF
            // (true versus false).
            if (pageHolder.BIUnicode && pageHolder.BIWrap == 8 && pageHolder.GWCharSet == 0 &&
                pageHolder.GWQuotePage && pageHolder.GWRTFF)
            {
                return FixFormatTypeModel.RealTimeQuotePage;
            }
            else if (pageHolder.BIUnicode && pageHolder.BIWrap == 0 && pageHolder.GWCharSet == 0 &&
                pageHolder.GWQuotePage && pageHolder.GWRTFF == false)
            {
                return FixFormatTypeModel.TextPage;
            }
            else if (pageHolder.BIUnicode == false && pageHolder.BIWrap == 0 && pageHolder.GWCharSet == 0 &&
               pageHolder.GWQuotePage == false && pageHolder.GWRTFF == false)
            {
                return FixFormatTypeModel.QuotePage;
            }
            else if (pageHolder.BIUnicode && pageHolder.BIWrap == 16 && pageHolder.GWCharSet == 1 &&
                pageHolder.GWQuotePage && pageHolder.GWRTFF == false)
            {
                return FixFormatTypeModel.ThaiFixedFormatPage;
            }

            return FixFormatTypeModel.NonSpecify;

        }
        #endregion

        #region fix_format_notice_cs
        internal void HandleFFNotice(BaseServerNotice notice)
        {
            
     
        }

        internal void HandleObjectNotice(ObjectNotice notice)
        {


        }

        #endregion

        /// <summary>
        /// nextMultiFindID starts at 1, and multiFindMap holds batch elements under int keys.
        /// </summary>
        private int nextMultiFindID = 1;
        private IDictionary<int, AM.SelreVel.Core.BaseCache.BarCacheHandler.MultiFindBatchElement> multiFindMap = new Dictionary<int, BarCacheHandler.MultiFindBatchElement>();
    }
}
