namespace SelreVel.Core.Msg.FlexNetNotice
{
    /// <summary>
    /// A field of a flex notice, under the upper-case field ids the legacy contract record reads;
    /// each is the id of the FlexMTabField the record casts it to. The EX_ bid/ask extension ids
    /// are the eight consecutive bid/ask extension fields. TRADEDUPLICATION, which the record
    /// skips, is given nowhere and takes the reserved field 256.
    /// </summary>
    internal abstract class FlexFieldNotice
    {
        internal const int MTAB_HIGH = 0;   // MTAB_high
        internal const int MTAB_LOW = 1;   // MTAB_low
        internal const int MTAB_PREV = 2;   // MTAB_prev
        internal const int MTAB_OPEN = 3;   // MTAB_open
        internal const int MTAB_VOLUME = 4;   // MTAB_volume
        internal const int MTAB_TVOL = 5;   // MTAB_tvol
        internal const int MTAB_HIGH52 = 6;   // MTAB_high52
        internal const int MTAB_LOW52 = 7;   // MTAB_low52
        internal const int MTAB_CONDITION = 8;   // MTAB_condition
        internal const int MTAB_ALERT = 9;   // MTAB_high52_alert
        internal const int MTAB_ALERT2 = 10;   // MTAB_low52_alert
        internal const int MTAB_EPS = 11;   // MTAB_eps
        internal const int MTAB_YIELD = 12;   // MTAB_yield
        internal const int MTAB_BYIELD = 13;   // MTAB_byield
        internal const int MTAB_AYIELD = 14;   // MTAB_ayield
        internal const int MTAB_YIELDHST = 15;   // MTAB_yield_hst
        internal const int MTAB_YIELDCHG = 16;   // MTAB_yield_chg
        internal const int MTAB_SETTLE = 17;   // MTAB_settle
        internal const int MTAB_OPENINT = 18;   // MTAB_oi
        internal const int MTAB_OPEN2 = 19;   // MTAB_open2
        internal const int MTAB_CLOSE = 20;   // MTAB_close
        internal const int MTAB_CLOSE2 = 21;   // MTAB_close2
        internal const int MTAB_TOTOI = 22;   // MTAB_tot_oi
        internal const int MTAB_TOTVOL = 23;   // MTAB_tot_vol
        internal const int MTAB_UPDOC = 24;   // MTAB_up_doc
        internal const int MTAB_CHKSUM = 25;   // MTAB_chksum
        internal const int MTAB_BID = 26;   // MTAB_bid
        internal const int MTAB_ASK = 27;   // MTAB_ask
        internal const int MTAB_TRADE = 28;   // MTAB_trade
        internal const int MTAB_LAST = 29;   // MTAB_last
        internal const int MTAB_LASTTIME = 30;   // MTAB_last_time
        internal const int MTAB_VWAP = 31;   // MTAB_vwap
        internal const int MTAB_BIDSIZE = 32;   // MTAB_bid_sz
        internal const int MTAB_ASKSIZE = 33;   // MTAB_ask_sz
        internal const int MTAB_BIDASK_BASE = 34;   // MTAB_bid_ask_base
        internal const int MTAB_BID_DELTA1 = 35;   // MTAB_bid_1
        internal const int MTAB_ASK_DELTA1 = 36;   // MTAB_ask_1
        internal const int MTAB_BID_SIZE1 = 37;   // MTAB_bid_sz_1
        internal const int MTAB_ASK_SIZE1 = 38;   // MTAB_ask_sz_1
        internal const int MTAB_BID_TB1 = 39;   // MTAB_bid_tb_1
        internal const int MTAB_ASK_TB1 = 40;   // MTAB_ask_tb_1
        internal const int MTAB_BID_DELTA2 = 41;   // MTAB_bid_2
        internal const int MTAB_ASK_DELTA2 = 42;   // MTAB_ask_2
        internal const int MTAB_BID_SIZE2 = 43;   // MTAB_bid_sz_2
        internal const int MTAB_ASK_SIZE2 = 44;   // MTAB_ask_sz_2
        internal const int MTAB_BID_TB2 = 45;   // MTAB_bid_tb_2
        internal const int MTAB_ASK_TB2 = 46;   // MTAB_ask_tb_2
        internal const int MTAB_BID_DELTA3 = 47;   // MTAB_bid_3
        internal const int MTAB_ASK_DELTA3 = 48;   // MTAB_ask_3
        internal const int MTAB_BID_SIZE3 = 49;   // MTAB_bid_sz_3
        internal const int MTAB_ASK_SIZE3 = 50;   // MTAB_ask_sz_3
        internal const int MTAB_BID_TB3 = 51;   // MTAB_bid_tb_3
        internal const int MTAB_ASK_TB3 = 52;   // MTAB_ask_tb_3
        internal const int MTAB_BID_DELTA4 = 53;   // MTAB_bid_4
        internal const int MTAB_ASK_DELTA4 = 54;   // MTAB_ask_4
        internal const int MTAB_BID_SIZE4 = 55;   // MTAB_bid_sz_4
        internal const int MTAB_ASK_SIZE4 = 56;   // MTAB_ask_sz_4
        internal const int MTAB_BID_TB4 = 57;   // MTAB_bid_tb_4
        internal const int MTAB_ASK_TB4 = 58;   // MTAB_ask_tb_4
        internal const int MTAB_VALUE = 59;   // MTAB_value
        internal const int MTAB_EXPIRE = 60;   // MTAB_expire
        internal const int MTAB_TRADE_SIDE = 61;   // MTAB_trade_side
        internal const int MTAB_EX_UNION_REDEF = 63;   // MTAB_mflag
        internal const int MTAB_EX_VOL0 = 76;   // MTAB_idx_buyvol
        internal const int MTAB_EX_VOL1 = 77;   // MTAB_idx_volume
        internal const int MTAB_EX_ATO_VOLUME2 = 80;   // MTAB_ato_vol
        internal const int MTAB_EX_VWAP_DEC = 81;   // MTAB_vwap_ext
        internal const int MTAB_EX_BID_SIZE2 = 153;   // MTAB_bid_size
        internal const int MTAB_EX_ASK_SIZE2 = 154;   // MTAB_ask_size
        internal const int MTAB_EX_ATO_VOLUME = 174;   // MTAB_status
        internal const int MTAB_EX_VAL0 = 233;   // MTAB_buy_value
        internal const int MTAB_EX_VAL1 = 235;   // MTAB_sell_value
        // The record reads the eight extension ids by their offset from EX_BID0, in this order.
        internal const int MTAB_EX_BID0 = 66;   // MTAB_bid_ext_1
        internal const int MTAB_EX_BID_SIZE0 = 67;   // MTAB_ask_ext_1
        internal const int MTAB_EX_ASK0 = 68;   // MTAB_bid_ext_2
        internal const int MTAB_EX_ASK_SIZE0 = 69;   // MTAB_ask_ext_2
        internal const int MTAB_EX_BID1 = 70;   // MTAB_bid_ext_3
        internal const int MTAB_EX_BID_SIZE1 = 71;   // MTAB_ask_ext_3
        internal const int MTAB_EX_ASK1 = 72;   // MTAB_bid_ext_4
        internal const int MTAB_EX_ASK_SIZE1 = 73;   // MTAB_ask_ext_4
        internal const int MTAB_TRADEDUPLICATION = 256;   // MTAB_RESERVED_256
        // Field ids of contract, tick and price notices.
        internal const int INUM = 78;              // MTAB_inum
        internal const int SYMBOL = 79;            // MTAB_symbol
        internal const int TYPE = 80;              // MTAB_type
        internal const int EXCHANGE = 85;          // MTAB_exchange
        internal const int SCALE = 87;             // MTAB_scale_flds
        internal const int HOL_ID = 88;            // MTAB_hol_id
        internal const int SUB_EXCHANGE = 262;     // MTAB_sub_exchange
        internal const int SettleFld = 17;         // MTAB_settle
        internal const int BidFld = 26;            // MTAB_bid
        internal const int AskFld = 27;            // MTAB_ask
        internal const int TradeFld = 28;          // MTAB_trade
        internal const int SETTLEMENT_PRICE = SettleFld;
        internal const int BID_PRICE = BidFld;
        internal const int ASK_PRICE = AskFld;
        internal const int LAST_PRICE = TradeFld;
        internal const int LAST_TIME = 30;         // MTAB_last_time
        internal const int LAST_VOLUME = 151;      // MTAB_last_size
        internal const int BID_VOLUME = 153;       // MTAB_bid_size
        internal const int ASK_VOLUME = 154;       // MTAB_ask_size
        internal const int LAST_EXCHANGE_ID = 159; // MTAB_last_exch
        internal const int BID_EXCHANGE_ID = 161;  // MTAB_bid_exch
        internal const int ASK_EXCHANGE_ID = 162;  // MTAB_ask_exch
    }
}
