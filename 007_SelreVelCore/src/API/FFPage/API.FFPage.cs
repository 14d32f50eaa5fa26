using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapNotice;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Util;
using SelreVel.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows.Threading;

namespace SelreVel.Core.API.FFPage {
    /// <summary>
    /// Handler for a client's FixedForm request/response activity.
    /// </summary>
    public class FFHandler
        : IAspenDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Next FFHandler ID
        private static int NextFFHandlerId = 1;

        private CoreMain coreMain;
        private bool isDisposed;
        private int id;

        // Object to be notified when events take place.
        // Under Windows, this must be a Control, and is the Control
        // that the page from this handler will display in.
        DispatcherObject objectToNotify;

        DQDelegate OnFFNoticeDelegate;
        DQDelegate OnFFObjectDelegate;
        DQDelegate OnFFResponseDelegate;

        public delegate void FFResponseEventHandler(object sender, FFResponseEventArgs e);
        public delegate void FFNoticeEventHandler(object sender, FFNoticeEventArgs e);
        public delegate void FFObjectUpdateEventHandler(object sender, FFObjectUpdateEventArgs e);
        public delegate void FFObjectResponseEventHandler(object sender, FFObjectResponseEventArgs e);
        FFResponseEventHandler ffResponseEventHandler;
        FFNoticeEventHandler ffNoticeEventHandler;
        FFObjectUpdateEventHandler ffObjectUpdateEventHandler;
        FFObjectResponseEventHandler ffObjectResponseEventHandler;

        /// <summary>
        /// Constructor taking handlers for events, and the object (typically a Form)
        /// to use for the events, under WinForms.
        /// </summary>
        /// <param name="ffResponseEventHandler">Handler to receive fixed form response events</param>
        /// <param name="ffNoticeEventHandler">Handler to receive fixed form notice events</param>
        /// <param name="ffObjectUpdateEventHandler">Handler to receive unsolicited reuters updates</param>
        /// <param name="ffObjectResponseEventHandler">Handler to receive reuters query results</param>
        /// <param name="objectToNotify">object to use for events (must be a Control under WinForms)</param>
        public FFHandler(FFResponseEventHandler ffResponseEventHandler, 
            FFNoticeEventHandler ffNoticeEventHandler,
            FFObjectUpdateEventHandler ffObjectUpdateEventHandler,
            FFObjectResponseEventHandler ffObjectResponseEventHandler,
            DispatcherObject objectToNotify)
            : this(UberMgr.Instance.CoreMain, ffResponseEventHandler, ffNoticeEventHandler, ffObjectUpdateEventHandler,
                ffObjectResponseEventHandler, objectToNotify)
        {
        }

        /// <summary>
        /// Constructor taking handlers for events on a specific CoreMain 
        /// connection, and the object (typically a Form) to use for
        /// the events, under WinForms.
        /// </summary>
        /// <param name="coreMain">Connection for this handler</param>
        /// <param name="ffResponseEventHandler">Handler to receive fixed form response events</param>
        /// <param name="ffNoticeEventHandler">Handler to receive fixed form notice events</param>
        /// <param name="ffObjectUpdateEventHandler">Handler to receive unsolicited reuters updates</param>
        /// <param name="ffObjectResponseEventHandler">Handler to receive reuters query results</param>
        /// <param name="objectToNotify">object to use for events (must be a Control under WinForms)</param>
        public FFHandler(CoreMain coreMain,
            FFResponseEventHandler ffResponseEventHandler,
            FFNoticeEventHandler ffNoticeEventHandler,
            FFObjectUpdateEventHandler ffObjectUpdateEventHandler,
            FFObjectResponseEventHandler ffObjectResponseEventHandler,
            DispatcherObject objectToNotify)
        {
            this.coreMain = coreMain;
            this.ffResponseEventHandler = ffResponseEventHandler;
            this.ffNoticeEventHandler = ffNoticeEventHandler;
            this.ffObjectUpdateEventHandler = ffObjectUpdateEventHandler;
            this.ffObjectResponseEventHandler = ffObjectResponseEventHandler;
            this.objectToNotify = objectToNotify;

            OnFFNoticeDelegate = new DQDelegate(OnFFNotice);
            OnFFObjectDelegate = new DQDelegate(OnFFObject);
            OnFFResponseDelegate = new DQDelegate(OnFFResponse);

            RequestPageDelegate = new DQDelegate(DoRequestPage);
            RequestObjectDelegate = new DQDelegate(DoRequestObject);
            ReleasePageDelegate = new DQDelegate(DoReleasePage);

            id = System.Threading.Interlocked.Increment(ref NextFFHandlerId);
            coreMain.MyCacheMsgHandler.RegisterFFHandler(this);
        }

        /// <summary>
        /// Request a FixedForm page from the connected data source
        /// </summary>
        /// <param name="page">desired page</param>
        /// <param name="pageType">desired pageType</param>
        /// <param name="btMode">binary tree search mode for this request - ASK, ALWAYS_ASK, OR RESET</param>
        /// <param name="relPage">related page</param>
        /// <param name="relPageType">related pageType</param>
        public void RequestPage(int page, int pageType, BTSearchType btMode, int relPage, int relPageType)
        {
            if (log.IsDebugEnabled)
                log.Debug("RequestPage called with page " + page + ", pageType " + pageType + ", btMode "
                    + btMode + ", relPage " + relPage + ", relpageType " + relPageType);

            coreMain.CoreDQ.Enqueue(RequestPageDelegate, this,
                new object[] { page, pageType, btMode, relPage, relPageType });
        }

        DQDelegate RequestPageDelegate;

        private void DoRequestPage(IAspenDisposable sender, object parms)
        {
            try
            {
                if (isDisposed)
                    return;

                object[] parmArray = (object[])parms;
                int page = (int)parmArray[0];
                int pageType = (int)parmArray[1];
                BTSearchType btMode = (BTSearchType)parmArray[2];
                int relPage = (int)parmArray[3];
                int relPageType = (int)parmArray[4];
                GetFFRqst rqst = new GetFFRqst(page, pageType, btMode, relPage, relPageType, this);
                coreMain.CMSendMsgToServer(rqst);
            }
            catch (Exception e)
            {
                log.Error(e, e);
            }
        }

        /// <summary>
        /// Request a Reuters object from the connected data source
        /// </summary>
        /// <param name="realTime">true if desired response involves auto updates</param>
        /// <param name="objectID">desired object</param>
        public void RequestObject(bool realTime, String objectID)
        {
            if (log.IsDebugEnabled)
                log.Debug("RequestObject called with realTime " + realTime + ", objectID " + objectID);

            coreMain.CoreDQ.Enqueue(RequestObjectDelegate, this,
                new object[] { realTime, objectID });
        }

        DQDelegate RequestObjectDelegate;

        private void DoRequestObject(IAspenDisposable sender, object parms)
        {
            try
            {
                if (isDisposed)
                    return;

                object[] parmArray = (object[])parms;
                bool realTime = (bool)parmArray[0];
                String objectID = (String)parmArray[1];
                GetObjectRqst rqst = new GetObjectRqst(realTime, objectID, this);
                coreMain.CMSendMsgToServer(rqst);
            }
            catch (Exception e)
            {
                log.Error(e, e);
            }
        }

        /// <summary>
        /// Release a FixedForm page from the connected data source
        /// </summary>
        /// <param name="page">releasable page</param>
        /// <param name="pageType">pThe releasable pageType</param>
        public void ReleasePage(int page, int pageType)
        {
            if (log.IsDebugEnabled)
                log.Debug("ReleasePage called with page " + page + ", pageType " + pageType);

            coreMain.CoreDQ.Enqueue(ReleasePageDelegate, this, new int[] { page, pageType });
        }

        DQDelegate ReleasePageDelegate;

        private void DoReleasePage(IAspenDisposable sender, object parms)
        {
            try
            {
                if (isDisposed)
                    return;

                int[] parmArray = (int[])parms;
                int page = parmArray[0];
                int pageType = parmArray[1];
                ReleaseFFRqst rqst = new ReleaseFFRqst(page, pageType, this);
                coreMain.CMSendMsgToServer(rqst);
            }
            catch (Exception e)
            {
                log.Error(e, e);
            }
        }

        internal int ID
        {
            get { return id; }
        }

        private void OnFFNotice(IAspenDisposable sender, object parms)
        {
            if (isDisposed)
                return;

            if (log.IsDebugEnabled)
                log.Debug("Got Notice " + parms);

            FixedFormatNotice notice = parms as FixedFormatNotice;
            if (notice == null)
            {
                log.Warn("Unexpected FF Notice " + parms.ToString());
                return;
            }

            FFNoticeEventArgs outNotice = new FFNoticeEventArgs(notice.Page, notice.PageType);
            InvokeControlDelegate(ffNoticeEventHandler, new object[] { this, outNotice });
        }

        private void OnFFObject(IAspenDisposable sender, object parms)
        {
            if (isDisposed)
                return;

            if (log.IsDebugEnabled)
                log.Debug("Got Object " + parms);

            FFObjectUpdate update = parms as FFObjectUpdate;
            if (update == null)
            {
                log.Warn("Unexpected FF Object " + parms.ToString());
                return;
            }

            FFObjectUpdateEventArgs outUpdate = new FFObjectUpdateEventArgs(update);
            InvokeControlDelegate(ffObjectUpdateEventHandler, new object[] { this, outUpdate });
        }

        private void OnFFResponse(IAspenDisposable sender, object parms)
        {
            if (isDisposed)
                return;

            if (log.IsDebugEnabled)
                log.Debug("Got Response " + parms);

            if (parms is GetFFResp)
            {
                GetFFResp resp = parms as GetFFResp;
                if (!resp.wasSuccessful())
                {
                    FFResponseEventArgs unsuccess = new FFResponseEventArgs();
                    InvokeControlDelegate(ffResponseEventHandler, new object[] { this, unsuccess });
                    return;
                }

                FFPageHolder holder = new FFPageHolder(resp.Data);
                FFResponseEventArgs outResp = new FFResponseEventArgs(resp.Page, holder);
                InvokeControlDelegate(ffResponseEventHandler, new object[] { this, outResp });
            }
            else if (parms is GetObjectResp)
            {
                GetObjectResp resp = parms as GetObjectResp;
                if (!resp.wasSuccessful())
                {
                    FFObjectResponseEventArgs unsuccess = new FFObjectResponseEventArgs();
                    InvokeControlDelegate(ffObjectResponseEventHandler, new object[] { this, unsuccess });
                    return;
                }

                FFObjectResponse holder = new FFObjectResponse(resp);
                FFObjectResponseEventArgs outResp = new FFObjectResponseEventArgs(holder,
                    ((GetObjectRqst)resp.Rqst).ObjectID);
                InvokeControlDelegate(ffObjectResponseEventHandler, new object[] { this, outResp });
            }
        }
        
        /// <summary>
        /// Private method used to call methods on appropriate thread under WinForms
        /// </summary>
        private void InvokeControlDelegate(Delegate theDelegate, object[] parms)
        {
            objectToNotify.Dispatcher.BeginInvoke(theDelegate, DispatcherPriority.Normal, parms);
        }

        internal DQDelegate FFNoticeDelegate
        {
            get { return OnFFNoticeDelegate; }
        }

        internal DQDelegate FFObjectDelegate
        {
            get { return OnFFObjectDelegate; }
        }

        internal DQDelegate FFResponseDelegate
        {
            get { return OnFFResponseDelegate; }
        }

        #region IAspenDisposable Members

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;

            coreMain.MyCacheMsgHandler.DeregisterFFHandler(this);
        }

        #endregion
    }

    /// <summary>
    /// Holder of the content of a FixedForm Notice 
    /// (a unilateral message indicating a page change).
    /// </summary>
    public class FFNoticeEventArgs
    {
        private int page;
        private int pageType;

        // Constructor.
        internal FFNoticeEventArgs(int page, int pageType)
        {
            this.page = page;
            this.pageType = pageType;
        }

        public int Page { get { return page; } }

        public int PageType { get { return pageType; } }

        public override string ToString()
        {
            return "FFNoticeEventArgs page " + page + ", pageType " + pageType;
        }
    }

    /// <summary>
    /// Holder of UberData Reuters object, used for server response and unsolicited messages
    /// </summary>
    public class FFObjectResponse
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Object variables
        private bool autoUpdate;
        private ReutersObject reutersObject;

        // Constructor.
        internal FFObjectResponse(GetObjectResp resp)
        {
            // Data has been checked before called (because of weirdness in registration. 
            try
            {
                autoUpdate = resp.AutoUpdate;
                reutersObject = new ReutersObject(resp.DataBytes);
            }
            catch (Exception e)
            {
                log.Error(e, e);
                // Leave everything cleared out to prevent NPE when returned to caller.
                autoUpdate = false;
                reutersObject = null;
            }
        }

        public bool AutoUpdate { get { return autoUpdate; } }
        public ReutersObject ReutersObject { get { return reutersObject; } }

        public override string ToString()
        {
            return "FFObjectResponse AutoUpdate: " + AutoUpdate + " " + ReutersObject;
        }
    }

    public class FFObjectResponseEventArgs
    {
        private FFObjectResponse response;
        private string requestString;
        private bool success;

        internal FFObjectResponseEventArgs()
        {
            this.success = false;
        }

        internal FFObjectResponseEventArgs(FFObjectResponse response, string requestString)
        {
            this.response = response;
            this.requestString = requestString;
            this.success = true;
        }

        public bool Success { get { return success; } }
        public FFObjectResponse FFObjectResponse { get { return response; } }
        public string RequestString { get { return requestString; } }

        public override string ToString()
        {
            if (Success)
                return "FFObjectResponseEventArgs FFObjectResponse " + FFObjectResponse + ", RqstString: " + RequestString;
            return "FFObjectResponseEventArgs Unsuccessful";
        }
    }

    /// <summary>
    /// Holder of UberData BridgeObject object, used for unsolicited messages
    /// </summary>
    public class FFObjectUpdate
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Object variables
        private int pageNumber;
        private char pageType;
        private BridgeObject bridgeObject;
        private ReutersObject reutersObject;

        // Constructor.
        internal FFObjectUpdate(ObjectNotice notice, AspenFeed feed)
        {
            try
            {
                this.pageType = (notice.Onum & 0x100000) != 0 ? 'T' : 'K';
                this.pageNumber = notice.Onum & 65535;
                if (feed == AspenFeed.REUTERS)
                {
                    reutersObject = new ReutersObject(notice.DataBytes);
                }
                else
                {
                    bridgeObject = new BridgeObject(notice.DataBytes);
                }
            }
            catch (Exception e)
            {
                log.Error(e, e);
                // Leave everything cleared out to prevent NPE when returned to caller.
                this.pageNumber = -1;
                this.pageType = ' ';
            }
        }

        public int PageNumber { get { return pageNumber; } }
        public char PageType { get { return pageType; } }
        public ReutersObject ReutersObject { get { return reutersObject; } }
        public BridgeObject BridgeObject { get { return bridgeObject; } }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("FFObjectUpdate pageNumber: " + PageNumber + ", type " + PageType);
            if (BridgeObject != null)
                sb.Append(" " + BridgeObject);
            if (ReutersObject != null)
                sb.Append(" " + ReutersObject);
            return sb.ToString();
        }
    }

    public class FFObjectUpdateEventArgs
    {
        private FFObjectUpdate update;

        // Constructor.
        internal FFObjectUpdateEventArgs(FFObjectUpdate update)
        {
            this.update = update;
        }

        public FFObjectUpdate Update { get { return update; } }

        public override string ToString()
        {
            return "FFObjectUpdateEventArgs update " + update;
        }
    }

    /// <summary>
    /// Holder of the packed bytes of a FixedForm Page. Conversions
    /// to humanness are made as they are requested.
    /// </summary>
    public class FFPageHolder
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int MAX_FFTAGS = 32;
        private const int PAD_LEN = 4;

        // offsets and lengths for the packed data.
        const int SUM_OFFSET = 0; const int SUM_LEN = 2;
        const int PAGE_OFFSET = 2; const int PAGE_LEN = 2;
        const int CYCLE_OFFSET = 4; const int CYCLE_LEN = 2;
        const int TIME_OFFSET = 6; const int TIME_LEN = 4;

        // Information Line 0 (generic)
        const int FEED_INFO_OFFSET = 10; const int FEED_INFO_LEN = 14;

        // Information Line 1 (Gateway)
        const int GW_INFO_TIMER_OFFSET  = 10; const int GW_INFO_TIMER_LEN = 4;
        const int GW_INFO_RTFFCSET_OFFSET = 14; const int GW_INFO_RTFFCSET_LEN = 2;
        const int GW_INFO_MAPPEDFROM_OFFSET = 16; const int GW_INFO_MAPPEDFROM_LEN = 1;
        const int GW_INFO_MAPPEDTO_OFFSET = 17; const int GW_INFO_MAPPEDTO_LEN = 1;
        const int GW_INFO_MPAGE_OFFSET = 18; const int GW_INFO_MPAGE_LEN = 2;
        const int GW_INFO_PAD_OFFSET = 20; const int GW_INFO_PAD_LEN = 4;

        // Information Line 2 (BinaryImage)
        const int BI_INFO_WRAP_OFFSET = 14; const int BI_INFO_WRAP_LEN = 2;
        const int BI_INFO_PREV_OFFSET = 16; const int BI_INFO_PREV_LEN = 2;
        const int BI_INFO_NEXT_OFFSET = 18; const int BI_INFO_NEXT_LEN = 2;
        const int BI_INFO_ROWS_OFFSET = 20; const int BI_INFO_ROWS_LEN = 1;
        const int BI_INFO_COLS_OFFSET = 21; const int BI_INFO_COLS_LEN = 1;
        const int BI_INFO_FIELDS_OFFSET = 22; const int BI_INFO_FIELDS_LEN = 1;
        const int BI_INFO_PAGETYPE_OFFSET = 23; const int BI_INFO_PAGETYPE_LEN = 1;

        // Header and such
        const int INFO_COUNT_OFFSET = 24; const int INFO_COUNT_LEN = 2;
        const int INFO_TAGA_OFFSET = 26; const int INFO_TAGA_LEN = 128;
        const int BODY_OFFSET = 154;

        // Our raw data
        byte[] myData;

        // Disk-based indexes
        int rtffcset;
        int wrap;
        int tagCount;

        // Caches for reusable objects
        List<int> tagsCache;
        char[] bodyCache;
        char[] padCache;
        DateTime time;

        // Constructor.
        internal FFPageHolder(byte[] data)
        {
            myData = new byte[data.Length];
            for (int i = 0; i < myData.Length; i++)
            {
                myData[i] = data[i];
            }
            parseData();
        }

        private void parseData()
        {
            tagCount = BytePacker.unpack2ByteNum(myData, INFO_COUNT_OFFSET);
            tagsCache = new List<int>();
            for (int i = 0; i < tagCount; i++)
            {
                tagsCache.Add(BytePacker.unpack4ByteNum(myData, INFO_TAGA_OFFSET + (i * 4)));
            }

            int bodyLen = myData.Length - BODY_OFFSET;
            bodyCache = new char[bodyLen];
            for (int i = 0; i < bodyLen; i++)
            {
                bodyCache[i] = (char)(sbyte)myData[i + BODY_OFFSET];
            }

            padCache = new char[PAD_LEN];
            for (int i = 0; i < PAD_LEN; i++)
            {
                padCache[i] = (char)myData[GW_INFO_PAD_OFFSET + i];
            }

            time = AspenDate.minsSince1900Factory(BytePacker.unpack4ByteNum(myData, TIME_OFFSET));

            rtffcset = BytePacker.unpack2ByteNum(myData, GW_INFO_RTFFCSET_OFFSET);
            wrap = BytePacker.unpack2ByteNum(myData, GW_INFO_RTFFCSET_OFFSET);
        }

        public int Sum { get { return BytePacker.unpack2ByteNum(myData, SUM_OFFSET); } }
        public int Page { get { return BytePacker.unpack2ByteNum(myData, PAGE_OFFSET); } }
        public int Cycle { get { return BytePacker.unpack2ByteNum(myData, CYCLE_OFFSET); } }
        public DateTime Time { get { return time; } }

        public int TagCount { get { return tagCount; } }

        /// <summary>
        /// Get the list of tags.
        /// </summary>
        public List<int> Tags { get { return tagsCache; } }

        /// <summary>
        /// Return the body of the page.
        /// </summary>
        public char[] Body { get { return bodyCache; } }
        public long GWTimer { get { return BytePacker.unpack4ByteNum(myData, GW_INFO_TIMER_OFFSET); } }
        public bool GWQuotePage { get { return (rtffcset & 0x0001) != 0; } }
        public bool GWRTFF { get { return (rtffcset & 0x0100) != 0; } }
        public int GWCharSet { get { return (rtffcset >> 9) & 0x07; } }
        public bool GWMappedFrom { get { return myData[GW_INFO_MAPPEDFROM_OFFSET] != 0; } }
        public bool GWMappedTo { get { return myData[GW_INFO_MAPPEDTO_OFFSET] != 0; } }
        public int GWMappedPage { get { return BytePacker.unpack2ByteNum(myData, GW_INFO_MPAGE_OFFSET); } }
        public char[] GWPad { get { return padCache; } }
        public bool BIUnicode { get { return (wrap & 0x0001) != 0; } }
        public bool BIColors { get { return (wrap & 0x0002) != 0; } }
        public bool BIAttribs { get { return (wrap & 0x0004) != 0; } }
        public bool BIReload { get { return (wrap & 0x0008) != 0; } }
        public bool BISomeAuth { get { return (wrap & 0x0010) != 0; } }
        public int BIWrap { get { return (wrap >> 5) & 0x07ff; } }
        public int BIPrev { get { return BytePacker.unpack2ByteNum(myData, BI_INFO_PREV_OFFSET); } }
        public int BINext { get { return BytePacker.unpack2ByteNum(myData, BI_INFO_NEXT_OFFSET); } }
        public int BIRows { get { return myData[BI_INFO_ROWS_OFFSET]; } }
        public int BICols { get { return myData[BI_INFO_COLS_OFFSET]; } }
        public int BIFields { get { return myData[BI_INFO_FIELDS_OFFSET]; } }
        public bool BIBlinkers { get { return (myData[BI_INFO_PAGETYPE_OFFSET] & 0x01) != 0; } }
        public char BIPageType { get { return (char)((myData[BI_INFO_PAGETYPE_OFFSET] >> 1) & 0x7f); } }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("FFPageHolder");
            sb.Append(" Sum " + Sum + ", Page " + Page + ", Cycle " + Cycle
                + ", Time " + Time + ", TagCount " + TagCount);
            for (int i = 0; i < TagCount; i++)
                sb.Append(", Tag[" + (i + 1) + "]=" + Tags[i]);
            char[] padLetters = new char[GWPad.Length];
            for (int i = 0; i < GWPad.Length; i++)
                padLetters[i] = char.IsLetterOrDigit(GWPad[i]) ? GWPad[i] : ' ';
            sb.Append(", GWTimer " + GWTimer + ", GWQuotePage " + GWQuotePage
                + ", GWRTFF " + GWRTFF + ", GWCharSet " + GWCharSet
                + ", GWMappedFrom " + GWMappedFrom + ", GWMappedTo " + GWMappedTo
                + ", GWMappedPage " + GWMappedPage
                + ", GWPad " + new string(padLetters).Trim()
                + ", BIUnicode " + BIUnicode + ", BIColors " + BIColors
                + ", BIAttribs " + BIAttribs + ", BIReload " + BIReload
                + ", BISomeAuth " + BISomeAuth + ", BIWrap " + BIWrap
                + ", BIPrev " + BIPrev + ", BINext " + BINext
                + ", BIRows " + BIRows + ", BICols " + BICols
                + ", BIFields " + BIFields + ", BIBlinkers " + BIBlinkers
                + ", BIPageType " + (BIPageType == 0 ? ' ' : BIPageType)
                + ", Body " + new string(Body));
            return sb.ToString();
        }
    }

    public class FFResponseEventArgs
    {
        private int pageNumber;
        private FFPageHolder pageHolder;
        private bool success;

        // Constructors.
        internal FFResponseEventArgs()
        {
            this.success = false;
        }

        internal FFResponseEventArgs(int pageNumber, FFPageHolder pageHolder)
        {
            this.pageNumber = pageNumber;
            this.pageHolder = pageHolder;
            this.success = true;
        }

        public bool Success { get { return success; } }
        public int PageNumber { get { return pageNumber; } }
        public FFPageHolder FFPageHolder { get { return pageHolder; } }

        public override string ToString()
        {
            if (Success)
                return "FFResponseEventArgs pageNumber " + pageNumber + ", pageHolder " + pageHolder;
            return "FFResponseEventArgs Unsuccessful";
        }
    }

    /// <summary>
    /// Holder of the packed bytes of a UberData Reuters Object, that
    /// arrives in response to a REUTERS query over the asapClientDataServlet. Conversions
    /// to humanness are made as they are requested.
    /// </summary>
    public class ReutersObject
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Object variables
        private int objectID;
        private int reutersID;
        private int len;
        private int rows;
        private int columns;
        private string[] body;

        // Constructor.
        internal ReutersObject(byte[] data)
        {
            char[] space = { ' ' };
            try
            {
                // First is the full length of the object.
                this.len = BytePacker.unpack2ByteNum(data, 0);
                objectID = BytePacker.unpack4ByteNum(data, 2);
                // Next is the name of the Reuters feed element (section name).
                String id = BytePacker.unpackString(data, 6);
                // Then I'm not real sure what this header is - it looks like an internal Reuters name (probably
                // what our section title is derived from), then the number of rows and
                // columns of this feed element. After that, the rows are presented will
                // xField headers every 80 characters (for the escape sequences that Reuters
                // uses to mark transitions in text properties (like bold, underline, flashing, etc.)
                // The sequences of interest use an escape character followed by a two to four character
                // triplet, then another character for the column, then a '[' and another escape char, followed
                // by the characters of the string.
                // 31b62c000e000000 584c5f42435f3230382032382037392020202020202020202020
                // 2f203f3f3f3f3f3f2f203f3f3f3f3f3f2f203f3f3f3f3f3f2f203f3f3f3f3f3f2f
                String[] header = id.Split(space, 3);
                reutersID = int.Parse(header[0].Trim());
                rows = int.Parse(header[1].Trim());
                columns = int.Parse(header[2].Trim());
                body = new string[rows];
                int start = 6 + id.Length+1;
                int bytePtr = 0;
                for(int i=0; i<rows; i++)
                {
                    char[] bodyStr = new char[columns+1];
                    for (int j = 0; j < (columns + 1); j++)
                    {
                        bodyStr[j] = ' ';
                    }
                    String rowData = BytePacker.unpackString(data, start + bytePtr);
                    bytePtr += rowData.Length + 1;
                    int count = 0;
                    for (int j = 0; j < rowData.Length; j++)
                    {
                        if ((rowData[j] == 0x1b) || (rowData[j] == 0x9b))
                        {
                            int skip = (rowData[j] == 0x1b)?1:0;
                            if ((skip == 1)&&(rowData[j + 1] != '['))
                                continue;
                            // This format is odd but is apparently the only way mono
                            // does it correctly.  skip is 1 for a single escape
                            // i.e. 0x1b followed by "[", so the column number is taken
                            // from the character after it, i.e. ESC [ <number>;<number> m
                            // Items between ESC [ and ESC[<number> are an attribute (such
                            // as flashing, bold, etc.  ESC[0m is an "end attribute command".
                            // I haven't found a complete list of these.  If you go past the
                            // end of line, the title parser outputs foo.Foo.; because we ignore
                            // the high bit 0xC0 which is the skip columns command without the
                            // column number.  Won't fix that, don't care
                            count = int.Parse(new String(rowData[j + 1 + skip],1));
                            while ((rowData[j] != 0x00) && (rowData[j] != 0x60))
                                j++;
                        }
                        else if(((rowData[j] != 0x00) && ((columns+1) > count)))
                        {
                            bodyStr[count++] = rowData[j];
                        }
                    }

                    body[i] = new String(bodyStr);
                }

            }
            catch (Exception e)
            {
                log.Error(e, e);
                // Leave everything cleared out to prevent NPE when returned to caller.
                objectID = -1;
                this.reutersID = 0;
                this.len = 0;
                this.rows = 0;
                this.columns = 0;
                this.body = null;
            }
        }

        public int ObjectID { get { return objectID; } }
        public int ReutersID { get { return reutersID; } }
        public int Length { get { return len; } }
        public int Rows { get { return rows; } }
        public int Columns { get { return columns; } }
        public String[] Body { get { return body; } }

        public override string ToString()
        {
            return "ReutersObject ObjectID: " + ObjectID + ", ReutersID: " + ReutersID + ", Length: " + Length
                + ", Rows: " + Rows + ", Columns: " + Columns + ", Body count: " + (Body == null ? 0 : Body.Length);
        }
    }
}
