/*
 * Holds one instrument's quote record as an abstract base whose subclasses map each property onto
 * their own stored layout, and derives readable views from the raw values they expose. Subclasses
 * supply indexed accessors such as getTick, getStockBid, getStockAsk, getOpenCloseTime and
 * getDividend, and this code turns them into newest-first tick history, market-depth levels,
 * session open and close times, lot-rounded sizes, status text and a full diagnostic dump. Missing
 * values travel as the NoNum and NoNumLong sentinels, which getters such as GetPrevBid, MidBidAsk
 * and GetLotVolume return rather than throwing. Tick history and session times are cached per
 * instance until explicitly reset, while the lot-volume and warrant exchange lists are static and
 * shared by every instance.
 */
namespace SelreVel.Core.BaseCache.Instruments
{
    using SelreVel.Core.API.BarCaches;
    using SelreVel.Core.API.Instruments;
    using SelreVel.Core.API.Main;
    using SelreVel.Core.API.Price;
    using SelreVel.Core.API.ServerConnection;
    using SelreVel.Core.API.Util;
    using SelreVel.Framework.DataModel;
    using SelreVel.Core.Msg.FlexNetNotice;
    using SelreVel.Core.Util;
    using SelreVel.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using DerivStatusCode = SelreVel.Core.API.Util.InstEnums.DerivStatusCode;
    using Direction = SelreVel.Core.API.Price.DirectionField.Direction;
    using MarketStatus = SelreVel.Core.API.Util.InstEnums.MarketStatus;
    using ScaleFactors = SelreVel.Core.API.Util.InstEnums.ScaleFactors;
    using StockStatusCode = SelreVel.Core.API.Util.InstEnums.StockStatusCode;
    using TradeRules = SelreVel.Core.API.Util.InstEnums.TradeRules;

    /// <summary>
    /// Subclasses implement the abstract members against a concrete layout, and the protected
    /// constants give the bit positions inside packed words such as AuxFlds1, AuxFlds2 and
    /// ExclFlds1. The instrument type code is compared after masking with T_MASK (31, the low five
    /// bits), so T_FWD (32) and T_OPT (128) sit above that mask and are dropped by it.
    /// </summary>
    public abstract class InstrumentData
    {
        // MasterTable Flag definitions
        /// <summary>Instrument type: futures.</summary>
        protected const int T_FUT = 1;

        /// <summary>Instrument type: stocks.</summary>
        protected const int T_STK = 2;

        /// <summary>Instrument type: forex.</summary>
        protected const int T_FX = 3;

        /// <summary>Instrument type: notes.</summary>
        protected const int T_NOTE = 4;

        /// <summary>Instrument type: mortgages.</summary>
        protected const int T_MORT = 5;

        /// <summary>Instrument type: indexes.</summary>
        protected const int T_IX = 6;

        /// <summary>Instrument type: preferred securities (treated as stocks).</summary>
        protected const int T_PFD = 7;

        /// <summary>Instrument type: bonds.</summary>
        protected const int T_BOND = 8;

        /// <summary>Instrument type: mutual funds.</summary>
        protected const int T_MUT = 9;

        /// <summary>Instrument type: money markets.</summary>
        protected const int T_MM = 10;

        /// <summary>Instrument type: funds (treated as stocks).</summary>
        protected const int T_FUND = 11;

        /// <summary>Instrument type: cash.</summary>
        protected const int T_CASH = 12;

        /// <summary>Instrument type: spreads.</summary>
        protected const int T_SPREAD = 13;

        /// <summary>Instrument type: municipal notes.</summary>
        protected const int T_MUNI = 14;

        /// <summary>Instrument type: swaps.</summary>
        protected const int T_SWAP = 15;

        /// <summary>Instrument type: Exchange Traded Funds.</summary>
        protected const int T_ETF = 16;

        /// <summary>Instrument type: continuation positions.</summary>
        protected const int T_CONT = 30;

        /// <summary>Mask for instrument types.</summary>
        protected const int T_MASK = 31;

        /// <summary>Instrument type: forwards.</summary>
        protected const int T_FWD = 32;

        /// <summary>Flag used to check if an instrument is a derivative.</summary>
        protected const int T_OPT = 128;

        /// <summary>Request futures data on real time mastertable request.</summary>
        protected const int M_FUT = 1;

        /// <summary>Request stocks data on real time mastertable request.</summary>
        protected const int M_STK = 2;

        /// <summary>Request forex data on real time mastertable request.</summary>
        protected const int M_FX = 4;

        /// <summary>Request indexes data on real time mastertable request.</summary>
        protected const int M_IX = 8;

        /// <summary>Request forward data on real time mastertable request.</summary>
        protected const int M_FWD = 16;

        /// <summary>Request derivative future data on real time mastertable request.</summary>
        protected const int M_OPT = 32;

        /// <summary>Request note data on real time mastertable request.</summary>
        protected const int M_NOTE = 64;

        /// <summary>Request spread data on real time mastertable request.</summary>
        protected const int M_SPR = 128;

        /// <summary>Maximum number of open,close times.</summary>
        protected const int MAXPERIODS = 4;

        /// <summary>Maximum number of forwards.</summary>
        protected const int MAX_FORWARDS = 7;

        /// <summary>Maximum number of session highs and lows.</summary>
        protected const int MAX_SES_HIGH_LOWS = 2;

        /// <summary>Maximum number of dividends.</summary>
        protected const int MAX_DIV = 1;

        /// <summary>Maximum number of bid/asks.</summary>
        protected const int MAX_BID_ASK = 6;

        /// <summary>
        /// The maximum value for bid/ask delta. Bid/Ask deltas
        /// greater than this value are errors and should be ignored.
        /// </summary>
        protected const int MAX_BID_ASK_DELTA = (1 << 15) - 1;

        /// <summary>Size used by open/close time fields.</summary>
        protected const int OPN_CLS_SIZE = 5;

        // For AuxFlds1
        // -----------
        /// <summary>Scale Factor mask.</summary>
        protected const int SCALE_MASK = 31;

        /// <summary>Delayed Quote mask.</summary>
        protected const int DELAYED_MASK = 32;

        /// <summary>Cash Settlement mask.</summary>
        protected const int CASH_SETTLE_MASK = 64;

        /// <summary>User Expire mask.</summary>
        protected const int USER_EXPIRE_MASK = 128;

        /// <summary>Timestamp offset by GMT/Stock Exchange mask.</summary>
        protected const int TSADJUST_SHIFT = 8;

        /// <summary>Time of day adjustment in seconds index.</summary>
        protected const int TSADJUST_MASK = 768;

        /// <summary>Shift mask.</summary>
        protected const int SHIFT_MASK = 1024;

        /// <summary>Prices to 2 decimal places x 100 mask.</summary>
        protected const int BASE100_MASK = 2048;

        /// <summary>Prices to 64ths mask.</summary>
        protected const int HALF64_MASK = 4096;

        /// <summary>In Info File mask.</summary>
        protected const int INFO_FILE_MASK = 8192;

        /// <summary>Yesterdays Volume mask.</summary>
        protected const int YEST_VOL_MASK = 16384;

        /// <summary>Yesterdays Open Interest mask.</summary>
        protected const int YOI_VOL_MASK = 32768;

        // For AuxFlds2
        // ------------
        /// <summary>Scale Factor mask.</summary>
        protected const int SCALE_FACTOR_MASK = 31;

        /// <summary>Multiplier/Divisior mask.</summary>
        protected const int MULT_DIV_MASK = 32;

        /// <summary>Volume in Hectolots mask.</summary>
        protected const int VOL1_MASK = 64;

        /// <summary>Spans Weekends in Continuations (deprecated).</summary>
        protected const int SPANSWE_MASK = 128;

        /// <summary>Derivatives contain Year Codes mask.</summary>
        protected const int OPT_YEAR_MASK = 256;

        /// <summary>Futures contain Equity Month Codes mask.</summary>
        protected const int EQ_MONTH_MASK = 512;

        /// <summary>OCA Option mask (1024).</summary>
        protected const int FEED_OCA_MASK = 1024;

        /// <summary>Data is not updating mask.</summary>
        protected const int STALE_MASK = 2048;

        // For ExclFlds1
        // -------------
        // bits 0 thru 2 xlists (represents number of valid xlists)
        protected const int XLISTS_MASK = 7;

        /// <summary>Not used (Feed).</summary>
        protected const int CHECK_TICS_MASK = 8;

        /// <summary>Not used (Feed).</summary>
        protected const int NEWDAY_MASK = 16;

        /// <summary>Not used (Feed).</summary>
        protected const int ACTIVE_MASK = 32;

        /// <summary>Option UList Pricing mask.</summary>
        protected const int OPT_ULIST_MASK = 64;

        /// <summary>Not used (Feed).</summary>
        protected const int VOL_FLAG_MASK = 128;

        /// <summary>Not used (Feed).</summary>
        protected const int NEWS_ALERT_MASK = 256;

        /// <summary>Not used (Feed).</summary>
        protected const int HIGH52_ALERT_MASK = 512;

        /// <summary>Not used (Feed).</summary>
        protected const int LOW52_ALERT_MASK = 1024;

        /// <summary>Not used (Feed).</summary>
        protected const int IN_BASKET_MASK = 2048;

        /// <summary>Not used (Feed).</summary>
        protected const int WS_IN_SYNCH_MASK = 4096;

        /// <summary>Not used (Feed).</summary>
        protected const int CHK_RAP_MASK = 8192;

        /// <summary>This field is reserved for internal use.</summary>
        protected const int FEED_RSVD1_MASK = 16384;

        /// <summary>This field is reserved for internal use.</summary>
        protected const int FEED_RSVD2_MASK = 32768;

        /// <summary>DocWeek Mondays.</summary>
        protected const int DOC_MONDAY = 0;

        /// <summary>DocWeek Tuesdays.</summary>
        protected const int DOC_TUESDAY = 1;

        /// <summary>DocWeek Wednesdays.</summary>
        protected const int DOC_WEDNESDAY = 2;

        /// <summary>DocWeek Thursdays.</summary>
        protected const int DOC_THURSDAY = 3;

        /// <summary>DocWeek Fridays.</summary>
        protected const int DOC_FRIDAY = 4;

        /// <summary>DocWeek Saturdays.</summary>
        protected const int DOC_SATURDAY = 5;

        /// <summary>DocWeek Sundays.</summary>
        protected const int DOC_SUNDAY = 6;

        /// <summary>DocWeek Week.</summary>
        protected const int DOC_WEEK = 7;

        /// <summary>Constant for the number of minutes in one day.</summary>
        protected const int DAY = 24 * 60; // 24 hours by 60 minutes

        /// <summary>
        /// Bits in the 'DW_Issuer' byte. The lower value bits contain the Issuer Code.
        /// </summary>
        protected const byte DW_ISSUER_MASK = (byte)127; // 7 bits for Issuer Code

        /// <summary>Bit mask for a Put/Call Option.</summary>
        protected const byte SUB_TYPE_PUT_MASK = (byte)128; // 1 bit for put(0x), call(1x)

        /// <summary>Exchange code for warrants.</summary>
        protected const int WARRANT_DW_EXCHANGE = 2025;

        /// <summary>Exchange code for Fair Value futures.</summary>
        protected const int THREF_EXCHANGE = 625;

        /// <summary>
        /// Low five bits of the Status byte; StatusText uses them as the code within the family
        /// chosen by bits 5 to 7.
        /// </summary>
        public const int STATUS_MASK = 31;

        protected string mySymbol;

        protected string myDescription;

        /// <summary>
        /// Cache behind MasterTableTicks; null means the next read rebuilds it from the raw tick
        /// buffer.
        /// </summary>
        private List<TimeAndSalesTick> mtTicks;

        /// <summary>
        /// Cache behind OpenCloseTimes; null means the next read rebuilds it, and
        /// ClearCachedOpenCloseTimes sets it back to null.
        /// </summary>
        private List<OpenCloseTime> cachedOpenCloseTimes;

        /// <summary>
        /// Direction history; stays null until AddTrend or PutTrend creates it and is set back to
        /// null whenever MasterTableTicks rebuilds its cache.
        /// </summary>
        private List<Direction> _trend;

        /// <summary>
        /// Sixteen-entry character table indexed by a depth slot number in BestBidExch and
        /// BestAskExch; the character found is returned widened to its int code.
        /// </summary>
        private readonly char[] enum2exch_tbl = new char[] { ' ', 'b', 'c', 'm', 'p', 't', 'x', 'i', 'a', 'n', ' ', ' ', ' ', ' ', ' ', ' ' };

        /// <summary>Logger object for log messages from this class</summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Default set of exchange numbers whose volumes are reported in lots;
        /// setLotVolumeExchanges can empty or replace it for all instances at once.
        /// </summary>
        private static IList<int> _xchgLotList = new List<int> { 99, 622, 662, 1628, 1629, 2016, 2017, 2025 };

        /// <summary>
        /// Default set of exchange numbers treated as warrant or DW exchanges; it includes the
        /// WARRANT_DW_EXCHANGE value 2025 and can be emptied or replaced through
        /// setWarrantOrDWExchanges.
        /// </summary>
        private static IList<int> _warrant_dw_xchg_list = new List<int> { 1628, 2025 };

        /// <summary>
        /// Subclass hook that folds an extended notice into the instrument and returns the
        /// resulting InstrumentData.
        /// </summary>
        internal abstract InstrumentData UpdateFromFlexExtendedNotice(FlexExtendedNotice notice, bool flexLargeVolume);

        /// <summary>
        /// Subclass hook that folds a price notice into the instrument, using the server
        /// information passed in, and returns the resulting InstrumentData.
        /// </summary>
        internal abstract InstrumentData UpdateFromFlexPriceNotice(FlexPriceNotice notice, ServerInfo serverInfo);

        internal abstract byte[] LegacyContractRawBytes { get; }

        internal abstract int LegacyInstrumentSize { get; }

        /// <summary>
        /// Number of stored session slots; OpenCloseTimes reads at most this many and GetTimeZone
        /// rejects indexes at or past it.
        /// </summary>
        public abstract int MaxPeriods { get; }

        /// <summary>
        /// Number of depth slots on each side; each GetPrev* depth getter returns NoNum or
        /// NoNumLong for a slot at or past it, and StockBids and StockAsks list exactly this many
        /// entries.
        /// </summary>
        public abstract int MaxBidAsk { get; }

        /// <summary>
        /// Reserved delta value that GetPrevBid and GetPrevAsk read as no price for non-Flex
        /// layouts.
        /// </summary>
        public abstract int MaxBidAskDelta { get; }

        /// <summary>
        /// Entry count produced by Dividends.
        /// </summary>
        public abstract int MaxDivs { get; }

        /// <summary>
        /// Entry count produced by Forwards.
        /// </summary>
        public abstract int MaxForwards { get; }

        /// <summary>
        /// Entry count produced by both SesHighs and SesLows.
        /// </summary>
        public abstract int MaxSesHighLows { get; }

        /// <summary>
        /// When null or empty, SymbolExt, SymbolBase and ExpMonth return an empty string without
        /// calling SymbolParser.
        /// </summary>
        internal abstract string Symbol { get; set; }

        internal abstract string Description { get; set; }

        public abstract bool IsFlex { get; set; }

        public abstract int ExchNum { get; set; }

        internal abstract void SetExchNum(int value);

        /// <summary>
        /// GetMultDoubleValue masks its Type code with T_MASK, and GetLotVolume compares the whole
        /// value with InstrumentType.STOCK and InstrumentType.IX.
        /// </summary>
        public abstract InstrumentType InstType { get; set; }

        public abstract int ServerInum { get; set; }

        public abstract float Dollars { get; set; }

        public abstract void SetDollars(float value);

        public abstract int Volatility { get; set; }

        internal abstract void SetVolatility(int value);

        public abstract int TradeFlags { get; set; }

        public abstract byte SubExchange { get; }

        public abstract TradeRules TradeRules { get; set; }

        public abstract ScaleFactors Scale { get; set; }

        internal abstract void SetScale(ScaleFactors value);

        public abstract bool Delayed { get; set; }

        public abstract bool CashSettlement { get; set; }

        public abstract bool UserExpire { get; set; }

        public abstract int TSAdjust { get; set; }

        public abstract bool Shift { get; set; }

        public abstract bool Base100 { get; set; }

        internal abstract void SetBase100(bool value);

        public abstract bool Half64ths { get; set; }

        public abstract bool InInfoFile { get; set; }

        public abstract bool YesterdaysVol { get; set; }

        public abstract bool YesterdaysOI { get; set; }

        public abstract int HolidayID { get; set; }

        public abstract int Usage { get; set; }

        public abstract int CurrencyType { get; set; }

        internal abstract void SetCurrencyType(int value);

        public abstract int Tickstamp { get; set; }

        public abstract int Cycle { get; set; }

        public abstract DateTime UpDOC { get; set; }

        /// <summary>
        /// Replaces the static list that IsVolumeInLotByExch consults for every instance.
        /// </summary>
        public static void setLotVolumeExchanges(IList<int> xchgList)
        {
            // A null or empty argument empties whichever list is currently held, which may be a
            // list a caller handed in earlier, so afterwards no exchange reports lot volumes.
            if (xchgList == null || xchgList.Count == 0)
            {
                _xchgLotList.Clear();
            }
            else
            {
                // The caller's list object itself is stored, not a copy, so later changes the
                // caller makes to it show up in IsVolumeInLotByExch at once.
                _xchgLotList = xchgList;
            }
        }

        /// <summary>
        /// Plain membership test on the shared list; with the default list, 622 returns true and
        /// 600 returns false.
        /// </summary>
        public static bool IsVolumeInLotByExch(int exch)
        {
            return _xchgLotList.Contains(exch);
        }

        /// <summary>
        /// Checks this instance's ExchNum against the shared list; GetLotVolume uses the answer to
        /// decide whether sizes are rounded to lots.
        /// </summary>
        public bool IsVolumeInLot
        {
            get
            {
                return IsVolumeInLotByExch(ExchNum);
            }
        }

        /// <summary>
        /// Same replace-or-empty behaviour as setLotVolumeExchanges, applied to the warrant and DW
        /// exchange list: null or empty clears the current list in place, otherwise the caller's
        /// list is kept by reference.
        /// </summary>
        public static void setWarrantOrDWExchanges(IList<int> xchgList)
        {
            if (xchgList == null || xchgList.Count == 0)
            {
                _warrant_dw_xchg_list.Clear();
            }
            else
            {
                _warrant_dw_xchg_list = xchgList;
            }
        }

        /// <summary>
        /// Membership test on the shared warrant and DW list; with the default list, 1628 and 2025
        /// return true.
        /// </summary>
        public static bool IsWarrantOrDWByExch(int exch)
        {
            return _warrant_dw_xchg_list.Contains(exch);
        }

        /// <summary>
        /// Sentinel for an absent int value, compared by equality throughout this class (Trade,
        /// Bid, Ask, BidAskBase, tick prices); a real value equal to it would be read as missing.
        /// Being int.MinValue + 2, it stays distinct from int.MinValue itself.
        /// </summary>
        public static int NoNum
        {
            get
            {
                // Integer.MIN_VALUE + 2
                return int.MinValue + 2;
            }
        }

        /// <summary>
        /// Long counterpart of NoNum, used for sizes; GetPrevBidSize and GetPrevAskSize return it
        /// for empty levels and GetLotVolume maps it back to NoNum.
        /// </summary>
        public static long NoNumLong
        {
            get
            {
                // Long.MIN_VALUE + 2
                return long.MinValue + 2;
            }
        }

        /// <summary>
        /// Alias that returns ExchNum unchanged; Exchange below does the same.
        /// </summary>
        public int ExchDesc
        {
            get
            {
                return this.ExchNum;
            }
        }

        public int Exchange
        {
            get
            {
                return ExchNum;
            }
        }

        /// <summary>
        /// Retrieves the volumn scaling value. 
        /// </summary>
        public virtual int VolScale
        {
            get
            {
                // Default for layouts that do not override VolScale.
                return 0;
            }
        }

        /// <summary>
        /// get the most recent last or prev value
        /// </summary>
        /// <returns>latest price</returns>
        public int Recent
        {
            get
            {
                // Falls back to Prev only when Trade is exactly NoNum; Prev is returned as it is,
                // so the result can itself be NoNum when neither value is set.
                if (this.Trade != NoNum)
                {
                    return Trade;
                }
                else
                {
                    return Prev;
                }
            }
        }

        public abstract int Last { get; set; }

        /// <summary>
        /// NoNum when there is no trade, which makes Recent fall back to Prev.
        /// </summary>
        public abstract int Trade { get; set; }

        /// <summary>
        /// NoNum when unset; MidBidAsk returns NoNum if this or Ask is unset, and BestBid falls
        /// back to it when no depth slot is flagged best.
        /// </summary>
        public abstract int Bid { get; set; }

        public abstract int Ask { get; set; }

        public abstract int High { get; set; }

        public abstract int Low { get; set; }

        /// <summary>
        /// Used by Recent whenever Trade is NoNum.
        /// </summary>
        public abstract int Prev { get; set; }

        public abstract int Net { get; set; }

        public abstract int VWAP { get; }

        public abstract int Open { get; set; }

        public abstract DateTime LastTime { get; set; }

        public abstract long Value { get; set; }

        public abstract int ScaleFactor { get; set; }

        public abstract int ExcludeFlags1 { get; set; }

        public abstract int PMonthsFlds { get; set; }

        public abstract bool MultDiv { get; set; }

        public abstract bool Volume1 { get; set; }

        public abstract bool SpansWE { get; set; }

        public abstract bool OptHasYearCode { get; set; }

        public abstract bool EquityMonthCodes { get; set; }

        public abstract bool FeedSetOCA { get; set; }

        public abstract bool Stale { get; set; }

        public abstract long Volume { get; set; }

        /// <summary>
        /// Delegates to SymbolParser using the feed of the currently connected server, reached
        /// through the UberMgr singleton on every read, so the answer depends on the connection
        /// state at the moment of the call and needs that chain to be in place.
        /// </summary>
        public string SymbolExt
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Symbol))
                {
                    return SymbolParser.GetSymbolExtension(Symbol, UberMgr.Instance.CoreMain.ConInfo.ConnectedServerInfo.Feed, InstType, this.EquityMonthCodes, Exchange);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup path as SymbolExt, but SymbolParser receives only symbol, feed and InstType,
        /// not EquityMonthCodes or Exchange.
        /// </summary>
        public string SymbolBase
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Symbol))
                {
                    return SymbolParser.GetSymbolBase(Symbol, UberMgr.Instance.CoreMain.ConInfo.ConnectedServerInfo.Feed, InstType);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup path as SymbolExt, passing EquityMonthCodes and Exchange so SymbolParser can
        /// read the expiration month from the symbol.
        /// </summary>
        public string ExpMonth
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Symbol))
                {
                    return SymbolParser.GetExpirationMonth(Symbol, UberMgr.Instance.CoreMain.ConInfo.ConnectedServerInfo.Feed, InstType, this.EquityMonthCodes, Exchange);
                }
                return string.Empty;
            }
        }

        public abstract long TVol { get; set; }

        public abstract long DnTick { get; set; }

        public abstract long UpTick { get; set; }

        public abstract int High52 { get; set; }

        public abstract int Low52 { get; set; }

        public abstract int MidPrice { get; set; }

        public abstract int Adjust { get; set; }

        /// <summary>
        /// Returns the value <code>NoNum</code> if either, the Bid or Ask
        /// are <emp>not</emp> set. Otherwise it computes it as:<BR>
        /// <code>(Bid + Ask)/2</code>
        /// </summary>
        public int MidBidAsk

        {
            get
            {
                // Either side missing gives NoNum instead of averaging against the sentinel.
                if (this.Bid == NoNum || Ask == NoNum)
                {
                    return NoNum;
                }
                else
                {
                    // The sum is taken as long so two large prices cannot overflow int; the
                    // division truncates toward zero, e.g. Bid 100 and Ask 103 give 203 / 2 = 101.
                    return (int)(((long)this.Bid + Ask) / 2);
                }
            }
        }

        public abstract BarBuffer CBar { get; set; }

        public abstract int HoldPrice { get; set; }

        public abstract int HoldLast { get; set; }

        public abstract DateTime HoldTime { get; set; }

        public abstract int HoldSize { get; set; }

        public abstract AspenBate HoldBate { get; set; }

        public abstract int AvgBuy { get; }

        public abstract int AvgSell { get; }

        public abstract long ATOVolume { get; }

        public abstract int LotATOVolume { get; }

        public abstract int AvgDelta { get; set; }

        public abstract AspenBate Bate { get; set; }

        public abstract long LastSize { get; set; }

        public abstract long TradeSize { get; set; }

        public abstract long BidSize { get; set; }

        public abstract long AskSize { get; set; }

        public abstract int TradeTOD { get; set; }

        public abstract int BidTOD { get; set; }

        public abstract int AskTOD { get; set; }

        /// <summary>
        /// Treated as the write position of the tick buffer: MasterTableTicks lists slots below it
        /// first, newest at TickCnt - 1, and the change between two snapshots drives
        /// NewTicksSinceLastUpdate.
        /// </summary>
        public abstract int TickCnt { get; set; }

        public abstract int LastExch { get; set; }

        public abstract int TradeExch { get; set; }

        public abstract int BidExch { get; set; }

        public abstract int AskExch { get; set; }

        public abstract int Condition { get; set; }

        public abstract int XLists { get; set; }

        public abstract bool CheckTics { get; set; }

        public abstract bool NewDay { get; set; }

        public abstract bool Active { get; set; }

        public abstract bool OptUList { get; set; }

        public abstract bool VolFlag { get; set; }

        public abstract bool NewsAlert { get; set; }

        public abstract bool High52Alert { get; set; }

        public abstract bool Low52Alert { get; set; }

        public abstract bool InBasket { get; set; }

        public abstract bool WSInSync { get; set; }

        public abstract bool ChkRap { get; set; }

        public abstract bool FeedRsvd1 { get; set; }

        public abstract bool FeedRsvd2 { get; set; }

        public abstract AspenBate TradeBate { get; set; }

        public abstract int MinTick { get; set; }

        internal abstract void SetMinTick(int value);

        /// <summary>
        /// Base price that non-Flex depth deltas are added to in GetPrevBid and GetPrevAsk; when it
        /// is NoNum, every non-Flex depth price reads as NoNum.
        /// </summary>
        public abstract int BidAskBase { get; set; }

        public abstract int EPS { get; set; }

        public abstract int DivType { get; set; }

        public abstract int MarketCenter { get; set; }

        public abstract int BidTickInd { get; set; }

        public abstract int TradeSide { get; set; }

        public abstract float Yield { get; set; }

        public abstract float BYield { get; set; }

        public abstract float AYield { get; set; }

        public abstract float YieldHst { get; set; }

        public abstract float YieldChg { get; set; }

        public abstract int Coupon { get; set; }

        public abstract string Issuer { get; set; }

        public abstract int Rating { get; set; }

        public abstract int Payments { get; set; }

        public abstract int Mature { get; set; }

        public abstract int CallDate { get; set; }

        public abstract string Bank { get; set; }

        public abstract int FxDOC { get; set; }

        public abstract int FxMod { get; set; }

        public abstract int FxPre { get; set; }

        public abstract int FxPost { get; set; }

        public abstract int TS1Low { get; set; }

        public abstract int FwdTerm { get; set; }

        public abstract string ContribID { get; set; }

        public abstract int Settle { get; set; }

        public abstract long OI { get; set; }

        public abstract int Open2 { get; set; }

        public abstract int Close { get; set; }

        public abstract int Close2 { get; set; }

        public abstract int TotOI { get; set; }

        public abstract int TotVol { get; set; }

        public abstract DateTime Expire { get; set; }

        internal abstract void SetExpire(DateTime value);

        internal abstract void pack_Expire(int value);

        public abstract int SesLast { get; set; }

        public abstract int SesOpen { get; set; }

        public abstract int SesPrev { get; set; }

        public abstract int SesTVol { get; set; }

        public abstract int SesUpTick { get; set; }

        public abstract int SesDnTick { get; set; }

        public abstract int Strike { get; set; }

        internal abstract void SetStrike(int value);

        public abstract float OrgStrike { get; set; }

        public abstract int UScale { get; set; }

        public abstract int TimeFrame { get; set; }

        public abstract int StrikeScale { get; set; }

        internal abstract void SetStrikeScale(ScaleFactors value);

        public abstract bool European { get; set; }

        internal abstract void SetEuropean(bool value);

        public abstract bool UserStrike { get; set; }

        public abstract bool TrackingUPrice { get; set; }

        public abstract int UPriceRecent { get; set; }

        public abstract int UPriceBid { get; set; }

        public abstract int UPriceAsk { get; set; }

        public abstract string USymb { get; set; }

        internal abstract void SetUSymb(string value);

        /// <summary>
        /// Total number of tick buffer slots; MasterTableTicks and MasterTableTicksUnsorted read
        /// slots 0 to TickBufLen - 1.
        /// </summary>
        public abstract int TickBufLen { get; set; }

        /// <summary>
        /// Retrieves the multiplier value for the instrument from MasterTable.
        /// </summary>
        public virtual int Multiplier
        {
            get
            {
                // NoNum is negative, so for futures layouts that do not override this
                // GetMultDoubleValue takes its symbol-field lookup path.
                return NoNum;
            }
        }

        /// <summary>
        /// Get-only auto-property with no initializer, so the base value is default(ScaleFactors)
        /// unless a subclass overrides it; GetMultDoubleValue uses it to pick the denominator for
        /// Multiplier.
        /// </summary>
        public virtual ScaleFactors MultScale { get; }

        /// <summary>
        /// returns multiplier as a scaled double.
        /// </summary>
        public double GetMultDoubleValue()
        {
            // Instruments that are not futures keep this value of 1.
            double multPrice = 1;
            // Masking with T_MASK keeps only the five-bit type code before comparing with T_FUT,
            // so flag bits above it do not take part in the test.
            if ((InstType.Type & T_MASK) == T_FUT)
            {
                // A positive stored multiplier is divided by the Denominator1 of its MultScale,
                // e.g. 5000 with a Denominator1 of 100 gives 50.0.
                if (Multiplier > 0)
                {
                    multPrice = Multiplier;
                    multPrice /= AspenScale.scaleFactory(MultScale).Denominator1;
                }
                else
                {
                    // Without a positive stored multiplier the value comes from the SIL symbol
                    // field lookup for this Symbol.
                    multPrice = SILUtils.Instance.GetSymbolFieldValue<double>(Symbol, SILField.MULTIPLIER);
                    if (multPrice <= 0)
                    {
                        // A zero or negative lookup result becomes NaN, marking the multiplier as
                        // unknown instead of returning 0 or a negative number.
                        multPrice = double.NaN;
                    }
                }
            }

            return multPrice;
        }

        /// <summary>
        /// Index 0 is the newest tick because MasterTableTicks is ordered newest first; an index at
        /// or past the cached count returns EMPTY_TICK. Reading it builds the tick cache on first
        /// use, which also sets Trend to null.
        /// </summary>
        protected TimeAndSalesTick LastTickByNum(int tickNum)
        {
            if (MasterTableTicks.Count > tickNum)
            {
                return MasterTableTicks[tickNum];
            }

            return TimeAndSalesTick.EMPTY_TICK;
        }

        /// <summary>
        /// LastTick1 to LastTick8 map positions 0 to 7 of the newest-first tick list; positions
        /// past the number of cached ticks give EMPTY_TICK.
        /// </summary>
        public TimeAndSalesTick LastTick1
        {
            get
            {
                return LastTickByNum(0);
            }
        }

        public TimeAndSalesTick LastTick2
        {
            get
            {
                return LastTickByNum(1);
            }
        }

        public TimeAndSalesTick LastTick3
        {
            get
            {
                return LastTickByNum(2);
            }
        }

        public TimeAndSalesTick LastTick4
        {
            get
            {
                return LastTickByNum(3);
            }
        }

        public TimeAndSalesTick LastTick5
        {
            get
            {
                return LastTickByNum(4);
            }
        }

        public TimeAndSalesTick LastTick6
        {
            get
            {
                return LastTickByNum(5);
            }
        }

        public TimeAndSalesTick LastTick7
        {
            get
            {
                return LastTickByNum(6);
            }
        }

        public TimeAndSalesTick LastTick8
        {
            get
            {
                return LastTickByNum(7);
            }
        }

        /// <summary>
        /// LastPrice1 to LastPrice8 give the Price of ticks 0 to 7, taken from EMPTY_TICK when that
        /// many ticks are not cached.
        /// </summary>
        public int LastPrice1
        {
            get
            {
                return LastTickByNum(0).Price;
            }
        }

        public int LastPrice2
        {
            get
            {
                return LastTickByNum(1).Price;
            }
        }

        public int LastPrice3
        {
            get
            {
                return LastTickByNum(2).Price;
            }
        }

        public int LastPrice4
        {
            get
            {
                return LastTickByNum(3).Price;
            }
        }

        public int LastPrice5
        {
            get
            {
                return LastTickByNum(4).Price;
            }
        }

        public int LastPrice6
        {
            get
            {
                return LastTickByNum(5).Price;
            }
        }

        public int LastPrice7
        {
            get
            {
                return LastTickByNum(6).Price;
            }
        }

        public int LastPrice8
        {
            get
            {
                return LastTickByNum(7).Price;
            }
        }

        /// <summary>
        /// LastTickVol1 to LastTickVol8 give the Size of ticks 0 to 7 in the same newest-first
        /// order.
        /// </summary>
        public long LastTickVol1
        {
            get
            {
                return LastTickByNum(0).Size;
            }
        }

        public long LastTickVol2
        {
            get
            {
                return LastTickByNum(1).Size;
            }
        }

        public long LastTickVol3
        {
            get
            {
                return LastTickByNum(2).Size;
            }
        }

        public long LastTickVol4
        {
            get
            {
                return LastTickByNum(3).Size;
            }
        }

        public long LastTickVol5
        {
            get
            {
                return LastTickByNum(4).Size;
            }
        }

        public long LastTickVol6
        {
            get
            {
                return LastTickByNum(5).Size;
            }
        }

        public long LastTickVol7
        {
            get
            {
                return LastTickByNum(6).Size;
            }
        }

        public long LastTickVol8
        {
            get
            {
                return LastTickByNum(7).Size;
            }
        }

        /// <summary>
        /// LastTickTime1 to LastTickTime8 give the Time of ticks 0 to 7 in the same newest-first
        /// order.
        /// </summary>
        public DateTime LastTickTime1
        {
            get
            {
                return LastTickByNum(0).Time;
            }
        }

        public DateTime LastTickTime2
        {
            get
            {
                return LastTickByNum(1).Time;
            }
        }

        public DateTime LastTickTime3
        {
            get
            {
                return LastTickByNum(2).Time;
            }
        }

        public DateTime LastTickTime4
        {
            get
            {
                return LastTickByNum(3).Time;
            }
        }

        public DateTime LastTickTime5
        {
            get
            {
                return LastTickByNum(4).Time;
            }
        }

        public DateTime LastTickTime6
        {
            get
            {
                return LastTickByNum(5).Time;
            }
        }

        public DateTime LastTickTime7
        {
            get
            {
                return LastTickByNum(6).Time;
            }
        }

        public DateTime LastTickTime8
        {
            get
            {
                return LastTickByNum(7).Time;
            }
        }

        /// <summary>
        /// Reads the session at the given position of the cached OpenCloseTimes list; an index
        /// outside that list gives DAY (24 * 60 = 1440), which lies outside the 0 to 1439 minutes
        /// of a real day.
        /// </summary>
        public int GetOpenTime(int sessionNumber)
        {
            if (sessionNumber < 0 || sessionNumber >= OpenCloseTimes.Count)
            {
                return DAY;
            }

            OpenCloseTime session = OpenCloseTimes[sessionNumber];
            // A session whose open and close are both 0 counts as unset and also gives DAY; a
            // session with open 0 and a non-zero close is still real and returns 0.
            if (session.OpenTimeMSM != 0 || session.CloseTimeMSM != 0)
            {
                return session.OpenTimeMSM;
            }

            return DAY;
        }

        /// <summary>
        /// OpenTime1 to OpenTime4 read sessions 0 to 3; when fewer sessions are cached, the missing
        /// ones give DAY.
        /// </summary>
        public int OpenTime1
        {
            get
            {
                return GetOpenTime(0);
            }
        }

        public int OpenTime2
        {
            get
            {
                return GetOpenTime(1);
            }
        }

        public int OpenTime3
        {
            get
            {
                return GetOpenTime(2);
            }
        }

        public int OpenTime4
        {
            get
            {
                return GetOpenTime(3);
            }
        }

        /// <summary>
        /// Mirrors GetOpenTime but returns CloseTimeMSM; out-of-range indexes and sessions with
        /// both times 0 give DAY.
        /// </summary>
        public int GetCloseTime(int sessionNumber)
        {
            if (sessionNumber < 0 || sessionNumber >= OpenCloseTimes.Count)
            {
                return DAY;
            }

            OpenCloseTime session = OpenCloseTimes[sessionNumber];
            if (session.OpenTimeMSM != 0 || session.CloseTimeMSM != 0)
            {
                return session.CloseTimeMSM;
            }

            return DAY;
        }

        /// <summary>
        /// CloseTime1 to CloseTime4 read sessions 0 to 3, with DAY for sessions that are missing or
        /// unset.
        /// </summary>
        public int CloseTime1
        {
            get
            {
                return GetCloseTime(0);
            }
        }

        public int CloseTime2
        {
            get
            {
                return GetCloseTime(1);
            }
        }

        public int CloseTime3
        {
            get
            {
                return GetCloseTime(2);
            }
        }

        public int CloseTime4
        {
            get
            {
                return GetCloseTime(3);
            }
        }

        /// <summary>
        /// Unlike GetOpenTime and GetCloseTime, this bounds the index by MaxPeriods rather than the
        /// cached list.
        /// </summary>
        public int GetTimeZone(int sessionNumber)
        {
            // Indexes outside 0 to MaxPeriods - 1 give 0.
            if (sessionNumber < 0 || sessionNumber >= MaxPeriods)
            {
                return 0;
            }

            // Reads the raw slot through getOpenCloseTime, so it returns the stored TZ even for an
            // empty slot that OpenCloseTimes leaves out.
            return getOpenCloseTime(sessionNumber).TZ;
        }

        /// <summary>
        /// TimeZone1 to TimeZone4 read slots 0 to 3 through GetTimeZone.
        /// </summary>
        public int TimeZone1
        {
            get
            {
                return GetTimeZone(0);
            }
        }

        public int TimeZone2
        {
            get
            {
                return GetTimeZone(1);
            }
        }

        public int TimeZone3
        {
            get
            {
                return GetTimeZone(2);
            }
        }

        public int TimeZone4
        {
            get
            {
                return GetTimeZone(3);
            }
        }

        public abstract OBidAsk OBid { get; set; }

        public abstract OBidAsk OAsk { get; set; }

        public abstract int ExMonthFlds { get; set; }

        // Spread Leg 1 Info
        public abstract SpreadLeg SpreadLeg1 { get; set; }

        // Spread Leg 2 Info
        public abstract SpreadLeg SpreadLeg2 { get; set; }

        /// <summary>
        /// Raw forward accessor; Forwards calls it for indexes 0 to MaxForwards - 1.
        /// </summary>
        protected abstract int getForward(int indx);

        public abstract int Bid5Price { get; }

        public abstract long Bid5Size { get; }

        public abstract int Ask5Price { get; }

        public abstract long Ask5Size { get; }

        public abstract int LotUpTick { get; set; }

        public abstract int LotDnTick { get; set; }

        public abstract int LotVolume { get; set; }

        public abstract int LotProjVolume { get; }

        public abstract int LotBuyVolume { get; }

        public abstract int LotLastSize { get; set; }

        public abstract int LotTradeSize { get; set; }

        public abstract int LotBidSize { get; set; }

        public abstract int LotAskSize { get; set; }

        public abstract bool IsDW { get; }

        public abstract bool IsWarrant { get; }

        public abstract string PutCallType { get; }

        public abstract bool HasExtensionSymbol { get; }

        public abstract bool IsExtensionSymbol { get; }

        public abstract string ActualSymbol { get; }

        public abstract int Intrinsic { get; }

        public abstract string Moneyness { get; }

        public abstract int PctMoneyness { get; }

        public abstract int AllInPremium { get; }

        public abstract int EffectiveGearing { get; }

        public abstract int Gearing { get; }

        public abstract int ExtDelta { get; }

        public abstract int Sensitivity { get; }

        public abstract int ImpliedVolatility { get; }

        public abstract int TimeDecay { get; }

        /// <summary>
        /// Raw tick buffer slot accessor for indexes 0 to TickBufLen - 1; a slot whose Price is
        /// NoNum is treated as empty by every reader in this class.
        /// </summary>
        protected abstract TimeAndSalesTick getTick(int indx);

        public abstract int Prev2D { get; set; }

        public abstract int Prev1W { get; set; }

        public abstract int Prev1M { get; set; }

        public abstract int Prev3M { get; set; }

        public abstract int Prev1Y { get; set; }

        public abstract int SSN_Open1 { get; set; }

        public abstract int SSN_Open2 { get; set; }

        public abstract int SSN_Open3 { get; set; }

        public abstract int OpenVol { get; set; }

        public abstract int Ceiling { get; set; }

        public abstract int Floor { get; set; }

        public abstract long BigLot_Vol { get; set; }

        public abstract long OddLot_Vol { get; set; }

        public abstract long Main_Vol { get; set; }

        public abstract long Foreign_Vol { get; set; }

        public abstract long Bid_Vol { get; set; }

        public abstract long Ask_Vol { get; set; }

        public abstract long BigLot_Value { get; set; }

        public abstract long OddLot_Value { get; set; }

        public abstract long Main_Value { get; set; }

        public abstract long Foreign_Value { get; set; }

        public abstract int Deals { get; set; }

        public abstract int Main_Deals { get; set; }

        public abstract int Buy_Deals { get; set; }

        public abstract int Sell_Deals { get; set; }

        public abstract int Div { get; set; }

        public abstract int Div_Date { get; set; }

        public abstract string BigLot_Ext { get; set; }

        public abstract string OddLot_Ext { get; set; }

        public abstract int Issues_Up { get; set; }

        public abstract int Issues_Down { get; set; }

        public abstract int Issues_Unch { get; set; }

        public abstract string Notes { get; set; }

        /// <summary>
        /// Packed status whose low byte is decoded by StatusText: bits 5 to 7 pick the code family
        /// and bits 0 to 4 (STATUS_MASK) the code.
        /// </summary>
        public abstract int Status { get; set; }

        public abstract int Call_Date { get; set; }

        public abstract int Fwd_Term { get; set; }

        public abstract int Unused_Flds { get; set; }

        public abstract int Long_Vol { get; set; }

        public abstract int Short_Vol { get; set; }

        public abstract int Prev_OI { get; set; }

        public abstract int UPrice_Recent { get; set; }

        public abstract int UPrice_Bid { get; set; }

        public abstract int UPrice_Ask { get; set; }

        public abstract int U_Scale { get; set; }

        public abstract int Timeframe { get; set; }

        public abstract SpreadLeg Leg1 { get; set; }

        public abstract SpreadLeg Leg2 { get; set; }

        public abstract string Desc { get; set; }

        public abstract bool IsTick { get; set; }

        public abstract int BidSec1 { get; set; }

        public abstract int BidSec2 { get; set; }

        public abstract int BidSec3 { get; set; }

        public abstract int BidSec4 { get; set; }

        public abstract int BidSec5 { get; set; }

        public abstract int BidSec6 { get; set; }

        public abstract int AskSec1 { get; set; }

        public abstract int AskSec2 { get; set; }

        public abstract int AskSec3 { get; set; }

        public abstract int AskSec4 { get; set; }

        public abstract int AskSec5 { get; set; }

        public abstract int AskSec6 { get; set; }

        public abstract long BuyVol { get; set; }

        public abstract long ProjectedVol { get; set; }

        public abstract int ProjectedPrice { get; set; }

        public abstract SplitInfo SplitInfo1 { get; set; }

        public abstract long SellVol { get; set; }

        public abstract long BuyValue { get; set; }

        public abstract long SellValue { get; set; }

        public abstract long Imbalance { get; set; }

        public abstract long MoneyInOut { get; set; }

        public abstract int TradingDOWs { get; }

        /// <summary>
        /// Raw setters for the stored depth fields; GetPrevBid and GetPrevAsk read non-Flex deltas
        /// back by adding BidAskBase, so a delta written here reads back relative to whatever base
        /// is stored.
        /// </summary>
        protected abstract void setStockBidAskBase(int value);

        protected abstract void setStockBidDelta(int indx, int value);

        protected abstract void setStockAskDelta(int indx, int value);

        protected abstract void setStockBidSize(int indx, int value);

        protected abstract void setStockAskSize(int indx, int value);

        protected abstract void setStockBidTB(int indx, int value);

        protected abstract void setStockAskTB(int indx, int value);

        /// <summary>
        /// No-op in the base; only layouts that override it keep a VWAP value.
        /// </summary>
        public virtual void setVWAP(int vwap)
        {
        }

        /// <summary>
        /// No-op in the base, like setVWAP.
        /// </summary>
        public virtual void setVWAPExt(sbyte ext)
        {
        }

        /// <summary>
        /// Defaults to the instrument's own Scale when a layout keeps no separate VWAP scale.
        /// </summary>
        public virtual ScaleFactors VWAPScale
        {
            get
            {
                return Scale;
            }
        }

        /// <summary>
        /// Retrieves the status text for an Instrument, combining the MarketStatus
        /// or the StockStatusCodes or DerivativeStatusCodes.
        /// </summary>
        public string StatusText
        {
            get
            {
                // Only the low byte of Status counts: the top three bits pick the family and the
                // low five bits the code. E.g. Status 35 (binary 001 00011) gives family 1 and
                // code 3, so the StockStatusCode name for 3 is returned.
                int mktStsCode = (byte)this.Status >> 5;
                int mktStsCodeInd = (byte)this.Status & STATUS_MASK;
                switch (mktStsCode)
                {
                    case 0:
                        // Family 0 with code 0 means no status and yields an empty string; any
                        // other family 0 code is turned into text by ToUserString.
                        if (mktStsCodeInd != 0)
                        {
                            return ((MarketStatus)mktStsCodeInd).ToUserString();
                        }
                        else
                        {
                            return string.Empty;
                        }

                    // Stock and derivative families use the enum's ToString, so a code with no
                    // named member prints as its number.
                    case 1:
                        return ((StockStatusCode)mktStsCodeInd).ToString();
                    case 2:
                        return ((DerivStatusCode)mktStsCodeInd).ToString();
                    // Families 3 to 7 have no table and give an empty string.
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Bid2 to Bid10 read depth slots 0 to 8 through GetPrevBid, so Bid2 is the first stored
        /// level and a slot at or past MaxBidAsk gives NoNum.
        /// </summary>
        public int Bid2
        {
            get
            {
                return this.GetPrevBid(0);
            }
        }

        public int Bid3
        {
            get
            {
                return this.GetPrevBid(1);
            }
        }

        public int Bid4
        {
            get
            {
                return this.GetPrevBid(2);
            }
        }

        public int Bid5
        {
            get
            {
                return this.GetPrevBid(3);
            }
        }

        public int Bid6
        {
            get
            {
                return this.GetPrevBid(4);
            }
        }

        public int Bid7
        {
            get
            {
                return this.GetPrevBid(5);
            }
        }

        public int Bid8
        {
            get
            {
                return this.GetPrevBid(6);
            }
        }

        public int Bid9
        {
            get
            {
                return this.GetPrevBid(7);
            }
        }

        public int Bid10
        {
            get
            {
                return this.GetPrevBid(8);
            }
        }

        /// <summary>
        /// Ask2 to Ask10 read depth slots 0 to 8 through GetPrevAsk, with NoNum for slots at or
        /// past MaxBidAsk.
        /// </summary>
        public int Ask2
        {
            get
            {
                return this.GetPrevAsk(0);
            }
        }

        public int Ask3
        {
            get
            {
                return this.GetPrevAsk(1);
            }
        }

        public int Ask4
        {
            get
            {
                return this.GetPrevAsk(2);
            }
        }

        public int Ask5
        {
            get
            {
                return this.GetPrevAsk(3);
            }
        }

        public int Ask6
        {
            get
            {
                return this.GetPrevAsk(4);
            }
        }

        public int Ask7
        {
            get
            {
                return this.GetPrevAsk(5);
            }
        }

        public int Ask8
        {
            get
            {
                return this.GetPrevAsk(6);
            }
        }

        public int Ask9
        {
            get
            {
                return this.GetPrevAsk(7);
            }
        }

        public int Ask10
        {
            get
            {
                return this.GetPrevAsk(8);
            }
        }

        /// <summary>
        /// BidSize2 to BidSize10 read slot sizes 0 to 8; empty, non-positive or out-of-range slots
        /// give NoNumLong.
        /// </summary>
        public long BidSize2
        {
            get
            {
                return this.GetPrevBidSize(0);
            }
        }

        public long BidSize3
        {
            get
            {
                return this.GetPrevBidSize(1);
            }
        }

        public long BidSize4
        {
            get
            {
                return this.GetPrevBidSize(2);
            }
        }

        public long BidSize5
        {
            get
            {
                return this.GetPrevBidSize(3);
            }
        }

        public long BidSize6
        {
            get
            {
                return this.GetPrevBidSize(4);
            }
        }

        public long BidSize7
        {
            get
            {
                return this.GetPrevBidSize(5);
            }
        }

        public long BidSize8
        {
            get
            {
                return this.GetPrevBidSize(6);
            }
        }

        public long BidSize9
        {
            get
            {
                return this.GetPrevBidSize(7);
            }
        }

        public long BidSize10
        {
            get
            {
                return this.GetPrevBidSize(8);
            }
        }

        /// <summary>
        /// LotBidSize2 to LotBidSize5 round slot sizes 0 to 3 through GetLotVolume, which turns
        /// NoNumLong into NoNum.
        /// </summary>
        public int LotBidSize2
        {
            get
            {
                return GetLotVolume(this.GetPrevBidSize(0));
            }
        }

        public int LotBidSize3
        {
            get
            {
                return GetLotVolume(this.GetPrevBidSize(1));
            }
        }

        public int LotBidSize4
        {
            get
            {
                return GetLotVolume(this.GetPrevBidSize(2));
            }
        }

        public int LotBidSize5
        {
            get
            {
                return GetLotVolume(this.GetPrevBidSize(3));
            }
        }

        /// <summary>
        /// AskSize2 to AskSize10 read ask slot sizes 0 to 8 with the same NoNumLong rules as the
        /// bid side.
        /// </summary>
        public long AskSize2
        {
            get
            {
                return this.GetPrevAskSize(0);
            }
        }

        public long AskSize3
        {
            get
            {
                return this.GetPrevAskSize(1);
            }
        }

        public long AskSize4
        {
            get
            {
                return this.GetPrevAskSize(2);
            }
        }

        public long AskSize5
        {
            get
            {
                return this.GetPrevAskSize(3);
            }
        }

        public long AskSize6
        {
            get
            {
                return this.GetPrevAskSize(4);
            }
        }

        public long AskSize7
        {
            get
            {
                return this.GetPrevAskSize(5);
            }
        }

        public long AskSize8
        {
            get
            {
                return this.GetPrevAskSize(6);
            }
        }

        public long AskSize9
        {
            get
            {
                return this.GetPrevAskSize(7);
            }
        }

        public long AskSize10
        {
            get
            {
                return this.GetPrevAskSize(8);
            }
        }

        /// <summary>
        /// LotAskSize2 to LotAskSize5 round ask slot sizes 0 to 3 through GetLotVolume.
        /// </summary>
        public int LotAskSize2
        {
            get
            {
                return GetLotVolume(this.GetPrevAskSize(0));
            }
        }

        public int LotAskSize3
        {
            get
            {
                return GetLotVolume(this.GetPrevAskSize(1));
            }
        }

        public int LotAskSize4
        {
            get
            {
                return GetLotVolume(this.GetPrevAskSize(2));
            }
        }

        public int LotAskSize5
        {
            get
            {
                return GetLotVolume(this.GetPrevAskSize(3));
            }
        }

        /// <summary>
        /// BidTime2 to BidTime10 return the raw TOD of bid slots 0 to 8, with NoNum only for slots
        /// at or past MaxBidAsk.
        /// </summary>
        public int BidTime2
        {
            get
            {
                return this.GetPrevBidTime(0);
            }
        }

        public int BidTime3
        {
            get
            {
                return this.GetPrevBidTime(1);
            }
        }

        public int BidTime4
        {
            get
            {
                return this.GetPrevBidTime(2);
            }
        }

        public int BidTime5
        {
            get
            {
                return this.GetPrevBidTime(3);
            }
        }

        public int BidTime6
        {
            get
            {
                return this.GetPrevBidTime(4);
            }
        }

        public int BidTime7
        {
            get
            {
                return this.GetPrevBidTime(5);
            }
        }

        public int BidTime8
        {
            get
            {
                return this.GetPrevBidTime(6);
            }
        }

        public int BidTime9
        {
            get
            {
                return this.GetPrevBidTime(7);
            }
        }

        public int BidTime10
        {
            get
            {
                return this.GetPrevBidTime(8);
            }
        }

        /// <summary>
        /// AskTime2 to AskTime10 return the raw TOD of ask slots 0 to 8, with NoNum only for slots
        /// at or past MaxBidAsk.
        /// </summary>
        public int AskTime2
        {
            get
            {
                return this.GetPrevAskTime(0);
            }
        }

        public int AskTime3
        {
            get
            {
                return this.GetPrevAskTime(1);
            }
        }

        public int AskTime4
        {
            get
            {
                return this.GetPrevAskTime(2);
            }
        }

        public int AskTime5
        {
            get
            {
                return this.GetPrevAskTime(3);
            }
        }

        public int AskTime6
        {
            get
            {
                return this.GetPrevAskTime(4);
            }
        }

        public int AskTime7
        {
            get
            {
                return this.GetPrevAskTime(5);
            }
        }

        public int AskTime8
        {
            get
            {
                return this.GetPrevAskTime(6);
            }
        }

        public int AskTime9
        {
            get
            {
                return this.GetPrevAskTime(7);
            }
        }

        public int AskTime10
        {
            get
            {
                return this.GetPrevAskTime(8);
            }
        }

        /// <summary>
        /// Converts a share or unit size into the lot count shown for this instrument, keeping the
        /// missing-value sentinel intact.
        /// </summary>
        protected int GetLotVolume(long vol)
        {
            // The long sentinel maps to the int sentinel so lot getters stay recognisably missing.
            if (vol == NoNumLong)
            {
                return NoNum;
            }

            // Rounding applies only when this instrument's exchange is in the shared lot list;
            // other exchanges return the size unchanged.
            if (this.IsVolumeInLot)
            {
                if (InstType == InstrumentType.STOCK)
                {
                    // Stocks round half up to units of 100: 249 gives 2 and 250 gives 3.
                    return (int)((vol + 50) / 100);
                }
                else if (InstType == InstrumentType.IX)
                {
                    // Index instruments round half up to units of 1000: 1499 gives 1 and 1500
                    // gives 2. Any other instrument type on a lot exchange falls through
                    // unrounded.
                    return (int)((vol + 500) / 1000);
                }
            }

            // For Non rounded lot exch and non lot instru
            return (int)vol;
        }

        /// <summary>
        /// Extension hooks with inert defaults (false, no-op, 0) for layouts that do not override
        /// them.
        /// </summary>
        protected virtual bool hasMTABExtensionSupport()
        {
            return false;
        }

        protected virtual bool BidAskExt_is_Delta()
        {
            return false;
        }

        protected virtual void setBidAskExt(int indx, bool isAsk, int value)
        {
        }

        /// <summary>
        /// Base returns 0, so SesHighs and SesLows are lists of zeros for layouts that do not
        /// override these accessors.
        /// </summary>
        protected virtual int getSesHigh(int indx)
        {
            return 0;
        }

        protected virtual int getSesLow(int indx)
        {
            return 0;
        }

        /// <summary>
        /// Builds a fresh list of exactly MaxSesHighLows entries on each read; no slot is skipped,
        /// so unset slots appear with whatever getSesHigh returns.
        /// </summary>
        public List<int> SesHighs
        {
            get
            {
                var l = new List<int>(MaxSesHighLows);
                for (int i = 0; i < MaxSesHighLows; i++)
                {
                    int p = getSesHigh(i);
                    l.Add(p);
                }

                return l;
            }
        }

        /// <summary>
        /// Same construction as SesHighs, using getSesLow.
        /// </summary>
        public List<int> SesLows
        {
            get
            {
                var l = new List<int>(MaxSesHighLows);
                for (int i = 0; i < MaxSesHighLows; i++)
                {
                    int p = getSesLow(i);
                    l.Add(p);
                }

                return l;
            }
        }

        /// <summary>
        /// Fresh list of exactly MaxForwards entries from getForward on each read, unset slots
        /// included.
        /// </summary>
        public List<int> Forwards
        {
            get
            {
                var l = new List<int>(MaxForwards);
                for (int i = 0; i < MaxForwards; i++)
                {
                    int p = getForward(i);
                    l.Add(p);
                }

                return l;
            }
        }

        /// <summary>
        /// Linear scan for the first depth slot whose Best flag is set; if several are flagged the
        /// lowest index wins, and -1 when none is makes the Best* getters fall back to the
        /// top-level fields.
        /// </summary>
        private int BestBidIndex()
        {
            for (int i = 0; i < MaxBidAsk; i++)
            {
                if (getStockBid(i).Best)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// With no flagged slot this is the top-level Bid; otherwise the flagged slot's price from
        /// GetPrevBid, which can be NoNum.
        /// </summary>
        public int BestBid
        {
            get
            {
                int indx = BestBidIndex();
                if (indx < 0)
                {
                    return this.Bid;
                }

                return GetPrevBid(indx);
            }
        }

        /// <summary>
        /// Same slot choice as BestBid; a flagged slot with a non-positive size gives NoNumLong.
        /// </summary>
        public long BestBidSize
        {
            get
            {
                int indx = BestBidIndex();
                if (indx < 0)
                {
                    return BidSize;
                }

                return GetPrevBidSize(indx);
            }
        }

        public int BestBidTOD
        {
            get
            {
                int indx = BestBidIndex();
                if (indx < 0)
                {
                    return BidTOD;
                }

                return GetPrevBidTime(indx);
            }
        }

        /// <summary>
        /// With no flagged slot this is BidExch; otherwise the character in enum2exch_tbl at the
        /// slot index, widened to its int code, so the result is keyed by slot position and not by
        /// any stored exchange number.
        /// </summary>
        public int BestBidExch
        {
            get
            {
                int indx = BestBidIndex();
                if (indx < 0)
                {
                    return BidExch;
                }

                return enum2exch_tbl[indx];
            }
        }

        /// <summary>
        /// Mirror of BestBidIndex over the ask slots.
        /// </summary>
        private int BestAskIndex()
        {
            for (int i = 0; i < MaxBidAsk; i++)
            {
                if (getStockAsk(i).Best)
                {
                    return i;
                }
            }

            return -1;
        }

        public int BestAsk
        {
            get
            {
                int indx = BestAskIndex();
                if (indx < 0)
                {
                    return Ask;
                }

                return GetPrevAsk(indx);
            }
        }

        public long BestAskSize
        {
            get
            {
                int indx = BestAskIndex();
                if (indx < 0)
                {
                    return AskSize;
                }

                return GetPrevAskSize(indx);
            }
        }

        public int BestAskTOD
        {
            get
            {
                int indx = BestAskIndex();
                if (indx < 0)
                {
                    return AskTOD;
                }

                return GetPrevAskTime(indx);
            }
        }

        /// <summary>
        /// Mirror of BestBidExch: AskExch when no ask slot is flagged, otherwise the table
        /// character for the slot index.
        /// </summary>
        public int BestAskExch
        {
            get
            {
                int indx = BestAskIndex();
                if (indx < 0)
                {
                    return AskExch;
                }

                return enum2exch_tbl[indx];
            }
        }

        /// <summary>
        /// Turns a stored depth slot into an absolute bid price.
        /// </summary>
        public int GetPrevBid(int bidNumber)
        {
            // Slots at or past MaxBidAsk give NoNum.
            if (bidNumber >= MaxBidAsk)
            {
                return NoNum;
            }

            int d = getStockBid(bidNumber).Delta;
            // For FlexMTab instances the stored Delta already holds the full price and is returned
            // as is, skipping the base and sentinel checks below.
            if (this is FlexMTab)
            {
                return d;
            }

            int b = this.BidAskBase;

            // Other layouts store a delta from BidAskBase; a missing base or a delta equal to the
            // reserved MaxBidAskDelta gives NoNum.
            if (b == InstrumentData.NoNum || d == this.MaxBidAskDelta)
            {
                return InstrumentData.NoNum;
            }

            // E.g. a base of 10000 and a delta of 25 give 10025.
            return d + b;
        }

        /// <summary>
        /// Same rules as GetPrevBid applied to the ask slots: Flex returns the delta as the price,
        /// others add BidAskBase unless the base is NoNum or the delta is the reserved value.
        /// </summary>
        public int GetPrevAsk(int bidNumber)
        {
            if (bidNumber >= MaxBidAsk)
            {
                return NoNum;
            }

            int d = getStockAsk(bidNumber).Delta;
            if (this is FlexMTab)
            {
                return d;
            }

            int b = this.BidAskBase;

            if (b == InstrumentData.NoNum || d == this.MaxBidAskDelta)
            {
                return InstrumentData.NoNum;
            }

            return d + b;
        }

        /// <summary>
        /// Reads the raw size of a bid slot.
        /// </summary>
        public long GetPrevBidSize(int bidNumber)
        {
            if (bidNumber >= MaxBidAsk)
            {
                return NoNumLong;
            }

            long sz = getStockBid(bidNumber).Size;
            // Zero and negative sizes become NoNumLong, so an empty level and an unset level look
            // the same to callers and to GetLotVolume.
            if (sz <= 0)
            {
                return InstrumentData.NoNumLong;
            }

            return sz;
        }

        /// <summary>
        /// Ask-side counterpart of GetPrevBidSize, with the same non-positive-to-NoNumLong rule.
        /// </summary>
        public long GetPrevAskSize(int bidNumber)
        {
            if (bidNumber >= MaxBidAsk)
            {
                return NoNumLong;
            }

            long sz = getStockAsk(bidNumber).Size;
            if (sz <= 0)
            {
                return InstrumentData.NoNumLong;
            }

            return sz;
        }

        /// <summary>
        /// Returns the slot's TOD without checks, so an empty slot yields whatever TOD it stores
        /// rather than NoNum.
        /// </summary>
        public int GetPrevBidTime(int bidNumber)
        {
            if (bidNumber >= MaxBidAsk)
            {
                return NoNum;
            }

            return getStockBid(bidNumber).TOD;
        }

        /// <summary>
        /// Ask-side counterpart of GetPrevBidTime.
        /// </summary>
        public int GetPrevAskTime(int bidNumber)
        {
            if (bidNumber >= MaxBidAsk)
            {
                return NoNum;
            }

            return getStockAsk(bidNumber).TOD;
        }

        /// <summary>
        /// Fresh list of all MaxBidAsk raw slots on each read, empty ones included; deltas are not
        /// yet added to BidAskBase, so use GetPrevBid for prices.
        /// </summary>
        public List<BidAsk> StockBids
        {
            get
            {
                List<BidAsk> l = new List<BidAsk>(MaxBidAsk);
                for (int i = 0; i < MaxBidAsk; i++)
                {
                    BidAsk p = this.getStockBid(i);
                    l.Add(p);
                }

                return l;
            }
        }

        /// <summary>
        /// Raw bid slot accessor; callers in this class pass indexes 0 to MaxBidAsk - 1.
        /// </summary>
        protected abstract BidAsk getStockBid(int indx);

        public List<BidAsk> StockAsks
        {
            get
            {
                List<BidAsk> l = new List<BidAsk>(MaxBidAsk);
                for (int i = 0; i < MaxBidAsk; i++)
                {
                    BidAsk p = this.getStockAsk(i);
                    l.Add(p);
                }

                return l;
            }
        }

        /// <summary>
        /// Raw ask slot accessor, called with indexes 0 to MaxBidAsk - 1.
        /// </summary>
        protected abstract BidAsk getStockAsk(int indx);

        /// <summary>
        /// Raw dividend accessor; Dividends calls it for indexes 0 to MaxDivs - 1.
        /// </summary>
        protected abstract Dividend getDividend(int indx);

        /// <summary>
        /// Fresh list of exactly MaxDivs entries on each read.
        /// </summary>
        public List<Dividend> Dividends
        {
            get
            {
                List<Dividend> l = new List<Dividend>(MaxDivs);
                for (int i = 0; i < MaxDivs; i++)
                {
                    Dividend p = this.getDividend(i);
                    l.Add(p);
                }

                return l;
            }
        }

        /// <summary>
        /// Drops the cached session list so the next OpenCloseTimes read rebuilds it from
        /// getOpenCloseTime; until then changed stored times stay invisible to OpenCloseTimes,
        /// GetOpenTime and GetCloseTime.
        /// </summary>
        protected void ClearCachedOpenCloseTimes()
        {
            cachedOpenCloseTimes = null;
        }

        /// <summary>
        /// Writes one stored session slot; the base class does not refresh the OpenCloseTimes cache
        /// here, so ClearCachedOpenCloseTimes decides when the change becomes visible.
        /// </summary>
        internal abstract void setOpenCloseTime(int indx, int openTime, int closeTime, int tZ);

        /// <summary>
        /// Raw session slot accessor; OpenCloseTimes and GetTimeZone call it for indexes below
        /// MaxPeriods.
        /// </summary>
        protected abstract OpenCloseTime getOpenCloseTime(int indx);

        public virtual List<OpenCloseTime> OpenCloseTimes
        {
            get
            {
                // Built once and then reused for the life of the instance; the property is
                // virtual, so a subclass may replace this caching.
                if (cachedOpenCloseTimes == null)
                {
                    cachedOpenCloseTimes = new List<OpenCloseTime>(MaxPeriods);
                    for (int i = 0; i < MaxPeriods; i++)
                    {
                        OpenCloseTime p = this.getOpenCloseTime(i);

                        // Stops at the first empty slot, so a gap hides every later session: with
                        // slots 0 and 2 set and slot 1 empty, only slot 0 is listed.
                        if (p.IsEmpty)
                        {
                            break;
                        }

                        cachedOpenCloseTimes.Add(p);
                    }
                }

                return cachedOpenCloseTimes;
            }
        }

        internal List<TimeAndSalesTick> MasterTableTicks
        {
            get
            {
                // The cached list is returned as it is; InsertTickToMasterTableTick edits it in
                // place and ResetMasterTableTicks drops it.
                if (mtTicks != null)
                {
                    return mtTicks;
                }

                mtTicks = new List<TimeAndSalesTick>();

                // Rebuilding sets Trend to null, so direction history restarts each time the tick
                // list is rebuilt from the buffer.
                _trend = null; // reconstruction works
                // First pass walks from slot TickCnt - 1 down to 0, the newest ticks below the
                // write position.
                for (int i = this.TickCnt - 1; i >= 0; i--)
                {
                    TimeAndSalesTick o = getTick(i);
                    if (o.Price != InstrumentData.NoNum)
                    {
                        mtTicks.Add(o);
                    }
                }

                // Second pass walks from the buffer end down to TickCnt, the older ticks left
                // after a wrap. With TickBufLen 8 and TickCnt 3 the order is 2, 1, 0, 7, 6, 5, 4,
                // 3. Slots with a NoNum price are skipped in both passes, so the list can be
                // shorter than TickBufLen.
                for (int j = this.TickBufLen - 1; j >= this.TickCnt; j--)
                {
                    TimeAndSalesTick o = getTick(j);
                    if (o.Price != InstrumentData.NoNum)
                    {
                        mtTicks.Add(o);
                    }
                }

                return mtTicks;
            }
        }

        internal void ResetMasterTableTicks()
        {
            if (mtTicks != null)
            {
                // Clearing before dropping the reference also empties any list a caller obtained
                // earlier from MasterTableTicks, since it is the same object.
                mtTicks.Clear();
                mtTicks = null;
            }

            // Reading Count forces an immediate rebuild from the buffer, which also resets Trend,
            // instead of leaving the rebuild to the next reader.
            var unused = this.MasterTableTicks.Count;
        }

        internal void InsertTickToMasterTableTick(TimeAndSalesTick tick)
        {
            // Works on the cached list, building it from the buffer first if needed; the raw
            // buffer and TickCnt are left unchanged.
            List<TimeAndSalesTick> ticks = this.MasterTableTicks;

            // leave an empty space in the end of list
            if (ticks.Count > 0)
            {
                ticks.RemoveAt(ticks.Count - 1);
            }

            // The new tick goes to index 0 so LastTick1 and LastPrice1 see it; a non-empty list
            // keeps its count, e.g. 5 ticks stay 5 with the oldest dropped, while an empty list
            // grows to 1.
            ticks.Insert(0, tick);
        }

        /// <summary>
        /// Physical buffer order from slot 0 to TickBufLen - 1, without the newest-first rotation;
        /// built fresh on each read and it neither uses nor touches the cache or Trend.
        /// </summary>
        internal List<TimeAndSalesTick> MasterTableTicksUnsorted
        {
            get
            {
                List<TimeAndSalesTick> l = new List<TimeAndSalesTick>();

                for (int i = 0; i < this.TickBufLen; i++)
                {
                    TimeAndSalesTick o = getTick(i);
                    if (o.Price != InstrumentData.NoNum)
                    {
                        l.Add(o);
                    }
                }

                return l;
            }
        }

        /// <summary>
        /// Retrieve all the ticks that have come since the given Instrument
        /// </summary>
        /// <param name="oldData">the previous state of this instrument</param>
        /// <returns> the list of ticks, empty if no ticks </returns>
        internal List<TimeAndSalesTick> NewTicksSinceLastUpdate(InstrumentData oldData)
        {
            // Only the tick counts of the two snapshots are compared, plus one tick in the
            // equal-count case, to decide how many trailing slots below TickCnt are new.
            int oldTicksSize = oldData.TickCnt;

            int result;

            // comparison in ticks is not in reference to a fixed buffersize nor number of ticks,
            // it all depends on how many there are in the feed: we should not use getMasterTableTicks
            // but  getTick(int) and getTickBufLen()

            // test for wrapping buffer, first case either oldTicks == 0, or buffer has wrapped around
            if (this.TickCnt < oldTicksSize)
                {
                    // A lower count than before is taken as a wrap or reset, and slots 0 to
                    // TickCnt - 1 are returned.
                    result = this.TickCnt;
                }
            else if (this.TickCnt == oldTicksSize)
            {
                // Equal counts normally mean nothing new; only for counts 1 to 3 is the newest
                // slot compared with the old snapshot's slot, using TimeAndSalesTick.Equals.
                if (oldTicksSize >= 1 && oldTicksSize <= 3)
                {
                    // Watch out, this is prone of missing ticks, as we
                    // don't really know whether cached tick is really the last tick one,
                    // because the cache might  be big enough to have more ticks that sent
                    // here (one must check this  cache by the actual bueffer size, in the
                    // mean time this is a botch)but anyway this happens all the time, for
                    // example, the EXECT instrument, would be without more than 3 ticks
                    // for a long time.
                    if (!this.getTick(oldTicksSize - 1).Equals(oldData.getTick(oldTicksSize - 1)))
                    {
                        // A changed newest slot returns every slot from 0 to TickCnt - 1, e.g.
                        // both counts 2 with different slot-1 ticks return slots 0 and 1.
                        result = oldTicksSize;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                // Growth returns just the added slots: an old count of 5 and a new count of 8 give
                // slots 5, 6 and 7.
                result = TickCnt - oldTicksSize;
            }

            List<TimeAndSalesTick> newTicks = new List<TimeAndSalesTick>(result);
            // Reads getTick directly rather than the cached list, oldest first, and skips NoNum
            // prices, so the returned list can be shorter than result.
            for (int indx = this.TickCnt - result; indx < this.TickCnt; ++indx)
            {
                TimeAndSalesTick eachCachedTick = getTick(indx);
                if (eachCachedTick.Price != InstrumentData.NoNum)
                {
                    newTicks.Add(eachCachedTick);
                }
            }

            return newTicks;
        }

        /// <summary>
        /// Null until the first AddTrend or PutTrend and set back to null whenever MasterTableTicks
        /// rebuilds its cache, so readers must handle null.
        /// </summary>
        public List<Direction> Trend
        {
            get
            {
                return _trend;
            }
        }

        /// <summary>
        /// Appends at the end with no size limit, whereas PutTrend inserts at the front.
        /// </summary>
        public void AddTrend(Direction d)
        {
            if (this._trend == null)
            {
                _trend = new List<Direction>();
            }

            _trend.Add(d);
        }

        /// <summary>
        /// Keeps a bounded, newest-first direction history.
        /// </summary>
        public void PutTrend(Direction d)
        {
            if (this._trend == null)
            {
                // The starting capacity of 8 sets the bound applied below.
                _trend = new List<Direction>(8);
            }

            int sz = _trend.Count;
            // When the count has reached capacity, the last and oldest entry is removed before
            // inserting, so a list created here holds at most 8 entries with the newest at index
            // 0; if AddTrend created the list, the bound is whatever capacity List growth left it
            // at.
            if (sz == _trend.Capacity)
            {
                _trend.RemoveAt(sz - 1);
            }

            _trend.Insert(0, d);
        }

        /// <summary>
        /// Decodes a packed size whose low 31 bits hold the value and whose bit 31 means the value
        /// is in hundreds.
        /// </summary>
        protected static long sizeCheck(long origSize)
        {
            long newSize = origSize & 2147483647;
            // E.g. 2147483648 + 5 decodes to 500 and a plain 5 decodes to 5; bits above 31 are
            // dropped by the mask.
            if ((origSize & 2147483648) != 0)
            {
                newSize *= 100;
            }

            return newSize;
        }

        /// <summary>
        /// Same scheme on 16 bits: the low 15 bits (MAX_BID_ASK_DELTA) hold the value and bit 15
        /// (32768) multiplies it by 100, e.g. 32780 is 32768 + 12 and decodes to 1200.
        /// </summary>
        protected static int sizeCheck(int origSize)
        {
            int newSize = origSize & MAX_BID_ASK_DELTA;
            if ((origSize & 32768) != 0)
            {
                newSize *= 100;
            }

            return newSize;
        }

        /// <summary>
        /// Encodes a size into the 16-bit form that sizeCheck(int) decodes.
        /// </summary>
        protected static int reverseSizeCheck(int size)
        {
            // Sizes below 32768 are kept exact; multiples of 100 still use the hundreds form, e.g.
            // 1200 becomes 12 | 32768 = 32780, while 150 stays 150.
            if (size < 32768)
            {
                if (size % 100 == 0)
                {
                    size /= 100;
                    size |= 32768;
                }
            }
            else if (size < 3276750)
            {
                // Larger sizes are rounded half up to hundreds and flagged: 40000 and 40049 both
                // become 400 | 32768 = 33168, which sizeCheck turns back into 40000. The bound
                // 3276750 is the first size whose rounded hundreds (32768) no longer fit in 15
                // bits, since (3276749 + 50) / 100 is 32767.
                size = (size + 50) / 100;
                size |= 32768;
            }
            else
            {
                // Sizes too large for the 16-bit encoding become 0.
                size = 0;
            }

            return size;
        }

        /// <summary>
        /// Encodes a long size into the 32-bit form that sizeCheck(long) decodes.
        /// </summary>
        protected static int reverseSizeCheck(long size)
        {
            // Values below 2^31 pass through unchanged as int.
            if (size < 2147483648)
            {
                return (int)size;
            }
            else if (size < 214748364750L)
            {
                return ((int)size + 50) / 100 | int.MinValue;
            }
            else
            {
                // Values at or above 214748364750 become 0.
                return 0;
            }
        }

        /// <summary>
        /// base.ToString gives the runtime type's full name, so the text reads as [full type name]
        /// Symbol, exch:ExchNum, InstType.
        /// </summary>
        public override string ToString()
        {
            string result = "[" + base.ToString() + "] " + this.Symbol + ", exch:" + this.ExchNum + ", " + this.InstType;

            return result;
        }

        /// <summary> Utility for converting a collection to a delimited string</summary>
        internal static string arrayToString(ICollection<object> list)
        {
            // A null collection gives null, not an empty bracket pair.
            if (list == null)
            {
                return null;
            }

            var sb = new StringBuilder();

            sb.Append("[");

            // firstIter keeps the separator off the first element, so three items print as [a; b;
            // c] and an empty collection as [].
            bool firstIter = true;
            foreach (object o in list)
            {
                if (firstIter)
                {
                    firstIter = false;
                    sb.Append(o.ToString());
                }
                else
                {
                    sb.Append("; " + o.ToString());
                }
            }

            sb.Append("]");

            return sb.ToString();
        }

        public string FullToString
        {
            get
            {
                var sb = new StringBuilder();
                // GetCurrentMethod here is the property getter declared on InstrumentData, so the
                // name printed is InstrumentData rather than the runtime subclass.
                sb.Append(MethodBase.GetCurrentMethod().DeclaringType.Name);
                sb.Append(", MaxPeriods:" + this.MaxPeriods);
                sb.Append(", MaxBidAsk:" + this.MaxBidAsk);
                sb.Append(", MaxDivs:" + this.MaxDivs);

                sb.Append(", Symbol:" + this.Symbol);
                sb.Append(", Description:" + this.Description);
                sb.Append(", ExchNum:" + this.ExchNum);
                sb.Append(", InstType:" + InstType);
                sb.Append(", ServerInum:" + this.ServerInum);
                sb.Append(", Dollars:" + this.Dollars);
                sb.Append(", Volatility:" + this.Volatility);
                sb.Append(", TradeRules:" + this.TradeRules);
                sb.Append(", Scale:" + this.Scale);
                sb.Append(", Delayed:" + this.Delayed);
                sb.Append(", CashSettlement:" + this.CashSettlement);
                sb.Append(", UserExpire:" + this.UserExpire);
                sb.Append(", TSAdjust:" + this.TSAdjust);
                sb.Append(", Shift:" + this.Shift);
                sb.Append(", Base100:" + this.Base100);
                sb.Append(", Half64ths:" + this.Half64ths);
                sb.Append(", InInfoFile:" + this.InInfoFile);
                sb.Append(", YesterdaysVol:" + this.YesterdaysVol);
                sb.Append(", YesterdaysOI:" + this.YesterdaysOI);
                sb.Append(", HolidayID:" + this.HolidayID);
                sb.Append(", Usage:" + this.Usage);
                sb.Append(", CurrencyType:" + this.CurrencyType);
                sb.Append(", Tickstamp:" + this.Tickstamp);
                sb.Append(", Cycle:" + this.Cycle);
                sb.Append(", UpDOC:" + this.UpDOC);
                sb.Append(", Last:" + this.Last);
                sb.Append(", Trade:" + this.Trade);
                sb.Append(", Bid:" + this.Bid);
                sb.Append(", Ask:" + this.Ask);
                sb.Append(", High:" + this.High);
                sb.Append(", Low:" + this.Low);
                sb.Append(", Prev:" + this.Prev);
                sb.Append(", Net:" + this.Net);
                sb.Append(", Open:" + this.Open);
                sb.Append(", LastTime:" + this.LastTime);
                sb.Append(", ScaleFactor:" + this.ScaleFactor);
                sb.Append(", MultDiv:" + this.MultDiv);
                sb.Append(", Volume1:" + this.Volume1);
                sb.Append(", SpansWE:" + this.SpansWE);
                sb.Append(", OptHasYearCode:" + this.OptHasYearCode);
                sb.Append(", EquityMonthCodes:" + this.EquityMonthCodes);
                sb.Append(", FeedSetOCA:" + this.FeedSetOCA);
                sb.Append(", Stale:" + this.Stale);
                sb.Append(", Volume:" + this.Volume);
                sb.Append(", TVol:" + this.TVol);
                sb.Append(", DnTick:" + this.DnTick);
                sb.Append(", UpTick:" + this.UpTick);
                sb.Append(", High52:" + this.High52);
                sb.Append(", Low52:" + this.Low52);
                sb.Append(", CBar:" + this.CBar);
                sb.Append(", HoldPrice:" + this.HoldPrice);
                sb.Append(", HoldLast:" + this.HoldLast);
                sb.Append(", HoldTime:" + this.HoldTime);
                sb.Append(", HoldSize:" + this.HoldSize);
                sb.Append(", HoldBate:" + this.HoldBate);
                sb.Append(", AvgDelta:" + this.AvgDelta);
                sb.Append(", Bate:" + this.Bate);
                sb.Append(", LastSize:" + this.LastSize);
                sb.Append(", TradeSize:" + this.TradeSize);
                sb.Append(", BidSize:" + this.BidSize);
                sb.Append(", AskSize:" + this.AskSize);
                sb.Append(", TradeTOD:" + this.TradeTOD);
                sb.Append(", BidTOD:" + this.BidTOD);
                sb.Append(", AskTOD:" + this.AskTOD);
                sb.Append(", TickCnt:" + this.TickCnt);
                sb.Append(", LastExch:" + this.LastExch);
                sb.Append(", TradeExch:" + this.TradeExch);
                sb.Append(", BidExch:" + this.BidExch);
                sb.Append(", AskExch:" + this.AskExch);
                sb.Append(", Condition:" + this.Condition);
                sb.Append(", XLists:" + this.XLists);
                sb.Append(", CheckTics:" + this.CheckTics);
                sb.Append(", NewDay:" + this.NewDay);
                sb.Append(", Active:" + this.Active);
                sb.Append(", OptUList:" + this.OptUList);
                sb.Append(", VolFlag:" + this.VolFlag);
                sb.Append(", NewsAlert:" + this.NewsAlert);
                sb.Append(", High52Alert:" + this.High52Alert);
                sb.Append(", Low52Alert:" + this.Low52Alert);
                sb.Append(", InBasket:" + this.InBasket);
                sb.Append(", WSInSync:" + this.WSInSync);
                sb.Append(", ChkRap:" + this.ChkRap);
                sb.Append(", FeedRsvd1:" + this.FeedRsvd1);
                sb.Append(", FeedRsvd2:" + this.FeedRsvd2);
                sb.Append(", TradeBate:" + this.TradeBate);
                sb.Append(", MinTick:" + this.MinTick);
                sb.Append(", BidAskBase:" + this.BidAskBase);
                sb.Append(", EPS:" + this.EPS);
                sb.Append(", DivType:" + this.DivType);
                sb.Append(", MarketCenter:" + this.MarketCenter);
                sb.Append(", BidTickInd:" + this.BidTickInd);
                sb.Append(", Yield:" + this.Yield);
                sb.Append(", BYield:" + this.BYield);
                sb.Append(", AYield:" + this.AYield);
                sb.Append(", YieldHst:" + this.YieldHst);
                sb.Append(", YieldChg:" + this.YieldChg);
                sb.Append(", Issuer:" + this.Issuer);
                sb.Append(", Rating:" + this.Rating);
                sb.Append(", Payments:" + this.Payments);
                sb.Append(", Mature:" + this.Mature);
                sb.Append(", CallDate:" + this.CallDate);
                sb.Append(", Bank:" + this.Bank);
                sb.Append(", FxDOC:" + this.FxDOC);
                sb.Append(", FxMod:" + this.FxMod);
                sb.Append(", FxPre:" + this.FxPre);
                sb.Append(", FxPost:" + this.FxPost);
                sb.Append(", TS1Low:" + this.TS1Low);
                sb.Append(", FwdTerm:" + this.FwdTerm);
                sb.Append(", ContribID:" + this.ContribID);
                sb.Append(", Settle:" + this.Settle);
                sb.Append(", OI:" + this.OI);
                sb.Append(", Open2:" + this.Open2);
                sb.Append(", Close:" + this.Close);
                sb.Append(", Close2:" + this.Close2);
                sb.Append(", TotOI:" + this.TotOI);
                sb.Append(", TotVol:" + this.TotVol);
                sb.Append(", Expire:" + this.Expire);
                sb.Append(", SesLast:" + this.SesLast);
                sb.Append(", SesOpen:" + this.SesOpen);
                sb.Append(", SesPrev:" + this.SesPrev);
                sb.Append(", SesTVol:" + this.SesTVol);
                sb.Append(", SesUpTick:" + this.SesUpTick);
                sb.Append(", SesDnTick:" + this.SesDnTick);
                sb.Append(", Strike:" + this.Strike);
                sb.Append(", OrgStrike:" + this.OrgStrike);
                sb.Append(", UScale:" + this.UScale);
                sb.Append(", TimeFrame:" + this.TimeFrame);
                sb.Append(", StrikeScale:" + this.StrikeScale);
                sb.Append(", European:" + this.European);
                sb.Append(", UserStrike:" + this.UserStrike);
                sb.Append(", TrackingUPrice:" + this.TrackingUPrice);
                sb.Append(", UPriceRecent:" + this.UPriceRecent);
                sb.Append(", UPriceBid:" + this.UPriceBid);
                sb.Append(", UPriceAsk:" + this.UPriceAsk);
                sb.Append(", USymb:" + this.USymb);
                sb.Append(", TickBufLen:" + this.TickBufLen);

                // One object list is reused for every collection section and cleared between them;
                // ints are boxed so they fit arrayToString's ICollection<object> parameter.
                var l = new List<object>();
                foreach (Dividend o in this.Dividends)
                {
                    l.Add(o);
                }

                sb.Append(", Dividends:" + arrayToString(l));
                sb.Append(", OBid:" + this.OBid);
                sb.Append(", OAsk:" + this.OAsk);
                sb.Append(", SpreadLeg1:" + this.SpreadLeg1);
                sb.Append(", SpreadLeg2:" + this.SpreadLeg2);

                l.Clear();
                foreach (int i in this.SesHighs)
                {
                    l.Add(i);
                }

                sb.Append(", SesHighs:" + arrayToString(l));

                l.Clear();
                foreach (int i in this.SesLows)
                {
                    l.Add(i);
                }

                sb.Append(", SesLows:" + arrayToString(l));

                l.Clear();
                foreach (int i in this.Forwards)
                {
                    l.Add(i);
                }

                sb.Append(", Forwards:" + arrayToString(l));

                l.Clear();
                foreach (BidAsk o in this.StockAsks)
                {
                    l.Add(o);
                }

                sb.Append(", StockBids:" + arrayToString(l));

                l.Clear();
                foreach (BidAsk o in this.StockBids)
                {
                    l.Add(o);
                }

                sb.Append(", StockAsks:" + arrayToString(l));

                l.Clear();
                // Reading MasterTableTicks builds the tick cache if it is not built yet, and that
                // build sets Trend to null, so producing this dump can change Trend.
                foreach (TimeAndSalesTick o in this.MasterTableTicks)
                {
                    l.Add(o);
                }

                sb.Append(", Ticks:" + arrayToString(l));
                return sb.ToString();
            }
        }
    }
}
