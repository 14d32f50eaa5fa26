namespace SelreVel.Core.Msg
{
    /// <summary>
    /// Service codes of the asap requests (byte 4 of the header). The numbers are the program's
    /// own (AM.SelreVel.Core BaseClientSynchRqst REQ_*); 102 to 105 follow the order of the
    /// service names in BaseClientSynchRqst.getService (XTicker 103, predefined XTickers 105).
    /// </summary>
    internal static class Services
    {
        internal const byte GET_VERSION = 0;
        internal const byte VALIDATE = 1;
        internal const byte INVALIDATE = 2;
        internal const byte GET_AWDSINFO = 3;
        internal const byte GET_AWDSTIME = 4;
        internal const byte GET_TZ_TEXT = 5;
        internal const byte GET_HOLIDAYS = 6;
        internal const byte GET_XCHG_INFO = 7;
        internal const byte FIND_CONTRACT = 8;
        internal const byte GET_NEXT_CONTRACT = 9;
        internal const byte GET_CONTRACT = 10;
        internal const byte UPDATE_CONTRACT = 11;
        internal const byte UPDATE_CONTRACT_NO_RESP = 12;
        internal const byte CREATE_CONTRACT = 13;
        internal const byte UPDATE_STOP = 14;
        internal const byte DELETE_SYMBOL = 15;
        internal const byte QFIND = 16;
        internal const byte QMACRO = 17;
        internal const byte GET_TS = 18;
        internal const byte GET_BARS = 19;
        internal const byte SET_NEWS_WATCH = 20;
        internal const byte GET_NEWS_INDEX = 21;
        internal const byte GET_STORY_INFO = 22;
        internal const byte GET_STORY_INFO_BATCH = 23;
        internal const byte GET_NEWS_STORY = 24;
        internal const byte GET_NUMBERED_STORY = 25;
        internal const byte GET_FF_PAGE = 26;
        internal const byte REL_FF_PAGE = 27;
        internal const byte HISTORICAL_REFRESH = 28;
        internal const byte MAP_PSEUDO_2_REAL = 29;
        internal const byte APPLY_BAR = 30;
        internal const byte APPLY_BARS = 31;
        internal const byte APPLY_TICKS = 32;
        internal const byte GET_OPT_XLAT_INFO = 33;
        internal const byte GET_CURR_XLAT_INFO = 34;
        internal const byte PUT_TS_TICK = 35;
        internal const byte GET_TZ_TABLES = 36;
        internal const byte BUILD_DICTIONARY = 37;
        internal const byte GET_DICTIONARY = 38;
        internal const byte DB_GET_AWDS_PROFILE_NAMES = 39;
        internal const byte DB_GET_AWDS_PROFILE = 40;
        internal const byte DB_UPDATE_AWDS_PROFILE = 41;
        internal const byte DB_BIND_AWDS_PROFILE = 42;
        internal const byte DB_DEL_AWDS_PROFILE = 43;
        internal const byte SET_PASSWORD = 44;
        internal const byte GET_PLOG_DATA = 45;
        internal const byte CREATE_PLOG = 46;
        internal const byte GET_REGISTRATION = 47;
        internal const byte SET_REGISTRATION = 48;
        internal const byte GET_VENDOR_INFO = 49;
        internal const byte GET_OBJECT = 50;
        internal const byte FUTURE_OBJ_1 = 51;
        internal const byte FUTURE_OBJ_2 = 52;
        internal const byte FUTURE_OBJ_3 = 53;
        internal const byte DTN_GET_SEGMENT_LIST = 54;
        internal const byte DTN_GET_SEGMENT_DEF = 55;
        internal const byte DTN_GET_DATA = 56;
        internal const byte DTN_GET_NEWS_KEY_LIST = 57;
        internal const byte DTN_GET_SEGMENT_CATEGORY_MAP = 58;
        internal const byte DTN_GET_ANIMATION = 59;
        internal const byte DTN_FUTURE = 60;
        internal const byte LOOKUP_CONTRACT = 61;
        internal const byte SET_VENDOR_ACCOUNT = 62;
        internal const byte SET_SERVER_PASSWORD = 63;
        internal const byte GET_MONITOR_INFO = 64;
        internal const byte FUTURE_ADMIN_4 = 65;
        internal const byte FUTURE_ADMIN_5 = 66;
        internal const byte FUTURE_ADMIN_6 = 67;
        internal const byte FUTURE_ADMIN_7 = 68;
        internal const byte FUTURE_ADMIN_8 = 69;
        internal const byte FUTURE_ADMIN_9 = 70;
        internal const byte FUTURE_ADMIN_10 = 71;
        internal const byte GET_CONTRACT_NO_UPDATE = 72;
        internal const byte DTN_GET_RT_ADDR = 73;
        internal const byte DTN_GET_RT_LINE = 74;
        internal const byte VALIDATE_LU = 75;
        internal const byte GET_NEXT_EXCH_CONT_BATCH = 76;
        internal const byte JACC_PUT_TS_TICK = 77;
        internal const byte JACC_FILE = 78;
        internal const byte SET_XCHG_USER = 79;
        internal const byte GET_NEWS_INDEX_WITH_TAGS = 80;
        internal const byte QFID_LU = 81;
        internal const byte DELETE_SYMBOL_WITH_TAGS = 82;
        internal const byte NEXT_CONTRACT_BATCH_WITH_TAGS = 83;
        internal const byte GET_FUND = 84;
        internal const byte PUT_FUND = 85;
        internal const byte VALIDATE_SERVER = 90;
        internal const byte GET_CONTRACT2 = 91;
        internal const byte JACC_FINDFID = 92;
        internal const byte GET_EXT_TS_DATA = 93;
        internal const byte GET_DOM = 94;
        internal const byte GET_DOM_WITH_TAGS = 95;
        internal const byte JACC_THAI_NEWS = 97;
        internal const byte GET_NEWSWVOL = 98;
        internal const byte BIND_SERVICE = 99;
        internal const byte JACC_SERIAL_KEEPALIVE = 100;
        internal const byte JACC_FIND_MULTIPLE = 101;
        internal const byte JACC_SET_SERVER_ID = 102;
        internal const byte GET_XTICKER = 103;
        internal const byte GET_XTICKER_WITH_TAGS = 104;
        internal const byte GET_XTICKERS = 105;
    }

    /// <summary>Profile services of a long-user login.</summary>
    internal static class AsapLongUser
    {
        internal const byte DB_GET_AWDS_PROFILE_LU = 86;
        internal const byte DB_UPDATE_AWDS_PROFILE_LU = 87;
        internal const byte DB_BIND_AWDS_PROFILE_LU = 88;
    }

    /// <summary>Services whose replies may come in many packets.</summary>
    internal static class Asynch_Services
    {
        internal const byte CLIENT_DATA = 96;
    }

    /// <summary>Service codes under the names the newer request classes use.</summary>
    internal static class ClientMsgType
    {
        internal const byte CLIENT_NEWS = Services.JACC_THAI_NEWS;
        internal const byte PING = Services.JACC_SERIAL_KEEPALIVE;
        internal const byte FIND_MULTIPLE = Services.JACC_FIND_MULTIPLE;
        internal const byte GET_XTICKER = Services.GET_XTICKER;
        internal const byte GET_PREDEF_XTICKER = Services.GET_XTICKERS;
        /// <summary>The bars sent with an apply-bars request.</summary>
        internal const byte BAR_RSP = Services.APPLY_BARS;
    }

    /// <summary>Service codes as an enum (the program's request classes cast them to byte).</summary>
    internal enum ClientServerMessageType : byte
    {
        GET_SERVER_VERSION = Services.GET_VERSION,
        ASPENCORE_INVALIDATE = Services.INVALIDATE,
        GET_SERVER_INFO = Services.GET_AWDSINFO,
        GET_SERVER_TIME = Services.GET_AWDSTIME,
        GET_SERVER_TIME_ZONE_TEXT = Services.GET_TZ_TEXT,
        GET_HOLIDAYS = Services.GET_HOLIDAYS,
        GET_EXCHANGE_INFO = Services.GET_XCHG_INFO,
        GET_CONTRACT = Services.GET_CONTRACT,
        GET_SYMBOL = Services.QFIND,
        GET_TICKS = Services.GET_TS,
        GET_BARS = Services.GET_BARS,
        ASPENCORE_GET_FF_RQST = Services.GET_FF_PAGE,
        GET_DTN_NEWS_CATEGORIES = Services.DTN_GET_NEWS_KEY_LIST,
        GET_FUND = Services.GET_FUND,
        FIND_MULTIPLE = Services.JACC_FIND_MULTIPLE
    }

    /// <summary>Byte 4 of a reply. The client fakes SYSTEM_REJECT (3) for a request that timed out.</summary>
    internal enum SystemRetCode : byte
    {
        OK = 0,
        SYSTEM_REJECT = 3
    }

    /// <summary>Ticks to leave out of a ticks request (as GetTicksRqst's EXCLUDE_* bits).</summary>
    internal enum RetFlags : uint
    {
        TRADE = 0x0001,
        BID = 0x0002,
        ASK = 0x0004,
        SETTLE = 0x0008
    }

    /// <summary>Bar width of a daily bars request; 0x4000 asks for large volumes.</summary>
    internal enum S_TIMEFRAME : uint
    {
        SHORTVOL_DAILY = 1440,
        LARGEVOL_DAILY = 1440 | 0x4000
    }
}
