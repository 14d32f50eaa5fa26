/*
 * Builds and reads the fixed binary frame shared by client synchronous requests. The frame is a
 * 2-byte length, then the service code, QData flags, a 2-byte sequence number and expansion bytes,
 * with any body starting at byte 17. Constructors either wrap a received buffer or allocate a new
 * one and stamp the length, message type and service. The properties then read and write header
 * bytes in place in Bytes. Each request has a one-shot timer, armed by CheckSetTimer and stopped
 * by CancelTimer, that reports a timeout through one static delegate shared by every request.
 * Static helpers map service codes to names for logging and dispatch.
 */
using System;
using System.Threading;
using mellaRex;
using AM.SelreVel.Core.Util;
using System.Text;
using AM.SelreVel.Core.Msg.asapServerResp;


namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// </summary>
    internal class BaseClientSynchRqst : MelneRag
    {
        #region constants
        /// <summary>
        /// Offsets count from the start of the length field: service at 4, QData at 5, sequence
        /// number at 6–7, and nine expansion bytes at 8–16, right up to the body at 17.
        /// </summary>
        internal const int SERVICE_CODE_OFFSET = 4;
        internal const int QDATA_OFFSET = 5;
        internal const int SEQ_NUM_OFFSET = 6;
        internal const int EXPANSION_OFFSET = 8;
        /// <summary>A request's body starts after the 17-byte header.</summary>
        internal const int SYNCH_MSG_OFFSET = 17;
        /// <summary>The system return code the client fakes for a request that timed out.</summary>
        internal const byte RTE_REQUEST_TIMEOUT = 3;
        // Frame layout: the 2-byte length, then the header of HEADER_LEN bytes (type, service,
        // QData, sequence number, expansion) up to the body at SYNCH_MSG_OFFSET.
        internal const int LEN_LEN = 2;
        /// <summary>
        /// 17 − 2 = 15 bytes, covering positions 2 through 16. This is exactly the span that Header
        /// copies out and packHeader writes back.
        /// </summary>
        internal const int HEADER_LEN = SYNCH_MSG_OFFSET - LEN_LEN;
        internal const byte NO_DATA_BYTE = 0;
        // QData bits of a contract request: real-time updates of the legacy record, of flex fields.
        internal const byte QDATA_ORIG_RT_MASK = 0x01;
        internal const byte QDATA_FLEX_RT_MASK = 0x02;
        // QData bits of a multi-packet upload; given nowhere, bit 0 marks the last packet as in a
        // blackbox request, bit 1 the first (as in the core's QDATA_LAST_PACKET/QDATA_INIT_PACKET).
        internal const byte LAST_RQST_OF_GROUP_BYTE = 0x01;
        internal const byte FIRST_RQST_OF_GROUP_BYTE = 0x02;
        // Requests that carry no body are the bare header.
        internal const int GET_SERVER_VERSION_RQST_LEN = SYNCH_MSG_OFFSET;
        internal const int GET_SERVER_INFO_RQST_LEN = SYNCH_MSG_OFFSET;
        internal const int GET_SERVER_TIME_RQST_LEN = SYNCH_MSG_OFFSET;
        internal const int GET_SERVER_TIME_ZONE_TEXT_RQST_LEN = SYNCH_MSG_OFFSET;
        internal const int GET_DTN_NEWS_CATEGORIES_RQST_LEN = SYNCH_MSG_OFFSET;
        internal const int INVALIDATE_RQST_LEN = SYNCH_MSG_OFFSET;
        /// <summary>The byte subclasses keep their own flags in (the QData byte).</summary>
        internal const int SubclassByte1Offset = QDATA_OFFSET;

        internal const byte ZPAD = 0;
        #endregion

        #region protected constructors
        /// <summary>
        /// Wraps a received buffer as is and writes no header field, so Service, QData and Seqnum
        /// report whatever the sender put in msg.
        /// </summary>
        protected internal BaseClientSynchRqst(byte[] msg) : base(msg) { }

        //Creates a one-shot
        protected internal BaseClientSynchRqst(int msgLen, byte serviceCode)
            : base(msgLen)
        {

            // The length field counts every byte after itself. A bare 17-byte request such as Get
            // Server Version stores 15 here.
            BytePacker.pack2ByteNum(base.Bytes, 0, (uint)(msgLen - 2));
            // Both building constructors stamp the same MsgType whatever the service, so the
            // service byte is what tells requests apart.
            base.MsgType = 1412;
            Service = serviceCode;
            isTimedOut = false;
        }

        // copy constructor
        protected internal BaseClientSynchRqst(BaseClientSynchRqst request) : base(request) { }

        /// <summary>
        /// Builds the whole header in one step, including QData flags and the sequence number that
        /// a timeout error response later echoes back through Seqnum.
        /// </summary>
        internal BaseClientSynchRqst(int msgLen, byte serviceCode, byte qdata, int mySeqNum)
            : base(msgLen)
        {
            BytePacker.pack2ByteNum(base.Bytes, 0, (uint)(msgLen - 2));
            base.MsgType = 1412;

            Service = serviceCode;
            QData = qdata;
            BytePacker.pack2ByteNum(base.Bytes, SEQ_NUM_OFFSET, (uint)mySeqNum);
        }

        /**
         * @deprecated  Use the "quick" packHeader() method instead.
         * This has the potential for big overhead caused by array creation/destruction loops.
         * Use Copy constructor if sendit not going to preserve Ex Rqst.
         */
        protected internal BaseClientSynchRqst(int msgLen, byte serviceCode, BaseClientSynchRqst bcsr)
            : this(msgLen, serviceCode)
        {
            // Copies no more than either message holds. A 20-byte source into a 30-byte request
            // gives len 20, while a 40-byte source into a 30-byte request gives len 30.
            int rlen = bcsr.MsgLen;
            int len = (rlen < msgLen) ? rlen : msgLen;
            // Copying starts at QData, so the service code and length that the chained constructor
            // just wrote are kept. len − 5 bytes end exactly at index len − 1. With len 20,
            // positions 5–19 are filled and 20–29 keep their allocated contents.
            Array.Copy(bcsr.Bytes, QDATA_OFFSET, Bytes,
                           QDATA_OFFSET, len - 5);
        }

        #endregion
        #region internal properties
        /// <summary>
        /// Stored in one byte, so the setter keeps only the low 8 bits and 256 would be written as
        /// 0. getServiceCode reads this same byte from a raw buffer.
        /// </summary>
        internal virtual int Service
        {
            get { return Bytes[SERVICE_CODE_OFFSET]; }
            set { Bytes[SERVICE_CODE_OFFSET] = (byte)value; }
        }

        /// <summary>
        /// Holds per-request flag bits such as the QDATA_* masks or the group markers. Subclasses
        /// that use SubclassByte1Offset share this byte.
        /// </summary>
        internal virtual int QData
        {
            get { return Bytes[QDATA_OFFSET]; }
            set { Bytes[QDATA_OFFSET] = (byte)value; }
        }

        /// <summary>
        /// Uses the last four expansion bytes, 13–16, which end right before the body at 17. The
        /// uint cast keeps the bit pattern of negative values.
        /// </summary>
        internal int ExpansionLong
        {
            get { return BytePacker.unpack4ByteNum(Bytes, 13); }
            set { BytePacker.pack4ByteNum(Bytes, 13, (uint)value); }
        }

        /// <summary>
        /// Two bytes at 6–7. This is the value passed to the error response when the request times
        /// out.
        /// </summary>
        internal virtual int Seqnum
        {
            get { return BytePacker.unpack2ByteNum(Bytes, SEQ_NUM_OFFSET); }
            set { BytePacker.pack2ByteNum(Bytes, SEQ_NUM_OFFSET, (uint)value); }
        }

        /// <summary>
        /// Returns a fresh 15-byte copy of bytes 2–16. Editing the copy changes nothing in the
        /// request until it is passed back through packHeader.
        /// </summary>
        internal virtual byte[] Header
        {
            get
            {
                byte[] rhdr = new byte[HEADER_LEN];
                Array.Copy(Bytes, LEN_LEN, rhdr, 0, HEADER_LEN);
                return rhdr;
            }
        }

        internal override string MsgName
        {
            get
            {
                // Resolves the current service byte to a readable name through getService, so
                // unknown codes show as hex.
                return getService(Service);
            }
        }        

        #endregion
        // Methods
        internal bool IsReplyExpected()
        {
            // Only services 12 (Update Contract), 14 (Stop Updates) and 35 (Put Tick) answer
            // false; every other code, including unknown ones, expects a reply.
            switch (Service)
            {
                case 12:
                case 14:
                case 35:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Overwrites bytes 2–16 with the first 15 bytes of newHeader, leaving the length field and
        /// body untouched. newHeader must hold at least HEADER_LEN bytes or Array.Copy throws.
        /// </summary>
        internal virtual void packHeader(byte[] newHeader)
        {
            Array.Copy(newHeader, 0, Bytes, LEN_LEN, HEADER_LEN);
        }

        /// <summary>
        /// Answers false for every request of this class; subclasses can override it.
        /// </summary>
        internal override bool sendIfNotValidated()
        {
            return false;
        }

        public override string ToString()
        {
            // Service goes through getService and QData is printed in hex, so QData 3 shows as
            // 0x3.
            StringBuilder buf = new StringBuilder("BaseClientSynchRqst [");

            buf.Append("Service: " + getService(Service) + ", ");
            buf.Append("QData: 0x" + Convert.ToString(QData, 16) + ", ");
            buf.Append("SeqNum: " + Seqnum.ToString() + ", ");
            buf.Append("MsgLen: " + MsgLen.ToString());
            buf.Append("]");
            return buf.ToString();
        }
        /// <summary>
        /// Runs on the timer's callback thread once the configured duration passes without
        /// CancelTimer being called.
        /// </summary>
        private void NotifyOfTimeout(Object state)
        {
            if (timeoutDelegate != null)
            {
                // The synthesized error response carries this request's sequence number and return
                // code 3, so the receiver can match it like a real server reply.
                timeoutDelegate(ServerSynchRespFactory.createErrResponse(Seqnum, RTE_REQUEST_TIMEOUT, 0));
            }

            // Set after the delegate runs. From then on CheckSetTimer returns at once, so a
            // timed-out request is never rearmed.
            isTimedOut = true;
        }

        /// <summary>
        /// The base answers false, so CheckSetTimer arms no timer unless a subclass overrides this
        /// to return true.
        /// </summary>
        internal virtual bool ResponseExpected
        { 
            
            // Doesn't really do anything because it's determined by the operation performed
            get { return false; } 
        }

        // timer stuff
        private bool isTimedOut = false;
        /// <summary>
        /// Static, so one registration serves every request instance, and registering again
        /// replaces it. While it is null, a timeout still sets isTimedOut but notifies nobody.
        /// </summary>
        private static TimeOutCallbackDelegate timeoutDelegate = null;
        /// <summary>
        /// Created lazily on the first CheckSetTimer that needs it, and then reused for every later
        /// rearm of this request.
        /// </summary>
        private Timer timer;

        //this is to be called when the expected response arrives -
        //it shouldn't be sent now!
        internal void CancelTimer()
        {
            // Does nothing if the timer was never armed.
            if (timer != null)
            {
                // Infinite due time and period park the timer without disposing it, so a later
                // CheckSetTimer can restart the same instance.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private long timerDuration()
        {
            // Read from DefaultConfig each time the timer is armed, so a changed setting applies
            // from the next arm.
            return DefaultConfig.ServerRequestTimeoutMillis;
        }

        /// <summary>
        /// Call each time the request goes out. The first call creates the timer, and later calls
        /// restart the full duration from now.
        /// </summary>
        internal void CheckSetTimer()
        {
            // A request that already timed out keeps its flag and gets no new timer.
            if (IsTimedOut) return;
            if (ResponseExpected)
            {
                // if this is the first message, create a new timer, otherwise restart it
                if (timer == null)
                {
                    // NotifyOfTimeout is bound to this instance, so the timeout reports this
                    // request's Seqnum.
                    TimerCallback t = new TimerCallback(NotifyOfTimeout);
                    // The timer fires once per arming and does not repeat.
                    timer = new Timer(t, null, timerDuration(), Timeout.Infinite);
                }
                else
                {
                    // Change resets the countdown, so a resend gets the whole timeout again rather
                    // than the time left over.
                    timer.Change(timerDuration(), Timeout.Infinite);
                }
            }
        }

        internal bool IsTimedOut
        {
            get
            {
                return isTimedOut;
            }
        }

        /// <summary>
        /// Stores into the static field shared by all requests; pass null to stop timeout
        /// notifications.
        /// </summary>
        internal static void RegisterTimoutDelegate(TimeOutCallbackDelegate timeoutDelegate)
        {
            BaseClientSynchRqst.timeoutDelegate = timeoutDelegate; 
        } 

        #region descriptive Statics
        internal static int getServiceCode(byte[] msg)
        {
            // msg must be longer than 4 bytes to contain the service byte. Null or shorter input
            // yields −1, which ClientSynchRqstFactory turns into a null request.
            if (msg == null || msg.Length <= SERVICE_CODE_OFFSET)
                return -1;
            return msg[BaseClientSynchRqst.SERVICE_CODE_OFFSET];
        }

        /// <summary>
        /// Maps a service code to a display name. The switch labels are the REQ_* constants below,
        /// so each code must appear only once among them.
        /// </summary>
        internal static string getService(int service)
        {
            switch (service)
            {
                case REQ_VALIDATE: return "Validate";
                case REQ_VALIDATE_LONG_USER: return "Validate Long User";
                case REQ_GET_SERVER_INFO: return "Get Server Info";
                case REQ_GET_SERVER_TIME: return "Get Server Time";
                case REQ_GET_SERVER_VERSION: return "Get Server Version";

                case REQ_CREATE_CONTRACT: return "Create Contract";
                case REQ_GET_CONTRACT: return "Get Contract";
                case REQ_GET_CONTRACT_NO_UPDATES: return "Get Contract No Updates";

                case REQ_GET_TICKS: return "Get Ticks";
                case REQ_PUT_TICK: return "Put Tick";

                case REQ_GET_BARS: return "Get Bars";
                case REQ_GET_BARS_NATIVE: return "Get Bars Native";

                case REQ_APPLY_BAR: return "Apply Bar";
                case REQ_MAP_PSEUDO_2_REAL: return "Map Pseudo 2 Real";

                case REQ_FIND_CONTRACT: return "Find Contract";
                case REQ_QFIND: return "QFind";
                case REQ_GET_NEXT_CONTRACT: return "Get Next Contract";
                case REQ_GET_CONTRACT_FOR_UPDATE: return "Get Contract For Update";
                case REQ_DELETE_SYMBOL: return "Delete Symbol";

                case REQ_STOP_UPDATES: return "Stop Updates";
                case REQ_GET_NEXT_EXCHANGE_CONTRACT: return "Get Next Exchange Contract";

                case REQ_JACC_PUT_TICK: return "JACC Put Tick";
                case REQ_HISTORICAL_REFRESH: return "Historical Refresh";
                case REQ_QMACROS: return "QMacros";
                case REQ_GET_NEWS_INDEX: return "Get News Index";
                case REQ_APPLY_BARS: return "Apply Bars";
                case REQ_APPLY_TICKS: return "Apply Ticks";

                case REQ_INVALIDATE: return "Invalidate";
                case REQ_GET_TZ_TEXT: return "Get TZ Text";
                case REQ_GET_HOLIDAYS: return "Get Holidays";
                case REQ_GET_XCHG_INFO: return "Get Xchg Info";
                case REQ_UPDATE_CONTRACT: return "Update Contract";
                case REQ_SET_NEWS_WATCH: return "Set News Watch";
                case REQ_GET_STORY_INFO: return "Get Story Info";
                case REQ_GET_STORY_INFO_BATCH: return "Get Story Info Batch";
                case REQ_GET_NEWS_STORY: return "Get News Story";
                case REQ_GET_NUMBERED_STORY: return "Get Numbered Story";
                case REQ_GET_FF_PAGE: return "Get FF Page";
                case REQ_REL_FF_PAGE: return "Rel FF Page";
                case REQ_GET_OPTION_XLAT_INFO: return "Get Option Xlat Info";
                case REQ_GET_CURRENCY_XLAT_INFO: return "Get Currency Xlat Info";
                case REQ_GET_TZ_TABLES: return "Get TZ Tables";

                // Profile stuff
                case REQ_BUILD_DICTIONARY: return "Build Dictionary";
                case REQ_GET_DICTIONARY: return "Get Dictionary";
                case REQ_GET_PROFILE_NAMES: return "Get Profile Names";
                case REQ_GET_PROFILE: return "Get Profile";
                case REQ_UPDATE_PROFILE: return "Update Profile";
                case REQ_BIND_PROFILE: return "Bind Profile";
                case REQ_GET_PROFILE_LONG_USER: return "Get Profile Long User";
                case REQ_UPDATE_PROFILE_LONG_USER: return "Update Profile Long User";
                case REQ_BIND_PROFILE_LONG_USER: return "Bind Profile Long User";
                case REQ_DELETE_PROFILE: return "Delete Profile";

                // PLog
                case REQ_SET_PASSWORD: return "Set Password";
                case REQ_GET_PLOG_DATA: return "Get PLog Data";
                case REQ_CREATE_PLOG: return "Create PLog";

                // Registration
                case REQ_GET_REGISTRATION: return "Get Registration";
                case REQ_SET_REGISTRATION: return "Set Registration";
                case REQ_GET_VENDOR_INFO: return "Get Vendor Info";

                // Objects
                case REQ_GET_OBJECT: return "Get Object";
                case REQ_OBJ_1: return "Future Object 1";
                case REQ_OBJ_2: return "Future Object 2";
                case REQ_OBJ_3: return "Future Object 3";
                case REQ_DTN_GET_SEGMENT_LIST: return "DTN Get Segment List";
                case REQ_DTN_GET_SEGMENT_DEF: return "DTN Get Segment Def";
                case REQ_DTN_GET_DATA: return "DTN Get Data";
                case REQ_DTN_GET_NEWS_KEY_LIST: return "DTN Get News Key List";
                case REQ_DTN_GET_SEG_CAT_MAP: return "DTN Get Seg Cat Map";
                case REQ_DTN_GET_ANIMATIONS: return "DTN Get Animations";
                case REQ_DTN_FUTURE: return "DTN Future";

                // Lookup
                case REQ_LOOKUP_CONTRACT: return "Lookup Contract";
                case REQ_SET_VENDOR_ACCOUNT: return "Set Vendor Account";
                case REQ_SET_SERVER_PASSWORD: return "Set Server Password";
                case REQ_GET_MONITOR_INFO: return "Get Monitor Info";
                case REQ_ADMIN_4: return "Future Admin 4";
                case REQ_ADMIN_5: return "Future Admin 5";
                case REQ_ADMIN_6: return "Future Admin 6";
                case REQ_ADMIN_7: return "Future Admin 7";
                case REQ_ADMIN_8: return "Future Admin 8";
                case REQ_ADMIN_9: return "Future Admin 9";
                case REQ_ADMIN_10: return "Future Admin 10";

                // more DTN
                case REQ_DTN_GET_RT_ADDR: return "DTN Get RT Addr";
                case REQ_DTN_GET_RT_LINE: return "DTN Get RT Line";

                // iQTicker ichat stuf
                case REQ_SET_XCHG_USER: return "Set Xchg User";
                case REQ_GET_NEWS_INDEX_WITH_TAGS: return "Get News Index With Tags";
                case REQ_JACC_FIND_CONTRACT: return "Jacc Find Contract";
                case REQ_DELETE_SYMBOL_WITH_TAGS: return "Delete Symbol With Tags";
                case REQ_GET_NEXT_CONTRACT_WITH_TAGS: return "Get Next Contract With Tags";
                case REQ_GET_FUND: return "Get Fund";
                case REQ_PUT_FUND: return "Put Fund";
                case REQ_JACC_FILE: return "Jacc File";

                // extended services
                case REQ_VALIDATE_SERVER: return "Validate Server";
                case REQ_GET_CONTRACT2: return "Get Contract2";
                case REQ_REQ_FID: return "Request FID";
                case REQ_GET_EXT_TS: return "Get Ext TS";
                case REQ_GET_DOM: return "Get DOM";
                case REQ_GET_DOM_WITH_TAGS: return "Get Dom With Tags";
                case REQ_CLIENT_DATA: return "Client Data";

                // Thai vendor
                case REQ_THAI_NEWS: return "Thai News";
                case REQ_GET_ALL_NEWS_PACKETS: return "Get All News Packets";
                case REQ_BIND_SEC_STUDY_USER: return "Bind Secondary User";

                // serial keepalive
                case REQ_SERIAL_KEEP_ALIVE: return "Serial KeepAlive";

                case REQ_FIND_MULTIPLE: return "Find Multiple";

                // Codes with no name fall back to lowercase hex, e.g. 145 gives "0x91".
                default: return "0x" + Convert.ToString(service, 16);
            }
        }

        /// <summary>
        /// Wire values of the service byte; they are not declared in numeric order. getService,
        /// IsReplyExpected and the factory's case labels all depend on these exact numbers.
        /// </summary>
        internal const byte REQ_VALIDATE = 1;
        internal const byte REQ_VALIDATE_LONG_USER = 75;
        internal const byte REQ_GET_SERVER_INFO = 3;
        internal const byte REQ_GET_SERVER_TIME = 4;
        internal const byte REQ_GET_SERVER_VERSION = 0;

        internal const byte REQ_CREATE_CONTRACT = 13;
        internal const byte REQ_GET_CONTRACT = 10;
        internal const byte REQ_GET_CONTRACT_NO_UPDATES = 72;

        internal const byte REQ_GET_TICKS = 18;
        /// <summary>
        /// One of the three services that IsReplyExpected reports as getting no reply.
        /// </summary>
        internal const byte REQ_PUT_TICK = 35;

        internal const byte REQ_GET_BARS = 19;
        internal const byte REQ_GET_BARS_NATIVE = (byte)144;

        internal const byte REQ_APPLY_BAR = 30;
        internal const byte REQ_MAP_PSEUDO_2_REAL = 29;
        internal const byte REQ_FIND_CONTRACT = 8;
        internal const byte REQ_QFIND = 16;
        internal const byte REQ_GET_NEXT_CONTRACT = 9;
        internal const byte REQ_GET_CONTRACT_FOR_UPDATE = 11;
        internal const byte REQ_DELETE_SYMBOL = 15;

        internal const byte REQ_STOP_UPDATES = 14;
        internal const byte REQ_GET_NEXT_EXCHANGE_CONTRACT = 76;

        internal const byte REQ_JACC_PUT_TICK = 77;
        internal const byte REQ_HISTORICAL_REFRESH = 28;
        internal const byte REQ_QMACROS = 17;
        internal const byte REQ_GET_NEWS_INDEX = 21;
        internal const byte REQ_APPLY_BARS = 31;
        internal const byte REQ_APPLY_TICKS = 32;

        internal const byte REQ_INVALIDATE = 2;
        internal const byte REQ_GET_TZ_TEXT = 5;
        internal const byte REQ_GET_HOLIDAYS = 6;
        internal const byte REQ_GET_XCHG_INFO = 7;
        internal const byte REQ_UPDATE_CONTRACT = 12;
        internal const byte REQ_SET_NEWS_WATCH = 20;
        internal const byte REQ_GET_STORY_INFO = 22;
        internal const byte REQ_GET_STORY_INFO_BATCH = 23;
        internal const byte REQ_GET_NEWS_STORY = 24;
        internal const byte REQ_GET_NUMBERED_STORY = 25;
        internal const byte REQ_GET_FF_PAGE = 26;
        internal const byte REQ_REL_FF_PAGE = 27;
        internal const byte REQ_GET_OPTION_XLAT_INFO = 33;
        internal const byte REQ_GET_CURRENCY_XLAT_INFO = 34;
        internal const byte REQ_GET_TZ_TABLES = 36;

        // profile stuff
        internal const byte REQ_BUILD_DICTIONARY = 37;
        internal const byte REQ_GET_DICTIONARY = 38;
        internal const byte REQ_GET_PROFILE_NAMES = 39;
        internal const byte REQ_GET_PROFILE = 40;
        internal const byte REQ_UPDATE_PROFILE = 41;
        internal const byte REQ_BIND_PROFILE = 42;
        internal const byte REQ_GET_PROFILE_LONG_USER = 86;
        internal const byte REQ_UPDATE_PROFILE_LONG_USER = 87;
        internal const byte REQ_BIND_PROFILE_LONG_USER = 88;
        internal const byte REQ_DELETE_PROFILE = 43;

        // PLog
        internal const byte REQ_SET_PASSWORD = 44;
        internal const byte REQ_GET_PLOG_DATA = 45;
        internal const byte REQ_CREATE_PLOG = 46;

        // Registration
        internal const byte REQ_GET_REGISTRATION = 47;
        internal const byte REQ_SET_REGISTRATION = 48;
        internal const byte REQ_GET_VENDOR_INFO = 49;

        // Objects
        internal const byte REQ_GET_OBJECT = 50;
        internal const byte REQ_OBJ_1 = 51;
        internal const byte REQ_OBJ_2 = 52;
        internal const byte REQ_OBJ_3 = 53;
        internal const byte REQ_DTN_GET_SEGMENT_LIST = 54;
        internal const byte REQ_DTN_GET_SEGMENT_DEF = 55;
        internal const byte REQ_DTN_GET_DATA = 56;
        internal const byte REQ_DTN_GET_NEWS_KEY_LIST = 57;
        internal const byte REQ_DTN_GET_SEG_CAT_MAP = 58;
        internal const byte REQ_DTN_GET_ANIMATIONS = 59;
        internal const byte REQ_DTN_FUTURE = 60;

        // Lookup
        internal const byte REQ_LOOKUP_CONTRACT = 61;
        internal const byte REQ_SET_VENDOR_ACCOUNT = 62;
        internal const byte REQ_SET_SERVER_PASSWORD = 63;
        internal const byte REQ_GET_MONITOR_INFO = 64;
        internal const byte REQ_ADMIN_4 = 65;
        internal const byte REQ_ADMIN_5 = 66;
        internal const byte REQ_ADMIN_6 = 67;
        internal const byte REQ_ADMIN_7 = 68;
        internal const byte REQ_ADMIN_8 = 69;
        internal const byte REQ_ADMIN_9 = 70;
        internal const byte REQ_ADMIN_10 = 71;

        // more DTN
        internal const byte REQ_DTN_GET_RT_ADDR = 73;
        internal const byte REQ_DTN_GET_RT_LINE = 74;

        // iQTicker ichat stuff
        internal const byte REQ_SET_XCHG_USER = 79;
        internal const byte REQ_GET_NEWS_INDEX_WITH_TAGS = 80;
        internal const byte REQ_JACC_FIND_CONTRACT = 81;
        internal const byte REQ_DELETE_SYMBOL_WITH_TAGS = 82;
        internal const byte REQ_GET_NEXT_CONTRACT_WITH_TAGS = 83;
        internal const byte REQ_GET_FUND = 84;
        internal const byte REQ_PUT_FUND = 85;
        internal const byte REQ_JACC_FILE = 78;

        // extended services
        internal const byte REQ_VALIDATE_SERVER = 90;
        internal const byte REQ_GET_CONTRACT2 = 91;
        internal const byte REQ_REQ_FID = 92;
        internal const byte REQ_GET_EXT_TS = 93;
        internal const byte REQ_GET_DOM = 94;
        internal const byte REQ_GET_DOM_WITH_TAGS = 95;
        /// <summary>
        /// BaseClientDataRqst stamps this code as the service for every ClientData request it
        /// builds.
        /// </summary>
        internal const byte REQ_CLIENT_DATA = 96;
        // ThaiNews vendor
        internal const byte REQ_THAI_NEWS = 97;
        internal const byte REQ_GET_ALL_NEWS_PACKETS = 98;
        internal const byte REQ_BIND_SEC_STUDY_USER = 99; 

        // serial keepalive
        internal const byte REQ_SERIAL_KEEP_ALIVE = 100;

        internal const byte REQ_FIND_MULTIPLE = 101; 

        #endregion
    }
}
